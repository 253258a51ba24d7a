/*
 * Writes an object as JSON from its public properties that carry a DataMember attribute, picking a
 * writer by property type: string key-value pairs, string dictionaries, DateTime values, and
 * everything else. Reading is switched off, so deserialization goes through the serializer's
 * normal path. Each property's data-member name becomes its JSON name.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VSA.InterfaceProvider.Rest.Api.Models;

public class CustomPropertyConverter : JsonConverter
{
    /// <summary>
    /// Accepts every type, so the converter acts wherever it is attached, for example by a
    /// JsonConverter attribute on a class.
    /// </summary>
    public override bool CanConvert(Type objectType)
    {
        return true;
    }

    /// <summary>
    /// With CanRead false the serializer never calls ReadJson.
    /// </summary>
    public override bool CanRead => false;

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value == null)
        {
            serializer.Serialize(writer, null);
            return;
        }

        // Only public properties are scanned, so public fields marked DataMember are not written.
        // DataMember Order values are not applied, and property-level JsonConverter attributes are
        // not consulted.
        var properties = value.GetType()
            .GetProperties()
            .Where(p => p.GetCustomAttributes(typeof(DataMemberAttribute), true).Any());

        writer.WriteStartObject();
        foreach (var property in properties)
        {
            // Types are matched exactly, so a DateTime? property is not treated as DateTime here
            // and goes to WriteOther.
            if (property.PropertyType == typeof(System.Collections.Generic.KeyValuePair<string, string>))
            {
                WriteKeyValuePairType(property, writer, value, serializer);
            }
            else if (property.PropertyType == typeof(System.Collections.Generic.Dictionary<string, string>))
            {
                WriteDictionaryType(property, writer, value, serializer);
            }
            else if (property.PropertyType == typeof(DateTime))
            {
                WriteDateTime(property, writer, value, serializer);
            }
            else
            {
                WriteOther(property, writer, value, serializer);
            }
        }

        writer.WriteEndObject();
    }

    private void WriteKeyValuePairType(System.Reflection.PropertyInfo property, Newtonsoft.Json.JsonWriter writer, object? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        var val = property.GetValue(value);
        if (val == null)
        {
            serializer.Serialize(writer, null);
            return;
        }

        var keyValue = (System.Collections.Generic.KeyValuePair<string, string>)val;
        var memberAttribute = (DataMemberAttribute)property.GetCustomAttributes(typeof(DataMemberAttribute), true).First();

        // A named member writes the whole pair under that name, which Newtonsoft renders as an
        // object with Key and Value. An unnamed member uses the pair's own key as the JSON name
        // and its value as the content.
        if (!string.IsNullOrEmpty(memberAttribute.Name))
        {
            writer.WritePropertyName(memberAttribute.Name);
            serializer.Serialize(writer, keyValue);
        }
        else
        {
            writer.WritePropertyName(keyValue.Key);
            serializer.Serialize(writer, keyValue.Value);
        }
    }

    private void WriteDictionaryType(System.Reflection.PropertyInfo property, Newtonsoft.Json.JsonWriter writer,
        object? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        var dataMemberName = ((DataMemberAttribute)property.GetCustomAttributes(typeof(DataMemberAttribute), true).First()).Name;
        var hasName = !string.IsNullOrEmpty(dataMemberName);

        var val = property.GetValue(value);
        if (val == null)
        {
            writer.WritePropertyName(hasName ? dataMemberName : property.Name);
            serializer.Serialize(writer, null);
            return;
        }

        var dict = (System.Collections.Generic.Dictionary<string, string>)val;

        // The dictionary is written as a JSON object of its entries, under its data-member name or,
        // without one, its property name.
        if (hasName)
        {
            writer.WritePropertyName(dataMemberName ?? string.Empty);
            serializer.Serialize(writer, dict);
        }
        else
        {
            writer.WritePropertyName(property.Name);
            writer.WriteStartObject();

            foreach (var t in dict)
            {
                writer.WritePropertyName(t.Key);
                serializer.Serialize(writer, t.Value);
            }

            writer.WriteEnd();
        }
    }

    private void WriteDateTime(System.Reflection.PropertyInfo property, Newtonsoft.Json.JsonWriter writer,
        object? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        var dataMemberName = ((DataMemberAttribute)property.GetCustomAttributes(typeof(DataMemberAttribute), true).First()).Name;

        if (value == null)
        {
            serializer.Serialize(writer, null);
            return;
        }

        var val = property.GetValue(value);
        if (val == null)
        {
            serializer.Serialize(writer, null);
            return;
        }

        // ToUniversalTime leaves a Utc value unchanged but converts Local and Unspecified values
        // from the server's local time zone.
        var dateTime = ((DateTime)val).ToUniversalTime();
        writer.WritePropertyName(string.IsNullOrEmpty(dataMemberName) ? property.Name : dataMemberName);
        // Each part is zero-padded to a fixed width, so hour 7, minute 3, second 9 and millisecond
        // 5 give 07:03:09.005 followed by Z. Ticks below a millisecond are dropped.
        var utcTimestamp = $"{dateTime.Year:0000}-{dateTime.Month:00}-{dateTime.Day:00}T{dateTime.Hour:00}:{dateTime.Minute:00}:{dateTime.Second:00}.{dateTime.Millisecond:000}Z";

        serializer.Serialize(writer, utcTimestamp);
    }

    private void WriteOther(System.Reflection.PropertyInfo property, Newtonsoft.Json.JsonWriter writer,
        object value, Newtonsoft.Json.JsonSerializer serializer)
    {
        var dataMemberName =
            ((DataMemberAttribute)property.GetCustomAttributes(typeof(DataMemberAttribute), true).First()).Name;
        // An empty or missing data-member name falls back to the CLR property name.
        if (string.IsNullOrEmpty(dataMemberName))
        {
            dataMemberName = property.Name;
        }

        writer.WritePropertyName(dataMemberName);
        serializer.Serialize(writer, property.GetValue(value, null));
    }
}
