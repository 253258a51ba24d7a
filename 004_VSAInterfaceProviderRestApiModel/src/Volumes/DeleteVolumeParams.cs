using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// The storage volume to delete.
/// </summary>
[DataContract]
public class DeleteVolumeParams
{
}
