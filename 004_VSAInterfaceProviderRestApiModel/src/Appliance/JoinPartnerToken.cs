using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// The token a node gives a partner that joins it.
/// </summary>
[DataContract]
public class JoinPartnerToken
{
}
