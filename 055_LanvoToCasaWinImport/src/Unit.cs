/*
 * Holds one company/agreement/area combination together with a count of how many times it was
 * added. Each person group seen for it is kept by name in an XGroup that has its own count.
 */
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.CasaWin.Import
{
    public class Unit
    {
        public string Name { get; set; }

        public KeyUnit Key { get; set; }


        public Dictionary<string, XGroup> persList;

        private int refCount;

        /// <summary>
        /// The default name joins the raw, untrimmed parts with hyphens: ("F1", "A1", "Z9") gives
        /// "F1-A1-Z9". The Key, by contrast, holds trimmed parts.
        /// </summary>
        public Unit(string ftg, string avtal, string attomr) : this(ftg + "-" + avtal + "-" + attomr, ftg, avtal, attomr)
        {
        }

        public Unit(string name, string ftg, string avtal, string attomr)
        {
            Name = name;
            Key = new KeyUnit(ftg, avtal, attomr);
            // A new unit starts at 1 because it is created on its first occurrence.
            refCount = 1;

            persList = new Dictionary<string, XGroup>();
        }

        /// <summary>
        /// The first sighting of a group name creates its XGroup; later sightings increment that
        /// group's count. Names are compared case-sensitively.
        /// </summary>
        public void AddPersGroup(string name)
        {
            XGroup refGroup = null;

            if (persList.TryGetValue(name, out refGroup))
            {
                refGroup.IncrementRefCount();
            }
            else
            {
                persList.Add(name, new XGroup(name));
            }
        }

        public void IncrementRefCount()
        {
            refCount++;
        }

        public int RefCount
        {
            get
            {
                return refCount;
            }
        }

        public string PersList
        {
            get
            {
                // The result is "name(count), " for each group, trailing separator included, and
                // an empty string when there are no groups.
                string str = "";
                foreach (var item in persList.Values)
                {
                    str += string.Format("{0}({1}), ", item.Name, item.RefCount);
                }
                return str;
            }
        }
    }
}
