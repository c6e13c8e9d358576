/*
 * Splits a resource's membership history into consecutive time periods, each tied to the
 * attendance schedule in force during it, so corrected hourly intervals can be read from and
 * written back into that history. The constructor walks the history once to fill the period list,
 * and each public method reads that list. A period holds the very schedule object stored in the
 * history. GetHistory therefore writes changes by assigning intervals to those objects, then
 * returns the same history. GetCurrentSchedule covers the single-period case, where GetHistory
 * leaves the history untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public class AttendanceSchedulePeriodCollection
    {
        ResourceHistory history;
        ViewPeriod viewPeriod;
        /// <summary>
        /// Filled in history order; stays empty when the history or either of its arrays is null.
        /// </summary>
        List<SchedulePeriod> periods = new List<SchedulePeriod>();

        /// <summary>
        /// Lifetime bounds of the resource, set by Create and Delete events; without those events
        /// they stay at the DateTime extremes and clamp nothing.
        /// </summary>
        DateTime resourceStart = DateTime.MinValue;
        DateTime resourceEnd = DateTime.MaxValue;

        public AttendanceSchedulePeriodCollection(ViewPeriod viewPeriod, ResourceHistory history, PlannedSchedule current)
        {
            this.viewPeriod = viewPeriod;
            this.history = history;
            IndexHistory(current);
        }

        void IndexHistory(PlannedSchedule current)
        {
            if (history != null && history.Items != null && history.ItemsElementName != null)
            {
                DateTime start = DateTime.MinValue;
                HistoricPlannedScheduleChangeEvent last = null;
                PlannedSchedule lastSchedule = null;

                // Names and items are paired by position, so the name at index n tells what kind
                // of event item n is; Zip stops at the shorter array.
                foreach (var item in history.ItemsElementName
                                            .Zip(history.Items, (a, b) => KeyValuePair.New(a, b)))
                {
                    switch (item.Key)
                    {
                        case ResourceMembershipHistoryType.Create:
                            start = resourceStart = item.Value.Time;
                            break;

                        case ResourceMembershipHistoryType.Delete:
                            resourceEnd = item.Value.Time;
                            break;

                        case ResourceMembershipHistoryType.AttendenceScheduleChange:
                            if (item.Value is HistoricPlannedScheduleChangeEvent)
                            {
                                last = (HistoricPlannedScheduleChangeEvent)item.Value;
                                // Non-hourly schedules are replaced by copies that keep only their
                                // Id, while hourly ones keep their intervals.
                                last.OldSchedule.Item = ClearNonHourlyScheduleContents(last.OldSchedule.Item);
                                last.NewSchedule.Item = ClearNonHourlyScheduleContents(last.NewSchedule.Item);
                                // The old schedule ruled from the previous boundary up to this
                                // change, so it closes a period, and the period holds the same
                                // object the event holds.
                                periods.Add(new SchedulePeriod(start, last.Time, last.OldSchedule.Item));
                                lastSchedule = last.NewSchedule.Item;
                                // The contents are set aside in lastSchedule and the event keeps
                                // only an Id copy; only the final event gets its contents back
                                // after the loop.
                                last.NewSchedule.Item = ClearScheduleContents(lastSchedule);
                                start = last.Time;
                            }
                            break;
                    }
                }

                // Example: Create at T0 and changes at T1 and T2 with no Delete give three
                // periods: T0 to T1 with the first old schedule, T1 to T2 with the second, and T2
                // to DateTime.MaxValue with the last new schedule.
                if (last != null)
                {
                    last.NewSchedule.Item = lastSchedule;
                    periods.Add(new SchedulePeriod(start, resourceEnd, lastSchedule));
                }
                else
                {
                    // With no schedule change, the given current schedule covers the whole
                    // lifetime, leaving exactly one period.
                    periods.Add(new SchedulePeriod(resourceStart, resourceEnd, current));
                }
            }
        }

        /// <summary>
        /// Needs a parameterless constructor on the runtime type; the original schedule is left as
        /// it is.
        /// </summary>
        private static PlannedSchedule ClearScheduleContents(PlannedSchedule schedule)
        {
            PlannedSchedule cleared = (PlannedSchedule)Activator.CreateInstance(schedule.GetType());
            cleared.Id = schedule.Id;
            return cleared;
        }

        private static PlannedSchedule ClearNonHourlyScheduleContents(PlannedSchedule schedule)
        {
            if (schedule is HourlySchedule)
                return schedule;
            return ClearScheduleContents(schedule);
        }

        public ScheduleIntervalType[] GetAttendanceIntervalTypes()
        {
            // Keeps the first interval type seen for each internal id, in period order.
            return periods
                    .Where(p => p.IsHourly && p.Schedule.IntervalTypes != null) // filter
                    .SelectMany(p => p.Schedule.IntervalTypes)      // unpack (!)
                    .GroupBy(p => p.Id.ToInternalInt().Value)        // distinct
                    .Select(g => g.First())        // distinct (!)
                    .ToArray();                 // cache
        }

        public IEnumerable<HourlyScheduleInterval> GetIntervals()
        {
            // Deferred query, so it reads the periods only when enumerated; duplicates are judged
            // by start, end, length and item.
            return periods
                    .Where(p => p.IsHourly && p.Intervals != null) // filter
                    .SelectMany(p => p.Intervals)
                    .Distinct(HourlyScheduleIntervalEqualityComparer.Instance);
        }

        public ResourceHistory GetHistory(List<CorrectionPlannedHourlyScheduleIntervalModel> updatedIntervals)
        {
            // With zero or several periods the updated intervals are shared out by time; a single
            // period is saved through GetCurrentSchedule instead.
            if (periods.Count != 1)
            {
                var primaryIntervals = updatedIntervals
                                        .Where(p => p.Group == ScheduleIntervalGroup.Intervals)
                                        .Select(p => p.Interval)
                                        .ToList();

                // Each hourly period gets every primary interval that overlaps it, unclipped, so
                // an interval crossing a change boundary lands in both neighbouring periods.
                foreach (var period in periods.Where(p => p.IsHourly))
                    ((HourlySchedule)period.Schedule).Intervals = primaryIntervals.Where(i => i.Start < period.End && i.End > period.Start).ToArray();
            }
            return history;
        }

        public ScheduleCollection GetCurrentSchedule(List<CorrectionPlannedHourlyScheduleIntervalModel> updatedIntervals)
        {
            HourlySchedule primarySchedule = null;

            // Only save new schedule if we have no history
            if (periods.Count == 1)
            {
                // Only a single hourly period yields a schedule; otherwise the result is null.
                var currentPeriod = periods.FirstOrDefault(s => s.IsHourly);

                if (currentPeriod != null)
                    primarySchedule = new HourlySchedule()
                    {
                        Intervals = updatedIntervals
                                        .Where(p => p.Group == ScheduleIntervalGroup.Intervals)
                                        .Select(p => p.Interval).ToArray()
                    };
            }

            if (primarySchedule == null)
                return null;
            return new ScheduleCollection() { Item = primarySchedule };
        }

        public IEnumerable<HourlyScheduleInterval> ClampToHourlySchedule(HourlyScheduleInterval interval)
        {
            // Cuts the interval to the resource's lifetime, then cuts each piece against every
            // hourly period, so parts in non-hourly periods drop out; the list is built at once.
            return interval.Intersect(resourceStart, resourceEnd)
                            .SelectMany(i => periods.Where(p => p.IsHourly)
                                                    .SelectMany(p => i.Intersect(p.Start, p.End)))
                            .ToList();
        }

        private class SchedulePeriod
        {
            DateTime start;
            DateTime end;
            PlannedSchedule schedule;

            public SchedulePeriod(DateTime start, DateTime end, PlannedSchedule schedule)
            {
                this.start = start;
                this.end = end;
                this.schedule = schedule;
            }

            public DateTime Start { get => start;  }
            public DateTime End { get => end;  }

            public bool IsHourly { get => schedule is HourlySchedule; }

            public PlannedSchedule Schedule { get => schedule; }
            /// <summary>
            /// Null for non-hourly schedules, which is why GetIntervals checks for null too.
            /// </summary>
            public HourlyScheduleInterval[] Intervals { get => schedule is HourlySchedule ? ((HourlySchedule)schedule).Intervals : null; }
        }
    }

}
