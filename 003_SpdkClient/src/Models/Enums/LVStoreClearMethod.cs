/*
 * Clear methods without EnumMember values, so StringEnumConverter writes the member names, such as
 * "WriteZeroes".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Spdk.Client.Models.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LVStoreClearMethod
    {
        None,
        Unmap,
        WriteZeroes
    }
}
