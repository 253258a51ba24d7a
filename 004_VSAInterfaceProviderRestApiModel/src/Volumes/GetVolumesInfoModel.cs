using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// The storage volumes whose information is asked for.
/// </summary>
[DataContract]
public class GetVolumesInfoModel
{
    [DataMember(Name = "volumes")]
    public IEnumerable<VolumeIdentity> Volumes { get; set; } = new List<VolumeIdentity>();
}
