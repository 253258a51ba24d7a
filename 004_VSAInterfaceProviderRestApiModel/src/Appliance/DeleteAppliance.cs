using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// The appliance to remove from a node cluster.
/// </summary>
[DataContract]
public class DeleteAppliance
{
    [DataMember(Name = "applianceId")]
    public string ApplianceId { get; set; }
}
