/*
 * Complement of a DateSet within the calculation period: Enumerate evaluates the operand, merges
 * that result and takes its Inverse against the given time collection. ExtendCalcPeriod flips the
 * inverse flag before delegating, and the named-set update and lookup pass straight through to the
 * operand.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.DateSet {
    [Serializable]
    public class DateSetNot : DateSet {
        private DateSet m_expression;

        public DateSetNot() {
        }

        public DateSetNot(DateSet set) {
            this.m_expression = set;
        }

        public DateSet Expression {
            get {
                return m_expression;
            }
            set {
                m_expression = value;
            }
        }

        public override bool Equals(DateSet other) {
            return (other is DateSetNot) && m_expression.Equals((other as DateSetNot).m_expression);
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd) {
            // Each nesting level toggles the flag, so Not(Not(x)) calls x with the original value.
            return m_expression.ExtendCalcPeriod(!inverse, calcPeriod, extendEnd);
        }

        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation) {
            // The operand's result is merged before Inverse is taken against timeCollection; the
            // inverse is merged again only when mergeOperation is set.
            TimeCollection output = m_expression.Enumerate(timeCollection, mergeOperation, lassoOperation).Merge();
            TimeCollection inv = output.Inverse(timeCollection);

            if (mergeOperation)
                return inv.Merge();
            else
                return inv;
        }

        public override void UpdateNamedDateSetId() {
            m_expression.UpdateNamedDateSetId();
        }

        public override List<DateSetNamed> GetDateSetNamed() {
            // Returns a new list holding the operand's named sets.
            List<DateSetNamed> output = new List<DateSetNamed>();
            output.AddRange(m_expression.GetDateSetNamed());
            return output;
        }

        public override string ToStringNoResolve() {
            return "DateSetNot(" + m_expression.ToStringNoResolve() + ")";
        }

        public override string ToString() {
            return "DateSetNot(" + m_expression.ToString() + ")";
        }

        public override string ToString(string indent) {
            return "DateSetNot(\r\n" + indent + m_expression.ToString(indent + "  ") + "\r\n" + indent + ")";
        }
    }
}
