/*
 * Literal operand wrapping any object, including null, which GetObjectValue returns as stored.
 */
namespace LanvoTo.WebTime.Bocif {
    public class ResourceFilterObjectLiteralOperand : ResourceFilterLiteralOperand {
        public object Value { get; set; }

        public override object GetObjectValue() {
            return Value;
        }
    }
}
