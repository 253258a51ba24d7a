using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The disks whose state a node checks.
/// </summary>
[DataContract]
public class CheckDiskStateParams
{
}
