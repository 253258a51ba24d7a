/*
 * Reports the outcome for a volume on a node: its name and target, a deleteVolume flag and a
 * success flag. All five members are marked required, and the strings start empty.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

public class VirtualVolumeCompletedParams
{
    [DataMember(Name = "volumeName", IsRequired = true)]
    public string VolumeName { get; set; } = string.Empty;

    [DataMember(Name = "volumeTarget", IsRequired = true)]
    public string VolumeTarget { get; set; } = string.Empty;

    [DataMember(Name = "nodeId", IsRequired = true)]
    public string NodeId { get; set; } = string.Empty;

    [DataMember(Name = "deleteVolume", IsRequired = true)]
    public bool DeleteVolume { get; set; }

    [DataMember(Name = "isSuccess", IsRequired = true)]
    public bool IsSuccess { get; set; }
}
