/*
 * Same shape as DateSetDuringInclusive: endInclusive is set to true directly in the parameterless
 * constructor and passed as true to the base in the other, and only OperatorName differs.
 */
using System;

namespace PRITANEX.Shared.DateSet
{
    [Serializable]
    public class DateSetDuringInclusiveList : DateSetDuring {
        
        public DateSetDuringInclusiveList()
        : base()
        {
            endInclusive = true;
        }

        public DateSetDuringInclusiveList(DateSet dateSet0, DateSet dateSet1)
            : base(dateSet0, dateSet1, true)
        {

        }

        public override string OperatorName {
            get {
                return "DateSetDuringInclusiveList";
            }
        }

    }
}
