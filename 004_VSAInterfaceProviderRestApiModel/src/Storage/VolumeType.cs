using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The file system or layout of a storage volume.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum VolumeType
{
    [EnumMember(Value = "unknown")] Unknown,
    [EnumMember(Value = "xfs")] Xfs,
    [EnumMember(Value = "ext4")] Ext4,
    [EnumMember(Value = "lvol")] Lvol
}
