/*
 * Lets filter operands be compared with ordinary C# == and != syntax, where each operator builds a
 * comparison expression object instead of testing equality. A comparison with another operand
 * keeps it as the right side, while a comparison with any other object wraps that object in an
 * object literal operand. The resulting expressions are what filter parameters are later assigned
 * from.
 */
namespace LanvoTo.WebTime.Bocif {
    public abstract class ResourceFilterOperand {

        /// <summary>
        /// Writing operand == null picks this overload, because ResourceFilterOperand is more
        /// specific than object, so the null right side is replaced by a literal holding null.
        /// </summary>
        public static ResourceFilterExpression operator == (ResourceFilterOperand left, ResourceFilterOperand right) {
            return new ResourceFilterBinaryOperandExpression {
                Left = left,
                Right = right ?? new ResourceFilterObjectLiteralOperand { Value = null },
                Operator = ResourceFilterBinaryComparisonOperator.Equals
            };
        }

        public static ResourceFilterExpression operator != (ResourceFilterOperand left, ResourceFilterOperand right) {
            return new ResourceFilterBinaryOperandExpression {
                Left = left,
                Right = right ?? new ResourceFilterObjectLiteralOperand { Value = null },
                Operator = ResourceFilterBinaryComparisonOperator.NotEquals
            };
        }

        public static ResourceFilterExpression operator == (ResourceFilterOperand left, object right) {
            return new ResourceFilterBinaryOperandExpression {
                Left = left,
                Right = new ResourceFilterObjectLiteralOperand { Value = right },
                Operator = ResourceFilterBinaryComparisonOperator.Equals
            };
        }

        public static ResourceFilterExpression operator != (ResourceFilterOperand left, object right) {
            return new ResourceFilterBinaryOperandExpression {
                Left = left,
                Right = new ResourceFilterObjectLiteralOperand { Value = right },
                Operator = ResourceFilterBinaryComparisonOperator.NotEquals
            };
        }

        /// <summary>
        /// Because == on operands returns an expression rather than a bool, a real identity test on
        /// operands needs Equals or ReferenceEquals, which keep reference semantics here.
        /// </summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override bool Equals(object obj) {
            return base.Equals(obj);
        }
    }
}
