using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// Whether an event was raised by the system or by a user action.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum EventType
{
    [EnumMember(Value = "system")] System,
    [EnumMember(Value = "user")] User
}
