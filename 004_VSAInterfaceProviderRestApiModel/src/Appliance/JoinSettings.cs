using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// A node's settings for joining partners.
/// </summary>
[DataContract]
public class JoinSettings
{
}
