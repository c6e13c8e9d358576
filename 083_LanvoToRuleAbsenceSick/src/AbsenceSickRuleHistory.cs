/*
 * Tracks sick periods across successive absence intervals. AbsenceSickRuleHistory keeps a list of
 * AbsenceSickPeriod objects and acts only on the last one. CreateOrReOpen either starts a new
 * period or reopens the last one when the gap since it ended is below NewSicknessAfter days;
 * Update records the start of the latest sick day, and Close or CloseByLastUpdate end the open
 * sub-period. Each AbsenceSickPeriod holds TimeEntry sub-periods, and an open one ends at
 * DateTime.MaxValue. Every TimeCollection passed in must hold exactly one entry, and the open and
 * closed checks force calls to alternate between opening and updating or closing.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.DateSet;
using PRITANEX.Collections;
using System.Xml.Serialization;
using LanvoTo.Contracts;

namespace LanvoTo.Rule.Absence.Sick
{
    public class AbsenceSickRuleHistory
    {
        public int NewSicknessAfter;
        public bool SickPeriodEndsAtLastSickDay;
        /// <summary>
        /// Ordered oldest first, and only the last element is opened, updated or closed;
        /// TryGetDayCount is the only reader that searches the whole list.
        /// </summary>
        public List<AbsenceSickPeriod> sickPeriods = new List<AbsenceSickPeriod>();

        /// <summary>
        /// if this is true, the next check for the end of a subperiod returns true once.
        /// </summary>
        private bool EndOfSubperiod;

        public DateTime PeriodStart
        { get; set; }

        public AbsenceSickRuleHistory() { }

        /// <summary>
        /// Copies just the two settings the history needs, so later changes to the header do not
        /// reach an existing history.
        /// </summary>
        public AbsenceSickRuleHistory(AbsenceSickRuleConfigurationHeader configuration)
        {
            NewSicknessAfter = configuration.NewSicknessAfter;
            sickPeriods = new List<AbsenceSickPeriod>();
            SickPeriodEndsAtLastSickDay = configuration.SickPeriodEndsAtLastSickDay;
        }
        /// <summary>
        /// Array view of the list that can be assigned as a whole; the setter replaces the list
        /// outright.
        /// </summary>
        public AbsenceSickPeriod[] SickPeriods
        {
            get
            {
                return sickPeriods.ToArray();
            }
            set
            {
                sickPeriods = value.ToList();

            }
        }

        /// <summary>
        /// If the last sick period is open, the history is open - a new interval should not be produced since it would affect this interval.
        /// </summary>
        /// <returns></returns>
        public bool IsOpen()
        {
            var last = Last();
            return last != null && last.IsOpen();
        }

        public bool IsClosed()
        {
            return !IsOpen();
        }
        /// <summary>
        /// Compares the earliest start of the period specified to the last opened periods start
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public bool IsStartOfSubperiod(TimeCollection period)
        {
            var last = Last();
            if (last == null)
                return false;
            return last.IsStartOfSubperiod(period);
        }


        /// <summary>
        /// The flag set by CloseByLastUpdate makes the first call after that close return true and
        /// then clears it. Because the flag is private, an XmlSerializer does not write it. An
        /// empty history returns false and leaves the flag untouched.
        /// </summary>
        public bool IsEndOfSubperiod(TimeCollection period)
        {
            var last = Last();
            if (last == null)
                return false;
            if (EndOfSubperiod)
            {
                EndOfSubperiod = false;
                return true;
            }
            return last.IsEndOfSubperiod(period);
        }

        /// <summary>
        /// Sets the last reported date - the latest day the component is aware of
        /// </summary>
        /// <param name="reportDate"></param>
        public void SetLastReportedDate(DateTime reportDate)
        {
            var last = Last();
            if (last == null)
                return;
            last.SetLastReportedDate(reportDate);
        }

        public int GetDaysSinceLastReportedDate(DateTime date)
        {
            var last = Last();
            if (last == null)
                return 0;
            return last.GetDaysSinceLastReportedDate(date);
        }

        /// <summary>
        /// Throws if the last period is still open, so it must first be closed. EndDay is read only
        /// after this check, because EndDay throws on an open period.
        /// </summary>
        public void CreateOrReOpen(TimeCollection period)
        {
            if (IsOpen())
                throw new InvalidOperationException();
            var period2 = GetTimeEntry(period);
            var last = Last();
            if (last != null)
                if (SickPeriodEndsAtLastSickDay)
                {
                    // Whole-day mode: the gap is rounded and one is subtracted. With
                    // NewSicknessAfter 5, a last end of the 1st at midnight and a new start of the
                    // 6th at midnight, 5 - 1 = 4 is below 5, so the last period is reopened.
                    if ((int)Math.Round(period2.D0.Subtract(last.EndDay).TotalDays, 0, MidpointRounding.ToEven) - 1 < NewSicknessAfter)
                    {
                        // Reopening appends a new open sub-period to the same sickness, so the day
                        // count carries on from the earlier sub-periods.
                        last.Reopen(period);
                        return;
                    }
                }
                else if (SickPeriodEndsAtLastSickDay == false)
                {
                    // Measured from the new entry's start and compared as a
                    // TimeSpan, so fractional days count here without rounding.
                    if (period2.D0.Subtract(last.EndDay) < TimeSpan.FromDays(NewSicknessAfter))
                    {
                        last.Reopen(period);
                        return;
                    }
                }
            // With the same example in time-span mode, 5 days is not below 5, so a new period is
            // started here.
            sickPeriods.Add(new AbsenceSickPeriod(period));
        }

        /// <summary>
        /// Requires an open last period; it only moves that period's start-of-last-sick-day marker.
        /// </summary>
        public void Update(TimeCollection period)
        {
            if (IsClosed())
                throw new InvalidOperationException();
            var last = Last();
            if (last == null)
                throw new InvalidOperationException();
            last.Update(period);
        }

        public void CloseByLastUpdate()
        {
            if (IsClosed())
                throw new InvalidOperationException();
            var last = Last();
            if (last == null)
                throw new InvalidOperationException();
            last.CloseByLastUpdate();
            // Set after the close so that the next IsEndOfSubperiod call reports the end even when
            // dates do not match.
            EndOfSubperiod = true;
        }

        /// <summary>
        /// closes the last sick period in the history.
        /// </summary>
        /// <param name="period"></param>
        public void Close(TimeCollection period)
        {
            if (IsClosed())
                throw new InvalidOperationException();
            var last = Last();
            if (last == null)
                throw new InvalidOperationException();
            // Ends the open sub-period at the start of the given entry, not at its end.
            last.Close(period);
        }

        /// <summary>
        /// gets the day count by count the sick days from the start of the first absence interval to the day specified.
        /// </summary>
        /// <param name="workpassStart"></param>
        /// <returns></returns>
        public int DayCount(DateTime workpassStart)
        {
            // Only an open history can be counted. For past dates on any period, TryGetDayCount is
            // used instead.
            if (IsClosed())
                throw new InvalidOperationException();
            var last = Last();
            if (last == null)
                throw new InvalidOperationException();
            return last.DayInPeriod(workpassStart, SickPeriodEndsAtLastSickDay);
        }

        /// <summary>
        /// get the last entered sick period.
        /// May be null.
        /// </summary>
        /// <returns></returns>
        private AbsenceSickPeriod Last()
        {
            return sickPeriods.Count == 0 ? null : sickPeriods[sickPeriods.Count - 1];
        }

        public bool TryGetDayCount(DateTime workpassStart, out int dayCount)
        {
            dayCount = -1;
            // Picks the first period that starts on or before the date and is open or ends on or
            // after it. The || short-circuits, so EndDay is never read for an open period. With no
            // match it returns false and dayCount stays -1.
            var period = sickPeriods.Where((p) => p.StartDay <= workpassStart && (p.IsOpen() || p.EndDay >= workpassStart)).FirstOrNull();
            if (ReferenceEquals(period, null))
                return false;
            dayCount = period.DayInPeriod(workpassStart, SickPeriodEndsAtLastSickDay);
            return true;
        }

        /// <summary>
        /// Throws ArgumentException unless the collection has exactly one entry, which every caller
        /// here relies on.
        /// </summary>
        public static TimeEntry GetTimeEntry(TimeCollection period)
        {
            if (period.List.Count != 1)
                throw new ArgumentException("Noll eller fler än en period stöds inte.");
            return period.List[0];
        }
    }


    /// <summary>
    /// One continuous sickness made of sub-periods. Gaps between them do not count as sick days,
    /// but they do not restart the count.
    /// </summary>
    public class AbsenceSickPeriod
    {
        public bool DayOfQualifyingPeriod;
        /// <summary>
        /// The TimeEntry list is excluded from XML, and the Entries property carries the same data
        /// as start and end pairs.
        /// </summary>
        [XmlIgnore]
        public List<TimeEntry> absencePeriods;
        public DateTime? lastReportedDate;
        /// <summary>
        /// Start of the most recently reported sick day. CloseByLastUpdate uses it as the end of
        /// the open sub-period.
        /// </summary>
        public DateTime? startOfLastSickDay;
        private DateTime? lastDay;

        public AbsenceSickPeriod()
        {
            absencePeriods = new List<TimeEntry>();
        }
        /// <summary>
        /// Opens the first sub-period at the entry's start, with an end of DateTime.MaxValue that
        /// marks it as open.
        /// </summary>
        public AbsenceSickPeriod(TimeCollection period)
            : this()
        {
            absencePeriods.Add(new TimeEntry(AbsenceSickRuleHistory.GetTimeEntry(period).D0, DateTime.MaxValue));
            startOfLastSickDay = AbsenceSickRuleHistory.GetTimeEntry(period).D0;
        }


        [XmlIgnore]
        public DateTime StartDay
        {
            get
            {
                if (absencePeriods.Count == 0)
                    throw new ArgumentException("Zero absenceperiods disallowed.");
                return absencePeriods[0].D0;
            }
        }
        /// <summary>
        /// Throws while the last sub-period is open, because its end is still the DateTime.MaxValue
        /// marker.
        /// </summary>
        [XmlIgnore]
        public DateTime EndDay
        {
            get
            {
                if (absencePeriods.Count == 0)
                    throw new ArgumentException("Zero absenceperiods disallowed.");
                if (IsOpen())
                    throw new InvalidOperationException();
                return absencePeriods[absencePeriods.Count - 1].D1;
            }
        }
        public AbsenceSickPeriodEntry[] Entries
        {
            get
            {
                return absencePeriods.Select(t => new AbsenceSickPeriodEntry { Start = t.D0, End = t.D1 }).ToList().ToArray();
            }
            set
            {
                // Replaces the list on assignment, which is how the XmlIgnore'd sub-periods are
                // restored.
                absencePeriods = value.Select(t => new TimeEntry(t.Start, t.End)).ToList();
            }
        }

        public void SetLastReportedDate(DateTime reportDate)
        {
            lastReportedDate = reportDate;
        }

        public int GetDaysSinceLastReportedDate(DateTime date)
        {
            // Throws if no report date was ever set, since the nullable has no value. The result
            // is rounded half to even, so 2.5 days gives 2.
            return (int)Math.Round(date.Subtract(lastReportedDate.Value).TotalDays, 0, MidpointRounding.ToEven);
        }

        public bool IsOpen()
        {
            if (absencePeriods.Count == 0)
                throw new ArgumentException("Zero absenceperiods disallowed.");
            // Open means the last sub-period still ends at DateTime.MaxValue; earlier sub-periods
            // are not checked.
            return absencePeriods[absencePeriods.Count - 1].D1.Equals(DateTime.MaxValue);
        }
        public bool IsClosed()
        {
            return !IsOpen();
        }

        /// <summary>
        /// Checks if the supplied period starts on the latest day reported
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public bool IsStartOfSubperiod(TimeCollection period)
        {
            var last = absencePeriods[absencePeriods.Count - 1];

            if (last.D0 == AbsenceSickRuleHistory.GetTimeEntry(period).D0)
                return true;
            return false;
        }

        /// <summary>
        /// Checks if the supplied period starts on the end of the latest closed absence period
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public bool IsEndOfSubperiod(TimeCollection period)
        {
            // An open sub-period never matches, so only a closed end that equals the new entry's
            // start counts.
            var last = absencePeriods[absencePeriods.Count - 1];
            if (!last.D1.Equals(DateTime.MaxValue))
            {
                if (last.D1 == AbsenceSickRuleHistory.GetTimeEntry(period).D0)
                {
                    return true;
                }
            }
            return false;
        }

        public void Update(TimeCollection period)
        {
            startOfLastSickDay = AbsenceSickRuleHistory.GetTimeEntry(period).D0;
        }

        public void CloseByLastUpdate()
        {
            if (absencePeriods.Count == 0)
                throw new ArgumentException("Zero absenceperiods disallowed.");
            if (ReferenceEquals(startOfLastSickDay, null) || !startOfLastSickDay.HasValue)
                throw new ArgumentNullException("lastPeriodEnd");

            var last = absencePeriods[absencePeriods.Count - 1];
            // Ends the open sub-period at the recorded start of the last sick day instead of at a
            // caller-supplied date.
            absencePeriods[absencePeriods.Count - 1] = new TimeEntry(last.D0, startOfLastSickDay.Value);
        }
        public void Close(TimeCollection period)
        {
            if (absencePeriods.Count == 0)
                throw new ArgumentException("Zero absenceperiods disallowed.");
            var last = absencePeriods[absencePeriods.Count - 1];
            // Unlike CloseByLastUpdate, this needs no prior Update, and the end is taken from the
            // given entry's start.
            absencePeriods[absencePeriods.Count - 1] = new TimeEntry(last.D0, AbsenceSickRuleHistory.GetTimeEntry(period).D0);
        }
        public void Reopen(TimeCollection period)
        {
            if (IsOpen())
                throw new InvalidOperationException("Unable to re-open an open period.");
            // Keeps the earlier sub-periods and resets the last-sick-day marker to the new start.
            absencePeriods.Add(new TimeEntry(AbsenceSickRuleHistory.GetTimeEntry(period).D0, DateTime.MaxValue));
            startOfLastSickDay = AbsenceSickRuleHistory.GetTimeEntry(period).D0;
        }

        /// <summary>
        /// Adds up the lengths of sub-periods that ended before the date, plus the elapsed part of
        /// the one containing it. For example, with sub-periods from the 1st to the 3rd and from
        /// the 10th (open) and a date of the 12th, whole-day mode gives 2+1+2 = 5 and time-span
        /// mode gives 2+2 = 4.
        /// </summary>
        public int DayInPeriod(DateTime dte, bool SickPeriodEndsAtLastSickDay)
        {
            var tStp = TimeSpan.Zero;
            foreach (TimeEntry sickPeriod in absencePeriods)
            {
                // An open sub-period ends at DateTime.MaxValue, so it never takes this branch and
                // is only counted in part. A date exactly at a closed end takes neither branch.
                if (dte > sickPeriod.D1)
                {
                    if (SickPeriodEndsAtLastSickDay)
                    {
                        tStp += sickPeriod.D1 - sickPeriod.D0 + TimeSpan.FromDays(1);
                    }
                    else
                    {
                        tStp += sickPeriod.D1 - sickPeriod.D0;
                    }
                    
                }
                else if (dte >= sickPeriod.D0 && dte < sickPeriod.D1)
                {
                    var tmp = dte.Subtract(sickPeriod.D0);
                    tStp += tmp;
                }
            }
            // Rounded half to even, so 3.5 days counts as 4 and 2.5 days as 2.
            return (int)Math.Round(tStp.TotalDays, 0, MidpointRounding.ToEven);
        }

        public class AbsenceSickPeriodEntry
        {
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
        }
    }
}
