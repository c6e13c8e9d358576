using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif {
	/// <summary>
	/// Provides an entity cache per entity handler type.
	/// </summary>
	public class EntityCache {

		/// <summary>
		/// Dictionaries are not thread-safe, so an instance must not be shared between threads
		/// without locking.
		/// </summary>
		Dictionary<System.Type, object> caches = new Dictionary<System.Type, object>();

		/// <summary>
		/// Retrieves the entity cache for the entity handler type,
		/// or creates it if missing.
		/// </summary>
		public IDictionary<string, E> GetCache<E>(System.Type entityHandler) {
			object o;
			if (!caches.TryGetValue(entityHandler, out o)) {
				caches[entityHandler] = (o = new Dictionary<string, E>());
			}
			return (IDictionary<string, E>)o;
		}
	}

	/// <summary>
	/// Lazily initialized dictionary.
	/// </summary>
	public struct Cache<K, E> {
		private Dictionary<K, E> cache;

		/// <summary>
		/// Tries to return the value of the entry if one exists.
		/// </summary>
		public bool TryGetValue(K key, out E value) {
			if (cache == null) {
				value = default(E);
				return false;
			}
			return cache.TryGetValue(key, out value);
		}

		/// <summary>
		/// Sets the value of a spot in the dictionary, lazily if unintialized.
		/// </summary>
		public void SetValue(K key, E value) {
			if (cache == null) {
				cache = new Dictionary<K, E>();
			}
			cache[key] = value;
		}
	}
}
