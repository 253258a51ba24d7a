/*
 * Models one event log entry: ids and codes, severity, creation and span dates, provider, message,
 * entity, source and node. Its attached writer outputs only public DataMember properties, so the
 * dateStart, dateEnd and hostName fields are left out of its JSON. The private parameter handler
 * fills entity name, source and node from an event's named parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using LanroLia.Common.DTO.Events;
using LanroLia.Utils.JsonConverters;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using Newtonsoft.Json;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[DataContract(Name = "Event")]
[JsonConverter(typeof(CustomPropertyConverter))]
public class EventModel : ModelObject
{
    /// <summary>
    /// Deserialization passes the JSON id into the base model through this constructor.
    /// </summary>
    [JsonConstructor]
    public EventModel([JsonProperty("id")] string uid)
        : base(uid)
    {
    }

    [DataMember(Name = "dateStart")]
    [JsonConverter(typeof(JsonDateTimeConverter))]
    public DateTime DateStart;
    [DataMember(Name = "dateEnd")]
    [JsonConverter(typeof(JsonDateTimeConverter))]
    public DateTime DateEnd;

    [VisibleMember("IDS_EVENT_RECORDID")]
    [DataMember(Name = "recordId", Order = 0)]
    public long RecordId { get; set; }

    /// <summary>
    /// The name of EventSeverity as text, so the JSON carries the enum as severityType and its name
    /// here.
    /// </summary>
    [VisibleMember("IDS_EVENT_SEVERITY")]
    [DataMember(Name = "severity", Order = 2)]
    public string Severity => EventSeverity.ToString();

    [VisibleMember("IDS_EVENT_DATETIME")]
    [DataMember(Name = "creationTimeUtc", Order = 3)]
    [JsonConverter(typeof(JsonDateTimeConverter))]
    public DateTime CreationTime { get; set; }

    [DataMember(Name = "provider")]
    public EventProvider? Provider { get; set; }

    /// <summary>
    /// Null when no provider is set.
    /// </summary>
    [DataMember(Name = "providerName")]
    public string? ProviderName => Provider?.Name;

    /// <summary>
    /// Event security
    /// </summary>
    public EventSecurity? Security { get; set; }

    [VisibleMember("IDS_EVENT_EVENTCODE")]
    [DataMember(Name = "eventCode", Order = 1)]
    public string EventCode { get; set; } = string.Empty;

    [VisibleMember("IDS_EVENT_MESSAGE")]
    [DataMember(Name = "message", Order = 4)]
    public string Message { get; set; } = string.Empty;

    [DataMember(Name = "eventId", Order = 5)]
    public string EventId { get; set; } = string.Empty;

    [DataMember(Name = "entityName")]
    public string? EntityName { get; set; } = string.Empty;

    [DataMember(Name = "severityType")]
    public ELogEventSeverity EventSeverity { get; set; }

    [DataMember(Name = "source")]
    public string? EventSource { get; set; } = string.Empty;

    [DataMember(Name = "eventSourceName")]
    public string? EventSourceName { get; set; } = string.Empty;

    [DataMember(Name = "eventType")]
    public EventType EventType { get; set; }

    [DataMember(Name = "type")]
    public string EventObjectType { get; set; } = string.Empty;

    [DataMember(Name = "hostName")]
    public string? HostName = string.Empty;

    [DataMember(Name = "nodeName")]
    public string NodeName { get; set; } = string.Empty;

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; } = string.Empty;

    private void DoEventSourceHandling(IEnumerable<DtoEventParameter> parameters, IEnumerable<DtoEventParameter> validParameters)
    {
        // The start is overwritten with the end date, so both hold the same instant.
        DateStart = DateEnd;

        // The values of valid parameters whose names start with param are joined by single spaces
        // in list order, so disk and 01 give "disk 01"; an empty selection gives an empty name.
        EntityName = string.Join(" ", validParameters
            .Where(p => p.Name.StartsWith("param"))
            .Select(p => p.Value)
            .DefaultIfEmpty(string.Empty)
            .Aggregate((prev, curr) => $"{prev} {curr}")
        );

        var entityTypeInfo = parameters.FirstOrDefault(
            p => p.Name.Equals("entity_type_info")
        )?.Value;

        var typeInfo = parameters.FirstOrDefault(
            p => p.Name.Equals("type_info")
        )?.Value;

        var entityName = parameters.FirstOrDefault(
            p => p.Name.Equals("entity_name")
        )?.Value;

        // When entity_name and entity_type_info are both present, they are appended after a space,
        // so "disk 01" with vol1 and Volume becomes "disk 01 vol1 Volume".
        if (entityName != null && entityTypeInfo != null)
        {
            EntityName += $" {entityName} {entityTypeInfo}";
        }

        // type_info is used only while the joined text is still empty, which the branch above
        // rules out; the result then begins with a space.
        if (entityName != null && typeInfo != null && EntityName == "")
        {
            EntityName += $" {entityName} {typeInfo}";
        }

        // The first parameter with this name wins. A missing one gives an empty source, and the
        // same holds for node name and node id below.
        EventSource = parameters.FirstOrDefault(
            p => p.Name.Equals(EventNamedParametersKeys.EventSourceType)
        )?.Value ?? string.Empty;

        NodeName = parameters.FirstOrDefault(
            (p) => p.Name == EventParametersKeys.NodeName
        )?.Value ?? string.Empty;

        NodeId = parameters.FirstOrDefault(
            (p) => p.Name == EventParametersKeys.NodeId
        )?.Value ?? string.Empty;
    }
}
