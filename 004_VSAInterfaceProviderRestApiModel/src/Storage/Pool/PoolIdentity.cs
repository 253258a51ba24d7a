using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

/// <summary>
/// Identifies a pool whose available configurations are asked for.
/// </summary>
[DataContract]
public class PoolIdentity
{
}
