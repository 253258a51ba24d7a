using Newtonsoft.Json;

namespace LanroLia.Utils.Serialization
{
    /// <summary>
    /// Newtonsoft round trips; DataContract/DataMember names are honoured by Newtonsoft itself.
    /// </summary>
    public static class JsonSerializationExtensions
    {
        public static string ToJsonNew(this object value)
        {
            return JsonConvert.SerializeObject(value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }

        public static T FromJsonNew<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
