/*
 * Describes one alert: the node it concerns, by name and id, the alert type as entity, and an
 * optional entity name and description. The node id starts as an empty string rather than null.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[DataContract]
public class AlertModel : ModelObject
{
    [DataMember(Name = "nodeName")]
    public string NodeName { get; set; } = default!;

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; } = string.Empty;

    [DataMember(Name = "entity")]
    public AlertType Entity { get; set; }

    [DataMember(Name = "entityName")]
    public string? EntityName { get; set; } = default!;

    [DataMember(Name = "description")]
    public string? Description { get; set; } = default!;
}
