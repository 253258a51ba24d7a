using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// A virtual volume of a node.
/// </summary>
[DataContract]
public class VirtualVolume
{
}
