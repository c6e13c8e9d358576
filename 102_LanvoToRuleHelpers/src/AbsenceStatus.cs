/*
 * Holds the running absence state for one employee: whether they are sick, qualifying-period and
 * sick-day counters, continuous-absence data, waiting time and lists of sick dates. The
 * constructor sets defaults, and Clear resets the counters between absence runs.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Rule.Helpers
{
    public class AbsenceStatus
    {
        public AbsenceStatus()
        {
            IsSick = false;
            IsInQualifyingPeriod = false;
            SickDay = 0;
            CalendarSickDays = new List<DateTime>();
            ClearAfterPostProcess = false;
            IsInContinuousAbsence = false;
            ContinuousAbsenceIntervalSubTypeId = 0;
            EmptyDaysSickDay = new Dictionary<long, int>();
            FirstSickDay = DateTime.MinValue;
            // WaitingTime starts at TimeSpan.MinValue with HasWaitingTime false, and Clear
            // restores both together.
            WaitingTime = TimeSpan.MinValue;
            HasWaitingTime = false;
            SickDayDate = new List<DateTime>();
            PartDayAbsenSick = new List<PartDayAbsenceSickInterval>();
        }

        /// <summary>
        /// Empties the collections in place, so any reference held to them sees them emptied.
        /// IsSick, ClearAfterPostProcess, FirstSickDay and the Last*Day dates keep their values.
        /// </summary>
        public void Clear()
        {
            IsInQualifyingPeriod = false;
            IsInContinuousAbsence = false;
            QualifyingDay = 0;
            SickDay = 0;
            ContinuousAbsenceIntervalSubTypeId = 0;
            CalendarSickDays.Clear();
            EmptyDaysSickDay.Clear();
            WaitingTime = TimeSpan.MinValue;
            HasWaitingTime = false;
            SickDayDate.Clear();
            PartDayAbsenSick.Clear();
        }

        public bool ClearAfterPostProcess { get; set; }
        public bool IsSick { get; set; }
        public bool IsInQualifyingPeriod { get; set; }
        public int QualifyingDay { get; set; }
        public int SickDay { get; set; }
        public DateTime LastSickDay { get; set; }
        public DateTime LastDay { get; set; }
        public DateTime LastAbsenceDay { get; set; }
        /// <summary>
        /// The private setter means callers can change only the contents; the constructor creates
        /// the list.
        /// </summary>
        public List<DateTime> CalendarSickDays { get; private set; }
        public bool IsInContinuousAbsence { get; set; }
        public int ContinuousAbsenceIntervalSubTypeId { get; set; }
        public Dictionary<long, int> EmptyDaysSickDay { get; set; }

        public DateTime FirstSickDay { get; set; }
        public TimeSpan WaitingTime { get; set; }
        public bool HasWaitingTime { get; set; }
        public List<DateTime> SickDayDate { get; set; }

        public List<PartDayAbsenceSickInterval> PartDayAbsenSick { get; set; }

        /// <summary>
        /// Pairs an optional interval subtype id with an optional reason id for a part-day sick
        /// absence.
        /// </summary>
        public class PartDayAbsenceSickInterval
        {
            public int? IntervalSubTypeId;
            public int? reasonId;
        }
    }
}
