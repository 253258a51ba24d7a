using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// Link state of a network adapter.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum NetworkAdapterStatus
{
    [EnumMember(Value = "unknown")] Unknown,
    [EnumMember(Value = "up")] Up,
    [EnumMember(Value = "down")] Down
}
