/*
 * Request to create an NVMe-oF virtual volume, giving its name, volume id, target name, transport
 * and node settings.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract]
public class NvmfVirtualVolumeCreationParams
{
    /// <summary>
    /// Name and TargetName must pass both the non-empty Required check and NameValue; VolumeId only
    /// has the Required check.
    /// </summary>
    [DataMember(Name = "name")]
    [Required(AllowEmptyStrings = false)]
    [NameValue]
    public string Name { get; set; } = string.Empty;

    [DataMember(Name = "volumeId")]
    [Required(AllowEmptyStrings = false)]
    public string VolumeId { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer, so it is null until set.
    /// </summary>
    [DataMember(Name = "targetName", IsRequired = true)]
    [Required(AllowEmptyStrings = false)]
    [NameValue]
    public string TargetName { get; set; }

    [DataMember(Name = "transport")]
    public TransportType Transport { get; set; }

    /// <summary>
    /// Contract-required, but it has no initializer and starts null.
    /// </summary>
    [DataMember(Name = "nodeConfig", IsRequired = true)]
    public VirtualVolumeNode NodeConfig { get; set; } 
}
