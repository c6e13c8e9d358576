/*
 * Two-way map between foreign keys and surrogate values. GetVal hands out new values from a
 * counter, and Add records known pairs. Null keys and null values pass through unchanged and are
 * reported as contained.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Items.Rubberband
{
    public class ReferenceMap
    {
        private Dictionary<int?, int?> fk2valueMap;
        private Dictionary<int?, int?> value2fkMap;

        /// <summary>
        /// Values are issued by post-increment, so the first new key gets 314000 and the next one
        /// gets 314001.
        /// </summary>
        private int nextVal = 314000;

        private int NextVal
        {
            get
            {
                return (nextVal++);
            }
        }

        #region Inits

        public ReferenceMap()
        {
            fk2valueMap = new Dictionary<int?, int?>();
            value2fkMap = new Dictionary<int?, int?>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live value-to-key dictionary itself, so changes made by the caller affect
        /// this map.
        /// </summary>
        public Dictionary<int?, int?> Map
        {
            get { return value2fkMap; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The same key always returns the same value. A key first seen here is given the next
        /// counter value, and its reverse entry is added too.
        /// </summary>
        public int? GetVal(int? fk)
        {
            if (!fk.HasValue)
                return fk;

            if (!fk2valueMap.ContainsKey(fk))
                fk2valueMap.Add(fk, NextVal);

            if (!value2fkMap.ContainsKey(fk2valueMap[fk]))
                value2fkMap.Add(fk2valueMap[fk], fk);

            return fk2valueMap[fk];
        }

        /// <summary>
        /// An unknown non-null value throws ArgumentException rather than returning null.
        /// </summary>
        public int? GetFk(int? val)
        {
            if (!val.HasValue)
                return val;

            if (value2fkMap.ContainsKey(val))
                return value2fkMap[val];
            else
                throw new ArgumentException();
        }

        public bool Contains(int? fk)
        {
            // Just ignore a nullable references and store them anyway
            if (!fk.HasValue)
                return true;

            if (fk2valueMap.ContainsKey(fk))
                return true;

            return false;
        }

        public bool ContainsValue(int? value)
        {
            // Just ignore a nullable references and store them anyway
            if (!value.HasValue)
                return true;

            if (value2fkMap.ContainsKey(value))
                return true;

            return false;
        }

        /// <summary>
        /// A pair of nulls is ignored, and a pair with exactly one null throws. When a key or value
        /// is already mapped, that direction keeps its first entry.
        /// </summary>
        public void Add(int? val, int? fk)
        {
            if (!val.HasValue && !fk.HasValue)
                return;

            if (val.HasValue && fk.HasValue)
            {
                if (!fk2valueMap.ContainsKey(fk))
                    fk2valueMap.Add(fk, val);

                if (!value2fkMap.ContainsKey(val))
                    value2fkMap.Add(val, fk);
            }
            else
                throw new ArgumentException("");
        }

        #endregion
    }
}
