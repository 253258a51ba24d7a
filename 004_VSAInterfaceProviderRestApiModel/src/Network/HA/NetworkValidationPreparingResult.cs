using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// The result of preparing a node's HA networks.
/// </summary>
[DataContract]
public class NetworkValidationPreparingResult
{
}
