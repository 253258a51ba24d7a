/*
 * Newtonsoft serializes these as the lowercase EnumMember strings rather than as numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

/// <summary>
/// The state of a physical disk.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum PhysicalDiskState
{
    /// <summary>
    /// Unknown is value 0, so a default or unset disk state reads as unknown.
    /// </summary>
    [EnumMember(Value = "unknown")] Unknown,
    [EnumMember(Value = "healthy")] Healthy,
    [EnumMember(Value = "failed")] Failed,
    [EnumMember(Value = "missing")] Missing
}
