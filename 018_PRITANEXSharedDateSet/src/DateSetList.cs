/*
 * An n-ary DateSet whose result keeps every operand's entries side by side instead of combining
 * them, while ExtendCalcPeriod returns the merged union of every operand's extended period.
 */
using System;

namespace PRITANEX.Shared.DateSet
{
    [Serializable]
    public class DateSetList : DateSetNAry
    {

        public DateSetList() {
        }

        public DateSetList(DateSet l, DateSet r) : base(l, r) { 

        }

        public DateSetList(params DateSet[] dateSetList)
            : base(dateSetList)
        {
        }

        protected override string OperatorName {
            get {
                return "DateSetList";
            }
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd) {
            TimeCollection output = new TimeCollection();

            // Merging after each union keeps the accumulated period from holding overlapping
            // pieces of different operands' periods.
            foreach (DateSet ds in m_expressions) {
                TimeCollection extendedCalcPeriod = ds.ExtendCalcPeriod(inverse, calcPeriod, extendEnd);
                output = output.Union(extendedCalcPeriod).Merge();
            }
            return output;
        }

        // Note that the List Operator most always return the same number of time entries
        // as PasAndPraesensDuring operators need mergeOperation == false
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation) {
            TimeCollection output = new TimeCollection();

            foreach(DateSet ds in m_expressions) {
                TimeCollection collection = ds.Enumerate(timeCollection, mergeOperation, lassoOperation);
                // Union without Merge, so overlapping entries from different operands stay
                // separate; mergeOperation only reaches the operands, and the combined output is
                // sorted here but never merged.
                output = output.Union(collection);
            }

            output.Sort();
            return output;
        }
    }
}
