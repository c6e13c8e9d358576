/*
 * Builds the view model for a set of resource memberships, showing either planned attendance or
 * on-call time depending on BaseType. The constructor gathers the matching schedule intervals from
 * every resource's workdays into a flat list and into a per-date dictionary. For on-call, it names
 * intervals after their base schedule. It then groups the flat list into plan days through
 * SetContiguousScheduleIntervals and creates one day view model per requested day, carrying a
 * multi-day absence forward into later days. SetWindow picks a one-day window that
 * IntervalsInWindow filters the flat list against, and PlannedTimeSum totals the grouped plan
 * days.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Bocif;
using System.Windows;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
    public class ResourceScheduleViewModel : ViewModel
    {
        /// <summary>
        /// One entry per day passed to the constructor, in the order given.
        /// </summary>
        private List<ResourceScheduleDayViewModel> days;
        /// <summary>
        /// Contiguous groups of intervals; this same list instance is passed to every day view
        /// model and is cleared and refilled in place by SetContiguousScheduleIntervals.
        /// </summary>
        private List<ResourceSchedulePlanDayModel> schedulePlanDays;
        /// <summary>
        /// Flat list in source order (resource, then workday, then schedule); it is not sorted
        /// here, and grouping and window filtering both read it.
        /// </summary>
        private List<ResourceSchedulePlannedInterval> intervals;
        /// <summary>
        /// Intervals keyed by start date; these objects are constructed separately from the ones in
        /// the flat list, so changes to one set do not reach the other.
        /// </summary>
        private Dictionary<DateTime, List<ResourceSchedulePlannedInterval>> dictintervals;

        /// <summary>
        /// baseSchedule may be null, which only skips on-call naming; the window is set from
        /// windowStart as the last step.
        /// </summary>
        public ResourceScheduleViewModel(ViewModel parent, IEnumerable<DateTime> days, IEnumerable<ResourceMembership> resources,
            ScheduleSelectorModel baseSchedule, DateTime windowStart, BaseType type)
            : base(parent, true)
        {
            this.type = type;
            ScheduleSelectorModelItem selectedotherschedule;

            if (this.type == BaseType.PlannedAttendance)
            {
                // Grouping uses Start.Date, so an interval crossing midnight is listed only under
                // the date it starts on.
                this.dictintervals = (from g in resources.SelectMany(r => r.Workdays.EmptyIfNull())
                                                        .SelectMany(wd => wd.Schedule.EmptyIfNull()
                                                        .Where(i => i.StandardType.IsPlannedAttendanceDisplayType() || i.StandardType.IsAbsenceDisplayType()))
                                                        .GroupBy(i => i.Start.Date)
                                      orderby g.Key
                                      select g)
                                      .ToDictionary(r => r.Key, r => r.Select(i => new ResourceSchedulePlannedInterval(i)).ToList());

                this.intervals = resources.SelectMany(r => r.Workdays.EmptyIfNull())
                    .SelectMany(wd => wd.Schedule.EmptyIfNull().Where(i => i.StandardType.IsPlannedAttendanceDisplayType() || i.StandardType.IsAbsenceDisplayType()))
                    .Select(i => new ResourceSchedulePlannedInterval(i)).ToList();
            }
            else
            {
                this.intervals = resources.SelectMany(r => r.Workdays.EmptyIfNull())
                    .SelectMany(wd => wd.Schedule.EmptyIfNull().Where(i => i.StandardType.IsPlannedOnCallDisplayType()))
                    .Select(i => new ResourceSchedulePlannedInterval(i)).ToList();

                this.dictintervals = (from g in resources.SelectMany(r => r.Workdays.EmptyIfNull())
                                                        .SelectMany(wd => wd.Schedule.EmptyIfNull()
                                                        .Where(i => i.StandardType.IsPlannedOnCallDisplayType()))
                                                        .GroupBy(i => i.Start.Date)
                                      orderby g.Key
                                      select g)
                                      .ToDictionary(r => r.Key, r => r.Select(i => new ResourceSchedulePlannedInterval(i)).ToList());

                foreach (ResourceMembership currentresource in resources)
                {
                    // Naming needs both the resource's on-calls and a base schedule to look the
                    // schedule id up in.
                    if (currentresource.OnCalls != null && baseSchedule != null)
                    {
                        foreach (OnCall currentoncall in currentresource.OnCalls)
                        {
                            if (currentoncall.Schedule.Item != null)
                            {
                                Identifier id = currentoncall.Schedule.Item.Id.ToInternalIdentifier();
                                // Yields null when no base on-call schedule has this id, and then
                                // nothing is renamed.
                                selectedotherschedule = baseSchedule.OnCallSchedules
                                    .Where(o => o.Id.Equals(id)).FirstOrDefault();

                                //assignment of the schedulename to the interval
                                if (selectedotherschedule != null)
                                {
                                    // Every interval in the flat list that overlaps the on-call
                                    // period gets the name, whichever resource it came from; a
                                    // later on-call overlapping the same interval overwrites the
                                    // name.
                                    foreach (ResourceSchedulePlannedInterval tmpinterval in this.intervals)
                                    {
                                        if ((tmpinterval.Intersect(currentoncall.From, currentoncall.To)) != null)
                                        {
                                           tmpinterval.TypeName = currentoncall.Schedule.Item.Name;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            this.schedulePlanDays = new List<ResourceSchedulePlanDayModel>();
            // Only attendance merges intervals that touch end-to-start; on-call groups stay per
            // interval.
            this.SetContiguousScheduleIntervals(this.type == BaseType.PlannedAttendance);

            this.days = new List<ResourceScheduleDayViewModel>();

            // Tracks one absence that covers a whole day's attendance: startabserror is the day it
            // was found, startabserrorpaend its start, endabserror its end.
            DateTime? startabserror = null;
            DateTime? startabserrorpaend = null;
            DateTime? endabserror = null;

            bool foundfirstattendanceabserror = false;
            List<ResourceSchedulePlannedInterval> apo;
            foreach (DateTime day in days)
            {
                System.Nullable<DateTime> current = day;

                // Keys are midnight dates, so this matches only when day carries no time of day; a
                // missing day gives null.
                List<ResourceSchedulePlannedInterval> dayIntervals = this.dictintervals.GetValueOrDefault(day);

                if (dayIntervals != null)
                {
                    // Only days with attendance take part in absence tracking.
                    if (dayIntervals.Any(o => o.IsAttendance) == true)
                    {
                        var plannedAttendanceStart = dayIntervals.Where(o => o.IsAttendance)
                                                        .Min(o => o.Start);
                        var plannedAttendaceEnd = dayIntervals.Where(o => o.IsAttendance)
                                                        .Max(o => o.End);

                        // Once past the tracked absence's end date, the state resets so this day
                        // can start tracking a new one.
                        if (foundfirstattendanceabserror == true && current.Value.Date > endabserror.Value.Date)
                        {
                            startabserror = null;
                            startabserrorpaend = null;
                            endabserror = null;
                            foundfirstattendanceabserror = false;
                        }

                        if (foundfirstattendanceabserror == false)
                        {
                            apo = dictintervals.GetValueOrDefault(current.Value);

                            // The absence must span the whole attendance range: absence
                            // 07:00–18:00 covers attendance 08:00–16:00; absence 09:00–18:00 does
                            // not.
                            IEnumerable<ResourceSchedulePlannedInterval> firstschedulance = apo.Where(o =>
                            o.IsAbsence && o.Start <= plannedAttendanceStart && o.End >= plannedAttendaceEnd);

                            if (firstschedulance != null && firstschedulance.Any() == true)
                            {
                                startabserror = current;
                                // Only the first covering absence is tracked.
                                startabserrorpaend = firstschedulance.ElementAt(0).Start;
                                endabserror = firstschedulance.ElementAt(0).End;

                                foundfirstattendanceabserror = true;
                            }

                        }
                        else
                        {
                            // Example: an absence from Mon 00:00 to Wed 23:00 found on Monday;
                            // Tuesday and Wednesday fall after Monday and not after Wednesday, so
                            // the absence, read from Monday's list, is appended to their lists if
                            // it covers their attendance.
                            if (current.Value.Date > startabserrorpaend.Value.Date && current.Value.Date <= endabserror.Value.Date)
                            {
                                var startdictionary = this.dictintervals.GetValueOrDefault(startabserror.Value);

                                IEnumerable<ResourceSchedulePlannedInterval> tmpinterval = startdictionary.Where(o =>
                                                        o.IsAbsence && o.Start <= plannedAttendanceStart && o.End >= plannedAttendaceEnd);

                                // The absence is added to the dictionary's own list for this day,
                                // so later readers of that date see it too.
                                if (tmpinterval != null && tmpinterval.Any() == true)
                                    dayIntervals.AddRange(tmpinterval);
                            }

                            // Tracking ends on the absence's end date, after that day has been
                            // handled.
                            if(  current.Value.Date == endabserror.Value.Date)
                            {
                                startabserror = null;
                                startabserrorpaend = null;
                                endabserror = null;
                                foundfirstattendanceabserror = false;
                               
                            }
                        }
                    }          
                }


                // Dates without intervals get an empty list in the dictionary; dayIntervals was
                // read before this and still holds the lookup result.
                if (!dictintervals.ContainsKey(day.Date))
                    this.dictintervals.Add(day.Date, new List<ResourceSchedulePlannedInterval>());

                this.days.Add(new ResourceScheduleDayViewModel(this, day, dayIntervals, this.schedulePlanDays));  
            }
            this.SetWindow(windowStart);
        }

        /// <summary>
        /// The window is always one day from the given time; the notification lets bound views
        /// re-read both bounds and the filtered intervals.
        /// </summary>
        public void SetWindow(DateTime date)
        {
            this.windowStart = date;
            this.windowEnd = date.AddDays(1d);

            this.RaisePropertyChangedEvent("WindowStart", "WindowEnd", "IntervalsInWindow");
        }

        public IEnumerable<ResourceSchedulePlannedInterval> IntervalsInWindow
        {
            get
            {
                // Overlap uses strict comparisons, so an interval ending exactly at windowStart,
                // or starting exactly at windowEnd, is left out.
                return this.intervals.Where(i => i.End > this.windowStart && i.Start < this.windowEnd);
            }
        }

        public DateTime WindowStart { get { return this.windowStart; } }
        public DateTime WindowEnd { get { return this.windowEnd; } }

        private DateTime windowStart = DateTime.MinValue;
        private DateTime windowEnd = DateTime.MinValue;

        public List<ResourceScheduleDayViewModel> Days
        {
            get
            {
                return days;
            }
        }

        public List<ResourceSchedulePlanDayModel> SchedulePlanDays
        {
            get
            {
                return this.schedulePlanDays;
            }
        }

        /// <summary>
        /// Counts only intervals of the standard type matching the mode, from the grouped plan
        /// days, not from the flat list.
        /// </summary>
        public string PlannedTimeSum
        {
            get
            {
                TimeSpan timesum = TimeSpan.Zero;

                if (this.schedulePlanDays.Any() == true)
                {
                    ScheduleStandardIntervalType intervalType;
                    switch (this.type)
                    {
                        case BaseType.PlannedAttendance:
                        // Any unlisted mode is treated as attendance.
                        default:
                            intervalType = ScheduleStandardIntervalType.PlannedAttendence;
                            break;
                        case BaseType.PlannedOnCall:
                            intervalType = ScheduleStandardIntervalType.OnCall;
                            break;
                    }

                    foreach (ResourceSchedulePlanDayModel schedule in this.schedulePlanDays)
                    {
                        timesum = timesum + schedule.Intervals.Where(a => a.StandardType == intervalType)
                                            .Select(i => i.IntervalLength).Sum();

                    }
                }

                // Hours are truncated and may exceed 24; 27 h 30 min gives "27:30".
                return string.Format("{0:0}:{1:00}", (int)timesum.TotalHours, timesum.Minutes);
            }

        }

        /// <summary>
        /// Walks the flat list in its stored order and cuts it into runs, each becoming one plan
        /// day from the run's first Start to its last End.
        /// </summary>
        public void SetContiguousScheduleIntervals(bool mergeDays)
        {
            DateTime start, current;
            List<ResourceSchedulePlannedInterval> intervals = new List<ResourceSchedulePlannedInterval>();
            current = start = DateTime.MinValue;
            int i = 0;
            if (schedulePlanDays != null)
            {
                schedulePlanDays.Clear();
            }


            i = 0;
            while (i < this.intervals.Count())
            {
                // Each run begins with the interval at i; start == current holds for it, so it is
                // always added.
                current = start = this.intervals[i].Start;

                for (; i < this.intervals.Count(); i++)
                {
                    // With mergeDays, an interval joins when it starts exactly where the previous
                    // one ended: 22:00–24:00 then 00:00–06:00 form one plan day from 22:00 to
                    // 06:00. Without it, a run ends after its first interval, unless that interval
                    // has zero length.
                    if ((this.intervals[i].Start == current & mergeDays == true) || (start == current)) 
                    {
                        intervals.Add(this.intervals[i]);
                        current = this.intervals[i].End;
                    }
                    else
                    {
                        if (intervals.Count() <= 0)
                        {
                            break;
                        }
                        // i is not advanced before breaking, so the interval that did not fit
                        // starts the next run.
                        schedulePlanDays.Add(new ResourceSchedulePlanDayModel(this, start, current, intervals));
                        break;
                    }
                }
                // Closes the last run, which ends because the list ran out rather than by a
                // mismatch.
                if (i == this.intervals.Count() & intervals.Count() > 0)
                {
                    schedulePlanDays.Add(new ResourceSchedulePlanDayModel(this, start, current, intervals));
                }
                // The same buffer list is reused for every run.
                intervals.Clear();

            }
        }

        private BaseType type;
        /// <summary>
        /// Chooses which standard interval types are gathered and summed, and whether touching
        /// intervals merge.
        /// </summary>
        public enum BaseType
        {
            PlannedAttendance,
            PlannedOnCall,
        }
    }
}
