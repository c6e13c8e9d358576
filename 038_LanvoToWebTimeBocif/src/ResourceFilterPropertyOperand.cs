/*
 * Base for operands tied to a filter property: subclasses take values through TryAssign, report
 * HasValue, and reject every string in TryParse unless they override it.
 */
namespace LanvoTo.WebTime.Bocif {
    public abstract class ResourceFilterPropertyOperand : ResourceFilterOperand {
        internal abstract bool TryAssign(object value);
        public abstract bool HasValue { get; }

        internal virtual bool TryParse(string str) {
            return false;
        }
    }
}
