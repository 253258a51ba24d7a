using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Utils
{
    public static class StringUtil
    {
        /// <summary>
        /// Joins the values that are not null or empty with the separator.
        /// </summary>
        public static string JoinFilter(string separator, IEnumerable<string> values)
        {
            return string.Join(separator, values.Where(value => !string.IsNullOrEmpty(value)));
        }
    }
}
