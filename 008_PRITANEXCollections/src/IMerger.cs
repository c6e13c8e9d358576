/*
 * Declares one operation that combines a current value with an addition.
 */
namespace PRITANEX.Collections
{
    public interface IMerger<T>
    {
        T Merge(T current, T addition);
    }
}
