using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

/// <summary>
/// How a new pool clears its disks.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum ClearMethod
{
    [EnumMember(Value = "none")] None,
    [EnumMember(Value = "unmap")] Unmap,
    [EnumMember(Value = "writeZeroes")] WriteZeroes
}
