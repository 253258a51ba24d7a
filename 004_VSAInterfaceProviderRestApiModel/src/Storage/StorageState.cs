/*
 * Newtonsoft writes and reads these as the lowercase EnumMember strings, such as "degraded",
 * rather than as numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The state of a storage pool.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum StorageState
{
    /// <summary>
    /// Unknown is value 0, so default(StorageState) and an unset field both read as unknown.
    /// </summary>
    [EnumMember(Value = "unknown")] Unknown,
    [EnumMember(Value = "healthy")] Healthy,
    [EnumMember(Value = "building")] Building,
    [EnumMember(Value = "degraded")] Degraded,
    [EnumMember(Value = "critical")] Critical,
    [EnumMember(Value = "broken")] Broken
}
