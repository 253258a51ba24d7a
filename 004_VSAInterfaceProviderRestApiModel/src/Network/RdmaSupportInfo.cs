using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// Whether a network adapter of a node supports RDMA.
/// </summary>
[DataContract]
public class RdmaSupportInfo
{
}
