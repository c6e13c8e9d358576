/*
 * TSValueData holding a DateSet. Its Compare matches values by the text from ToStringNoResolve
 * rather than by DateSet equality. With currentVal true it compares the current values: two null
 * currents are equal, and exactly one null makes them unequal. Otherwise it compares the
 * originals, read through Val0.
 */
using System;
using PRITANEX.Shared.DateSet;

namespace PRITANEX.Shared.Items
{
    [Serializable]
    public class TSDateSet : TSValueData<DateSet.DateSet>
    {
        public TSDateSet() : base() { }


        public TSDateSet(DateSet.DateSet dateSet) : base(dateSet)
        { }


        /// <summary>
        /// Returns false for any r that is not a TSDateSet, including a null r.
        /// </summary>
        public override bool Compare(TSValue r, bool currentVal)
        {
            TSDateSet rTypeSafe = r as TSDateSet;

            if (rTypeSafe == null)
            {
                return false;
            }

            if (currentVal) // compare the current values
            {
                if ((currentValNull) && (rTypeSafe.currentValNull))
                {
                    return true;
                }

                // One of the currentVals are null
                if (currentValNull != rTypeSafe.currentValNull)
                {
                    return false;
                }

                // Reached only when both sides have currentValNull false.
                String thisVal = this.currentVal.ToStringNoResolve();
                String rVal = rTypeSafe.currentVal.ToStringNoResolve();

                return thisVal.Equals(rVal);
            }

            // Compares the original values through Val0, which yields the original also in the
            // shared state.
            String thisValNoResolve = this.Val0.ToStringNoResolve();
            String rValNoResolve = rTypeSafe.Val0.ToStringNoResolve();

            return thisValNoResolve.Equals(rValNoResolve);
        }
    }
}
