/*
 * Union of operands: ExtendCalcPeriod merges every operand's extended period into one collection,
 * and Enumerate combines the operands' merged results and rejects any TimeInterval operand that is
 * not anchored.
 */
using System;

namespace PRITANEX.Shared.DateSet {
    [Serializable]
    public class DateSetOr : DateSetNAry {

        public DateSetOr() {
        }

        public DateSetOr(DateSet l, DateSet r) : base(l, r) {

        }

        public DateSetOr(params DateSet[] dateSetList)
            : base(dateSetList) {
        }

        protected override string OperatorName {
            get {
                return "DateSetOr";
            }
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd) {
            TimeCollection output = new TimeCollection();

            foreach (DateSet ds in m_expressions) {
                TimeCollection extendedCalcPeriod = ds.ExtendCalcPeriod(inverse, calcPeriod, extendEnd);
                output = output.Union(extendedCalcPeriod).Merge();
            }
            return output;
        }

        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation) {
            TimeCollection output = new TimeCollection();

            foreach (DateSet ds in m_expressions) {
                TimeInterval ti = ds as TimeInterval;
                // The check runs as each operand is reached, so the operands before an unanchored
                // interval have already been enumerated when InvalidOperationException is thrown.
                if (ti != null && !ti.IsAnchored)
                    throw new System.InvalidOperationException("Operator DateSetOr doesn't support Un-Anchored TimeInterval operands.");

                // Both the running output and each operand's result are merged before the union,
                // but the union itself is merged only at the end and only when mergeOperation is
                // set, so entries from different operands may otherwise still overlap.
                output = output.Merge().Union(ds.Enumerate(timeCollection, mergeOperation, lassoOperation).Merge());
            }

            if (mergeOperation)
                return output.Merge();
            else
                return output;
        }

    }
}
