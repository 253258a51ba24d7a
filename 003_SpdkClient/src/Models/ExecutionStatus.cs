/*
 * Outcome of an operation, read and written as "Completed" or "Failed" instead of the numbers 0
 * and 1.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Spdk.Client.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ExecutionStatus
    {
        [EnumMember(Value = "Completed")]
        Completed,

        [EnumMember(Value = "Failed")]
        Failed
    }
}
