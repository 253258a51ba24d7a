/*
 * JSON uses the EnumMember strings, which keep their case: "HDD", "SSD", "NVMe".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

/// <summary>
/// The media of a physical disk.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum MediaType
{
    /// <summary>
    /// Unknown is value 0, the default of an unset field.
    /// </summary>
    [EnumMember(Value = "unknown")] Unknown,
    [EnumMember(Value = "HDD")] Hdd,
    [EnumMember(Value = "SSD")] Ssd,
    [EnumMember(Value = "NVMe")] Nvme
}
