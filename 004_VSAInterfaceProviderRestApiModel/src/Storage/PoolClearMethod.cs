using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// How a pool clears its space when it is created.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum PoolClearMethod
{
    [EnumMember(Value = "none")] None,
    [EnumMember(Value = "unmap")] Unmap,
    [EnumMember(Value = "writeZeroes")] WriteZeroes
}
