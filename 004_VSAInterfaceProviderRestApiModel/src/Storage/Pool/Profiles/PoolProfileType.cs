using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

/// <summary>
/// The purpose a pool profile is tuned for.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum PoolProfileType
{
    [EnumMember(Value = "performance")] Performance,
    [EnumMember(Value = "capacity")] Capacity,
    [EnumMember(Value = "balanced")] Balanced
}
