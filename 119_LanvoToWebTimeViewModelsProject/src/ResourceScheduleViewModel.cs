/*
 * Produces a resource's working-time intervals for a visible date window and holds the activity
 * slices drawn on it. A fixed weekly template of generators, one per weekday block, yields each
 * block's repeating occurrences, and GetIntervals merges these streams into one sequence ordered
 * by start time. ViewStart and ViewEnd define the window that Intervals uses, and each change to
 * them announces Intervals so bindings read it again. Slices are replaced in a batch:
 * BeginAddSlices, AddSlice for each, then EndAddSlices to notify once.
 */
using System;
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using System.Linq;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class ResourceScheduleViewModel : ViewModel
    {
        private DateTime viewStart;
        private DateTime viewEnd;

        private List<WeekdayIntervalGenerator> generators;
        private List<ActivitySliceViewModel> slices;

        public ResourceScheduleViewModel()
        {
            this.slices = new List<ActivitySliceViewModel>();

            // Monday to Thursday run 8–12 attending, 12–13 break, 13–17 attending; Friday's
            // afternoon block is 13–16. Hours count from midnight.
            this.generators = new List<WeekdayIntervalGenerator>
            {
                new WeekdayIntervalGenerator(DayOfWeek.Monday, 8, 4, ResourceScheduleIntervalType.Attending),
                new WeekdayIntervalGenerator(DayOfWeek.Monday, 12, 1, ResourceScheduleIntervalType.Break),
                new WeekdayIntervalGenerator(DayOfWeek.Monday, 13, 4, ResourceScheduleIntervalType.Attending),
                new WeekdayIntervalGenerator(DayOfWeek.Tuesday, 8, 4, ResourceScheduleIntervalType.Attending),
                new WeekdayIntervalGenerator(DayOfWeek.Tuesday, 12, 1, ResourceScheduleIntervalType.Break),
                new WeekdayIntervalGenerator(DayOfWeek.Tuesday, 13, 4, ResourceScheduleIntervalType.Attending),
                new WeekdayIntervalGenerator(DayOfWeek.Wednesday, 8, 4, ResourceScheduleIntervalType.Attending),
                new WeekdayIntervalGenerator(DayOfWeek.Wednesday, 12, 1, ResourceScheduleIntervalType.Break),
                new WeekdayIntervalGenerator(DayOfWeek.Wednesday, 13, 4, ResourceScheduleIntervalType.Attending),
                new WeekdayIntervalGenerator(DayOfWeek.Thursday, 8, 4, ResourceScheduleIntervalType.Attending),
                new WeekdayIntervalGenerator(DayOfWeek.Thursday, 12, 1, ResourceScheduleIntervalType.Break),
                new WeekdayIntervalGenerator(DayOfWeek.Thursday, 13, 4, ResourceScheduleIntervalType.Attending),
                new WeekdayIntervalGenerator(DayOfWeek.Friday, 8, 4, ResourceScheduleIntervalType.Attending),
                new WeekdayIntervalGenerator(DayOfWeek.Friday, 12, 1, ResourceScheduleIntervalType.Break),
                new WeekdayIntervalGenerator(DayOfWeek.Friday, 13, 3, ResourceScheduleIntervalType.Attending),
            };
        }

        public DateTime ViewStart
        {
            get
            {
                return this.viewStart;
            }
            set
            {
                if (this.viewStart != value)
                {
                    this.viewStart = value;
                    this.RaisePropertyChangedEvent("ViewStart", "Intervals");
                }
            }
        }

        public DateTime ViewEnd
        {
            get
            {
                return this.viewEnd;
            }
            set
            {
                if (this.viewEnd != value)
                {
                    this.viewEnd = value;
                    this.RaisePropertyChangedEvent("ViewEnd", "Intervals");
                }
            }
        }

        public void SetExtents(DateTime start, DateTime end)
        {
            // Writes the fields directly so both extents change together under a single
            // notification, with no in-between window.
            this.viewStart = start;
            this.viewEnd = end;
            this.RaisePropertyChangedEvent("ViewStart", "ViewEnd", "Intervals");
        }

        public IEnumerable<ResourceScheduleIntervalViewModel> Intervals
        {
            get
            {
                // Not cached: every read recomputes from the generators.
                return this.GetIntervals(this.viewStart, this.viewEnd);
            }
        }

        public IEnumerable<ResourceScheduleIntervalViewModel> GetIntervals(DateTime start, DateTime end)
        {
            // A k-way merge: each generator's enumerator is advanced once, those with nothing in
            // the window are dropped, and the rest are ordered by their current interval's start.
            var subintervals = this.generators.Select(g => g.GetIntervals(start, end).GetEnumerator());
            var ordered = subintervals.Where(g => g.MoveNext()).OrderBy(g => g.Current.Start).ToLinkedList();

            while (ordered.Any())
            {
                var first = ordered.First;
                // The head holds the earliest pending interval; after yielding it, its enumerator
                // is advanced and repositioned by start time, or removed when exhausted, until
                // none remain.
                yield return first.Value.Current;
                if (first.Value.MoveNext())
                {
                    first.Reorder((a, b) => a.Current.Start.CompareTo(b.Current.Start));
                }
                else
                {
                    ordered.Remove(first);
                }
            }
        }

        public void AddSlice(ActivitySliceViewModel slice)
        {
            this.slices.Add(slice);
        }

        public void BeginAddSlices()
        {
            this.slices.Clear();
        }

        public void EndAddSlices()
        {
            // AddSlice raises nothing, so the view learns of the new set only here.
            this.RaisePropertyChangedEvent("Slices");
        }

        public IEnumerable<ActivitySliceViewModel> Slices
        {
            get
            {
                // Iterates instead of returning the list, so callers cannot cast it back and
                // modify it.
                foreach (var slice in this.slices)
                {
                    yield return slice;
                }
            }
        }

        class WeekdayIntervalGenerator
        {
            private readonly DayOfWeek dow;
            private readonly TimeSpan from;
            private readonly TimeSpan length;
            private readonly ResourceScheduleIntervalType type;

            public WeekdayIntervalGenerator(DayOfWeek dow, double fromHours, double lengthHours, ResourceScheduleIntervalType type)
            {
                this.dow = dow;
                this.from = TimeSpan.FromHours(fromHours);
                this.length = TimeSpan.FromHours(lengthHours);
                this.type = type;
            }

            public IEnumerable<ResourceScheduleIntervalViewModel> GetIntervals(DateTime start, DateTime end)
            {
                // Starts at midnight of the window's first day, so an occurrence that began before
                // start on that day is still produced and passed to Intersect.
                var current = start.Date;

                while (current < end)
                {
                    var next = this.GetNext(current);

                    foreach (var interval in next.Intersect(start, end))
                    {
                        yield return interval;
                    }

                    // Jumps past the occurrence just produced; since each template length is
                    // positive, its End lies after current and the loop advances.
                    current = next.End;                    
                }
            }

            private ResourceScheduleIntervalViewModel GetNext(DateTime start)
            {
                // Days forward to the generator's weekday, 0 to 6: for a Monday generator and a
                // Wednesday date, (7 + 1 − 3) % 7 = 5.
                var distance = (7 + ((int)this.dow - (int)start.DayOfWeek)) % 7;

                if (distance > 0)
                {
                    start = start.Date.AddDays(distance);
                }

                // On the target day the occurrence is today if its start time has not passed, else
                // next week: a Monday 8:00 generator asked from Monday 12:00 gives the following
                // Monday 8:00–12:00. After a move to a later day the time is midnight, so that day
                // is used.
                start = (start.TimeOfDay <= this.from)
                    ? start.Date
                    : start.Date.AddDays(7);

                return new ResourceScheduleIntervalViewModel
                {
                    Start = start.Add(this.from),
                    End = start.Add(this.from + this.length),
                    Type = this.type
                };
            }
        }
    }
}
