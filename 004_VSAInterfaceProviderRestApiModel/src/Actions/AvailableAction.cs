using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Actions;

/// <summary>
/// One pool action and whether it is offered now.
/// </summary>
[DataContract]
public class AvailableAction
{
    public AvailableAction(PoolState action, bool isAvailable)
    {
        Action = action;
        IsAvailable = isAvailable;
    }

    [DataMember(Name = "action")]
    public PoolState Action { get; }

    [DataMember(Name = "isAvailable")]
    public bool IsAvailable { get; }
}
