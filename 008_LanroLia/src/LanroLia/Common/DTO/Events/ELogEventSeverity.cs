using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Common.DTO.Events
{
    /// <summary>
    /// Severity of a logged event, exchanged by name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ELogEventSeverity
    {
        Information,
        Warning,
        Error
    }
}
