/*
 * Asymmetric namespace access states for listeners, written through EnumMember values as lowercase
 * strings such as "non_optimized".
 */
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Spdk.Client.Models.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AnaStateType
    {
        [EnumMember(Value = "optimized")]
        Optimized,

        [EnumMember(Value = "non_optimized")]
        NonOptimized,

        [EnumMember(Value = "inaccessible")]
        Inaccessible
    }
}
