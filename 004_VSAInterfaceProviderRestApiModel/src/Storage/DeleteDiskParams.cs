using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The disks to delete from a node.
/// </summary>
[DataContract]
public class DeleteDiskParams
{
}
