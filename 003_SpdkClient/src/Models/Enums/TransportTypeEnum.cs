/*
 * Transport protocols for transports and listeners, written as the uppercase strings "TCP" and
 * "RDMA".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Spdk.Client.Models.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TransportTypeEnum
    {
        [EnumMember(Value = "TCP")]
        TCP,

        [EnumMember(Value = "RDMA")]
        RDMA
    }
}
