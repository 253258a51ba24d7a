/*
 * Newtonsoft serializes these as the lowercase EnumMember strings, such as "offline".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The state of a storage volume.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum VolumeState
{
    /// <summary>
    /// Unknown is value 0, so an unset volume state reads as unknown.
    /// </summary>
    [EnumMember(Value = "unknown")] Unknown,
    [EnumMember(Value = "online")] Online,
    [EnumMember(Value = "offline")] Offline,
    [EnumMember(Value = "degraded")] Degraded
}
