using System;
using System.Collections.Generic;

namespace PRITANEX.Collections
{
	/// <summary>
	/// Equality comparer built from an equality function and a hash function.
	/// </summary>
	public class DelegateEqualityComparer<T> : IEqualityComparer<T>
	{
		private readonly Func<T, T, bool> equals;
		private readonly Func<T, int> hash;

		public DelegateEqualityComparer(Func<T, T, bool> equals, Func<T, int> hash)
		{
			this.equals = equals;
			this.hash = hash;
		}

		public bool Equals(T x, T y)
		{
			return equals(x, y);
		}

		public int GetHashCode(T obj)
		{
			return hash(obj);
		}
	}
}
