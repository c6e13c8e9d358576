using System;

namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// The summed amount of a pay-type group: the time of its time transactions and the number
    /// of units (or transactions) it holds. It reads as the time amount.
    /// </summary>
    public struct PayrollAccountValue
    {
        private TimeSpan time;
        private int numberOf;

        public PayrollAccountValue(TimeSpan time, int numberOf)
        {
            this.time = time;
            this.numberOf = numberOf;
        }

        /// <summary>Units of a unit account, or the count of time transactions added.</summary>
        public int NumberOf { get { return numberOf; } }

        public bool IsZero { get { return time == TimeSpan.Zero && numberOf == 0; } }

        public bool IsNeg { get { return time < TimeSpan.Zero || numberOf < 0; } }

        public int Hours { get { return time.Hours; } }
        public int Minutes { get { return time.Minutes; } }
        public double TotalHours { get { return time.TotalHours; } }
        public double TotalMinutes { get { return time.TotalMinutes; } }

        public PayrollAccountValue Add(TimeSpan amount, int count)
        {
            return new PayrollAccountValue(time + amount, numberOf + count);
        }

        public static implicit operator TimeSpan(PayrollAccountValue value)
        {
            return value.time;
        }

        public override string ToString()
        {
            return time.ToString();
        }
    }
}
