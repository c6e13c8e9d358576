/*
 * Extends key equality comparison with an integer overlap comparison of two keys.
 */
using System.Collections.Generic;

namespace PRITANEX.Collections
{
    public interface IOverlappingEqualityComparer<K> : IEqualityComparer<K>
    {
        int CompareOverlap(K a, K b);
    }

}
