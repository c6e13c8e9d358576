using System.Collections.Generic;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Compares sets of account ids. Equals only checks that every element of x is in y, so order
    /// and duplicates are ignored.
    /// </summary>
    public class TimeAccountSetComparer : IEqualityComparer<IEnumerable<int>>
    {
        #region IEqualityComparer<IEnumerable<int>> Members

        public bool Equals( IEnumerable<int> x, IEnumerable<int> y )
        {
            return x.All(i => y.Any(j => i == j));
        }

        /// <summary>
        /// The XOR of the ids does not depend on order, so sets with the same ids in a different
        /// order hash the same; an id that appears twice cancels out.
        /// </summary>
        public int GetHashCode( IEnumerable<int> obj )
        {
            var v = 0;
            foreach( var i in obj )
                v ^= i;
            return v;
        }

        #endregion
    }
}
