using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.InterfaceProvider.Models.Storage;

/// <summary>
/// The role of a node in a virtual volume: a data node holds a copy on a volume, a witness holds none.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum EditStorageNodeType
{
    [EnumMember(Value = "swDataNode")] MiveRelDataNode,
    [EnumMember(Value = "swWitness")] MiveRelWitness
}
