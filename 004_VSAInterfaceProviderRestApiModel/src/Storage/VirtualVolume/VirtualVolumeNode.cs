/*
 * Pairs a node id with a sequence of target addresses; neither has an initializer, so both start
 * null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract]
public class VirtualVolumeNode
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "targetAddresses")]
    public IEnumerable<TargetAddress> TargetAddresses { get; set; }
}
