/*
 * Null-tolerant helpers over an entity handler's query. Each query helper returns null when given
 * a null query; otherwise it reads the query's resources, or its entity/resource result pairs, and
 * reshapes them into a sequence, a first item, an array or a keyed index. WithResources is the odd
 * one out: it builds entity/resource pairs from a conversion function rather than from a query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
	public static class EntityHandlerExtensions
	{
		/// <summary>
		/// Pairs each entity with the resource made from it.
		/// </summary>
		public static IEnumerable<KeyValuePair<E, R>> WithResources<E, R>(this IEnumerable<E> entities, Func<E, R> toResource)
		{
			// Select is lazy, so toResource runs for each entity every time the result is
			// enumerated, not when this method is called.
			return entities.Select(e => new KeyValuePair<E, R>(e, toResource(e)));
		}

		/// <summary>
		/// Returns the query's resource sequence as is; a null query gives null rather than an
		/// empty sequence, so callers still have to check for null.
		/// </summary>
		public static IEnumerable<R> GetResourcesOrNull<E, R, F>(this EntityHandler<E, R, F>.EntityQuery entityQuery)
			where R : class
			where F : ResourceFilter, new()
		{
			if (entityQuery == null)
			{
				return null;
			}

			return entityQuery.GetResources();
		}

		/// <summary>
		/// A null query gives null; otherwise the first resource is taken by FirstOrNull.
		/// </summary>
		public static R GetFirstResourceOrNull<E, R, F>(this EntityHandler<E, R, F>.EntityQuery entityQuery)
			where R : class
			where F : ResourceFilter, new()
		{
			if (entityQuery == null)
			{
				return null;
			}

			return entityQuery.GetResources().FirstOrNull();
		}

		/// <summary>
		/// Goes through ToList, so the query's resources are enumerated here, once, rather than
		/// when the array is later read.
		/// </summary>
		public static R[] GetResourceArrayOrNull<E, R, F>(this EntityHandler<E, R, F>.EntityQuery entityQuery)
			where R : class
			where F : ResourceFilter, new()
		{
			if (entityQuery == null)
			{
				return null;
			}

			return entityQuery.GetResources().ToList().ToArray();
		}

		/// <summary>
		/// Keys are taken from the entity half of each result pair, values from the resource half,
		/// and the pairs are handed to Index.
		/// </summary>
		public static ListDictionary<K, R> GetIndexedResultsOrNull<K, E, R, F>(this EntityHandler<E, R, F>.EntityQuery entityQuery, Func<E, K> keySelector)
			where R : class
			where F : ResourceFilter, new()
		{
			if (entityQuery == null)
			{
				return null;
			}

			return entityQuery.GetResults().Index(o => keySelector(o.Key), o => o.Value);
		}

		/// <summary>
		/// Keyed like the overload above, but each value is computed from the whole entity/resource
		/// pair by valueSelector.
		/// </summary>
		public static ListDictionary<K, V> GetIndexedResultsOrNull<K, V, E, R, F>(this EntityHandler<E, R, F>.EntityQuery entityQuery, Func<E, K> keySelector, Func<KeyValuePair<E, R>, V> valueSelector)
			where R : class
			where F : ResourceFilter, new()
		{
			if (entityQuery == null)
			{
				return null;
			}

			return entityQuery.GetResults().Index(o => keySelector(o.Key), o => valueSelector(o));
		}

		/// <summary>
		/// IndexDistinct builds a plain Dictionary, so the result holds one resource per key.
		/// </summary>
		public static Dictionary<K, R> GetIndexedDistinctResultsOrNull<K, E, R, F>(this EntityHandler<E, R, F>.EntityQuery entityQuery, Func<E, K> keySelector)
			where R : class
			where F : ResourceFilter, new()
		{
			if (entityQuery == null)
			{
				return null;
			}

			return entityQuery.GetResults().IndexDistinct(o => keySelector(o.Key), o => o.Value);
		}

		/// <summary>
		/// keySelector returns a set of keys for each entity, and IndexKeySet files the resource
		/// under those keys.
		/// </summary>
		public static ListDictionary<K, R> GetIndexedKeySetResultsOrNull<K, E, R, F>(this EntityHandler<E, R, F>.EntityQuery entityQuery, Func<E, IEnumerable<K>> keySelector)
			where R : class
			where F : ResourceFilter, new()
		{
			if (entityQuery == null)
			{
				return null;
			}

			return entityQuery.GetResults().IndexKeySet(o => keySelector(o.Key), o => o.Value);
		}
	}
}
