namespace LanvoTo.Rule.Absence
{
    using System;

    /// <summary>
    /// Helper class describing one absence period.
    /// </summary>
    public class AbsencePeriod
    {
        /// <summary>
        /// Start time; together with intervalSubTypeId it forms the dictionary key in
        /// AbsenceRuleHelper.
        /// </summary>
        private DateTime d0;
        private decimal percent;
        private int intervalSubTypeId;
        /// <summary>
        /// Null end means the period is ongoing; see IsOngoing.
        /// </summary>
        private DateTime? d1;
        private bool isOpen;

        /// <summary>
        /// Gets or sets the start time of the absence period.
        /// </summary>
        public DateTime D0
        {
            get { return this.d0; }
            set { this.d0 = value; }
        }

        /// <summary>
        /// Gets or sets the end time of the absence period.
        /// </summary>
        public DateTime? D1
        {
            get { return this.d1; }
            set { this.d1 = value; }
        }

        /// <summary>
        /// Gets or sets the percent of planned absence that is of the kind given by the IntervalSubType.
        /// </summary>
        public decimal? Percent
        {
            get { return this.percent; }
            set
            {
                // A null percent is stored as 1, meaning the whole planned absence, so the getter
                // never returns null.
                if (value.HasValue)
                {
                    this.percent = value.Value;
                }
                else
                {
                    this.percent = new decimal(1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the IntervalSubtypeId of the absence period.
        /// </summary>
        public int IntervalSubTypeId
        {
            get { return this.intervalSubTypeId; }
            set { this.intervalSubTypeId = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the D1 has been set (false) or not (true).
        /// </summary>
        public bool IsOngoing
        {
            get
            {
                // Ongoing depends only on D1 and is independent of IsOpen; a period can be open
                // yet already have an end.
                if (this.d1.HasValue)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the planned absence is open (can be extended by actual time registration) or closed.
        /// </summary>
        public bool IsOpen
        {
            get { return this.isOpen; }
            set { this.isOpen = value; }
        }

        /// <summary>
        /// Reset d1, to make open again.
        /// </summary>
        internal void Reset()
        {
            // Only open periods can be made ongoing again; calling this on a closed one throws
            // InvalidOperationException.
            if (!this.isOpen)
            {
                throw new InvalidOperationException("Reset not valid for a closed AbsencePeriod.");
            }

            this.d1 = null;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Ongoing periods show "--" and ">>" in place of the end date and time.
            return string.Format("[{0} {1} - {2} {3}, {4}, {5}]", this.D0.ToShortDateString(), this.D0.ToShortTimeString(), this.D1.HasValue ? this.D1.Value.ToShortDateString() : "--", this.D1.HasValue ? this.D1.Value.ToShortTimeString() : ">>", this.IntervalSubTypeId, this.percent);
        }
    }
}
