using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The use of a synchronization interface.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum SyncInterfaceType
{
    [EnumMember(Value = "synchronization")] Synchronization,
    [EnumMember(Value = "heartbeat")] Heartbeat
}
