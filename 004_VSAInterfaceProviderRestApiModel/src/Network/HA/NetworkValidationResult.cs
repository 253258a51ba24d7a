using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// The result of validating one HA network on a node.
/// </summary>
[DataContract]
public class NetworkValidationResult
{
}
