/*
 * Describes, for each kind of editable value, the metadata that goes with it. Every value carries
 * a key, a tooltip and a label, each text with an optional text id, plus nullable, hidden and
 * identity flags. Each type then adds its own extras, such as defaults, bounds, length limits,
 * enumeration entries or reference predicates. Every description derives from ValueDescription,
 * whose constructor chain fills the shared fields while each subclass stores its extras. Each
 * concrete subclass overrides Clone through its copy constructor. These copies are mostly shallow,
 * so TS wrappers and PredicateCollection objects are shared between an original and its clone.
 */
namespace PRITANEX.Shared.Items
{
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    
    /// <summary>
    /// XmlSerializer recognises a derived object in a ValueDescription-typed member only when its
    /// type is listed here. A new subclass therefore needs its own entry, or serializing it throws.
    /// </summary>
    [SerializableAttribute]
    [XmlIncludeAttribute(typeof(IdentValueDescription))]
    [XmlIncludeAttribute(typeof(TreeReferenceValueDescription))]
    [XmlIncludeAttribute(typeof(StringValueDescription))]
    [XmlIncludeAttribute(typeof(BoolValueDescription))]
    [XmlIncludeAttribute(typeof(TimeSpanValueDescription))]
    [XmlIncludeAttribute(typeof(ParameterValueDescription))]
    [XmlIncludeAttribute(typeof(Int16ValueDescription))]
    [XmlIncludeAttribute(typeof(Int32ValueDescription))]
    [XmlIncludeAttribute(typeof(Int64ValueDescription))]
    [XmlIncludeAttribute(typeof(DecimalValueDescription))]
    [XmlIncludeAttribute(typeof(EnumValueDescription))]
    [XmlIncludeAttribute(typeof(PasswordValueDescription))]
    [XmlIncludeAttribute(typeof(DateValueDescription))]
    [XmlIncludeAttribute(typeof(DateSetValueDescription))]
    [XmlIncludeAttribute(typeof(FileDataValueDescription))]
    [XmlIncludeAttribute(typeof(ReferenceValueDescription))]
    public class ValueDescription : ICloneable
    {
        string key;
        string toolTip;
        /// <summary>
        /// The *TextId fields sit beside the literal toolTip and label text. They are String.Empty
        /// whenever a constructor does not take them.
        /// </summary>
        string toolTipTextId;
        string label;
        string labelTextId;
        bool nullable;
        bool hidden;
        /// <summary>
        /// Set to true by IdentValueDescription and optionally by StringValueDescription. Every
        /// other subclass passes false.
        /// </summary>
        bool identity;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. This one leaves all strings
        /// empty rather than null and all flags false.
        /// </summary>
        public ValueDescription()
            : this(String.Empty, String.Empty, String.Empty, false, false) { }

        public ValueDescription(string key, string toolTip, string label, bool nullable, bool hidden)
            : this(key, toolTip, label, nullable, hidden, false) { }

        /// <summary>
        /// Fills both text ids with String.Empty, so descriptions built through this overload or
        /// the shorter ones carry only literal text.
        /// </summary>
        public ValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, bool identity)
            : this(key, toolTip, String.Empty, label, String.Empty,
                   nullable, hidden, identity)
        { }

        public ValueDescription(string key, string toolTip, string toolTipTextId, string label, string labelTextId, bool nullable, bool hidden, bool identity)
        {
            this.key = key;
            this.toolTip = toolTip;
            this.label = label;
            this.nullable = nullable;
            this.hidden = hidden;
            this.identity = identity;
            this.toolTipTextId = toolTipTextId;
            this.labelTextId = labelTextId;
        }

        /// <summary>
        /// Copies every shared field, including the text ids. Subclasses call it through base(v)
        /// before copying their own extras.
        /// </summary>
        public ValueDescription(ValueDescription v)
            : this(v.key, v.toolTip, v.toolTipTextId, v.label, v.labelTextId, v.nullable, v.hidden, v.identity)
        { }

