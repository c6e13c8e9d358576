using System;
using System.Collections;
using System.Collections.Generic;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// Relations (field here, field there) that tie a referenced item to the referring one.
    /// </summary>
    [Serializable]
    public class PredicateCollection : IEnumerable<Relation>
    {
        List<Relation> list;

        public PredicateCollection()
            : this(new Relation[0])
        { }

        public PredicateCollection(params Relation[] relations)
        {
            list = new List<Relation>(relations);
        }

        public List<Relation> List
        {
            get { return list; }
            set { list = value; }
        }

        public void Add(Relation relation)
        {
            list.Add(relation);
        }

        public IEnumerator<Relation> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
