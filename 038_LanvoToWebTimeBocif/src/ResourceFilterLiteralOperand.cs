/*
 * Base for filter operands that carry a constant value, read as a plain object through
 * GetObjectValue.
 */
namespace LanvoTo.WebTime.Bocif {
    public abstract class ResourceFilterLiteralOperand : ResourceFilterOperand {
        public abstract object GetObjectValue();
    }
}
