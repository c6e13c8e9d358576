/*
 * Holds an item list under a cache key. On first request for a field it builds a lookup map from
 * that field's value to its item, one map per field name.
 */
using System.Collections.Generic;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public class ItemCache
    {

        public string CacheKey { get; set;  }

        public TSItemList ValueList { get; set; }

        Dictionary<string, Dictionary<TSValue, Item>> index = new Dictionary<string, Dictionary<TSValue, Item>>();
        public ItemCache()
        { 
        }


        public void AddIndex(string indexField)
        {
            if (index.ContainsKey(indexField)) return;

            
            var map = new Dictionary<TSValue, Item>();
            // ValueList must be set first. If two items share a field value, Add throws
            // ArgumentException and no index is stored for that field.
            foreach (Item item in this.ValueList.CurrentValueList)
                map.Add(item.ValueList[indexField], item);
            index.Add(indexField, map);

            
            
        }
        public Dictionary<TSValue, Item> GetIndex(string indexField)
        {
            if (index.ContainsKey(indexField))
                return index[indexField];

            // The recursion runs only once, because the index now exists.
            AddIndex(indexField);
            return GetIndex(indexField);

        }

    }
}
