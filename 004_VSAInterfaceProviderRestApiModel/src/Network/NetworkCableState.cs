using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// Whether a cable is plugged into the adapter.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum NetworkCableState
{
    [EnumMember(Value = "unknown")] Unknown,
    [EnumMember(Value = "connected")] Connected,
    [EnumMember(Value = "disconnected")] Disconnected
}
