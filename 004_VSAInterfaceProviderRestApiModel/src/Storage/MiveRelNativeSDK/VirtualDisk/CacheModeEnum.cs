using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.MiveRelNativeSDK.VirtualDisk;

/// <summary>
/// The cache mode of a virtual disk.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum CacheModeEnum
{
    [EnumMember(Value = "none")] None,
    [EnumMember(Value = "writeThrough")] WriteThrough,
    [EnumMember(Value = "writeBack")] WriteBack
}
