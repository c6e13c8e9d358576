/*
 * Extension methods over sequences, arrays and dictionaries that mostly stand alone: many
 * reimplement common LINQ-style operators, others convert sequences to lists, stacks or
 * dictionaries, read values by key from IListDictionary, IDictionary and Tree with a fallback on a
 * miss, and compute minima, maxima and sums. Methods written with yield return are lazy and read
 * the source only when the result is enumerated. The Dictionary-based Distinct and Union, the
 * sorts, the list conversions and the aggregates read it at once. The predicate form of First goes
 * through this class's Where, and JoinString without a separator calls the form that takes one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRITANEX.Shared.Orm;

namespace PRITANEX.Collections
{
	[DebuggerNonUserCode()]
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Builds a new array one element longer, with item last; the input array keeps its length
		/// and contents, so callers must use the return value.
		/// </summary>
		public static T[] Add<T>(this T[] array, T item)
		{
			return new List<T>(array)
			{
				item
			}.ToArray();
		}

		public static IEnumerable<T> AsEnumerable<T>(this T item)
		{
			return new T[] { item };
		}

		/// <summary>
		/// When items is already a List&lt;T&gt;, the same instance is returned, so adding to or
		/// removing from the result also changes the caller's list.
		/// </summary>
		public static List<T> ToList<T>(this IEnumerable<T> items, LinqFirst linqFirst = null)
		{
			if (items is List<T>)
				return (List<T>)items;
			return new List<T>(items);
		}

		/// <summary>
		/// An empty sequence gives null, not an empty list; the first MoveNext tests for emptiness
		/// before any list is allocated. As with ToList, a List&lt;T&gt; input is returned as the
		/// same instance, even when it is empty.
		/// </summary>
		public static List<T> ToListOrNull<T>(this IEnumerable<T> items)
		{
			if (items == null)
				return null;
			if (items is List<T>)
				return (List<T>)items;
			var enumerator = items.GetEnumerator();
			if (!enumerator.MoveNext())
				return null;
			var list = new List<T>();
			do
			{
				list.Add(enumerator.Current);
			} while (enumerator.MoveNext());

			return list;
		}

		/// <summary>
		/// Same steps as ToListOrNull, but a null or empty input gives a new list of capacity zero,
		/// so the caller can always enumerate the result.
		/// </summary>
		public static List<T> ToListOrEmpty<T>(this IEnumerable<T> items)
		{
			if (items == null)
				return new List<T>(0);
			if (items is List<T>)
				return (List<T>)items;
			var enumerator = items.GetEnumerator();
			if (!enumerator.MoveNext())
				return new List<T>(0);
			var list = new List<T>();
			do
			{
				list.Add(enumerator.Current);
			} while (enumerator.MoveNext());

			return list;
		}


		/// <summary>
		/// A Stack built from a sequence pushes items in order, so the last item of the sequence is
		/// popped first.
		/// </summary>
		public static Stack<T> ToStack<T>(this IEnumerable<T> items)
		{
			if (items == null)
				throw new ArgumentNullException("items");

			return new Stack<T>(items);
		}

		/// <summary>
		/// A null dictionary, a missing key or a null stored list all end the call without invoking
		/// the action.
		/// </summary>
		public static void ForEachValue<K, V>(this IListDictionary<K, V> dictionary, K key, Action<V> action)
		{
			if (dictionary == null)
				return;

			List<V> list;
			dictionary.TryGetValue(key, out list);

			if (list == null)
				return;

			foreach (var item in list)
			{
				action(item);
			}
		}

		/// <summary>
		/// With includeNull set, the action still runs when the key is missing and receives a null
		/// list; without it, only a found list is passed.
		/// </summary>
		public static void ValueOrNull<K, V>(this IListDictionary<K, V> dictionary, K key, Action<List<V>> action, bool includeNull)
		{
			if (dictionary == null)
				return;

			List<V> list;
			dictionary.TryGetValue(key, out list);

			if (list != null || includeNull)
				action(list);
		}

		/// <summary>
		/// Returns a new array copied from the stored list, so changing the array does not change
		/// the dictionary. A null dictionary gives null, and a missing key gives an empty array.
		/// </summary>
		public static V[] GetArrayOrEmpty<K, V>(this IListDictionary<K, V> dictionary, K key)
		{
			if (dictionary == null)
				return null;

			List<V> list = null;
			if (dictionary.TryGetValue(key, out list))
				return list.ToArray();
			else
				return new V[0];
		}
		/// <summary>
		/// Unlike GetArrayOrEmpty, a found key returns the stored List itself, so a caller casting
		/// it back to a list and editing it changes the dictionary's contents.
		/// </summary>
		public static IEnumerable<V> GetEnumerableOrEmpty<K, V>(this IListDictionary<K, V> dictionary, K key)
		{
			if (dictionary == null)
				return null;

			List<V> list = null;
			if (dictionary.TryGetValue(key, out list))
				return list;
			else
				return new V[0];
		}

		public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> list, Func<TSource, TResult> selector, LinqFirst linqFirst = null)
		{
			foreach (var item in list)
				yield return selector(item);
		}

		public static IEnumerable<TResult> SelectMany<TSource, TResult>(this IEnumerable<TSource> list, Func<TSource, IEnumerable<TResult>> selector, LinqFirst linqFirst = null)
		{
			foreach (var item in list)
				foreach (var result in selector(item))
					yield return result;
		}

		public static IEnumerable<T> Where<T>(this IEnumerable<T> list, Func<T, bool> predicate, LinqFirst linqFirst = null)
		{
			foreach (var item in list)
				if (predicate(item))
					yield return item;
		}

		public static IEnumerable<T> Append<T>(this IEnumerable<T> list, IEnumerable<T> enumerable)
		{
			foreach (var item in list)
				yield return item;

			if (enumerable != null)
			{
				foreach (var item in enumerable)
					yield return item;
			}
		}

		/// <summary>
		/// Yields every item of list and then the single extra item; the source is read only when
		/// the result is enumerated.
		/// </summary>
		public static IEnumerable<T> Append<T>(this IEnumerable<T> list, T item, LinqFirst linqFirst = null)
		{
			foreach (var listItem in list)
				yield return listItem;

			yield return item;
		}

		/// <summary>
		/// A null on either side is treated as empty. Equal items collapse to one key in the
		/// Dictionary, and a null item makes its indexer throw ArgumentNullException.
		/// </summary>
		public static IEnumerable<T> Union<T>(this IEnumerable<T> list, IEnumerable<T> enumerable, LinqFirst linqFirst = null)
		{
			var results = new Dictionary<T, object>();
			var value = new object();
			if (list != null)
			{
				foreach (var item in list)
					results[item] = value;
			}

			if (enumerable != null)
			{
				foreach (var item in enumerable)
					results[item] = value;
			}


			return results.Keys;
		}

		public static IEnumerable<T> OfType<T>(this IEnumerable list, LinqFirst linqFirst = null)
		{
			foreach (var item in list)
				if (item is T)
					yield return (T)item;
		}

		public static string JoinString<T>(this IEnumerable<T> items)
		{
			return JoinString(items, ",");
		}

		public static string JoinString<T>(this IEnumerable<T> items, string separator)
		{
			if (items == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (var item in items)
			{
				if (first)
					first = false;
				else
					sb.Append(separator);

				if (item != null)
					sb.Append(item.ToString());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Removes runs of equal neighbours by comparing each item with the last one yielded, so it
		/// drops all duplicates only when equal items sit next to each other. Example: 1,1,2,2,1
		/// gives 1,2,1.
		/// </summary>
		public static IEnumerable<T> TakeDistinctFromSorted<T>(this IEnumerable<T> list, Comparison<T> comparison)
		{
			var enumerator = list.GetEnumerator();
			if (enumerator.MoveNext())
			{
				var last = enumerator.Current;
				yield return last;

				while (enumerator.MoveNext())
				{
					if (comparison(enumerator.Current, last) != 0)
					{
						last = enumerator.Current;
						yield return last;
					}
				}
			}
		}

		/// <summary>
		/// The counter is tested before decrementing. With count 2 it yields two items, then meets
		/// zero and stops; a negative count never equals zero, so every item is yielded.
		/// </summary>
		public static IEnumerable<T> Take<T>(this IEnumerable<T> list, int count, LinqFirst linqFirst = null)
		{
			foreach (var item in list)
			{
				if (count-- == 0)
					break;

				yield return item;
			}
		}


		/// <summary>
		/// Each of the first count items only lowers the counter; after that, every item is
		/// yielded. A count of zero or less skips nothing.
		/// </summary>
		public static IEnumerable<T> Skip<T>(this IEnumerable<T> list, int count, LinqFirst linqFirst = null)
		{
			foreach (var item in list)
			{
				if (count > 0)
					count--;
				else
					yield return item;
			}
		}

		/// <summary>
		/// Enumerates the whole source at once; a null item throws from the Dictionary indexer.
		/// </summary>
		public static IEnumerable<T> Distinct<T>(this IEnumerable<T> list, LinqFirst linqFirst = null)
		{
			var results = new Dictionary<T, object>();
			foreach (var item in list)
				results[item] = null;
			return results.Keys;
		}

		public static IEnumerable<T> DistinctOrNull<T>(this IEnumerable<T> list)
		{
			if (list == null)
				return null;

			var results = new Dictionary<T, object>();
			foreach (var item in list)
				results[item] = null;
			return results.Keys;
		}

		/// <summary>
		/// Items sharing a key overwrite each other, so the last item seen with each key is the one
		/// kept. Example: keys a,b,a over x,y,z keep z and y.
		/// </summary>
		public static IEnumerable<T> Distinct<T, K>(this IEnumerable<T> list, Func<T, K> getKey)
		{
			var results = new Dictionary<K, T>();
			foreach (var item in list)
				results[getKey(item)] = item;
			return results.Values;
		}

		public static IEnumerable<T> DistinctOrNull<T, K>(this IEnumerable<T> list, Func<T, K> getKey)
		{
			if (list == null)
				return null;

			var results = new Dictionary<K, T>();
			foreach (var item in list)
				results[getKey(item)] = item;
			return results.Values;
		}
		

		/// <summary>
		/// Unlike the key form, the first occurrence is kept and each later equal item goes to
		/// duplicate, if one is given. The Dictionary is presized from the list count or array
		/// length when either is known.
		/// </summary>
		public static IEnumerable<T> Distinct<T>(this IEnumerable<T> list, IEqualityComparer<T> comparer, Action<T> duplicate)
		{
			Dictionary<T, object> results;
			if (list is IList<T>)
				results = new Dictionary<T, object>(((IList<T>)list).Count, comparer);
			else if (list is T[])
				results = new Dictionary<T, object>((list as T[]).Length, comparer);
			else
				results = new Dictionary<T, object>(comparer);

			foreach (var item in list)
			{
				if (results.ContainsKey(item))
				{
					if (duplicate != null)
						duplicate(item);
				}
				else
					results.Add(item, null);
			}

			return results.Keys;
		}

		[DebuggerStepThrough()]
		public static T FirstOrNull<T>(this IEnumerable<T> list)
		{
			if (list is List<T>)
			{
				if (((List<T>)list).Count > 0)
					return ((List<T>)list)[0];
				else
					return default(T);
			}
			else
			{
				foreach (var item in list)
					return item;

				return default(T);
			}
		}

		[DebuggerStepThrough()]
		public static T First<T>(this IEnumerable<T> list, LinqFirst linqFirst = null)
		{
			if (list is List<T>)
			{
				if (((List<T>)list).Count > 0)
					return ((List<T>)list)[0];
				else
					throw new InvalidOperationException("Sequence contains no elements.");
			}
			else
			{
				foreach (var item in list)
					return item;
				throw new InvalidOperationException("Sequence contains no elements.");
			}
		}

		[DebuggerStepThrough()]
		public static T First<T>(this IEnumerable<T> list, Predicate<T> predicate, LinqFirst linqFirst = null)
		{
			foreach (var item in list.Where(i => predicate(i)))
				return item;
			
			throw new InvalidOperationException("Sequence contains no matching elements.");			
		}

		public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> list)
		{
			if (list != null)
				return list;
			else
				return new T[0];
		}

		/// <summary>
		/// Sorts a copy with the default comparer. List.Sort is not stable, so equal items may
		/// change their relative order.
		/// </summary>
		public static IEnumerable<T> Order<T>(this IEnumerable<T> items)
		{
			if (items == null)
				return null;

			var list = new List<T>(items);
			list.Sort();
			return list;
		}

		public static List<T> OrderBy<T>(this IEnumerable<T> items, Comparison<T> comparison)
		{
			if (items == null)
				return null;

			var list = new List<T>(items);
			list.Sort(comparison);
			return list;
		}

		public static IEnumerable<T> OrderBy<T>(this IEnumerable<T> items, IComparer<T> comparer)
		{
			if (items == null)
				return null;

			var list = new List<T>(items);
			list.Sort(comparer);
			return list;
		}

		public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> items)
		{
			if (items == null)
				return null;

			return new Shuffler<T>(items);
		}

		/// <summary>
		/// The range is half-open: Range(2, 5) yields 2, 3 and 4, and from &gt;= to yields nothing.
		/// </summary>
		public static IEnumerable<int> Range(int from, int to)
		{
			for (int i = from; i < to; i++)
				yield return i;
		}
		

		public static bool Any<T>(this IEnumerable<T> items, Func<T, bool> predicate, LinqFirst linqFirst = null)
		{
			foreach (var item in items)
				if (predicate(item))
					return true;

			return false;
		}

		public static bool Any<T>(this IEnumerable<T> items, LinqFirst linqFirst = null)
		{
			// Collections that implement the non-generic ICollection answer from Count without
			// being enumerated; other sequences are checked by fetching one element.
			if (items is ICollection)
				return ((ICollection)items).Count > 0;


			foreach (var item in items)
				return true;

			return false;
		}

		public static bool AnyAndNotNull<T>(this IEnumerable<T> items)
		{
			if (items != null)
			{
				if (items is ICollection)
					return ((ICollection)items).Count > 0;

				foreach (var item in items)
					return true;
			}

			return false;
		}

		public static bool All<T>(this IEnumerable<T> items, Func<T, bool> predicate, LinqFirst linqFirst = null)
		{
			foreach (var item in items)
				if (!predicate(item))
					return false;

			return true;
		}

		/// <summary>
		/// Positions count from zero, so Even yields the 1st, 3rd and 5th items and Odd the 2nd,
		/// 4th and so on.
		/// </summary>
		public static IEnumerable<T> Even<T>(this IEnumerable<T> list)
		{
			int index = 0;
			foreach (var item in list)
				if (index++ % 2 == 0)
					yield return item;
		}

		public static IEnumerable<T> Odd<T>(this IEnumerable<T> list)
		{
			int index = 0;
			foreach (var item in list)
				if (index++ % 2 == 1)
					yield return item;
		}

		/// <summary>
		/// Depth-first pre-order walk: each item comes before its descendants. Example: A with
		/// children B and C, and B with child D, yields A, B, D, C. A null children result counts
		/// as a leaf.
		/// </summary>
		public static IEnumerable<T> Flatten<T>(this IEnumerable<T> list, Func<T, IEnumerable<T>> children)
		{
			if (list != null)
			{
				foreach (var item in list)
				{
					yield return item;

					var childList = children(item);
					if (childList != null)
					{
						foreach (var child in childList.Flatten(children))
							yield return child;
					}
				}
			}
		}

		/// <summary>
		/// Runs until both sequences end and fills in default values for the shorter one. Example:
		/// 1,2,3 with "a" gives (1,"a"), (2,null), (3,null).
		/// </summary>
		public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector)
		{
			using (var e1 = first.GetEnumerator())
			using (var e2 = second.GetEnumerator())
			{
				while (true)
				{
					var v1 = e1.MoveNext();
					var v2 = e2.MoveNext();
					if (!v1 && !v2)
						break;

					yield return resultSelector(v1 ? e1.Current : default(TFirst), v2 ? e2.Current : default(TSecond));
				}
			}
		}

		public static ICollection<K> GetKeysOrNull<K, V>(this IDictionary<K, V> dictionary)
		{
			if (dictionary == null)
				return null;

			return dictionary.Keys;
		}

		/// <summary>
		/// A key without a value, a null dictionary or a missing key all give default(V).
		/// </summary>
		public static V GetValueOrNull<K, V>(this IDictionary<K, V> dictionary, K? key) where K:struct
		{
			if (dictionary == null)
				return default(V);

			if (!key.HasValue)
				return default(V);

			V val;
			if (dictionary.TryGetValue(key.Value, out val))
				return val;
			else
				return default(V);
		}

		public static V GetValueOrNull<K, V>(this IDictionary<K, V> dictionary, K key)
		{
			if (dictionary == null)
				return default(V);

			V val;
			if (dictionary.TryGetValue(key, out val))
				return val;
			else
				return default(V);
		}

		public static V GetValueOrNull<K, V>(this Tree<K, V> tree, K key)
		{
			if (tree == null)
				return default(V);

			V val;
			if (tree.TryGetValue(key, out val))
				return val;
			else
				return default(V);
		}

		/// <summary>
		/// The first item seeds the result, so all-negative input works: -5 and -2 give -2. An
		/// empty sequence throws instead of returning zero.
		/// </summary>
		public static int Max(this IEnumerable<int> list, LinqFirst linqFirst = null)
		{
			if (list == null)
				throw new ArgumentNullException("list");

			var returnValue = 0;
			var any = false;
			foreach (var item in list)
			{
				if (any)
				{
					if (item > returnValue)
						returnValue = item;
				}
				else
				{
					returnValue = item;
					any = true;
				}
			}

			if (!any)
				throw new ArgumentException("No values in enumerable.");

			return returnValue;
		}

		public static decimal Sum(this IEnumerable<decimal> list, LinqFirst linqFirst = null)
		{
			var returnValue = 0M;
			foreach (var item in list)
				returnValue += item;

			return returnValue;
		}

		/// <summary>
		/// Adds into a long, so int totals past int.MaxValue do not wrap: two int.MaxValue values
		/// give 4294967294.
		/// </summary>
		public static long Sum(this IEnumerable<int> list, LinqFirst linqFirst = null)
		{
			var returnValue = 0L;
			foreach (var item in list)
				returnValue += item;

			return returnValue;
		}

		public static TimeSpan Sum(this IEnumerable<TimeSpan> list)
		{
			var returnValue = TimeSpan.Zero;
			foreach (var item in list)
				returnValue += item;

			return returnValue;
		}
		
		/// <summary>
		/// Null counts as zero. ICollection inputs use their Count, and any other sequence is
		/// enumerated to the end.
		/// </summary>
		public static int Count<T>(this IEnumerable<T> items, LinqFirst linqFirst = null)
		{
			if (items == null)
				return 0;

			if (items is System.Collections.ICollection)
				return ((System.Collections.ICollection)items).Count;

			int i = 0;
			foreach (var item in items)
				i++;

			return i;
		}

		/// <summary>
		/// Each full chunk is handed out and then replaced by a new list, so chunks already yielded
		/// are not changed afterwards. Example: five items with size 2 give [a,b], [c,d], [e].
		/// </summary>
		public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> list, int size)
		{
			List<T> listOfItems = new List<T>(size);
			using (var en = list.GetEnumerator())
			{
				while (en.MoveNext())
				{
					T current = en.Current;

					listOfItems.Add(current);
					if (listOfItems.Count == size)
					{
						yield return listOfItems;
						listOfItems = new List<T>(size);
					}
				}
			}

			if (listOfItems.Count > 0)
				yield return listOfItems;
		}

		/// <summary>
		/// A null input gives an empty dictionary, because the type checks fail on null and the
		/// loop is skipped. A repeated key keeps its last value.
		/// </summary>
		public static Dictionary<K, V> ToDictionary<K, V>(this IEnumerable<KeyValuePair<K, V>> items)
		{
			Dictionary<K, V> returnValue;
			if (items is IList)
				returnValue = new Dictionary<K, V>(((IList)items).Count);
			else if (items is KeyValuePair<K, V>[])
				returnValue = new Dictionary<K, V>((items as KeyValuePair<K, V>[]).Length);
			else
				returnValue = new Dictionary<K, V>();

			if (items != null)
				foreach (var item in items)
					returnValue[item.Key] = item.Value;

			return returnValue;
		}

		/// <summary>
		/// The stored minimum is replaced only when the comparison is strictly greater, so among
		/// equal minima the first one wins. An empty or null sequence gives default(T).
		/// </summary>
		public static T HavingMinOrDefault<T>(this IEnumerable<T> items, Comparison<T> comparison)
		{
			if (items == null)
				return default(T);

			bool hadValue = false;
			T min = default(T);
			foreach (var item in items)
			{
				if (!hadValue || comparison(min, item) > 0)
				{
					min = item;
					hadValue = true;
				}
			}

			return min;
		}

		/// <summary>
		/// Mirrors HavingMinOrDefault: only a strictly larger item replaces the current one, so the
		/// first of equal maxima is returned.
		/// </summary>
		public static T HavingMaxOrDefault<T>(this IEnumerable<T> items, Comparison<T> comparison)
		{
			if (items == null)
				return default(T);

			bool hadValue = false;
			T max = default(T);
			foreach (var item in items)
			{
				if (!hadValue || comparison(max, item) < 0)
				{
					max = item;
					hadValue = true;
				}
			}

			return max;
		}

		/// <summary>
		/// The seed is DateTime.MaxValue, which is also the result for an empty sequence.
		/// </summary>
		public static DateTime Min(this IEnumerable<DateTime> values)
		{
			DateTime min = DateTime.MaxValue;
			foreach (var value in values)
				if (value < min)
					min = value;
			return min;
		}

		/// <summary>
		/// The seed is DateTime.MinValue, which is also the result for an empty sequence.
		/// </summary>
		public static DateTime Max(this IEnumerable<DateTime> values)
		{
			DateTime max = DateTime.MinValue;
			foreach (var value in values)
				if (value > max)
					max = value;
			return max;
		}

		/// <summary>
		/// An empty sequence returns TimeSpan.MaxValue, the seed.
		/// </summary>
		public static TimeSpan Min(this IEnumerable<TimeSpan> values)
		{
			var min = TimeSpan.MaxValue;
			foreach (var value in values)
				if (value < min)
					min = value;
			return min;
		}

		/// <summary>
		/// An empty sequence returns TimeSpan.MinValue, the seed.
		/// </summary>
		public static TimeSpan Max(this IEnumerable<TimeSpan> values)
		{
			var max = TimeSpan.MinValue;
			foreach (var value in values)
				if (value > max)
					max = value;
			return max;
		}
	}
}
