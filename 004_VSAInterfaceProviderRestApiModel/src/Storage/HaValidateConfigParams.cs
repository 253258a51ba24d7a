using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The HA configuration whose nodes are validated.
/// </summary>
[DataContract]
public class HaValidateConfigParams
{
}
