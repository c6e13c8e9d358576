/*
 * Bit set over RightsAttribute values, one bit per value in an int array, where a null array
 * stands for no rights and is the default struct value. The Create factories fill a new value
 * through the private indexer; Or, And and Not return new values and never change their operands.
 * GetEffective and Sum compute granted rights minus denied ones. The value converts implicitly to
 * EffectiveRights as a BitArray trimmed to the attribute count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvoTo.WebTime.Bocif
{
    public partial struct Rights
    {
        public static Rights Create<T>(IEnumerable<T> list, Func<T, bool> predicate, Func<T, int?> attribute)
        {
            // Keeps items matching the predicate, drops null ids and ids the attribute cache does
            // not define, and turns the rest into attributes.
            return Create(list.Where(predicate).Select(attribute).Where(a => a.HasValue && QueryContext.AttributeCache.IsDefined(a.Value)).Select(a => QueryContext.AttributeCache.GetAttributeFromId(a.Value)));
        }
        public static Rights Create(IEnumerable<RightsAttribute> attributes)
        {
            Rights result = new Rights();
            foreach (var attribute in attributes)
                result[attribute] = true;
            return result;
        }
        public static Rights Create(params RightsAttribute[] attributes)
        {
            Rights result = new Rights();
            for (int i = 0; i < attributes.Length; i++)
                result[attributes[i]] = true;
            return result;
        }
        public static Rights GetEffective(Rights granted, Rights denied)
        {
            // Computes granted AND NOT denied; with no denied mask, granted is returned unchanged,
            // and with no granted mask the result is Empty.
            if (denied.mask == null) return granted;
            if (granted.mask == null) return Empty;
            return granted.And(denied.Not());
        }
        public static readonly Rights Empty = new Rights();
        /// <summary>
        /// The mask holds one bit per enum value (indexed by the value, which the later members
        /// number apart), packed 32 to an int. For example, 40 values need 2 ints, and 8 bits are
        /// used in the last one.
        /// </summary>
        private static int attributeCount = Enum.GetValues(typeof(RightsAttribute)).Cast<int>().Max() + 1;
        /// <summary>
        /// Ceiling division, for example 32 values give (32 + 31) / 32 = 1 int.
        /// </summary>
        private static int attributeDwords = (attributeCount + 31) / 32;
        private static readonly BitArray emptyBitArray = new BitArray(attributeCount);

        /// <summary>
        /// Copying a Rights copies only this reference, so Or can return a value sharing its
        /// operand's array; only the Create factories write into an array, and only on their own
        /// new result.
        /// </summary>
        int[] mask;

        private Rights(int[] mask)
        {
            this.mask = mask;
            CleanMask();
        }
        /// <summary>
        /// Clears the bits past the last attribute in the last int, so Not cannot set bits that
        /// have no enum value and Equals and IsEmpty see only real bits. With 40 values, 40 % 32 =
        /// 8, ~(-1 &lt;&lt; 8) keeps the low 8 bits of mask[1].
        /// </summary>
        private void CleanMask()
        {
            if (mask == null) return;
            if ((attributeCount % 32) != 0)
                mask[attributeDwords - 1] &= ~(-1 << (int)(attributeCount % 32));
        }
        public bool this[RightsAttribute attribute]
        {
            get
            {
                if (mask == null) return false;
                int a = (int)attribute;
                // a >> 5 picks the int and a & 31 the bit inside it; attribute 37 lives in bit 5
                // of mask[1].
                return (mask[a >> 5] & (1 << (a & (32 - 1)))) != 0;
            }
            private set
            {
                // The array is allocated on the first write.
                if (mask == null) mask = new int[attributeDwords];
                int a = (int)attribute;
                if (value)
                    mask[a >> 5] |= 1 << (a & (32 - 1));
                else
                    mask[a >> 5] &= ~(1 << (a & (32 - 1)));
            }
        }
        /// <summary>
        /// A non-null mask with all bits clear counts as empty here but is not equal to Empty under
        /// Equals, which treats null and non-null masks as different.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (mask == null) return true;
                for (int i = 0; i < mask.Length; i++)
                    if (mask[i] != 0) return false;
                return true;
            }
        }
        public Rights Or(Rights rights)
        {
            // A side with no mask contributes nothing, so the other operand is returned as is.
            if (this.mask == null) return rights;
            if (rights.mask == null) return this;
            int[] mask = new int[attributeDwords];
            for (int i = 0; i < attributeDwords; i++)
                mask[i] = this.mask[i] | rights.mask[i];
            return new Rights(mask);
        }
        public Rights And(Rights rights)
        {
            // When one side has a null mask the intersection is empty, so And with
            // Empty gives an empty set.
            if (this.mask == null) return Empty;
            if (rights.mask == null) return Empty;
            int[] mask = new int[attributeDwords];
            for (int i = 0; i < attributeDwords; i++)
                mask[i] = this.mask[i] & rights.mask[i];
            return new Rights(mask);
        }
        public Rights Not()
        {
            // All bits are flipped, and the constructor's CleanMask then removes those beyond the
            // attribute count.
            int[] mask = new int[attributeDwords];
            for (int i = 0; i < attributeDwords; i++)
                mask[i] = ~this.mask[i];
            return new Rights(mask);
        }
        /// <summary>
        /// Computes (this OR granted) AND NOT denied; Empty when neither this nor granted has a
        /// mask, and the plain union when denied has none.
        /// </summary>
        public Rights Sum(Rights granted, Rights denied)
        {
            if (mask == null && granted.mask == null) return Empty;
            var combined = Or(granted);
            if (denied.mask == null) return combined;
            return combined.And(denied.Not());
        }
        public override string ToString()
        {
            if (mask == null) return "<none>";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < attributeCount; i++)
                if (this[(RightsAttribute)i])
                    sb.Append(((RightsAttribute)i).ToString() + ", ");
            // Trims the trailing ", " left by the last name.
            if (sb.Length > 0) sb.Length -= 2;
            return sb.ToString();
        }
        public override bool Equals(object obj)
        {
            if (!(obj is Rights)) return false;
            Rights other = (Rights)obj;
            if (mask == null && other.mask == null) return true;
            if (mask == null || other.mask == null) return false;
            for (int i = 0; i < attributeDwords; i++)
                if (mask[i] != other.mask[i]) return false;
            return true;
        }
        public override int GetHashCode()
        {
            int base32hash = -1047578147;
            // A null mask gets a fixed hash, while each allocated mask folds in every int, so
            // values that are equal under Equals give equal hashes.
            if (mask == null) return base32hash;
            for (int i = 0; i < attributeDwords; i++)
                base32hash *= -1521134295 + mask[i];
            return base32hash;
        }

        public static bool operator ==(Rights a, Rights b) { return a.Equals(b); }
        public static bool operator !=(Rights a, Rights b) { return !a.Equals(b); }
        public static implicit operator EffectiveRights(Rights rights)
        {
            // BitArray built from ints has 32 bits per int, so Length trims it to attributeCount
            // bits.
            return new EffectiveRights(rights.mask == null ? emptyBitArray : new BitArray(rights.mask) { Length = attributeCount });
        }
    }
}
