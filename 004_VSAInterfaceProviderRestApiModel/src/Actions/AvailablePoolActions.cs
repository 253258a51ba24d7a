using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Actions;

/// <summary>
/// The actions of a storage pool, each with its availability.
/// </summary>
[DataContract]
public class AvailablePoolActions
{
    public AvailablePoolActions(List<AvailableAction> actions)
    {
        Actions = actions;
    }

    [DataMember(Name = "actions")]
    public List<AvailableAction> Actions { get; }

    public static AvailableAction GetAvailableAction(PoolState action, bool isAvailable)
    {
        return new AvailableAction(action, isAvailable);
    }
}
