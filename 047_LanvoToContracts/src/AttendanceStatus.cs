/*
 * Describes attendance: current availability and interval subtype, an optional expected change
 * with its time and resulting state, and the last registration date.
 */
using System;


namespace LanvoTo.Contracts {
    public class AttendanceStatus {

        public Availability Availability { get; set; }

        public int? IntervalSubtypeId { get; set; }

        public DateTime? ExpectedChange { get; set; }

        public Availability ExpectedAvailability { get; set; }

        public int? ExpectedIntervalSubTypeId { get; set; }

        public DateTime LastRegistrationDate { get; set; }

    }

    /// <summary>
    /// The last three names reuse the values of Unknown, AvailableOffsite and Unavailable, so each
    /// alias compares equal to its partner.
    /// </summary>
    public enum Availability { Unknown, Available, AvailableOffsite, Unavailable, UnAvailableEndsToday, _notSet = Unknown, AvailableOutside = AvailableOffsite, NotAvailable = Unavailable } 
}
