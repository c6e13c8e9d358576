/*
 * Schedule row data for the resource view. A planned interval is copied from a ScheduleInterval
 * and can be cut down to a window with Intersect. A days model lists each calendar day of the
 * viewing period plus the day selected at creation. A day model holds one day's intervals and plan
 * days and raises a change notice when its selection flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// A planned interval of an employee's schedule row (attendance, absence or on-call).
    /// </summary>
    public class ResourceSchedulePlannedInterval
    {
        /// <summary>
        /// Copies the values it needs from the source interval, so later edits to that interval do
        /// not reach this one; a null Type gives a null TypeName.
        /// </summary>
        public ResourceSchedulePlannedInterval(ScheduleInterval interval)
        {
            Start = interval.Start;
            End = interval.End;
            StandardType = interval.StandardType;
            TypeName = interval.Type != null ? interval.Type.Name : null;
        }

        /// <summary>
        /// Only Intersect uses this; it keeps the other interval's kind and name but takes the
        /// clipped bounds.
        /// </summary>
        private ResourceSchedulePlannedInterval(ResourceSchedulePlannedInterval other, DateTime start, DateTime end)
        {
            Start = start;
            End = end;
            StandardType = other.StandardType;
            TypeName = other.TypeName;
        }

        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
        public ScheduleStandardIntervalType StandardType { get; private set; }
        public string TypeName { get; set; }

        public TimeSpan IntervalLength
        {
            get { return End - Start; }
        }

        public bool IsAttendance
        {
            get { return StandardType.IsPlannedAttendanceDisplayType(); }
        }

        public bool IsAbsence
        {
            get { return StandardType.IsAbsenceDisplayType(); }
        }

        /// <summary>
        /// The part of this interval inside [start, end), or null when they do not overlap.
        /// </summary>
        public ResourceSchedulePlannedInterval Intersect(DateTime start, DateTime end)
        {
            // Takes the later start and the earlier end. For an 08:00–16:00 interval and a
            // 12:00–20:00 window this gives 12:00–16:00.
            var effectiveStart = start > Start ? start : Start;
            var effectiveEnd = end < End ? end : End;
            // Equal bounds give null, so a window of 16:00–20:00 that only touches an interval
            // ending at 16:00 shares nothing with it.
            return effectiveStart < effectiveEnd ? new ResourceSchedulePlannedInterval(this, effectiveStart, effectiveEnd) : null;
        }
    }

    /// <summary>
    /// The days of the viewing period the schedule columns show, and the day the window starts at.
    /// </summary>
    public class ResourceScheduleDaysViewModel : ViewModel
    {
        public ResourceScheduleDaysViewModel(ViewModel parent, ViewPeriod period, DateTime selectedDay)
            : base(parent, true)
        {
            var days = new List<DateTime>();
            // An open-ended period yields no days.
            if (period.NullableStart.HasValue && period.NullableEnd.HasValue)
                for (var day = period.NullableStart.Value.Date; day < period.NullableEnd.Value; day = day.AddDays(1))
                    days.Add(day);
            Days = days;
            SelectedDay = selectedDay;
        }

        public List<DateTime> Days { get; private set; }

        public DateTime SelectedDay { get; private set; }
    }

    /// <summary>
    /// One day of an employee's schedule row: its intervals and whether it is selected.
    /// </summary>
    public class ResourceScheduleDayViewModel : ViewModel
    {
        private bool isSelected;

        public ResourceScheduleDayViewModel(ViewModel parent, DateTime date, List<ResourceSchedulePlannedInterval> intervals, List<ResourceSchedulePlanDayModel> planDays)
            : base(parent, true)
        {
            Date = date;
            // Intervals is never null, so views can enumerate it directly; PlanDays is kept
            // exactly as given and may be null.
            Intervals = intervals ?? new List<ResourceSchedulePlannedInterval>();
            PlanDays = planDays;
        }

        public DateTime Date { get; private set; }

        public List<ResourceSchedulePlannedInterval> Intervals { get; private set; }

        public List<ResourceSchedulePlanDayModel> PlanDays { get; private set; }

        public bool IsSelected
        {
            get { return isSelected; }
            // Raises the notice on every set, even when the value does not change.
            set
            {
                isSelected = value;
                RaisePropertyChangedEvent("IsSelected");
            }
        }
    }
}
