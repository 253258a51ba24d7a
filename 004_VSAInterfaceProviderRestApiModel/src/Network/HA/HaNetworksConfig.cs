using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// The HA networks to prepare on a node.
/// </summary>
[DataContract]
public class HaNetworksConfig
{
}
