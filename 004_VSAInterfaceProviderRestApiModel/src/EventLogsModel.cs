/*
 * Presents an event as a log row and reads every value live from the wrapped EventModel, so later
 * changes to that model show up when the row is written. The attached converter writes only
 * DataMember properties, so EventCode and Security can be used in code but are absent from the
 * JSON. DateStart and DateEnd are properties here that both give the event's creation time, so
 * unlike the event model's fields they are written, as UTC text.
 */
using System;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using LanroLia.Common.DTO.Events;
using LanroLia.Utils.JsonConverters;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using Newtonsoft.Json;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[ElementKey]
[DataContract(Name = "EventLogs")]
[JsonConverter(typeof(CustomPropertyConverter))]
public class EventLogsModel : ModelObject
{
    private readonly EventModel _eventModel;

    [VisibleMember("IDS_EVENT_SEVERITY")]
    [DataMember(Name = "severity", Order = 0)]
    public string Severity => _eventModel.Severity;

    [VisibleMember("IDS_EVENT_SOURCE")]
    [DataMember(Name = "source", Order = 1)]
    public string? EventSource
    {
        get
        {
            // A null or empty source becomes an empty string.
            if (!string.IsNullOrEmpty(_eventModel.EventSource))
            {
                return _eventModel.EventSource;
            }

            return "";
        }
    }

    [DataMember(Name = "creationTimeUtc", Order = 2)]
    [VisibleMember("IDS_EVENT_DATETIME")]
    [JsonConverter(typeof(JsonDateTimeConverter))]
    public DateTime CreationTime => _eventModel.CreationTime;

    [VisibleMember("IDS_EVENT_MESSAGE")]
    [DataMember(Name = "message", Order = 4)]
    public string Message => _eventModel.Message;

    [VisibleMember("IDS_EVENT_RECORDID", IsVisible = false)]
    [DataMember(Name = "recordId", Order = 5)]
    public long RecordId => _eventModel.RecordId;

    /// <summary>
    /// Empty when the event has no provider.
    /// </summary>
    [VisibleMember("IDS_EVENT_PROVIDERNAME")]
    [DataMember(Name = "providerName", Order = 6)]
    public string Provider => _eventModel.Provider?.Name ?? string.Empty;

    [VisibleMember("IDS_EVENT_ENTITY_NAME")]
    [DataMember(Name = "entityName", Order = 7)]
    public string? EntityName
    {
        get
        {
            // A null or empty entity name is replaced by the fixed text "not implemented".
            if (!string.IsNullOrEmpty(_eventModel.EntityName))
            {
                return _eventModel.EntityName;
            }
            return "not implemented";
        }
    }

    [DataMember(Name = "eventId", Order = 11)]
    public string EventId => _eventModel.EventId;

    public string EventCode => _eventModel.EventCode;

    public string Security => _eventModel.Security?.CallerName ?? string.Empty;

    [DataMember(Name = "type")]
    public string EventObjectType => _eventModel.EventObjectType;

    [DataMember(Name = "severityType")]
    public ELogEventSeverity SeverityType => _eventModel.EventSeverity;

    [DataMember(Name = "dateStart")]
    [JsonConverter(typeof(JsonDateTimeConverter))]
    public DateTime DateStart => _eventModel.CreationTime;

    [DataMember(Name = "dateEnd")]
    [JsonConverter(typeof(JsonDateTimeConverter))]
    public DateTime DateEnd => _eventModel.CreationTime;

    [DataMember(Name = "hostName")]
    public string? HostName => _eventModel.HostName;

    [DataMember(Name = "eventSourceName")]
    public string? EventSourceName => _eventModel.EventSourceName;

    [DataMember(Name = "eventType")]
    public EventType EventType => _eventModel.EventType;


    public EventLogsModel(EventModel eventModel) : base(eventModel.Id)
    {
        _eventModel = eventModel;
    }
}
