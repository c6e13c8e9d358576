/*
 * Collects units keyed by KeyUnit, so keys that differ only in case or surrounding spaces share
 * one entry. Add counts repeats, and person groups can then be attached to entries that already
 * exist.
 */
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.CasaWin.Import
{
    public class UnitCollection
    {
        // Nycklar = ftg-avtal-attomr
        private Dictionary<KeyUnit, Unit> unitList;

        public UnitCollection()
        {
            unitList = new Dictionary<KeyUnit, Unit>();
        }

        /// <summary>
        /// A new key creates a Unit with the default hyphenated name. A repeated key only
        /// increments the existing unit's count.
        /// </summary>
        public void Add(string ftg, string avtal, string attomr)
        {
            KeyUnit keyUnit;
            keyUnit = new KeyUnit(ftg , avtal, attomr);                              

            if (!unitList.ContainsKey(keyUnit))
            {
                unitList.Add(keyUnit, new Unit(ftg, avtal, attomr));
            }
            else
            {
                Unit refUnit = unitList[keyUnit];
                refUnit.IncrementRefCount();
            }

        }

        /// <summary>
        /// Only the key parts are passed on. The given unit's Name and groups are not stored; a new
        /// Unit is created, or an existing one is counted.
        /// </summary>
        public void Add(Unit unit)
        {
             Add(unit.Key.Ftg, unit.Key.Avtal, unit.Key.Attomr);
        }



        /// <summary>
        /// The key must already be present, otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        public void Add(KeyUnit key, string persGroup)
        {
            Unit unit;
            unit = unitList[key];
            unit.AddPersGroup(persGroup);
        }

        public Dictionary<KeyUnit, Unit> Items
        {
            get
            {
                // This returns the live dictionary, not a copy.
                return unitList;
            }
        }

        /// <summary>
        /// Each access builds a new copy ordered by KeyUnit.CompareTo: company, then agreement,
        /// then area.
        /// </summary>
        public SortedDictionary<KeyUnit, Unit> SortedItems
        {
            get
            {
                SortedDictionary<KeyUnit, Unit> refSortedItems = new SortedDictionary<KeyUnit, Unit>();
                foreach (var item in unitList)
                {
                    refSortedItems.Add(item.Key, item.Value);
                }
                return refSortedItems;
            }
        }
    }
}
