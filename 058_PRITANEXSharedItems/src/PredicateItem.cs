/*
 * An Item whose entries are values stored by key. Add puts each TSValue into the inherited
 * ValueList under its key.
 */
using System;

namespace PRITANEX.Shared.Items
{
    [Serializable]
    public class PredicateItem : Item
    {
        /// <summary>
        /// The cast selects the TSValue constructor for a null name.
        /// </summary>
        public PredicateItem() : this((TSValue) null)
        {}


        public PredicateItem(TSValue name) : base(name)
        {}

        
        public void Add(string key, TSValue val)
        {
            ValueList.Add(key, val);
        }
    }
}
