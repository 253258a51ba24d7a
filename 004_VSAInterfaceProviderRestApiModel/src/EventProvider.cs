/*
 * Names an event's provider by id and display name; the constructor requires an id, but the name
 * may be null.
 */
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[DataContract(Name = "EventProvider")]
public class EventProvider
{
    [VisibleMember("IDS_EVENT_PROVIDERNAME")]
    [DataMember(Name = "name")]
    public string? Name { get; set; }

    [VisibleMember("IDS_EVENT_PROVIDERID")]
    [DataMember(Name = "id")]
    public string? Id { get; set; }

    public EventProvider(string id, string? name)
    {
        Id = id;
        Name = name;
    }
}
