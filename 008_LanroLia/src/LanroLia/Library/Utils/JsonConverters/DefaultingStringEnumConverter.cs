using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Library.Utils.JsonConverters
{
    /// <summary>
    /// A string enum converter that reads a value the enum does not know as the default given in the attribute.
    /// </summary>
    public class DefaultingStringEnumConverter : StringEnumConverter
    {
        private readonly object _defaultValue;

        public DefaultingStringEnumConverter(object defaultValue)
        {
            _defaultValue = defaultValue;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                return _defaultValue;
            }
        }
    }
}
