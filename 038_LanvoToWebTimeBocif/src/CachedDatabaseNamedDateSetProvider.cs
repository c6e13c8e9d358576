/*
 * Caches named date sets loaded from the database and looks them up by id or by name. GetDateSet
 * and GetDateSetByName check their own dictionary first. On a miss they load the set together with
 * its other key, and StoreDateSet wraps it in DateSetCached, fills both dictionaries and records
 * which named sets it refers to. InvalidateDateSet drops an entry, raises NamedDateSetUpdated and
 * then recursively flushes the sets recorded as depending on it. Every dictionary access runs
 * under cacheLock.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using PRITANEX.Shared.DateSet;
using PRITANEX.Collections;
using PRITANEX.Shared;

namespace LanvoTo.WebTime.Bocif
{
	public class CachedDatabaseNamedDateSetProvider : INamedDateSetProvider
	{
		#region NamedDateSetUpdated

		public event NamedDateSetUpdatedEventHandler NamedDateSetUpdated;

		#endregion

		#region GetDateSetById

		public DateSet GetDateSet(int dateSetId)
		{
			DateSet dateSet;

			lock (cacheLock)
			{
				// A hit returns the DateSetCached wrapper stored earlier, not the raw loaded set.
				if (namedDateSets.TryGetValue(dateSetId, out dateSet))
					return dateSet;

				// DateSet and Name are loaded in one query, and TypeFactory packs the two columns
				// into a pair so the name is at hand for the by-name dictionary.
				KeyValuePair<DateSet, string> result = QueryContext.Entities.NamedDateSet
					.LoadSingleOrDefault(v => v.DateSet | v.Name, o => o.Id == dateSetId, null, null,
						new TypeFactory<KeyValuePair<DateSet, string>>(d => new KeyValuePair<DateSet, string>((DateSet)d[0], (string)d[1])));

				// A missing row gives a default pair with a null Key, so null is returned and
				// nothing is cached; the next call queries again.
				if (result.Key == null)
					return null;

				return StoreDateSet(result.Key, dateSetId, result.Value);
			}
		}

		#endregion

		#region GetDateSetByName

		public DateSet GetDateSetByName(string dateSetName)
		{
			DateSet dateSet;

			lock (cacheLock)
			{
				if (namedDateSetsByName.TryGetValue(dateSetName, out dateSet))
					return dateSet;

				KeyValuePair<DateSet, int> result = QueryContext.Entities.NamedDateSet
					.LoadSingleOrDefault(v => v.DateSet | v.Id, o => o.Name == dateSetName, null, null,
						new TypeFactory<KeyValuePair<DateSet, int>>(d => new KeyValuePair<DateSet, int>((DateSet)d[0], (int)d[1])));

				if (result.Key == null)
					return null;

				return StoreDateSet(result.Key, result.Value, dateSetName);
			}
		}

		#endregion

		#region StoreDateSet

		/// <summary>
		/// Runs under cacheLock. If set 7 refers to named set 3, dependencies gains 3 -&gt; 7, so
		/// invalidating 3 later also flushes 7.
		/// </summary>
		private DateSet StoreDateSet(DateSet dateSet, int id, string name)
		{
			// Register dependency for all date sets
			foreach (var i in dateSet.GetDateSetNamed().Select(d => d.Id.Value))
				dependencies.Add(i, id);

			// Need to cache the calculated one
			DateSet d2 = new DateSetCached(dateSet, name);

			// Both maps receive the same wrapper, so id and name lookups return one instance.
			namedDateSets[id] = d2;
			namedDateSetsByName[name] = d2;

			return d2;
		}

		#endregion

		#region InvalidateDateSet

		public void InvalidateDateSet(int id)
		{
            lock (cacheLock)
            {
                InvalidateDateSetUnlocked(id);
            }
        }

        /// <summary>
        /// Expects cacheLock to be held already, and the recursive calls below run under that same
        /// lock.
        /// </summary>
        private void InvalidateDateSetUnlocked(int id)
        { 
			// Check if there is a cached value
			DateSet cachedDateSet;
			string name = null;

			// The name comes only from the cached wrapper, so an id that is not cached raises no
			// event but still has its dependents processed.
			if (namedDateSets.TryGetValue(id, out cachedDateSet) &&
				cachedDateSet is DateSetCached)
			{
				name = ((DateSetCached)cachedDateSet).Name;
                Console.WriteLine("Flushing {0} ({1})", id, name);
				namedDateSets.Remove(id);
				namedDateSetsByName.Remove(name);

				// Subscribers are called while cacheLock is still held.
				if (NamedDateSetUpdated != null)
					NamedDateSetUpdated(this,
						new NamedDateSetUpdatedEventArgs(id, name));
			}

			// Recursivly invalidate children
			foreach (int child in dependencies.GetArrayOrEmpty(id))
				InvalidateDateSetUnlocked(child);

			// Remove children from parents
			foreach (var c in dependencies)
				c.Value.RemoveAll(i => i == id);

			// This runs after dependents are flushed and id is stripped from every other list; a
			// later load records the id's references again.
			dependencies.Remove(id);
		}

		#endregion

		private object cacheLock = new object();

		private Dictionary<int, DateSet> namedDateSets = new Dictionary<int, DateSet>();
		private Dictionary<string, DateSet> namedDateSetsByName = new Dictionary<string, DateSet>();
		/// <summary>
		/// Maps a referenced set's id to the ids of cached sets that use it.
		/// </summary>
		private ListDictionary<int, int> dependencies = new ListDictionary<int, int>();
	}
}
