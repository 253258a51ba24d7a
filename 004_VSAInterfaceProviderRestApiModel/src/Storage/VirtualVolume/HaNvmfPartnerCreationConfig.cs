/*
 * Describes one HA partner to create over NVMe-oF: its transport, node, volume, target name,
 * target addresses and HA channel settings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract]
public class HaNvmfPartnerCreationConfig
{
    /// <summary>
    /// Every member is contract-required. The strings start empty and the two collections start as
    /// empty lists rather than null.
    /// </summary>
    [DataMember(Name = "transportType", IsRequired = true)]
    public TransportType TransportType { get; set; }

    [DataMember(Name = "nodeId", IsRequired = true)]
    public string NodeId { get; set; } = string.Empty;

    [DataMember(Name = "volumeId", IsRequired = true)]
    public string VolumeId { get; set; } = string.Empty;

    [DataMember(Name = "targetName", IsRequired = true)]
    public string TargetName { get; set; } = string.Empty;

    [DataMember(Name = "targetAddresses", IsRequired = true)]
    public IEnumerable<TargetAddress> TargetAddresses { get; set; } = new List<TargetAddress>();

    [DataMember(Name = "haChannels", IsRequired = true)]
    public IEnumerable<PartnerHaChannelConfig> HaChannels { get; set; } = new List<PartnerHaChannelConfig>();
}
