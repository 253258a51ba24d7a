using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Services;

/// <summary>
/// The state a system service is asked to take.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum SystemServiceStateEnum
{
    [EnumMember(Value = "start")] Start,
    [EnumMember(Value = "stop")] Stop,
    [EnumMember(Value = "restart")] Restart
}
