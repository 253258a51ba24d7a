/*
 * Newtonsoft writes and reads these as the lowercase EnumMember strings, such as "heartbeat", not
 * as numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// What the appliance uses a network adapter for.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum NetworkAdapterRoleType
{
    /// <summary>
    /// None is value 0, so an unset or default role reads as none.
    /// </summary>
    [EnumMember(Value = "none")] None,
    [EnumMember(Value = "management")] Management,
    [EnumMember(Value = "data")] Data,
    [EnumMember(Value = "synchronization")] Synchronization,
    [EnumMember(Value = "heartbeat")] Heartbeat
}
