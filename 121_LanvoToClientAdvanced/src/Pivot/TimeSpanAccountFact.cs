using System;
using LanvoTo.Client.Advanced.Pivot;

namespace LanvoTo.Client.Advanced.Pivot
{
    public class TimeSpanAccountFact : IAccountFact
    {
        private TimeSpan value;

        public TimeSpanAccountFact(TimeSpan value)
        {
            this.value = value;
        }

        public TimeSpan Value
        {
            get { return value; }
        }

        /// <summary>
        /// Hours are shown in total and not wrapped at 24, so 26 h 5 min prints "26:05". The sign
        /// is written once in front, and hours and minutes are shown unsigned.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1:0}:{2:00}", value < TimeSpan.Zero ? "-" : "", Math.Abs((int)value.TotalHours), Math.Abs(value.Minutes));
        }

        /// <summary>
        /// Returns hours as a fraction, so 1 h 30 min gives 1.5.
        /// </summary>
        public double? GetNumericValue()
        {
            return value.TotalHours;
        }
    }
}
