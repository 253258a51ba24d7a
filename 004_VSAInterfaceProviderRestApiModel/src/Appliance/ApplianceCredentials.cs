using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// What a node needs to add a storage appliance to its managed appliances.
/// </summary>
[DataContract]
public class ApplianceCredentials
{
}
