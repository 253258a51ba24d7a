/*
 * A reduced event row over the wrapped EventModel. Severity, creation time, record id, message and
 * provider name are read live from the model, while source and type are always empty and entity
 * name is always the fixed text "not implemented". Unlike the full log row, it leaves the model's
 * dates untouched and writes no date span.
 */
using System;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using LanroLia.Utils.JsonConverters;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using Newtonsoft.Json;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[ElementKey]
[DataContract(Name = "EventLogsMainInfo")]
[JsonConverter(typeof(CustomPropertyConverter))]
public class EventLogsMainInfo : ModelObject
{
    private readonly EventModel _eventModel;

    [VisibleMember("IDS_EVENT_SEVERITY")]
    [DataMember(Name = "severity", Order = 0)]
    public string Severity => _eventModel.Severity;

    [VisibleMember("IDS_EVENT_SOURCE")]
    [DataMember(Name = "source", Order = 1)]
    public string EventSource => "";

    [DataMember(Name = "creationTimeUtc", Order = 3)]
    [VisibleMember("IDS_EVENT_DATETIME")]
    [JsonConverter(typeof(JsonDateTimeConverter))]
    public DateTime CreationTime => _eventModel.CreationTime;

    [VisibleMember("IDS_EVENT_RECORDID", IsVisible = false)]
    [DataMember(Name = "recordId", Order = 4)]
    public long RecordId => _eventModel.RecordId;

    [VisibleMember("IDS_EVENT_MESSAGE")]
    [DataMember(Name = "message", Order = 5)]
    public string Message => _eventModel.Message;

    [VisibleMember("IDS_EVENT_PROVIDERNAME")]
    [DataMember(Name = "providerName", Order = 6)]
    public string Provider => _eventModel.Provider?.Name ?? string.Empty;

    [VisibleMember("IDS_EVENT_ENTITY_NAME")]
    [DataMember(Name = "entityName", Order = 7)]
    public string EntityName => "not implemented";

    [DataMember(Name = "type")]
    public string EventObjectType => "";


    /// <summary>
    /// The wrapped model is kept by reference and is not changed here.
    /// </summary>
    public EventLogsMainInfo(EventModel eventModel) : base(eventModel.Id)
    {
        _eventModel = eventModel;
    }
}
