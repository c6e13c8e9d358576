/*
 * Holds the view state of one day in the schedule editor, plus a small summary record for interval
 * totals. The day model keeps its date, a highlight flag and a plain list of planned intervals.
 * That list raises no change events, so callers that alter it must call RefreshIntervals for bound
 * views to re-read the derived attendance total. SummeryModel pairs an interval type with its
 * standard type and an amount.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.ViewModels;

    public class ScheduleEditorOrganizationWorkDayModel : ViewModel
    {
        private readonly DateTime date;
        private bool _isHighlighted;

        public ScheduleEditorOrganizationWorkDayModel(ViewModel parent, DateTime date, bool isHighlighted)
            : base(parent)
        {
            this.date = date;
            _isHighlighted = isHighlighted;
            Intervals = new List<CorrectionPlannedIntervalModel>();
        }

        public DateTime DayStart
        {
            get
            {
                return date;
            }
        }

        public DateTime DayEnd
        {
            get
            {
                // Exactly one day after the stored value: a date at midnight yields the next
                // midnight, and any time-of-day part carries over.
                return date.AddDays(1);
            }
        }

        public void RefreshIntervals()
        {
            RaisePropertyChangedEvent("EffectiveIntervals", "AttendanceSum");
        }

        public bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }

            set
            {
                _isHighlighted = value;
                RaisePropertyChangedEvent("IsHighlighted");
            }
        }

        public bool IsToday
        {
            get
            {
                // Compares the calendar part with the local current date, so the result changes
                // when the day rolls over, but no change event is raised for it.
                return date.Date == DateTime.Today;
            }
        }

        public List<CorrectionPlannedIntervalModel> Intervals { get; set; }
        public TimeSpan AttendanceSum
        {
            get
            {
                // Only intervals whose standard type is attendance count, so 2 h and 3 h of
                // attendance plus a 30 min break give 5 h.
                return Intervals.Where(o => o.Type == ScheduleStandardIntervalType.Attendence).Sum(o => o.IntervalLength);
            }
        }
    }

    public class SummeryModel
    {
        public SummeryModel(ScheduleIntervalType type, TimeSpan amount, ScheduleStandardIntervalType standardType)
        {
            Type = type;
            StandardType = standardType;
            Amount = amount;
        }

        public String Name
        {
            get
            {
                return Type.Name;
            }
        }

        public ScheduleStandardIntervalType StandardType { get; set; }
        public ScheduleIntervalType Type { get; set; }
        public TimeSpan Amount { get; set; }
    }
}
