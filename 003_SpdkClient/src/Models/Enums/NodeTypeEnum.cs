/*
 * Single node type, which StringEnumConverter writes as the string "SYNC_REPLICA" instead of the
 * number 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Spdk.Client.Models.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum NodeTypeEnum
    {
        [EnumMember(Value = "SYNC_REPLICA")]
        SYNC_REPLICA
    }
}
