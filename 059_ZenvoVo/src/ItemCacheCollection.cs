/*
 * Keeps one lazily created shared instance that maps string keys to item caches. Adding a key that
 * is already present is ignored, and looking up an absent key returns null.
 */
using System.Collections.Generic;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	public class ItemCacheCollection
	{
		static ItemCacheCollection theInstance;

		protected ItemCacheCollection() { }
		Dictionary<string, ItemCache> collection = new Dictionary<string, ItemCache>();

		public static ItemCacheCollection Create()
		{
			if (theInstance == null)
			{
				theInstance = new ItemCacheCollection();
			}

			return theInstance;
		}

		public void Reset()
		{
			collection.Clear();
		}

		public static void Add(string key, ItemCache cache)
		{
			// The first cache stored under a key wins, and later adds with that key are dropped
			// silently.
			if (Create().collection.ContainsKey(key))
				return;

			Create().collection.Add(key, cache);
		}

		public ItemCache Get(string key)
		{
			if (Create().collection.ContainsKey(key))
			{
				return Create().collection[key];
			}

			return null;
		}
	}
}
