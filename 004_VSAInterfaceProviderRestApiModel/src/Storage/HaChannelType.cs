using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The use of an HA communication channel.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum HaChannelType
{
    [EnumMember(Value = "synchronization")] Synchronization,
    [EnumMember(Value = "heartbeat")] Heartbeat
}
