/*
 * Extends equality comparison with a lookup of an item's dependencies.
 */
using System.Collections.Generic;

namespace PRITANEX.Collections
{
    public interface IDependencyComparer<T> : IEqualityComparer<T>
    {
        IEnumerable<T> GetDependencies(T item);
    }
}
