using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// Asks a node for the token with which the partner joins it.
/// </summary>
[DataContract]
public class GetJoinPartnerToken
{
    [DataMember(Name = "partnerId")]
    public string partnerId { get; set; }
}
