using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// Information about storage volumes of several nodes.
/// </summary>
[DataContract]
public class VolumesInfoModel
{
}
