using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// One record: a name, a hidden flag and its values by key.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(PredicateItem))]
    public class Item
    {
        Dictionary<string, TSValue> valueList = new Dictionary<string, TSValue>();

        public Item()
        { }

        public Item(TSValue name)
        {
            Name = name;
        }

        public TSValue Name { get; set; }

        public TSValue IsHidden { get; set; }

        [XmlIgnore]
        public Dictionary<string, TSValue> ValueList
        {
            get { return valueList; }
            set { valueList = value; }
        }

        /// <summary>
        /// ValueList as key/value pairs for XML.
        /// </summary>
        [XmlArray("ValueList")]
        public ItemValue[] Values
        {
            get
            {
                List<ItemValue> values = new List<ItemValue>();
                foreach (KeyValuePair<string, TSValue> pair in valueList)
                {
                    values.Add(new ItemValue { Key = pair.Key, Value = pair.Value });
                }
                return values.ToArray();
            }
            set
            {
                valueList = new Dictionary<string, TSValue>();
                foreach (ItemValue v in value)
                {
                    valueList.Add(v.Key, v.Value);
                }
            }
        }

        /// <summary>
        /// Same keys, and each value matches the other's (TSValue.Match).
        /// </summary>
        public bool Match(Item other)
        {
            return SameValues(other, (a, b) => a.Match(b));
        }

        /// <summary>
        /// Same keys and equal values at this level; nested item lists are not compared.
        /// </summary>
        public bool ShallowEquals(Item other)
        {
            return SameValues(other, (a, b) => a is TSItemList || a.Compare(b, true));
        }

        public override bool Equals(object obj)
        {
            return SameValues(obj as Item, (a, b) => a.Compare(b, true));
        }

        public override int GetHashCode()
        {
            return valueList.Count;
        }

        bool SameValues(Item other, Func<TSValue, TSValue, bool> same)
        {
            if (ReferenceEquals(other, null) || other.valueList.Count != valueList.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, TSValue> pair in valueList)
            {
                TSValue o;
                if (!other.valueList.TryGetValue(pair.Key, out o)
                    || (ReferenceEquals(pair.Value, null) ? !ReferenceEquals(o, null) : !same(pair.Value, o)))
                {
                    return false;
                }
            }
            return true;
        }
    }

    [Serializable]
    public class ItemValue
    {
        public string Key { get; set; }

        public TSValue Value { get; set; }
    }
}
