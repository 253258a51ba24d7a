using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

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
