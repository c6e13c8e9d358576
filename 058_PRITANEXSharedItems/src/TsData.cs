/*
 * Holds TSValueData-based wrappers that keep an original value (Val0) beside a current value, each
 * with its own null state, and adds comparison, change detection, hashing and XML conversion per
 * type. TSFileData pairs byte content with a file name. TSItemList holds Items compared position
 * by position. TSIdent and TSRef carry KeyValue ids built from nullable ints, and TSTimeSpan
 * replaces the inherited TimeSpan serialization with strings. Identifiers gathers nullable ints
 * and turns them into a TSIdent on demand.
 */
namespace PRITANEX.Shared.Items
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    [Serializable]
    public class TSFileData : TSValueData<ByteArray>
    {
        string filename;
        /// <summary>
        /// Both names start equal in the value constructor. ToString reports currentFilename.
        /// </summary>
        string currentFilename;

        public TSFileData()
            : base(true, false, false)
        {
        }

        public TSFileData(string filename, ByteArray data)
            : base(data)
        {
            this.filename = currentFilename = filename;
        }

        protected override bool IsValueChanged
        {
            get
            {
                // Changed if the base reports a changed value or the names differ ignoring case,
                // so "a.TXT" against "A.txt" counts as unchanged.
                return base.IsValueChanged || string.Compare(filename, currentFilename, true) != 0;
            }
        }

        [XmlIgnore]
        public ByteArray ByteArrayCurrentVal
        {
            get
            {
                this.CheckNull();
                // CheckNull runs first so the value is never returned while the current value is
                // marked null.
                return this.currentVal;
            }
        }

        public ByteArray ByteArrayVal
        {
            get
            {
                // CheckOriginalValue runs before Val0 is read, as CheckNull does for the current
                // value.
                CheckOriginalValue();
                return Val0;
            }
        }

        /// <summary>
        /// With currentVal true, two null current values match, one null does not, and otherwise
        /// the ByteArray current values are compared with ==. With false, the original values are
        /// compared. Other TSValue types give false, and file names play no part.
        /// </summary>
        public override bool Compare(TSValue r, bool currentVal)
        {
            TSFileData tsfd = r as TSFileData;

            if (tsfd == null)
            {
                return false;
            }

            if (currentVal)
            {
                if (this.currentValNull && tsfd.currentValNull)
                {
                    return true;
                }
  
                if (this.currentValNull != tsfd.currentValNull)
                {
                    return false;
                }

                return this.ByteArrayCurrentVal ==((TSFileData)r).ByteArrayCurrentVal;
            }
            else
            {
                return this.ByteArrayVal == ((TSFileData)r).ByteArrayVal;
            }
        }

        public override string ToString()
        {
            CheckNull();
            return currentFilename;
        }

        public override int GetHashCode()
        {
            // XOR of the original and current data hashes, with 0 for a null reference. Identical
            // data on both sides gives x ^ x = 0, and file names are not included.
            return (Object.ReferenceEquals(val, null)? 0 : val.GetHashCode()) ^ (Object.ReferenceEquals(currentVal, null)? 0 : currentVal.GetHashCode());
        }
    }

    [Serializable]
    public class ItemList : IEquatable<ItemList> // Not TSValue but used by other, where TSValue is defined by TSItemList
    {
        public Item[] List
        {
            get;
            set;
        }

        public ItemList()
        { }

        public ItemList(Item[] list)
        {
            this.List = list;
        }

        /// <summary>
        /// Lists of different length never match, and each pair at the same index must satisfy
        /// Item.Match. Two empty lists match. Both List arrays and other must be non-null.
        /// </summary>
        public bool Match(ItemList other)
        {
            if (List.Length != other.List.Length)
            {
                return false;
            }

            for (int i = 0; i < other.List.Length; i++)
            {
                Item itemOther = other.List[i];
                Item itemThis = List[i];
                if (!itemThis.Match(itemOther))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses Item.Equals(object) per index. An empty list is never equal, not even to itself.
        /// </summary>
        public bool Equals(ItemList other)
        {
            if (List.Length != other.List.Length)
            {
                return false;
            }

            if (List.Length == 0) // According to documentation, void lists are not equal.
            {
                return false;
            }

            for (int i = 0; i < other.List.Length; i++)
            {
                Item itemOther = other.List[i];
                Item itemThis = List[i];
                if (!itemThis.Equals((object)itemOther))
                {
                    return false;
                }
            }

            return true;
        }
    }
    [Serializable]
    public class TSItemList : TSValueData<ItemList>
    {
        public TSItemList()
            : base(true, false, false)
        {
        }

        public TSItemList(List<Item> list)
            : this(list.ToArray())
        {
        }

        public TSItemList(Item[] list)
            : base(new ItemList(list))
        {
        }

        public override void Reset()
        {
            base.Reset();
        }
        
        public override bool Match(TSValue r)
        {
            if (!(r is TSItemList))
            {
                return false;
            }

            // Compares only the current values, through ItemList.Match.
            return currentVal.Match(((TSItemList)r).CurrentVal);
        }

        public override bool Compare(TSValue r, bool currentVal)
        {
            if (!(r is TSItemList))
            {
                return false;
            }

            if (currentVal)
            {
                // An equal TsValueCounter returns true at once. Otherwise ItemList.Equals decides,
                // so two distinct empty lists compare unequal. Comparing original values throws
                // NotImplementedException.
                return TsValueCounter == r.TsValueCounter ? true : this.currentVal.Equals(((TSItemList)r).CurrentVal);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        protected override bool IsValueChanged
        {
            get
            {
                // Defined only when both values are present; otherwise InvalidProgramException is
                // thrown. Because ItemList.Equals treats empty lists as unequal, an unchanged
                // empty list still reports a change.
                if ((!IsNull) && (!IsOriginalNull))
                {
                    return !Val0.Equals(CurrentVal);
                }
                else
                {
                    throw new InvalidProgramException();
                }
            }
        }
        
        public Item[] CurrentValueList
        {
            get
            {
                return currentVal.List;
            }
        }
    }

    [Serializable]
    public class TSIdent : TSValueData<KeyValue>
    {
        public const int NULL = 0;
        public const int MaxKeys = 10;

        public static TSIdent Null()
        {
            TSIdent tsi = new TSIdent();
            return tsi;
        }

        public TSIdent()
        {
        }

        /// <summary>
        /// The nullable ids are wrapped, in order, into the KeyValue that becomes the value.
        /// </summary>
        public TSIdent(params int?[] args)
            : base(new KeyValue(args))
        {
        }

        public override int GetHashCode()
        {
            // Uses whichever values are non-null: both give Val0's hash XOR the current hash, one
            // gives that one's hash, none gives 0.
            if (!currentValNull && !IsOriginalNull)
            {
                return Val0.GetHashCode() ^ currentVal.GetHashCode();
            }
            else if (!currentValNull)
            {
                return currentVal.GetHashCode();
            }
            else if (!IsOriginalNull)
            {
                return Val0.GetHashCode();
            }
            return 0;
        }
    }

    [Serializable]
    public class TSRef : TSIdent
    {
        public TSRef()
        { }

        public TSRef(params int?[] args)
            : base(args)
        { }

        /// <summary>
        /// Declared separately so TSRef.Null() returns a TSRef instead of the TSIdent from the base
        /// Null.
        /// </summary>
        public static TSRef Null()
        {
            TSRef ts = new TSRef();
            return ts;
        }
    }


    [Serializable]
    [XmlType("TSItemTimeSpan")]
    public class TSTimeSpan : TSValueData<TimeSpan>
    {
        public TSTimeSpan() { }

        public TSTimeSpan(TimeSpan val)
            : base(val)
        {
        }

        /// <summary>
        /// The inherited TimeSpan members are XML-ignored, always return TimeSpan.Zero and drop
        /// writes. The string properties below carry the values instead.
        /// </summary>
        [XmlIgnore]
        public override TimeSpan SerializedCurrentVal { get { return TimeSpan.Zero; } set { } }

        [XmlIgnore]
        public override TimeSpan SerializedVal0 { get { return TimeSpan.Zero; } set { } }

        public string SerializedCurrentValString
        {
            get
            {
                // XmlConvert writes a duration string, so 1 h 30 min becomes "PT1H30M". A null or
                // empty string reads back as TimeSpan.Zero.
                return XmlConvert.ToString(currentVal);
            }
            set
            {
                currentVal = string.IsNullOrEmpty(value) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(value);
            }
        }

        public string SerializedVal0String
        {
            get
            {
                return XmlConvert.ToString(val);
            }
            set
            {
                val = string.IsNullOrEmpty(value) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(value);
            }
        }

        public override string ToString()
        {
            return Format(CurrentVal);
        }

        private string Format(TimeSpan duration)
        {
            // Hours come from TotalHours, so days fold into them: 1 day 2 h 5 min gives "26:05 h".
            return string.Format("{0:0}:{1:00} h", Math.Floor(duration.TotalHours), duration.Minutes);
        }
    }


        
    public class Identifiers
    {
        List<int?> ids;

        public Identifiers()
        {
            ids = new List<int?>();
        }

        public Identifiers(params int?[] ids)
            : this()
        {
            foreach (int? id in ids)
            {
                this.ids.Add(id);
            }
        }

        /// <summary>
        /// Takes the ids from key.Items in order.
        /// </summary>
        public Identifiers(KeyValue key)
            : this(key.Items.ToArray())
        {
        }

        public void Add(int? id)
        {
            ids.Add(id);
        }

        public int?[] Ids
        {
            get
            {
                // Returns a new array on each call, so changing it does not alter the stored ids.
                return ids.ToArray();
            }
        }

        public TSIdent Ident
        {
            get
            {
                // Each read builds a new TSIdent from a copy of the ids, so later Add calls do not
                // change a TSIdent already returned.
                List<int?> lst = new List<int?>();

                foreach (int? id in ids)
                {
                    lst.Add(id);
                }
                
                TSIdent ts = new TSIdent(lst.ToArray());
                return ts;
            }
        }
    }
}
