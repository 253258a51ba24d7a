using System.Collections.Generic;

namespace MiveRel.Service.Client.Common
{
    public static class CollectionHelper
    {
        /// <summary>
        /// The items joined by the separator; empty for no collection.
        /// </summary>
        public static string IEnumerableToString<T>(IEnumerable<T> items, string separator)
        {
            return items == null ? string.Empty : string.Join(separator, items);
        }
    }
}
