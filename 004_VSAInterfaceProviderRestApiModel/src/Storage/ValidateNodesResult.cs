using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The result of validating the nodes of an HA configuration.
/// </summary>
[DataContract]
public class ValidateNodesResult
{
}
