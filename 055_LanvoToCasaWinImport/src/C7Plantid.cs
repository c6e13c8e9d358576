/*
 * Groups terminal registration rows by the set of terminal groups each row belongs to.
 * TerminalGroupKey copies the group names into a SortedList keyed by name, so the same names in
 * any order give identical contents. Its hash is the sum of the value hashes, and its typed Equals
 * compares values position by position. TerminalGroupCollection builds a new key for every added
 * row and appends the row to the list for an equal key, so rows with the same group set share one
 * list.
 */
using System;
using System.Collections.Generic;
using LanvoTo.CasaWin.Import;

namespace LanvoTo.CasaWin.Import
{
    public class TerminalGroupKey : IEqualityComparer<SortedList<string, string>>, IEquatable<TerminalGroupKey>
    {
        private SortedList<string, string> oldPersGroups;

        /// <summary>
        /// An empty array becomes the single group Pool; a name repeated in the array makes
        /// SortedList.Add throw ArgumentException.
        /// </summary>
        public TerminalGroupKey(string[] groups)
        {
            oldPersGroups = new SortedList<string, string>();

            if (groups.Length == 0)
                oldPersGroups.Add("Pool", "Pool");

            foreach (string grp in groups)
            {
                oldPersGroups.Add(grp, grp);
            }
        }

        /// <summary>
        /// <code>String.Join(" - ", Keys);</code>
        /// </summary>
        public string Name
        {
            // Joins the values in key order with " - ", so groups {"B", "A"} give "A - B".
            get
            {
                string result = string.Empty;

                foreach (string item in oldPersGroups.Values)
                {
                    result += result.Length == 0 ? item : " - " + item;
                }

                return result;
            }
        }

        public IEnumerable<string> Keys
        {
            get
            {
                return oldPersGroups.Keys;
            }
        }

        public bool Equals(SortedList<string, string> x, SortedList<string, string> y)
        {
            if (x.Count != y.Count)
            {
                return false;
            }

            // Assume x and y is sorted.
            for (int i = 0; i < x.Count; i++)
            {
                if (!x.Values[i].Equals(y.Values[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }


        /// <summary>
        /// Summing makes the hash independent of input order, which matches the value-based Equals
        /// below, so keys built from the same names land in the same dictionary bucket.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;

            foreach (string item in oldPersGroups.Values)
            {
                hash += item.GetHashCode();
            }

            return hash;
        }

        public int GetHashCode(SortedList<string, string> obj)
        {
            int hash = 0;

            foreach (string item in obj.Values)
            {
                hash += item.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Dictionary uses this through its default equality comparer because the class implements
        /// IEquatable; keys of different size fail the count check, and the rest are compared value
        /// by value.
        /// </summary>
        public bool Equals(TerminalGroupKey other)
        {
            if (oldPersGroups.Count != other.oldPersGroups.Count)
            {
                return false;
            }

            // Assume x and y is sorted.
            for (int i = 0; i < oldPersGroups.Count; i++)
            {
                if (!oldPersGroups.Values[i].Equals(other.oldPersGroups.Values[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class TerminalGroupCollection
    {
        Dictionary<TerminalGroupKey, List<C7TermRegRow>> collection;

        public TerminalGroupCollection()
        {
            collection = new Dictionary<TerminalGroupKey, List<C7TermRegRow>>();
        }

        /// <summary>
        /// The first row seen for a group set creates its list; later rows with an equal key are
        /// appended to that list.
        /// </summary>
        public void Add(C7TermRegRow row)
        {
            TerminalGroupKey key = new TerminalGroupKey(row.TermGrupps);

            if (!collection.ContainsKey(key))
            {
                collection.Add(key, new List<C7TermRegRow>());
            }

            List<C7TermRegRow> rows = collection[key];
            rows.Add(row);

        }

        public Dictionary<TerminalGroupKey, List<C7TermRegRow>>.KeyCollection Keys()
        {
            return collection.Keys;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key that no added row produced.
        /// </summary>
        public List<C7TermRegRow> this[TerminalGroupKey key]
        {
            get
            {
                return collection[key];
            }
        }
    }
}
