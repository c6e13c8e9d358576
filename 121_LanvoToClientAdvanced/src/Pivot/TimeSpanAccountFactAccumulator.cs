/*
 * Sums time-span facts into one TimeSpanAccountFact, or returns the shared empty fact when there
 * are none.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Client.Advanced.Pivot;

namespace LanvoTo.Client.Advanced.Pivot
{
    public class TimeSpanAccountFactAccumulator : IAccountFactAccumulator
    {
        public IAccountFact Accumulate(IEnumerable<IAccountFact> facts)
        {
            TimeSpan span = TimeSpan.Zero;
            bool any = false;
            // The loop's declared type casts each element, so a fact that is not a
            // TimeSpanAccountFact throws InvalidCastException.
            foreach (TimeSpanAccountFact fact in facts) {
                any = true;
                span = span.Add(fact.Value);
            }

            if (!any) {
                return EmptyAccountFact.Instance;
            }

            return new TimeSpanAccountFact(span);
        }
    }
}
