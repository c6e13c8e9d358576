using System.Collections.Generic;

namespace PRITANEX.Collections
{
	/// <summary>
	/// An ordered list of key/value pairs that allows repeated keys.
	/// </summary>
	public class KeyValuePairList<K, V> : List<KeyValuePair<K, V>>
	{
		public void Add(K key, V value)
		{
			Add(new KeyValuePair<K, V>(key, value));
		}
	}
}
