/*
 * Flattens nested DateSetAnd operands into one flat list and supplies an IComparer that sets the
 * evaluation order of And operands. Operands that are not DateElement sort first. Among
 * DateElements, DateGreg comes before TimeInterval, and shorter DateGreg Length comes first.
 * Unanchored TimeIntervals come before anchored ones, and anchored ones run from largest to
 * smallest UnitLen. The public Compare dispatches on runtime type to the private overloads.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.DateSet {
    public class AndEvalOrder : IComparer<DateSet> {
        /// <summary>
        /// Recurses into each DateSetAnd, so And(a, And(b, c)) becomes [a, b, c]; every other
        /// operand, including other n-ary operators, is kept as it is and in its original order.
        /// </summary>
        public static List<DateSet> CreateNAryAnd(List<DateSet> expression) {
            List<DateSet> output = new List<DateSet>();

            foreach (DateSet ds in expression) {
                if (ds is DateSetAnd) {
                    output.AddRange(CreateNAryAnd((ds as DateSetAnd).Expressions));
                }
                else {
                    output.Add(ds);
                }
            }

            return output;
        }

        public int Compare(DateSet x, DateSet y) {
            if (object.ReferenceEquals(x, y))
                return 0;

            // Returning 1 when only x is a DateElement puts DateElements after every other kind;
            // two operands that are not elements compare equal, so the sort decides their relative
            // order.
            if (x is DateElement && y is DateElement)
                return this.Compare(x as DateElement, y as DateElement);
            else if (x is DateElement)
                return 1;
            else if (y is DateElement)
                return -1;
            else
                return 0;
        }

        private int Compare(DateElement xde, DateElement yde) {
            // A DateElement pair that is not made of DateGreg and TimeInterval throws
            // ArgumentException.
            if (xde is DateGreg && yde is DateGreg)
                return this.Compare(xde as DateGreg, yde as DateGreg);
            else if (xde is TimeInterval && yde is TimeInterval)
                return this.Compare(xde as TimeInterval, yde as TimeInterval);
            else if (xde is TimeInterval && yde is DateGreg)
                return this.Compare(xde as TimeInterval, yde as DateGreg);
            else if (xde is DateGreg && yde is TimeInterval)
                return this.Compare(xde as DateGreg, yde as TimeInterval);
            else
                throw new System.ArgumentException("Compare(DateElement, DateElement)");
        }

        private int Compare(DateGreg xdg, DateGreg ydg) {
            if (xdg.Length < ydg.Length)
                return -1;
            else if (xdg.Length > ydg.Length)
                return 1;
            else
                return 0;
        }

        private int Compare(DateGreg xdg, TimeInterval yti) {
            return -1;
        }

        private int Compare(TimeInterval xti, DateGreg ydg) {
            return 1;
        }

        private int Compare(TimeInterval xti, TimeInterval yti) {
            // A smaller UnitLen returns 1, so anchored intervals sort by descending UnitLen.
            if (xti.IsAnchored && yti.IsAnchored) {
                if (xti.UnitLen < yti.UnitLen)
                    return 1;
                else if (xti.UnitLen > yti.UnitLen)
                    return -1;
                else
                    return 0;
            }

            if (xti.IsAnchored && !yti.IsAnchored)
                return 1;

            if (!xti.IsAnchored && yti.IsAnchored)
                return -1;

            return 0;
        }
    }
}
