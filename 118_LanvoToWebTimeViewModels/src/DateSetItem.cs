/*
 * Wraps the raw period objects of a date set in editable view models and converts them back into
 * period objects. Create sorts an incoming object by its runtime type, and a TimePeriod also by
 * its weekday fields, then builds the matching subclass. GetTimeRules walks the edited list and
 * switches on each item's PeriodType tag to call that subclass's converter. Each subclass
 * constructor sets that tag, so the tag and the concrete class must agree for the casts to hold.
 * Every property setter raises its own change event and also reports the item to its parent
 * through ViewState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using CalendarPeriod = LanvoTo.WebTime.Bocif.CalendarPeriod;
using DateTimePeriod = LanvoTo.WebTime.Bocif.DateTimePeriod;
using NamedPeriod = LanvoTo.WebTime.Bocif.NamedPeriod;
using ShiftWeekPeriod = LanvoTo.WebTime.Bocif.ShiftWeekPeriod;
using TimePeriod = LanvoTo.WebTime.Bocif.TimePeriod;

namespace LanvoTo.WebTime.ViewModels
{
    public class DateSetPeriodViewModel : ViewModel
    {
        public DateSetPeriodViewModel()
        {
        }

        public DateSetPeriodViewModel(ViewModel parent) : base(parent)
        {
        }

        /// <summary>
        /// For a named period, the raw object is first wrapped in a NamedPeriodViewModel.
        /// GetTimeRules later reads the period back through that wrapper.
        /// </summary>
        public static DateSetPeriodViewModel Create(object period, ViewModel parent)
        {
            switch (GetPeriodType(period))
            {
                case PeriodType.TimePeriod:
                    return new TimePeriodViewModel(parent, (TimePeriod)period);

                case PeriodType.WeekDayTimePeriod:
                    return new WeekDayPeriodViewModel(parent, (TimePeriod)period);

                case PeriodType.DateTimePeriod:
                    return new DateTimePeriodViewModel(parent, (DateTimePeriod)period);

                case PeriodType.NamedPeriod:
                    return new NamedPeriodPeriodViewModel(parent, new NamedPeriodViewModel(parent, (NamedPeriod)period));

                case PeriodType.CalendarPeriod:
                    return new CalendarPeriodViewModel(parent, (CalendarPeriod)period);

                case PeriodType.ShiftWeekPeriod:
                    return new ShiftWeekPeriodViewModel((ShiftWeekPeriod)period);

                // An unrecognised object becomes a bare base instance with no parent and no
                // subclass data.
                case PeriodType.Unknown:
                    return new DateSetPeriodViewModel();

                // GetPeriodType only returns listed values, so this branch is reached only if the
                // enum gains a member that this switch does not handle.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns null rather than an empty array for null or empty input, so callers must handle
        /// null. Output order follows input order.
        /// </summary>
        public static object[] GetTimeRules(IEnumerable<DateSetPeriodViewModel> periodViewModels)
        {
            if (periodViewModels == null || !periodViewModels.Any())
                return null;

            var timeRules = new List<object>();
            foreach (var viewModel in periodViewModels)
            {
                // Each cast relies on the PeriodType tag that the subclass constructor set. A view
                // model whose tag is not one of the six handled cases throws
                // ArgumentOutOfRangeException, and the whole conversion is lost.
                switch (viewModel.PeriodType)
                {
                    case PeriodType.TimePeriod:
                        timeRules.Add(((TimePeriodViewModel)viewModel).ToTimePeriod());
                        break;

                    case PeriodType.WeekDayTimePeriod:
                        timeRules.Add(((WeekDayPeriodViewModel)viewModel).ToTimePeriod());
                        break;

                    case PeriodType.DateTimePeriod:
                        timeRules.Add(((DateTimePeriodViewModel)viewModel).ToTimePeriod());
                        break;

                    case PeriodType.NamedPeriod:
                        timeRules.Add(((NamedPeriodPeriodViewModel)viewModel).NamedPeriodViewModel.ToNamedPeriod());
                        break;
                    case PeriodType.CalendarPeriod:
                        timeRules.Add(((CalendarPeriodViewModel)viewModel).ToCalendarPeriod());
                        break;
                    case PeriodType.ShiftWeekPeriod:
                        timeRules.Add(((ShiftWeekPeriodViewModel)viewModel).ToShiftWeekPeriod());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return timeRules.ToArray();
        } 

        /// <summary>
        /// TimePeriod is tested first because it splits into two kinds. An unspecified weekday, or
        /// a DayOfWeek of 0, gives a plain time period, so DayOfWeek 3 with DayOfWeekSpecified
        /// false is still plain. A specified DayOfWeek above 0 gives a weekday period. A specified
        /// negative DayOfWeek matches neither branch and falls through to the type checks below.
        /// </summary>
        private static PeriodType GetPeriodType(object period)
        {
            if (period is TimePeriod)
            {
                var timePeriod = period as TimePeriod;

                if (!timePeriod.DayOfWeekSpecified || timePeriod.DayOfWeek == 0)
                    return PeriodType.TimePeriod;

                if (timePeriod.DayOfWeekSpecified && timePeriod.DayOfWeek > 0)
                    return PeriodType.WeekDayTimePeriod;
            }

            if (period is DateTimePeriod)
                return PeriodType.DateTimePeriod;

            if (period is CalendarPeriod)
                return PeriodType.CalendarPeriod;

            if (period is ShiftWeekPeriod)
                return PeriodType.ShiftWeekPeriod;

            if (period is NamedPeriod)
                return PeriodType.NamedPeriod;

            return PeriodType.Unknown;
        }

        public PeriodType PeriodType { get; set; }
        /// <summary>
        /// Name is built from ToString, so each subclass override supplies the display text. The
        /// base class falls back to Object.ToString, which gives the type name.
        /// </summary>
        public string Name { get { return ToString(); } }
    }

    /// <summary>
    /// Holds one named period and hands the same instance back from ToNamedPeriod; nothing here
    /// edits it.
    /// </summary>
    public class NamedPeriodViewModel : ViewModel
    {
        private NamedPeriod _namedPeriod;

        public NamedPeriodViewModel(ViewModel parent, NamedPeriod namedPeriod) : base(parent)
        {
            _namedPeriod = namedPeriod;
        }

        public NamedPeriod ToNamedPeriod()
        {
            return _namedPeriod;
        }

        public string Name { get { return _namedPeriod.Name; } }
    }

    /// <summary>
    /// Adapts a named period into the date-set list. GetTimeRules converts through
    /// NamedPeriodViewModel, so that property must be set before conversion.
    /// </summary>
    public class NamedPeriodPeriodViewModel : DateSetPeriodViewModel
    {
        public NamedPeriodPeriodViewModel(ViewModel parent) : base(parent)
        {
            PeriodType = PeriodType.NamedPeriod;
        }

        public NamedPeriodPeriodViewModel(ViewModel parent, NamedPeriodViewModel namedPeriod)
            : base(parent)
        {
            PeriodType = PeriodType.NamedPeriod;
            NamedPeriodViewModel = namedPeriod;
        }

        public NamedPeriodViewModel NamedPeriodViewModel { get; set; }
        public List<NamedPeriodViewModel> NamedPeriodViewModels { get; set; }
    }

    /// <summary>
    /// A time-of-day range with no date and no weekday.
    /// </summary>
    public class TimePeriodViewModel : DateSetPeriodViewModel
    {
        private TimeSpan _start;
        private TimeSpan _end;

        public TimePeriodViewModel(ViewModel parent)
            : base(parent)
        {
            PeriodType = PeriodType.TimePeriod;
        }

        public TimePeriodViewModel(ViewModel parent, TimePeriod period) : base(parent)
        {
            // Only the TimeOfDay part is kept, so any date in the incoming period is dropped.
            // Because these go through the setters, building the object already raises change
            // notifications.
            Start = period.Start.TimeOfDay;
            End = period.End.TimeOfDay;
            PeriodType = PeriodType.TimePeriod;
        }

        public TimeSpan Start
        {
            get { return _start; }
            set
            {
                _start = value;
                RaisePropertyChangedEvent("Start");
                ViewState.RaiseOnChanged<DateSetPeriodViewModel>(ParentModel, this);
            }
        }

        public TimeSpan End
        {
            get { return _end; }
            set
            {
                _end = value;
                RaisePropertyChangedEvent("End");
                ViewState.RaiseOnChanged<DateSetPeriodViewModel>(ParentModel, this);
            }
        }

        public TimePeriod ToTimePeriod()
        {
            // new DateTime() is DateTime.MinValue at midnight. Adding the stored TimeSpans puts
            // both ends on that day, so Start 08:30 becomes 08:30 on that day. DayOfWeekSpecified
            // false makes GetPeriodType read the result back as a plain time period.
            var timePeriod = new TimePeriod { DayOfWeek = 0, DayOfWeekSpecified = false };
            timePeriod.Start = new DateTime().Add(Start);
            timePeriod.End = new DateTime().Add(End);
            return timePeriod;
        }

        public override string ToString()
        {
            return "Tid period";
        }
    }

    /// <summary>
    /// A time-of-day range bound to one weekday, chosen from the CalendarUnit list.
    /// </summary>
    public class WeekDayPeriodViewModel : DateSetPeriodViewModel
    {
        private TimeSpan _start;
        private TimeSpan _end;
        private CalendarUnit _day;

        public WeekDayPeriodViewModel(ViewModel parent) : base(parent)
        {
            PeriodType = PeriodType.WeekDayTimePeriod;

            // WeekDays must be filled before Day is set, because Day is picked from it.
            WeekDays = CalendarUnit.GetDays().ToList();
            Day = WeekDays.First(); // default to first weekday
        }

        public WeekDayPeriodViewModel(ViewModel parent, TimePeriod period)
            : base(parent)
        {
            WeekDays = CalendarUnit.GetDays().ToList();

            Start = period.Start.TimeOfDay;
            End = period.End.TimeOfDay;
            // First throws InvalidOperationException if no CalendarUnit has an Index equal to the
            // period's DayOfWeek. The incoming weekday must therefore be one that GetDays returns.
            Day = WeekDays.First(o => o.Index == period.DayOfWeek);
            PeriodType = PeriodType.WeekDayTimePeriod;
        }

        public TimeSpan Start
        {
            get { return _start; }
            set
            {
                _start = value;
                RaisePropertyChangedEvent("Start");
                ViewState.RaiseOnChanged<DateSetPeriodViewModel>(ParentModel, this);
            }
        }

        public TimeSpan End
        {
            get { return _end; }
            set
            {
                _end = value;
                RaisePropertyChangedEvent("End");
                ViewState.RaiseOnChanged<DateSetPeriodViewModel>(ParentModel, this);
            }
        }

        public CalendarUnit Day
        {
            get { return _day; }
            set
            {
                _day = value;
                RaisePropertyChangedEvent("Day");
                ViewState.RaiseOnChanged<DateSetPeriodViewModel>(ParentModel, this);
            }
        }

        public List<CalendarUnit> WeekDays { get; private set; }

        public TimePeriod ToTimePeriod()
        {
            // Writes Day.Index back with DayOfWeekSpecified true. GetPeriodType then classifies
            // the result as a weekday period again, as long as Index is above 0.
            var timePeriod = new TimePeriod { DayOfWeek = Day.Index, DayOfWeekSpecified = true };
            timePeriod.Start = new DateTime().Add(Start);
            timePeriod.End = new DateTime().Add(End);
            return timePeriod;
        }

        public override string ToString()
        {
            return "Tid period för dag";
        }
    }

    /// <summary>
    /// A time range anchored to a calendar date. End may exceed 24 hours so that the range can
    /// reach into the next day.
    /// </summary>
    public class DateTimePeriodViewModel : DateSetPeriodViewModel
    {
        private TimeSpan _start;
        private TimeSpan _end;
        private DateTime _date;

        public DateTimePeriodViewModel(ViewModel parent) : base(parent)
        {
            PeriodType = PeriodType.DateTimePeriod;
        }

        public DateTimePeriodViewModel(ViewModel parent, DateTimePeriod period) : base(parent)
        {
            Start = period.Start.TimeOfDay;
            End = period.End.TimeOfDay;
            // Equal start and end times are read as a full day rather than an empty range. For
            // example, 06:00 to 06:00 the next day gives End 1.06:00:00 instead of zero length.
            if(Start == End)
                End = End.Add(TimeSpan.FromDays(1));
            // Date keeps only the day, since ToTimePeriod adds Start to it.
            Date = period.Start.Date;
            PeriodType = PeriodType.DateTimePeriod;
        }

        public TimeSpan Start
        {
            get { return _start; }
            set
            {
                _start = value;
                RaisePropertyChangedEvent("Start");
                ViewState.RaiseOnChanged<DateSetPeriodViewModel>(ParentModel, this);
            }
        }

        public TimeSpan End
        {
            get { return _end; }
            set
            {
                _end = value;
                RaisePropertyChangedEvent("End");
                ViewState.RaiseOnChanged<DateSetPeriodViewModel>(ParentModel, this);
            }
        }

        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                RaisePropertyChangedEvent("Date");
                ViewState.RaiseOnChanged<DateSetPeriodViewModel>(ParentModel, this);
            }
        }

        public DateTimePeriod ToTimePeriod()
        {
            // Both ends are offsets from midnight of Date. With Start 06:00 and End 1.06:00:00,
            // the period runs from 06:00 on Date to 06:00 the following day.
            var startDateTime = new DateTime(Date.Ticks).Add(Start);
            var endDateTime = new DateTime(Date.Ticks).Add(End);
            return new DateTimePeriod { Start = startDateTime, End = endDateTime };
        }

        public override string ToString()
        {
            return "Tid period för datum";
        }
    }
}
