using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// Whether a pool is a general or an inventory pool.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum StorageType
{
    [EnumMember(Value = "general")] General,
    [EnumMember(Value = "inventory")] Inventory
}
