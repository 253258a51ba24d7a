/*
 * Requests an access-rights action for one initiator on one virtual disk on a node.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

public class ChangeAccessRightsParamsModel
{
    [DataMember(Name = "virtualDiskId")]
    public string VirtualDiskId { get; set; } = string.Empty;

    [DataMember(Name = "initiatorId")]
    public string InitiatorId { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer and starts null, unlike the two ids above.
    /// </summary>
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "action")]
    public AccessRightsAction Action { get; set; }
}
