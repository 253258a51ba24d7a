using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// The changes to make to a storage volume.
/// </summary>
[DataContract]
public class EditVolumeParams
{
}
