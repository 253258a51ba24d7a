using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The kind of licence installed on a node.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum GeneralLicenseType
{
    [EnumMember(Value = "none")] None,
    [EnumMember(Value = "trial")] Trial,
    [EnumMember(Value = "commercial")] Commercial
}
