using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace VSA.InterfaceProvider.Rest.Api.Models.Attributes;

/// <summary>
/// Accepts a name of letters, digits, '.', '_' and '-' that starts with a letter or digit. Null and
/// empty pass, so Required decides whether a value must be there.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class NameValueAttribute : ValidationAttribute
{
    private static readonly Regex NamePattern = new("^[A-Za-z0-9][A-Za-z0-9._-]*$");

    public NameValueAttribute()
        : base("The {0} field is not a valid name.")
    {
    }

    public override bool IsValid(object? value)
    {
        return value is not string name || name.Length == 0 || NamePattern.IsMatch(name);
    }
}
