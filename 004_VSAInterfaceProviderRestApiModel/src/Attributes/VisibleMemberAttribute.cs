using System;

namespace VSA.InterfaceProvider.Rest.Api.Models.Attributes;

/// <summary>
/// Marks a member shown to users under the resource key given; IsVisible false hides it.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class VisibleMemberAttribute : Attribute
{
    public VisibleMemberAttribute(string key)
    {
        Key = key;
    }

    public string Key { get; }

    public bool IsVisible { get; set; } = true;
}
