/*
 * Records who caused an event, by caller id and caller name, written under snake-case data-member
 * names rather than the camel case used elsewhere.
 */
using System;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[DataContract(Name = "EventSecurity")]
public class EventSecurity
{
    [VisibleMember("IDS_EVENT_CALLERID")]
    [DataMember(Name = "caller_id")]
    public String CallerId { get; set; }

    [VisibleMember("IDS_EVENT_CALLERNAME")]
    [DataMember(Name = "caller_name")]
    public String CallerName { get; set; }

    public EventSecurity(string callerId, string callerName)
    {
        CallerId = callerId;
        CallerName = callerName;
    }
}