        /// <summary>
        /// Plain read/write properties with no validation. XmlSerializer fills the fields through
        /// these setters when reading.
        /// </summary>
        public string Key { get { return key; } set { key = value; } }
        public string ToolTip { get { return toolTip; } set { toolTip = value; } }
        public string ToolTipTextId { get { return toolTipTextId; } set { toolTipTextId = value; } }
        public string Label { get { return label; } set { label = value; } }
        public string LabelTextId { get { return labelTextId; } set { labelTextId = value; } }
        public bool Nullable { get { return nullable; } set { nullable = value; } }
        public bool Hidden { get { return hidden; } set { hidden = value; } }
        public bool IsIdentity { get { return identity; } set { identity = value; } }

        /// <summary>
        /// The base throws NotImplementedException, so Clone works only on subclasses that override
        /// it.
        /// </summary>
        public virtual object Clone()
        {
            throw new NotImplementedException();
        }
    }

    [Serializable]
    public class IdentValueDescription : ValueDescription
    {
        /// <summary>
        /// Runs only the base parameterless constructor, so an instance made this way has
        /// IsIdentity false.
        /// </summary>
        public IdentValueDescription() { }

        /// <summary>
        /// Forces IsIdentity to true. Both text ids are left empty.
        /// </summary>
        public IdentValueDescription(string key, string toolTip, string label, bool nullable, bool hidden)
            : base(key, toolTip, label, nullable, hidden, true) { }


        /// <summary>
        /// Goes through the five-argument constructor. The copy therefore has IsIdentity true and
        /// empty ToolTipTextId and LabelTextId, whatever v held.
        /// </summary>
        public IdentValueDescription(IdentValueDescription v)
            : this(v.Key, v.ToolTip, v.Label, v.Nullable, v.Hidden)
        { }

        public override object Clone()
        {
            return new IdentValueDescription(this);
        }
    }

    [Serializable]
    public class TimeSpanValueDescription : ValueDescription
    {
        /// <summary>
        /// Default and bounds are TSTimeSpan objects rather than TimeSpan values. They stay null
        /// after the parameterless constructor.
        /// </summary>
        TSTimeSpan defaultValue;
        TSTimeSpan min;
        TSTimeSpan max;

        public TimeSpanValueDescription() { }

        /// <summary>
        /// maxVal comes before minVal in the argument list. Passing them as (min, max) swaps the
        /// bounds without any error.
        /// </summary>
        public TimeSpanValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, TSTimeSpan defaultValue, TSTimeSpan maxVal, TSTimeSpan minVal)
            : this(key, toolTip, String.Empty, label, String.Empty, nullable, hidden, defaultValue, maxVal, minVal) { }

        public TimeSpanValueDescription(string key, string toolTip, string toolTipTextId, string label, string labelTextId, bool nullable, bool hidden, TSTimeSpan defaultValue, TSTimeSpan maxVal, TSTimeSpan minVal)
            : base(key, toolTip, toolTipTextId, label, labelTextId, nullable, hidden, false)
        {
            this.defaultValue = defaultValue;
            this.max = maxVal;
            this.min = minVal;
        }

        /// <summary>
        /// Passes v.max and v.min in the max-then-min order the constructor expects. The TSTimeSpan
        /// objects themselves are shared with v.
        /// </summary>
        public TimeSpanValueDescription(TimeSpanValueDescription v)
            : this(v.Key, v.ToolTip, v.ToolTipTextId, v.Label, v.LabelTextId, v.Nullable, v.Hidden,
                    v.defaultValue, v.max, v.min)
        { }

        public TSTimeSpan Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
            }
        }

        public TSTimeSpan Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
            }
        }

        public TSTimeSpan Default
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }

        public override object Clone()
        {
            return new TimeSpanValueDescription(this);
        }
    }

    [Serializable]
    public class EnumValueDescription : ValueDescription
    {
        /// <summary>
        /// values holds the allowed entries. valueIdentifiers, valueTextDomain and
        /// defaultValueIdentifier are set only through their properties.
        /// </summary>
        List<string> values;
        List<string> valueIdentifiers;
        string valueTextDomain;
        string defaultValue;

        string defaultValueIdentifier;

        /// <summary>
        /// Only values is created here. ValueIdentifiers, ValueTextDomain, Default and
        /// DefaultIdentifier stay null until assigned.
        /// </summary>
        public EnumValueDescription()
        {
            this.values = new List<string>();
        }

        public EnumValueDescription(string key, string toolTip, string toolTipTextId, string label, string labelTextId, bool nullable, bool hidden, string defaultValue, List<string> values)
            : base(key, toolTip, toolTipTextId, label, labelTextId, nullable, hidden, false)
        {
            // The entries are copied into a new list, so later changes to the caller's list do not
            // reach this description. A null values argument makes the foreach throw.
            this.values = new List<string>();
            foreach (string s in values)
            {
                AddVal(s);
            }

            // If no data is set for default value, the first item is to be used
            if (String.IsNullOrEmpty(defaultValue))
            {
                // With values {"A","B"} and default "", Default becomes "A". An empty list with no
                // default makes values[0] throw ArgumentOutOfRangeException. A given default that
                // is not among the values is kept unchecked.
                this.defaultValue = values[0];
            }
            else
            {
                this.defaultValue = defaultValue;
            }
        }

        /// <summary>
        /// Carries over only the shared fields, Default and Values, so ValueIdentifiers,
        /// ValueTextDomain and DefaultIdentifier of the copy are null. Values is a new list holding
        /// the same strings.
        /// </summary>
        public EnumValueDescription(EnumValueDescription v)
            : this(v.Key, v.ToolTip, v.ToolTipTextId, v.Label, v.LabelTextId, v.Nullable, v.Hidden,
                    v.defaultValue, v.values)
        { }

        /// <summary>
        /// Get and set by reference. Nothing keeps its length in step with Values.
        /// </summary>
        public List<string> ValueIdentifiers
        {
            get
            {
                return valueIdentifiers;
            }
            set
            {
                valueIdentifiers = value;
            }
        }

        public string ValueTextDomain
        {
            get
            {
                return valueTextDomain;
            }
            set
            {
                valueTextDomain = value;
            }
        }

        /// <summary>
        /// Assigning Values replaces the list reference. Default is not checked against the new
        /// entries.
        /// </summary>
        public List<string> Values
        {
            get
            {
                return values;
            }
            set
            {
                values = value;
            }
        }

        /// <summary>
        /// This is the default identifier, used by localizers
        /// </summary>
        public string DefaultIdentifier
        {
            get
            {
                return defaultValueIdentifier;
            }
            set
            {
                defaultValueIdentifier = value;
            }
        }

        /// <summary>
        /// This is the default value to be displayed in an UI / used by code generator and model
        /// </summary>
        public string Default
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }

        /// <summary>
        /// Appends without checking for null or duplicates.
        /// </summary>
        public void AddVal(string s)
        {
            this.values.Add(s);
        }

        public override object Clone()
        {
            return new EnumValueDescription(this);
        }
    }

    [Serializable]
    public abstract class IntXValueDescription<T, TS> : ValueDescription where TS : class
    {
        TS defaultValue;
        TS maxValue;
        TS minValue;

        public IntXValueDescription() { }

        /// <summary>
        /// As with TimeSpanValueDescription, maxVal precedes minVal.
        /// </summary>
        public IntXValueDescription(string key, string toolTip, string toolTipTextId, string label, string labelTextId, bool nullable, bool hidden, TS defaultValue, TS maxVal, TS minVal)
            : base(key, toolTip, toolTipTextId, label, labelTextId, nullable, hidden, false)
        {
            this.defaultValue = defaultValue;
            this.maxValue = maxVal;
            this.minValue = minVal;
        }

        /// <summary>
        /// Reads Default, Max and Min through the properties, so the copy shares those TS objects
        /// with v.
        /// </summary>
        public IntXValueDescription(IntXValueDescription<T,TS> v)
            : this(v.Key, v.ToolTip, v.ToolTipTextId, v.Label, v.LabelTextId, v.Nullable, v.Hidden,
                    v.Default, v.Max, v.Min)
        {
        }

        public TS Min
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }

        public TS Max
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }

        public TS Default
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }
    }

    [Serializable]
    public class Int16ValueDescription : IntXValueDescription<short, TSInt16>
    {
        public Int16ValueDescription()
        { }

        /// <summary>
        /// The short arguments are passed where the base expects TSInt16, so they go through an
        /// implicit conversion to TSInt16.
        /// </summary>
        public Int16ValueDescription(string key, string toolTip, string toolTipTextId, string label, string labelTextid, bool nullable, bool hidden, short defaultValue, short maxVal, short minVal)
            : base(key, toolTip, toolTipTextId, label, labelTextid, nullable, hidden, defaultValue, maxVal, minVal)
        {
        }

        /// <summary>
        /// Copies the shared fields and the TSInt16 references through the base copy constructor.
        /// </summary>
        public Int16ValueDescription(Int16ValueDescription v)
            : base(v)
        {
        }

        public override object Clone()
        {
            return new Int16ValueDescription(this);
        }
    }

    [Serializable]
    public class Int32ValueDescription : IntXValueDescription<int, TSInt32>
    {
        public Int32ValueDescription()
        { }

        public Int32ValueDescription(Int32ValueDescription v)
            : base(v)
        {
        }

        /// <summary>
        /// Leaves both text ids empty and, like the other numeric constructors, takes max before
        /// min.
        /// </summary>
        public Int32ValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, int defaultValue, int maxVal, int minVal)
            : this(key, toolTip, String.Empty, label, String.Empty, nullable, hidden, defaultValue, maxVal, minVal)
        { }

        public Int32ValueDescription(string key, string toolTip, string toolTipTextId, string label, string labelTextId, bool nullable, bool hidden, int defaultValue, int maxVal, int minVal)
            : base(key, toolTip, toolTipTextId, label, labelTextId, nullable, hidden, defaultValue, maxVal, minVal)
        { }

        public override object Clone()
        {
            return new Int32ValueDescription(this);
        }
    }

    [Serializable]
    public class Int64ValueDescription : IntXValueDescription<long, TSInt64>
    {
        /// <summary>
        /// Int64 and Decimal descriptions have no value constructor. Their default and bounds are
        /// set through Default, Max and Min after construction.
        /// </summary>
        public Int64ValueDescription()
        {
        }

        public Int64ValueDescription(Int64ValueDescription v)
            : base(v)
        {
        }

        public override object Clone()
        {
            return new Int64ValueDescription(this);
        }
    }

    [Serializable]
    public class DecimalValueDescription : IntXValueDescription<Decimal, TSDecimal>
    {
        /// <summary>
        /// Same pattern as Int64ValueDescription, with TSDecimal as the wrapper.
        /// </summary>
        public DecimalValueDescription()
        {
        }

        public DecimalValueDescription(DecimalValueDescription v)
            : base(v)
        {
        }

        public override object Clone()
        {
            return new DecimalValueDescription(this);
        }
    }

    [Serializable]
    public class BoolValueDescription : ValueDescription
    {
        TSBool defaultValue;

        public BoolValueDescription() { }

        public BoolValueDescription(string key, string toolTip, string toolTipTextId, string label, string labelTextId, bool nullable, bool hidden, bool defaultValue)
            : base(key, toolTip, toolTipTextId, label, labelTextId, nullable, hidden, false)
        {
            // The plain bool is wrapped in a new TSBool. The copy constructor below reuses that
            // wrapper rather than creating another.
            this.defaultValue = new TSBool(defaultValue);
        }

        public BoolValueDescription(BoolValueDescription v)
            : base(v)
        {
            defaultValue = v.defaultValue;
        }

        public override object Clone()
        {
            return new BoolValueDescription(this);
        }

        public TSBool Default
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }
    }

    [Serializable]
    public class StringValueDescription : ValueDescription
    {
        TSString defaultValue;
        /// <summary>
        /// Length limits are stored as given, without any ordering check between them.
        /// </summary>
        int maxLen;
        int minLen;

        public StringValueDescription() 
        { }

        /// <summary>
        /// Always creates a non-identity string. The overload with the leading bool can mark one as
        /// an identity.
        /// </summary>
        public StringValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, string defaultValue, int maxLen, int minLen)
            : this(false, key, toolTip, label, nullable, hidden, defaultValue, maxLen, minLen)
        { }

        /// <summary>
        /// Uses the six-argument base constructor, so the text ids are empty. The default string is
        /// wrapped in a new TSString.
        /// </summary>
        public StringValueDescription(bool identity, string key, string toolTip, string label, bool nullable, bool hidden, string defaultValue, int maxLen, int minLen)
            : base(key, toolTip, label, nullable, hidden, identity)
        {
            this.defaultValue = new TSString(defaultValue);
            this.maxLen = maxLen;
            this.minLen = minLen;
        }

        /// <summary>
        /// Unlike the value constructors, base(v) also keeps v's text ids. The TSString default is
        /// shared with v.
        /// </summary>
        public StringValueDescription(StringValueDescription v)
            : base(v)
        {
            defaultValue = v.defaultValue;
            maxLen = v.maxLen;
            minLen = v.minLen;
        }

        public override object Clone()
        {
            return new StringValueDescription(this);
        }

        public TSString DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }

        public int MaxLen
        {
            get
            {
                return maxLen;
            }
            set
            {
                maxLen = value;
            }
        }

        public int MinLen
        {
            get
            {
                return minLen;
            }
            set
            {
                minLen = value;
            }
        }
    }

    [Serializable]
    public class PasswordValueDescription : ValueDescription
    {
        TSString defaultValue;
        int maxLen;
        int minLen;

        public PasswordValueDescription() 
        { }

        /// <summary>
        /// Same layout as StringValueDescription, but it goes through the five-argument base
        /// constructor, so identity is always false.
        /// </summary>
        public PasswordValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, string defaultValue, int maxLen, int minLen)
            : base(key, toolTip, label, nullable, hidden)
        {
            this.defaultValue = new TSString(defaultValue);
            this.maxLen = maxLen;
            this.minLen = minLen;
        }

        public PasswordValueDescription(PasswordValueDescription v)
            : base(v)
        {
            defaultValue = v.defaultValue;
            maxLen = v.maxLen;
            minLen = v.minLen;
        }

        public override object Clone()
        {
            return new PasswordValueDescription(this);
        }

        public TSString DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }

        public int MaxLen
        {
            get
            {
                return maxLen;
            }
            set
            {
                maxLen = value;
            }
        }

        public int MinLen
        {
            get
            {
                return minLen;
            }
            set
            {
                minLen = value;
            }
        }
    }

    [Serializable]
    public class DateValueDescription : ValueDescription
    {
        TSDate minValue;
        TSDate maxValue;
        /// <summary>
        /// inclusiveDate and dateType have no constructor parameter. They stay false and
        /// DateType.NotAnInterval unless set through their properties, and the copy constructor
        /// carries them over.
        /// </summary>
        bool inclusiveDate;

        DateType dateType = DateType.NotAnInterval;

        public DateValueDescription()
        {
        }

        /// <summary>
        /// Only the bounds come from the arguments. The text ids are empty.
        /// </summary>
        public DateValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, TSDate minValue, TSDate maxValue)
            : base(key, toolTip, label, nullable, hidden)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        public DateValueDescription(DateValueDescription v)
            : base(v)
        {
            minValue = v.minValue;
            maxValue = v.maxValue;
            inclusiveDate = v.inclusiveDate;
            dateType = v.dateType;
        }

        public override object Clone()
        {
            return new DateValueDescription(this);
        }

        public TSDate MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }

        public TSDate MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }

        public bool InclusiveDate
        {
            get
            {
                return inclusiveDate;
            }
            set
            {
                inclusiveDate = value;
            }
        }

        public DateType DateType
        {
            get
            {
                return dateType;
            }
            set
            {
                dateType = value;
            }
        }
    }

    [Serializable]
    public class DateSetValueDescription : ValueDescription
    {
        string namedDateSetURI;
        /// <summary>
        /// Starts as DateSetOperands.All, which the six-argument constructor also passes. Only the
        /// seven-argument constructor or the Operands setter choose another value.
        /// </summary>
        DateSetOperands dateSetOperands = DateSetOperands.All;

        public DateSetValueDescription()
        {
        }

        public DateSetValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, string namedDateSetURI) : this(key, toolTip, label, nullable, hidden, namedDateSetURI, DateSetOperands.All)
        {
        }

        public DateSetValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, string namedDateSetURI, DateSetOperands dateSetOperands) : base(key, toolTip, label, nullable, hidden)
        {
            this.namedDateSetURI = namedDateSetURI;
            this.dateSetOperands = dateSetOperands;
        }

        public DateSetValueDescription(DateSetValueDescription v) : base(v)
        {
            dateSetOperands = v.dateSetOperands;
            namedDateSetURI = v.namedDateSetURI;
        }

        public override object Clone()
        {
            return new DateSetValueDescription(this);
        }

        public string NamedDateSetURI
        {
            get
            {
                return namedDateSetURI;
            }
            set
            {
                namedDateSetURI = value;
            }
        }


        public DateSetOperands Operands
        {
            get
            {
                return dateSetOperands;
            }
            set
            {
                dateSetOperands = value;
            }
        }
    }

    [Serializable]
    public class FileDataValueDescription : ValueDescription
    {
        string filter;

        public FileDataValueDescription()
        {
        }

        /// <summary>
        /// filter is stored as given, and the text ids are left empty.
        /// </summary>
        public FileDataValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, string filter)
            : base(key, toolTip, label, nullable, hidden)
        {
            this.filter = filter;
        }

        public FileDataValueDescription(FileDataValueDescription v)
            : base(v)
        {
            filter = v.filter;
        }

        public override object Clone()
        {
            return new FileDataValueDescription(this);
        }

        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                filter = value;
            }
        }
    }

    [Serializable]
    public class ReferenceValueDescription : ValueDescription
    {
        // Object reference
        string uri;
        bool one2many;
        PredicateCollection predicate;
        /// <summary>
        /// keyValueList and keyCount are null unless passed to the longer constructors.
        /// </summary>
        string keyValueList;
        string keyCount;
        /// <summary>
        /// keyCache is set only through KeyCache. No constructor takes it, but the copy constructor
        /// copies it.
        /// </summary>
        string keyCache;

        /// <summary>
        /// Unlike the TreeReference and Parameter descriptions, this parameterless constructor
        /// leaves Predicate null.
        /// </summary>
        public ReferenceValueDescription()
            : this(String.Empty, String.Empty, String.Empty, false, false, String.Empty, null)
        { }

        public ReferenceValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, string uri, PredicateCollection predicate)
            : this(key, toolTip, label, nullable, hidden, uri, predicate, false)
        { }

        public ReferenceValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, string uri, PredicateCollection predicate, bool one2Many)
            : this(key, toolTip, label, nullable, hidden, uri, predicate, one2Many, null)
        { }

        public ReferenceValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, 
            string uri, PredicateCollection predicate, bool one2Many, string keyValueList)
            : this(key, toolTip, label, nullable, hidden, uri, predicate, one2Many, keyValueList, null)
        { }

        /// <summary>
        /// Every shorter overload ends here. They supply false for one2Many and null for
        /// keyValueList and keyCount, and identity is always false.
        /// </summary>
        public ReferenceValueDescription(string key, string toolTip, string label, bool nullable, bool hidden,
            string uri, PredicateCollection predicate, bool one2Many, string keyValueList, string keyCount)
            : base(key, toolTip, label, nullable, hidden)
        {
            this.uri = uri;
            this.predicate = predicate;
            this.one2many = one2Many;
            this.keyValueList = keyValueList;
            this.keyCount = keyCount;
        }

        /// <summary>
        /// The PredicateCollection is the same object in both, so changing it through one
        /// description changes the other.
        /// </summary>
        public ReferenceValueDescription(ReferenceValueDescription v)
            : base(v)
        {
            uri = v.uri;
            predicate = v.predicate;
            one2many = v.one2many;
            keyValueList = v.keyValueList;
            keyCount = v.keyCount;
            keyCache = v.keyCache;
        }

        public override object Clone()
        {
            return new ReferenceValueDescription(this);
        }

        public bool One2Many
        {
            get
            {
                return one2many;
            }
            set
            {
                one2many = value;
            }
        }

        public String Uri
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }

        public PredicateCollection Predicate
        {
            get
            {
                return predicate;
            }
            set
            {
                predicate = value;
            }
        }

        public string KeyValueList
        {
            get 
            {
                return keyValueList;
            }
            set
            {
                keyValueList = value;
            }
        }

        public string KeyCount
        {
            get
            {
                return keyCount;
            }
            set
            {
                keyCount = value;
            }
        }

        public string KeyCache
        {
            get
            {
                return keyCache;
            }
            set
            {
                keyCache = value;
            }
        }
    }

    [Serializable]
    public class TreeReferenceValueDescription : ValueDescription
    {
        // Object reference
        PredicateCollection predicate;
        string keyValueList;
        string keyCount;

        /// <summary>
        /// Starts with an empty PredicateCollection rather than null.
        /// </summary>
        public TreeReferenceValueDescription()
        {
            predicate = new PredicateCollection();
        }

        public TreeReferenceValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, PredicateCollection predicate)
            : this(key, toolTip, label, nullable, hidden, predicate, null)
        { }

        public TreeReferenceValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, PredicateCollection predicate, string keyValueList)
            : this(key, toolTip, label, nullable, hidden, predicate, keyValueList, null)
        { }

        /// <summary>
        /// Carries no Uri, unlike ReferenceValueDescription. The shorter overloads pass null for
        /// keyValueList and keyCount.
        /// </summary>
        public TreeReferenceValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, PredicateCollection predicate, string keyValueList, string keyCount)
            : base(key, toolTip, label, nullable, hidden)
        {
            this.predicate = predicate;
            this.keyValueList = keyValueList;
            this.keyCount = keyCount;
        }

        /// <summary>
        /// The predicate collection is shared with v, not duplicated.
        /// </summary>
        public TreeReferenceValueDescription(TreeReferenceValueDescription v)
            : base(v)
        {
            predicate = v.predicate;
            keyValueList = v.keyValueList;
            keyCount = v.keyCount;
        }

        public override object Clone()
        {
            return new TreeReferenceValueDescription(this);
        }

        public PredicateCollection Predicate
        {
            get
            {
                return predicate;
            }
            set
            {
                predicate = value;
            }
        }

        public string KeyValueList
        {
            get 
            {
                return keyValueList;
            }
            set
            {
                keyValueList = value;
            }
        }

        public string KeyCount
        {
            get
            {
                return keyCount;
            }
            set
            {
                keyCount = value;
            }
        }
    }

    [Serializable]
    public class ParameterValueDescription : ValueDescription
    {
        // Object reference
        string uri;
        PredicateCollection predicate;

        /// <summary>
        /// Chains with empty strings and a new empty PredicateCollection, so Predicate is not null
        /// after default construction.
        /// </summary>
        public ParameterValueDescription()
            : this(String.Empty, String.Empty, String.Empty, false, false, String.Empty, new PredicateCollection())
        { }

        public ParameterValueDescription(string key, string toolTip, string label, bool nullable, bool hidden, string uri, PredicateCollection predicate)
            : base(key, toolTip, label, nullable, hidden)
        {
            this.uri = uri;
            this.predicate = predicate;
        }

        /// <summary>
        /// Uri and the PredicateCollection reference are taken over from v, so both descriptions
        /// point at one collection.
        /// </summary>
        public ParameterValueDescription(ParameterValueDescription v)
            : base(v)
        {
            uri = v.uri;
            predicate = v.predicate;
        }

        public override object Clone()
        {
            return new ParameterValueDescription(this);
        }

        public String Uri
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }

        public PredicateCollection Predicate
        {
            get
            {
                return predicate;
            }
            set
            {
                predicate = value;
            }
        }
    }
}
