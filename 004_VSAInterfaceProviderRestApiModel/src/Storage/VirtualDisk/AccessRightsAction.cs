using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// Grants or revokes an initiator's access.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum AccessRightsAction
{
    [EnumMember(Value = "grant")] Grant,
    [EnumMember(Value = "revoke")] Revoke
}
