/*
 * Lets terminals be filtered either by internal identifier or by serial number. A serial number is
 * written as a number prefixed with '#', while any other string is tried as an internal
 * identifier. The serial operand records whether it holds a value and converts to a nullable int,
 * which is null when unset.
 */
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public class TerminalResourceFilter : ResourceFilter
    {
        public ResourceInternalIdentifier Id { get; set; }
        public TerminalSerialNumberResourceFilter SerialNo { get; set; }

        public TerminalResourceFilter()
        {
            Id = new ResourceInternalIdentifier();
            SerialNo = new TerminalSerialNumberResourceFilter();
        }

        protected override ResourceFilterPropertyOperand[] Properties
        {
            get { return new ResourceFilterPropertyOperand[] { Id, SerialNo }; }
        }

        /// <summary>
        /// "#42" sets SerialNo to 42 and stops there; "42" fails the serial parse and is passed to
        /// Id.
        /// </summary>
        public override void AssignFromString(string filter)
        {
            if (SerialNo.TryParse(filter))
            {
                return;
            }
            Id.TryParse(filter);
        }
    }

    public class TerminalSerialNumberResourceFilter : ResourceFilterPropertyOperand
    {
        /// <summary>
        /// Kept separately from Value, because 0 is a valid serial number and so cannot stand for
        /// "unset".
        /// </summary>
        bool hasValue;

        public int Value { get; internal set; }
        public override bool HasValue { get { return hasValue; } }

        /// <summary>
        /// A string goes through the '#' parsing rule and an int is taken as is; any other type is
        /// rejected and leaves the operand unchanged.
        /// </summary>
        internal override bool TryAssign(object value)
        {
            if (value is string)
            {
                return TryParse((string)value);
            }
            if (value is int)
            {
                Value = (int)value;
                return hasValue = true;
            }

            return false;
        }

        internal override bool TryParse(string str)
        {
            int val;
            // "#17" gives 17, while "17", "#", "#x" and empty input all return false and leave
            // Value untouched.
            if (!string.IsNullOrEmpty(str) && str[0] == '#' && int.TryParse(str.Substring(1), out val))
            {
                Value = val;
                return hasValue = true;
            }
            return false;
        }

        public static implicit operator int?(TerminalSerialNumberResourceFilter filter)
        {
            // This lets callers compare the filter with a nullable int directly, getting null when
            // nothing was assigned.
            return filter.hasValue ? (int?)filter.Value : null;
        }
    }

}
