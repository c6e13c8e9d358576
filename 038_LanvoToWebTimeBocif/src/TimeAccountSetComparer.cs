using System.Collections.Generic;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Compares sets of account ids. Equals checks that every element of x is in y and every
    /// element of y is in x, so order and duplicates are ignored.
    /// </summary>
    public class TimeAccountSetComparer : IEqualityComparer<IEnumerable<int>>
    {
        #region IEqualityComparer<IEnumerable<int>> Members

        public bool Equals( IEnumerable<int> x, IEnumerable<int> y )
        {
            return x.All(i => y.Any(j => i == j)) && y.All(i => x.Any(j => i == j));
        }

        /// <summary>
        /// The XOR of the distinct ids does not depend on order, so sets with the same ids in a different
        /// order hash the same; each distinct id counts once, so duplicates are ignored.
        /// </summary>
        public int GetHashCode( IEnumerable<int> obj )
        {
            var v = 0;
            foreach( var i in new HashSet<int>( obj ) )
                v ^= i;
            return v;
        }

        #endregion
    }
}
