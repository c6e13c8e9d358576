/*
 * Property operands for four kinds of filter value: an integer id, an Identifier, a string and a
 * boolean flag. Each is filled through TryAssign from an object, the int and string kinds also
 * through TryParse, and the int id through Set. The int and bool kinds keep a separate hasValue
 * field, since their values cannot be null, and convert implicitly to nullable types that give
 * null while unset.
 */
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.Bocif {
    public class ResourceInternalIdentifier : ResourceFilterPropertyOperand {
        private bool hasValue;
        public int Value { get; internal set; }
        public override bool HasValue { get { return hasValue; } }

        internal override bool TryAssign(object value) {
            // A null argument fails both type tests, so the call returns false and leaves Value
            // and hasValue as they were.
            if (value is int?) {
                int? v = (int?) value;
                Value = v ?? 0;
                return hasValue = ((int?) value).HasValue;
            }
            else if (value is int) {
                Value = (int) value;
                return hasValue = true;
            }
            return false;
        }

        internal override bool TryParse(string str) {
            int id = 0;
            // Text that is not an integer, such as "12a", returns false without touching the
            // previous value.
            if (!int.TryParse(str, out id)) return false;
            Value = id;
            hasValue = true;
            return true;
        }

        /// <summary>
        /// Set(null) stores 0 and clears hasValue; Set(5) stores 5 and sets it.
        /// </summary>
        public void Set(int? id) {
            int? val = id;
            Value = val ?? 0;
            hasValue = id != null;
        }

        public static implicit operator int? (ResourceInternalIdentifier id) {
            if (!id.hasValue) return null;
            return id.Value;
        }
    }

    public class ResourceIdentifier : ResourceFilterPropertyOperand {
        public Identifier Value { get; internal set; }
        public override bool HasValue { get { return Value != null; } }

        internal override bool TryAssign(object value) {
            if (value is Identifier) {
                Value = (Identifier)value;
                return true;
            }
            return false;
        }
    }

    public class ResourceStringIdentifier : ResourceFilterPropertyOperand {
        public override bool HasValue { get { return Value != null; } }
        public string Value { get; internal set; }

        internal override bool TryAssign(object value) {
            // Any non-null object is kept as its ToString text, so the int 7 becomes "7".
            if (!ReferenceEquals(value, null)) {
                Value = value.ToString();
                return true;
            }
            return false;
        }

        internal override bool TryParse(string str) {
            // Value is assigned even for an empty string, which then makes HasValue true although
            // the call returns false.
            Value = str;
            return !string.IsNullOrEmpty(str);
        }
    }

    public class ResourceFlag : ResourceFilterPropertyOperand {
        private bool hasValue;
        public bool Value { get; internal set; }
        public override bool HasValue { get { return hasValue; } }

        internal override bool TryAssign(object value) {
            if (value is bool) {
                Value = (bool)value;
                hasValue = true;
                return true;
            }
            return false;
        }

        public static implicit operator bool? (ResourceFlag flag) {
            if (!flag.hasValue) return null;
            return flag.Value;
        }
    }
}
