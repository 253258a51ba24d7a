using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// An appliance added to a node cluster, sent and answered by a node's add command.
/// </summary>
[DataContract]
public class AddAppliance
{
}
