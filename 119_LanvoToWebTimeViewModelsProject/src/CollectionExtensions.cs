/*
 * Lets callers enumerate a possibly null sequence by substituting an empty one for null.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public static class CollectionExtensions
    {
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> collection)
        {
            return collection ?? Enumerable.Empty<T>();
        }
    }
}
