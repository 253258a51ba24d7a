using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.InterfaceProvider.Models.Storage;

/// <summary>
/// How an HA volume decides which node stays active.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum FailoverStrategyType
{
    [EnumMember(Value = "heartbeat")] Heartbeat,
    [EnumMember(Value = "nodeMajority")] NodeMajority
}
