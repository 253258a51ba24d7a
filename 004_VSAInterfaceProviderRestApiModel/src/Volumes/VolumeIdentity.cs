using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// A storage volume and the node that holds it.
/// </summary>
[DataContract]
public class VolumeIdentity
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }
}
