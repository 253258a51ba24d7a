/*
 * JSON uses the EnumMember strings, such as "raid10", so renaming a C# member leaves the wire
 * format unchanged.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The layout of a storage pool.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum PoolType
{
    /// <summary>
    /// Flat is value 0 and so the default of an unset pool type.
    /// </summary>
    [EnumMember(Value = "flat")] Flat,
    [EnumMember(Value = "stripe")] Stripe,
    [EnumMember(Value = "mirror")] Mirror,
    [EnumMember(Value = "raid5")] Raid5,
    [EnumMember(Value = "raid6")] Raid6,
    [EnumMember(Value = "raid10")] Raid10
}
