/*
 * Reads a key, an optional parent key and from and to dates from each value.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
	public interface IHistoryTreeValueProvider<K, V> where K : struct
	{
		K GetKey(V value);

		Nullable<K> GetParent(V value);

		DateTime GetFromDate(V value);

		DateTime GetToDate(V value);
	}
}
