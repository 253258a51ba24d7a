using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The NVMe-oF transport of a target.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum TransportType
{
    [EnumMember(Value = "TCP")] Tcp,
    [EnumMember(Value = "RDMA")] Rdma
}
