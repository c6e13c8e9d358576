using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// A planned (effective schedule) interval of a workday as the correction view shows it.
    /// </summary>
    public class CorrectionPlannedIntervalModel
    {
        private readonly ScheduleInterval interval;

        public CorrectionPlannedIntervalModel(ScheduleInterval interval)
        {
            this.interval = interval;
        }

        public DateTime Start { get { return interval.Start; } }
        public DateTime End { get { return interval.End; } }
        public ScheduleStandardIntervalType Type { get { return interval.StandardType; } }
        public ScheduleIntervalType SubType { get { return interval.Type; } }

        public TimeSpan IntervalLength
        {
            get { return interval.LengthTS ?? (End - Start); }
        }

        public ScheduleInterval GetInterval()
        {
            return interval;
        }
    }

    /// <summary>
    /// A resulting interval of a workday; IsStart/IsEnd tell whether it opens or closes a run of
    /// adjoining intervals. A sick interval of the contract's first-day subtype keeps that subtype.
    /// </summary>
    public class CorrectionResultingIntervalModel
    {
        private readonly ScheduleInterval interval;
        private readonly int? sickFirstDaySubType;

        public CorrectionResultingIntervalModel(ScheduleInterval interval)
        {
            this.interval = interval;
            IsStart = true;
            IsEnd = true;
        }

        public CorrectionResultingIntervalModel(ScheduleInterval interval, int sickFirstDaySubType)
        {
            this.interval = interval;
            this.sickFirstDaySubType = sickFirstDaySubType;
            IsStart = true;
            IsEnd = true;
        }

        public DateTime Start { get { return interval.Start; } }
        public DateTime End { get { return interval.End; } }
        public ScheduleStandardIntervalType Type { get { return interval.StandardType; } }
        public ScheduleIntervalType SubType { get { return interval.Type; } }

        /// <summary>
        /// True when the interval's subtype is the contract's sick first day.
        /// </summary>
        public bool IsSickFirstDay
        {
            get
            {
                return sickFirstDaySubType.HasValue && interval.Type != null && interval.Type.Id != null
                    && interval.Type.Id.ToInternalInt() == sickFirstDaySubType;
            }
        }

        public bool IsStart { get; set; }
        public bool IsEnd { get; set; }
    }

    /// <summary>
    /// An interval of the employee's own hourly schedule (absence, attendance or supplement, by
    /// the selector of types it came with), edited in the correction view.
    /// </summary>
    public class CorrectionPlannedHourlyScheduleIntervalModel : ViewModel
    {
        private readonly ScheduleIntervalTypeSelectorModel types;

        private CorrectionPlannedHourlyScheduleIntervalModel(ViewModel parent, HourlyScheduleInterval interval, ScheduleIntervalTypeSelectorModel types)
            : base(parent)
        {
            Interval = interval;
            this.types = types;
        }

        public static CorrectionPlannedHourlyScheduleIntervalModel Create(ViewModel parent, HourlyScheduleInterval interval, ScheduleIntervalTypeSelectorModel types)
        {
            return new CorrectionPlannedHourlyScheduleIntervalModel(parent, interval, types);
        }

        public HourlyScheduleInterval Interval { get; private set; }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChangedEvent("IsSelected");
            }
        }

        /// <summary>
        /// Makes this (a newly painted) interval the selected one.
        /// </summary>
        public void SelectDefault()
        {
            IsSelected = true;
        }

        public ScheduleIntervalTypeSelectorModel IntervalTypes { get { return types; } }

        public ScheduleIntervalGroup Group { get { return types.Group; } }

        public DateTime Start { get { return Interval.Start; } }
        public DateTime End { get { return Interval.End; } }

        public string TypeName
        {
            get
            {
                var type = Interval.Item as ScheduleIntervalType;
                return type != null ? type.Name : Interval.Item != null ? Interval.Item.ToString() : null;
            }
        }

        /// <summary>
        /// Half-open overlap with [start, end).
        /// </summary>
        public bool IsOverlapping(DateTime start, DateTime end)
        {
            return Start < end && End > start;
        }

        /// <summary>
        /// A copy over a copy of the interval, so an edit leaves the loaded one untouched.
        /// </summary>
        public object Clone()
        {
            return new CorrectionPlannedHourlyScheduleIntervalModel(ParentModel, new HourlyScheduleInterval(Interval.Start, Interval.End, Interval.Length, Interval.Item), types);
        }
    }

    /// <summary>
    /// One end of a schedule substitution: the start and the end of a substitution are two
    /// models pointing at each other (Other), both over the same substitution.
    /// </summary>
    public class CorrectionScheduleSubstitutionViewModel : ViewModel
    {
        private bool isSelected;

        private CorrectionScheduleSubstitutionViewModel(ViewModel parent, ScheduleSubstitution substitution, bool isStart)
            : base(parent)
        {
            Substitution = substitution;
            IsStart = isStart;
        }

        /// <summary>
        /// The start and end models of a loaded substitution.
        /// </summary>
        public static IEnumerable<CorrectionScheduleSubstitutionViewModel> Create(ViewModel parent, ScheduleSubstitution substitution)
        {
            var start = new CorrectionScheduleSubstitutionViewModel(parent, substitution, true);
            var end = new CorrectionScheduleSubstitutionViewModel(parent, substitution, false);
            start.Other = end;
            end.Other = start;
            return new[] { start, end };
        }

        /// <summary>
        /// A new substitution of [start, end) by the schedule chosen.
        /// </summary>
        public static IEnumerable<CorrectionScheduleSubstitutionViewModel> Create(ViewModel parent, DateTime start, DateTime end, ScheduleSelectorModelItem schedule)
        {
            return Create(parent, new ScheduleSubstitution
            {
                Start = start,
                StartSpecified = true,
                End = end,
                EndSpecified = true,
                Attendance = new ScheduleCollection(schedule.GetReference())
            });
        }

        public ScheduleSubstitution Substitution { get; private set; }

        public bool IsStart { get; private set; }

        public CorrectionScheduleSubstitutionViewModel Other { get; private set; }

        public DateTime DateTime
        {
            get { return IsStart ? Substitution.Start : Substitution.End; }
        }

        public string ScheduleName
        {
            get { return Substitution.Attendance != null && Substitution.Attendance.Item != null ? Substitution.Attendance.Item.Name : null; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChangedEvent("IsSelected");
            }
        }

        /// <summary>
        /// Start and end models over a copy of the substitution.
        /// </summary>
        public IEnumerable<CorrectionScheduleSubstitutionViewModel> Clone()
        {
            var s = Substitution;
            return Create(ParentModel, new ScheduleSubstitution(s.Start, s.StartSpecified, s.End, s.EndSpecified, s.Reason, s.ReasonSpecified, s.Attendance, s.AttendanceSupplement, s.ResourceReplacedWith));
        }
    }
}
