namespace LanvoTo.Rule.Absence
{
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// A comparer for AbsencePeriodKey class.
    /// </summary>
    public class AbsencePeriodKeycomparer : IEqualityComparer<AbsencePeriodKey>, IComparer<AbsencePeriodKey>
    {
        /// <summary>
        /// Instance that handles both IEqualityComparer and IComparer interfaces.
        /// </summary>
        public static readonly AbsencePeriodKeycomparer InstanceAll = new AbsencePeriodKeycomparer();

        /// <summary>
        /// Static for simpler use
        /// </summary>
        public static readonly IEqualityComparer<AbsencePeriodKey> Instance = new AbsencePeriodKeycomparer();

        /// <summary>
        /// Static for simpler use
        /// </summary>
        public static readonly IComparer<AbsencePeriodKey> InstanceComparer = new AbsencePeriodKeycomparer();

        /// <summary>
        /// Every dictionary lookup and removal builds its key here from start and subtype, so those
        /// two fields alone identify a period.
        /// </summary>
        public static AbsencePeriodKey GetKey(DateTime D0, int intervalSubTypeId)
        {
            return new AbsencePeriodKey() { D0 = D0, intervalSubTypeId = intervalSubTypeId };
        }

        /// <summary>
        /// Indicate if keys are the same or not.
        /// </summary>
        /// <param name="x">First key.</param>
        /// <param name="y">Second key.</param>
        /// <returns>Indication of result.</returns>
        public bool Equals(AbsencePeriodKey x, AbsencePeriodKey y)
        {
            // Null keys are not handled; x or y being null throws NullReferenceException.
            if (x.D0 == y.D0 && x.intervalSubTypeId == y.intervalSubTypeId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get a hashcode for the key.
        /// </summary>
        /// <param name="obj">Given key.</param>
        /// <returns>Hash code.</returns>
        public int GetHashCode(AbsencePeriodKey obj)
        {
            // This must match the field set used in Equals, or dictionary lookups will miss keys.
            return obj.D0.GetHashCode() ^ obj.intervalSubTypeId.GetHashCode();
        }

        /// <summary>
        /// Compare two keys.
        /// </summary>
        /// <param name="x">First key.</param>
        /// <param name="y">Second key.</param>
        /// <returns>A comparison result.</returns>
        public int Compare(AbsencePeriodKey x, AbsencePeriodKey y)
        {
            // Keys sort by start time, then by subtype when starts are equal.
            if (x.D0 == y.D0)
            {
                return x.intervalSubTypeId.CompareTo(y.intervalSubTypeId);
            }

            return x.D0.CompareTo(y.D0);
        }
    }
}
