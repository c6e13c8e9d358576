using System.Collections.Generic;
using System.Linq;

namespace Planner
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Avoid empty collection/array null reference exception. 
        /// </summary>
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> collection)
        {
            return collection ?? Enumerable.Empty<T>();
        }
    }
}
