/*
 * Generic typed value that keeps a current value and an original one, copying the original lazily.
 * While originalValueStatus is OriginalValueSameAsCurrent, the original counts as equal to
 * currentVal and val is unused. The first SetCurrentValue call, or KeepOriginal, copies currentVal
 * into val and switches to OriginalValue before any new value is written, so Val0 still gives the
 * earlier value. Reset copies val back and returns to the shared state. Equality, hashing and
 * change detection read the original through Val0.
 */
using System;
using System.Xml.Serialization;

namespace PRITANEX.Shared.Items
{
    [Serializable]
    public abstract class TSValueData<T> : TSValue
        where T : IEquatable<T>
    {
        /// <summary>
        /// Holds the original only while the status is OriginalValue; otherwise Val0 reads
        /// currentVal.
        /// </summary>
        protected T val;
        protected T currentVal;

        public TSValueData()
            : base(true, false, false)
        { }


        public TSValueData(bool nullVal, bool readOnly, bool hidden)
            : base(nullVal, readOnly, hidden)
        { }


        /// <summary>
        /// For a value-type T, ReferenceEquals on the boxed argument is always false, so only a
        /// null reference passes nullVal true.
        /// </summary>
        public TSValueData(T val)
            : base(ReferenceEquals(val, null), false, false)
        {
            currentVal = val;
        }


        /// <summary>
        /// r must be a TSValueData&lt;T&gt;. For any other type the as cast yields null and reading
        /// CurrentVal from it throws.
        /// </summary>
        public override void SetCurrentValue(TSValue r)
        {
            // postponed copy: if the original and current are the same the current should not be overriden
            if (this.originalValueStatus == OriginalValueStatus.OriginalValueSameAsCurrent)
            {
                // Example: with current 5 in the shared state, setting 7 first copies 5 into val.
                // Afterwards Val0 reads 5 and CurrentVal reads 7.
                this.originalValueStatus = OriginalValueStatus.OriginalValue;
                this.val = currentVal; 
            }
            
            // The current value is updated
            this.CurrentVal = (r as TSValueData<T>).CurrentVal;
        }


        /// <summary>
        /// E must unbox to exactly T. For example, an int passed for a decimal T throws
        /// InvalidCastException at the (T)(object) cast.
        /// </summary>
        public override void SetCurrentValue<E>(E val)
        {
            // postponed copy: if the original and current are the same the current should not be overriden
            if (this.originalValueStatus == OriginalValueStatus.OriginalValueSameAsCurrent)
            {
                this.originalValueStatus = OriginalValueStatus.OriginalValue;
                this.val = currentVal; 
            }

            // The current value is updated
            this.CurrentVal = (T)(object)val;
        }


        /// <summary>
        /// Acts only when IsChanged is true. If an original exists and the status is OriginalValue,
        /// val is copied back into currentVal; in every such case val is then cleared and the state
        /// returns to shared. Example: val 5 and current 7 become current 5, with Val0 reading 5.
        /// If there is no original, a non-null current is set to null.
        /// </summary>
        public override void Reset()
        {
            if (IsChanged)
            {
                if (!IsOriginalNull)
                {
                    // original value exists in this object
                    if (this.originalValueStatus == OriginalValueStatus.OriginalValue)
                    {
                        this.currentVal = this.val;
                        this.currentValNull = false;
                    }
                    
                    // Note: originalValueStatus == OriginalValueSameAsCurrent => cur=val=nothing to do
                    val = default(T);
                    originalValueStatus = OriginalValueStatus.OriginalValueSameAsCurrent;
                }
                else
                {
                    if (!this.IsNull)
                    {
                        this.IsNull = true;
                        this.currentVal = default(T);
                    }
                }
            }
        }


        /// <summary>
        /// An original marked absent by IsOriginalNull adds 0, so Val0 is not read for it. In the
        /// shared state Val0 is currentVal, so its hash is XORed with itself.
        /// </summary>
        public override int GetHashCode()
        {
            // Not ((IsNull) ^ (IsOriginalNull) ^ (val.GetHashCode()) ^ (currentVal.GetHashCode())) as ((X != 0) == (Y != 0)) != ((X ^ Y) != 0) for random integers X, Y
            return (ReferenceEquals(currentVal, null) ? 0 : currentVal.GetHashCode()) ^ (IsOriginalNull ? 0 : Val0.GetHashCode());
        }
        

        /// <summary>
        /// Same lazy copy as SetCurrentValue, but without writing a new value. Once the state is no
        /// longer shared, further calls do nothing.
        /// </summary>
        protected override void KeepOriginal()
        {
            if (this.originalValueStatus == OriginalValueStatus.OriginalValueSameAsCurrent)
            {
                this.originalValueStatus = OriginalValueStatus.OriginalValue;
                this.val = currentVal;
            }
        }


        /// <summary>
        /// The direct cast throws InvalidCastException when r is not a TSValueData&lt;T&gt;. A null
        /// a equals only a null b; otherwise T.Equals decides.
        /// </summary>
        protected override bool ValueEquals(TSValue r, bool currentVal)
        {
            TSValueData<T> o = (TSValueData<T>)r;
            T a = currentVal ? this.currentVal : Val0, b = currentVal ? o.currentVal : o.Val0;
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }


        /// <summary>
        /// In the shared state Val0 returns currentVal itself, so this reports a change only after
        /// an original has been copied aside.
        /// </summary>
        protected override bool IsValueChanged
        {
            get { return !Val0.Equals(currentVal); }
        }
            

        [XmlIgnore]
        public virtual T CurrentVal
        {
            // Reads pass through CheckNull. Writes clear currentValNull, so even assigning
            // default(T) marks the value as non-null.
            get  
            { 
                CheckNull(); 
                return currentVal; 
            }
            set 
            {
                currentValNull = false; 
                currentVal = value; 
            }
        }


        [XmlIgnore]
        public T Val0
        {
            // CheckOriginalValue runs first. Any status other than OriginalValue or
            // OriginalValueSameAsCurrent ends in an ArgumentException.
            get
            {
                // Argument exception if original value does not exist
                CheckOriginalValue();
                
                if (originalValueStatus == OriginalValueStatus.OriginalValue)
                {   
                    return val; 
                }
                else if (originalValueStatus == OriginalValueStatus.OriginalValueSameAsCurrent)
                {   
                    return currentVal;
                }

                throw new ArgumentException("Operation not supported");
            }
            
            set 
            {   
                val = value;
                originalValueStatus = OriginalValueStatus.OriginalValueUnknown;                
                throw new ArgumentException("Operation not allowed.");
            }
        }


        /// <summary>
        /// Direct field access that skips CheckNull and leaves currentValNull unchanged, unlike
        /// CurrentVal.
        /// </summary>
        public virtual T SerializedCurrentVal
        {
            get { return currentVal; }
            set { currentVal = value; }
        }


        /// <summary>
        /// Writes val without touching originalValueStatus, so Val0 returns a value set here only
        /// while the status is OriginalValue.
        /// </summary>
        public virtual T SerializedVal0
        {
            get { return val; }
            set { val = value; }
        }


        /// <summary>
        /// Goes through CurrentVal, so CheckNull runs before the value is formatted.
        /// </summary>
        public override string ToString()
        {
            return CurrentVal.ToString();
        }
    }
}
