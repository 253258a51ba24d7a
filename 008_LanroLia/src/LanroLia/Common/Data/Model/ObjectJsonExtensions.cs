using LanroLia.Utils.Serialization;

namespace LanroLia.Common.Data.Model
{
    /// <summary>
    /// ToJsonNew for the files that import this namespace rather than LanroLia.Utils.Serialization.
    /// </summary>
    public static class ObjectJsonExtensions
    {
        public static string ToJsonNew(this object value)
        {
            return JsonSerializationExtensions.ToJsonNew(value);
        }
    }
}
