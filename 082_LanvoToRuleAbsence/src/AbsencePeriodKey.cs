namespace LanvoTo.Rule.Absence
{
    using System;

    /// <summary>
    /// Key helper class describing an AbsencePeriod in Dictionary.
    /// </summary>
    public class AbsencePeriodKey
    {
        /// <summary>
        /// IntervalSubTypeKey for Key handling.
        /// </summary>
        public int intervalSubTypeId;

        /// <summary>
        /// Start date for Key handling.
        /// </summary>
        public DateTime D0;

        /// <summary>
        /// Equals override.
        /// </summary>
        /// <param name="obj">Argument.</param>
        /// <returns>Indication of equality.</returns>
        public override bool Equals(object obj)
        {
            var key = obj as AbsencePeriodKey;

            // Equality needs the exact same start tick and subtype; this must stay in step with
            // AbsencePeriodKeycomparer.Equals.
            return key != null && key.D0 == this.D0 && key.intervalSubTypeId == this.intervalSubTypeId;
        }

        /// <summary>
        /// GetHashCode override.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // The hash uses the same two fields as Equals, so keys that are equal always hash
            // alike.
            return this.D0.GetHashCode() ^ this.intervalSubTypeId.GetHashCode();
        }

        /// <summary>
        /// ToString override. debug helper.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return string.Format("[{0} {1}, {2}]", this.D0.ToShortDateString(), this.D0.ToShortTimeString(), this.intervalSubTypeId);
        }
    }
}
