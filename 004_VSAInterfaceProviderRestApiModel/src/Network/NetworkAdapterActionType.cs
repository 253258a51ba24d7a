using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// An action a client may take on a network adapter.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum NetworkAdapterActionType
{
    [EnumMember(Value = "edit")] Edit
}
