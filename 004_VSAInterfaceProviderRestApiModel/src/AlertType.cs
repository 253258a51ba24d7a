using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// The kind of entity an alert concerns.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum AlertType
{
    [EnumMember(Value = "appliance")] Appliance,
    [EnumMember(Value = "storage")] Storage,
    [EnumMember(Value = "network")] Network
}
