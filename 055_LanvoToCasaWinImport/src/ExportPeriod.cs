/*
 * Holds an optional date range where an unset end reads as the widest date: From gives
 * DateTime.MinValue and To gives DateTime.MaxValue, so callers can take .Value without a null
 * check.
 */
using System;
using System.Linq;

namespace LanvoTo.CasaWin.Import
{
    public class ExportPeriod
    {
        private DateTime? from { get; set; }
        private DateTime? to { get; set; }

        public ExportPeriod(DateTime? from, DateTime? to)
        {
            this.from = from;
            this.to = to;
        }

        public DateTime? From
        {
            get
            {
                if (from.HasValue)
                    return from;
                else
                    return DateTime.MinValue;
            }
            set
            {
                from = value;
            }
        }

        public DateTime? To
        {
            get
            {
                if (to.HasValue)
                    return to;
                else
                    return DateTime.MaxValue;
            }
            set
            {
                to = value;
            }
        }

        /// <summary>
        /// Uses the raw fields, so an unset end prints as "null" rather than the MinValue or
        /// MaxValue the getters return; dates follow the current culture.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1}", from.HasValue ? from.Value.ToShortDateString() : "null", to.HasValue ? to.Value.ToShortDateString() : "null");
        }
    }
}
