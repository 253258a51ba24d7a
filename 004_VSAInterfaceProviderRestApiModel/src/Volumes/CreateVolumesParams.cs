using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// The storage volumes to create.
/// </summary>
[DataContract]
public class CreateVolumesParams
{
}
