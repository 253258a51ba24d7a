using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// The HA networks to validate on a node.
/// </summary>
[DataContract]
public class HaNetworksValidationConfig
{
}
