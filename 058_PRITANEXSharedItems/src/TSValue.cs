using System;
using System.Threading;
using System.Xml.Serialization;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// Where the original value is kept: in val, in currentVal (no change yet) or nowhere (no original).
    /// </summary>
    public enum OriginalValueStatus
    {
        OriginalValue,
        OriginalValueSameAsCurrent,
        OriginalValueUnknown
    }

    /// <summary>
    /// Base of every change-tracked value; every subclass must be listed with XmlInclude.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(TSString)), XmlInclude(typeof(TSEnum)), XmlInclude(typeof(TSPassword))]
    [XmlInclude(typeof(TSInt16)), XmlInclude(typeof(TSInt32)), XmlInclude(typeof(TSInt64)), XmlInclude(typeof(TSUInt))]
    [XmlInclude(typeof(TSDecimal)), XmlInclude(typeof(TSBool)), XmlInclude(typeof(TSDate)), XmlInclude(typeof(TSTimeSpan))]
    [XmlInclude(typeof(TSDateSet)), XmlInclude(typeof(TSIdent)), XmlInclude(typeof(TSRef)), XmlInclude(typeof(TSItemList))]
    [XmlInclude(typeof(TSBlob)), XmlInclude(typeof(TSFileData))]
    public abstract class TSValue
    {
        static int counter;

        protected OriginalValueStatus originalValueStatus;
        protected bool currentValNull;
        protected bool readOnly;
        protected bool hidden;
        int tsValueCounter = Interlocked.Increment(ref counter);

        /// <summary>
        /// A value built null has no original; otherwise the original shares the current slot.
        /// </summary>
        protected TSValue(bool nullVal, bool readOnly, bool hidden)
        {
            currentValNull = nullVal;
            originalValueStatus = nullVal ? OriginalValueStatus.OriginalValueUnknown : OriginalValueStatus.OriginalValueSameAsCurrent;
            this.readOnly = readOnly;
            this.hidden = hidden;
        }

        public abstract void SetCurrentValue(TSValue r);

        public abstract void SetCurrentValue<E>(E val);

        public abstract void Reset();

        /// <summary>
        /// Moves the original out of the shared slot before the current value changes.
        /// </summary>
        protected abstract void KeepOriginal();

        /// <summary>
        /// Compares original and current; called only when both exist.
        /// </summary>
        protected abstract bool IsValueChanged { get; }

        /// <summary>
        /// Compares the current (or original) values of two values of the same value type.
        /// </summary>
        protected abstract bool ValueEquals(TSValue r, bool currentVal);

        public OriginalValueStatus OriginalValueStatus
        {
            get { return originalValueStatus; }
            set { originalValueStatus = value; }
        }

        public bool IsNull
        {
            get { return currentValNull; }
            set
            {
                if (value && !currentValNull)
                {
                    KeepOriginal();
                }
                currentValNull = value;
            }
        }

        public bool IsReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        public bool IsHidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        /// <summary>
        /// Number given at creation and kept through serialization, so copies of one value share it.
        /// </summary>
        public int TsValueCounter
        {
            get { return tsValueCounter; }
            set { tsValueCounter = value; }
        }

        public bool IsOriginalNull
        {
            get
            {
                return originalValueStatus == OriginalValueStatus.OriginalValueUnknown
                    || (originalValueStatus == OriginalValueStatus.OriginalValueSameAsCurrent && currentValNull);
            }
        }

        public bool IsChanged
        {
            get
            {
                if (currentValNull && IsOriginalNull)
                {
                    return false;
                }
                if (currentValNull != IsOriginalNull)
                {
                    return true;
                }
                return IsValueChanged;
            }
        }

        protected void CheckNull()
        {
            if (currentValNull)
            {
                throw new NullReferenceException("Value is null");
            }
        }

        protected void CheckOriginalValue()
        {
            if (IsOriginalNull)
            {
                throw new ArgumentException("Original value does not exist");
            }
        }

        /// <summary>
        /// Compares current values (currentVal true) or original values; nulls equal only nulls.
        /// </summary>
        public virtual bool Compare(TSValue r, bool currentVal)
        {
            if (ReferenceEquals(r, null) || !GetType().IsInstanceOfType(r) && !r.GetType().IsInstanceOfType(this))
            {
                return false;
            }
            bool thisNull = currentVal ? currentValNull : IsOriginalNull;
            bool rNull = currentVal ? r.currentValNull : r.IsOriginalNull;
            if (thisNull || rNull)
            {
                return thisNull == rNull;
            }
            return ValueEquals(r, currentVal);
        }

        public virtual bool Match(TSValue r)
        {
            return Compare(r, true);
        }

        public override bool Equals(object obj)
        {
            TSValue r = obj as TSValue;
            return Compare(r, true) && Compare(r, false);
        }

        public static bool operator ==(TSValue l, TSValue r)
        {
            if (ReferenceEquals(l, r))
            {
                return true;
            }
            return !ReferenceEquals(l, null) && l.Equals(r);
        }

        public static bool operator !=(TSValue l, TSValue r)
        {
            return !(l == r);
        }
    }
}
