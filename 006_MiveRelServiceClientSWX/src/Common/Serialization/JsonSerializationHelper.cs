/*
 * Passes an object to the shared serialization library's ToJsonNew and returns the resulting JSON
 * text.
 */
using LanroLia.Utils.Serialization;

namespace MiveRel.Service.Client.Common.Serialization
{
    public static class JsonSerializationHelper
    {
        public static string ToJsonNew(object value)
        {
            return JsonSerializationExtensions.ToJsonNew(value);
        }
    }
}
