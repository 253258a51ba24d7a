/*
 * Converts dates to and from one fixed UTC text form for Newtonsoft. Writing normalizes the value
 * to UTC first. Reading accepts a null, a token that Newtonsoft already parsed as a date, or a
 * plain string, and returns every date in UTC.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace LanroLia.Utils.JsonConverters
{
    /// <summary>
    /// Writes DateTime and DateTime? as UTC text with milliseconds (yyyy-MM-ddTHH:mm:ss.fffZ) and
    /// reads such text back as a UTC DateTime; null stays null.
    /// </summary>
    public class JsonDateTimeConverter : JsonConverter
    {
        private const string Format = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // A local time is shifted before formatting; for example, 14:30 local at UTC+2 is
            // written as 12:30:00.000Z. ToUniversalTime treats an Unspecified kind as local.
            writer.WriteValue(((DateTime)value).ToUniversalTime().ToString(Format, CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;
                case JsonToken.Date:
                    return ((DateTime)reader.Value).ToUniversalTime();
                case JsonToken.String:
                    // Text without an offset is taken as UTC rather than local time.
                    return DateTime.Parse((string)reader.Value, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a date.");
            }
        }
    }
}
