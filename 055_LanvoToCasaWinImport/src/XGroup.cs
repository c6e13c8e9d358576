/*
 * A named item whose reference count starts at one, and a group that collects such units by name
 * and lists them with their counts.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.CasaWin.Import
{
    public class XGroup
    {
        private string name;
        private int refCount;

        public XGroup(string name)
        {
            this.name = name;
            // Creation counts as the first reference.
            this.refCount = 1;
        }

        public void IncrementRefCount()
        {
            refCount++;
        }

        public string Name { get { return name; } }
        public int RefCount { get { return refCount; } }
    }

    public class UnitGroup : XGroup
    {
        private SortedDictionary<string, Unit> units;

        public UnitGroup(string name)
            : base(name)
        {
            this.units = new SortedDictionary<string, Unit>();
        }

        /// <summary>
        /// A new name stores the unit without changing any count; a repeated name raises the count
        /// on the stored unit, not on the one passed in. Adding units named A, A, B stores A and B
        /// and raises A's count by one.
        /// </summary>
        public void AddRef(Unit unit)
        {
            if (!units.ContainsKey(unit.Name))
            {
                units.Add(unit.Name, unit);
                return;
            }
            Unit tempUnit = units[unit.Name];
            tempUnit.IncrementRefCount();
        }

        /// <summary>
        /// Names come out in sorted order, for example "A(2), B(1)"; an empty group gives an empty
        /// string.
        /// </summary>
        public string UnitList
        {
            get
            {
                string str="";

                foreach(Unit unit in units.Values)
                {
                    if(!str.Equals(""))
                        str += ", ";
                    str += unit.Name + string.Format("({0})", unit.RefCount);
                }
                return str;
            }
        }
    }
}
