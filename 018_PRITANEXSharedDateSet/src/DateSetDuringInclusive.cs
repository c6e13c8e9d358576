/*
 * A DateSetDuring whose end is inclusive: the parameterless constructor sets endInclusive
 * directly, the other passes true to the base, and OperatorName reports DateSetDuringInclusive.
 */
using System;

namespace PRITANEX.Shared.DateSet {
    [Serializable]
    public class DateSetDuringInclusive : DateSetDuring {
        public DateSetDuringInclusive():base() {
            endInclusive = true;
        }

        public DateSetDuringInclusive(DateSet dateSet0, DateSet dateSet1)
            : base(dateSet0, dateSet1, true) {
        }

        public override string OperatorName {
            get {
                return "DateSetDuringInclusive";
            }
        }

    }
}
