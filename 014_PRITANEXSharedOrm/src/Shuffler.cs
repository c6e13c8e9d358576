using System;
using System.Collections;
using System.Collections.Generic;

namespace PRITANEX.Shared.Orm
{
	/// <summary>
	/// Yields the items of the wrapped sequence in a new random order on every enumeration; the
	/// wrapped sequence is copied first and never reordered.
	/// </summary>
	class Shuffler<T> : IEnumerable<T>
	{
		/// <summary>
		/// One generator per thread, because Random is not thread-safe. It is created lazily on
		/// the thread that builds or enumerates the shuffler.
		/// </summary>
		[ThreadStatic]
		static Random random;

		IEnumerable<T> baseEnumerable;

		public Shuffler(IEnumerable<T> baseEnumerable)
		{
			this.baseEnumerable = baseEnumerable;
			if (random == null) random = new Random();
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Copying lets repeated enumerations give different orders and keeps the source
			// unchanged. An empty or single-item source comes back as it is.
			if (random == null) random = new Random();
			var items = new List<T>(this.baseEnumerable);
			for (int i = items.Count - 1; i > 0; i--)
			{
				// Picks j in 0..i inclusive so that every permutation is equally likely; using
				// Next(i) would never leave an item in place.
				int j = random.Next(i + 1);
				T tmp = items[j];
				items[j] = items[i];
				items[i] = tmp;
			}
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}




	}

}
