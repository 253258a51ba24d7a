using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// A user to give access to a volume.
/// </summary>
[DataContract]
public class AssignUserToVolumeParams
{
}
