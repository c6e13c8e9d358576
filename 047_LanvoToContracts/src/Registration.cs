/*
 * Holds time registrations and cost centre registrations, plus two singleton comparers that sort
 * registrations by time, ascending or descending, and at equal times place one with a ReasonId
 * ahead of one without.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Contracts {
    [Serializable]
    public class Registration {
        public int RegistrationId { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime Time { get; set; }
        public RegistrationDirection Direction { get; set; }
        public RegistrationDirection AssumedDirection { get; set; }
        public int? ReasonId { get; set; }
        /// <summary>
        /// Only if odt, workpass registration
        /// </summary>
        public int? WorkpassId { get; set; }
    }

    [Serializable]
    public class CostCentreRegistration {
        public int? ResourceMembershipId { get; set; }
        public DateTime Time { get; set; }
        public DateTime? EndTime { get; set; }
    }


    /// <summary>
    /// Used for sorting units by ascending time
    /// </summary>
    public class RegistrationComparer : IComparer<Registration> {

        /// <summary>
        /// Private, so the shared Instance is the only comparer of this type.
        /// </summary>
        RegistrationComparer() { }
        public static readonly IComparer<Registration> Instance = new RegistrationComparer();
        public int Compare(Registration x, Registration y) {
            // Example: at equal times, a registration with ReasonId 4 sorts before one with none;
            // two with reasons, or two without, compare 0 whatever the ids.
            if(x.Time == y.Time) {
                if(x.ReasonId != null && y.ReasonId != null) {
                    return 0;
                }
                if(x.ReasonId != null) {
                    return -1;
                }
                if(y.ReasonId != null) {
                    return 1;
                }
                return 0;
            } else {
                return x.Time.CompareTo(y.Time);
            }
        }
    }

    /// <summary>
    /// Used for sorting units by descending time
    /// </summary>
    public class RegistrationComparerReverse : IComparer<Registration> {

        RegistrationComparerReverse() { }
        public static readonly IComparer<Registration> Instance = new RegistrationComparerReverse();
        /// <summary>
        /// The equal-time rule is not reversed here: a registration with a ReasonId still comes
        /// first, as in the ascending comparer.
        /// </summary>
        public int Compare(Registration x, Registration y) {
            if(x.Time == y.Time) {
                if(x.ReasonId != null && y.ReasonId != null) {
                    return 0;
                }
                if(x.ReasonId != null) {
                    return -1;
                }
                if(y.ReasonId != null) {
                    return 1;
                }
                return 0;
            } else {
                // Operands are swapped to get descending order, so 09:00 sorts before 08:00.
                return y.Time.CompareTo(x.Time);
            }
        }
    }
}
