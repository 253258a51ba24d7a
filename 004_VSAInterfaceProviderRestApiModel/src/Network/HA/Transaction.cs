using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// One change made to a node's network, to roll back.
/// </summary>
[DataContract]
public class Transaction
{
}
