using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Actions;

/// <summary>
/// An action a client may take on a storage pool.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum PoolState
{
    [EnumMember(Value = "rebuild")] Rebuild
}
