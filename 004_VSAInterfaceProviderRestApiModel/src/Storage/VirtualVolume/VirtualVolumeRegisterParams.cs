using System.Collections.Generic;
using System.Runtime.Serialization;

// ReSharper disable once CheckNamespace
namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// Registers a volume together with its partners.
/// </summary>
[DataContract]
public class VirtualVolumeRegisterParams
{
    [DataMember(Name = "volumeName", IsRequired = true)]
    public string Name { get; set; } = string.Empty;

    [DataMember(Name = "volumeTarget", IsRequired = true)]
    public string Target { get; set; } = string.Empty;

    [DataMember(Name = "nodeId", IsRequired = true)]
    public string NodeId { get; set; } = string.Empty;

    /// <summary>
    /// Starts empty; a request must carry the partners member.
    /// </summary>
    [DataMember(Name = "partners", IsRequired = true)]
    public List<VirtualVolumePartnerInfo> Partners { get; set; } = new();
}

/// <summary>
/// Where one partner's copy of the volume is reached: its target, node and address.
/// </summary>
[DataContract]
public class VirtualVolumePartnerInfo
{
    [DataMember(Name = "volumeTarget", IsRequired = true)]
    public string Target { get; set; } = string.Empty;

    [DataMember(Name = "nodeId", IsRequired = true)]
    public string NodeId { get; set; } = string.Empty;

    [DataMember(Name = "ip", IsRequired = true)]
    public string Ip { get; set; } = string.Empty;
}
