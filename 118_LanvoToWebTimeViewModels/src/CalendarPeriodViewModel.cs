/*
 * Edits a calendar period that has a start event, an optional end event and an optional duration,
 * by mapping a Bocif.CalendarPeriod to and from selections in dropdown lists. Both constructors
 * call Init first to build the option lists and then pick entries from them, either as defaults or
 * by matching values of an incoming period. ToCalendarPeriod builds a new Bocif.CalendarPeriod
 * from the current selections. Each selection setter reports to ViewState with the parent model.
 * IsToActive and IsLenghtActive are kept opposite to each other by their setters, so the result
 * carries an end or a duration, never both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Bocif = LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    public class CalendarPeriodViewModel : DateSetPeriodViewModel
    {
        /// <summary>
        /// Backing flags for IsToActive and IsLenghtActive, which ToCalendarPeriod reads directly.
        /// Both start false, and only the two setters change them, always to opposite values.
        /// </summary>
        private bool _isLenghtActive;
        private bool _isToActive;

        /// <summary>
        /// Current selections; the constructors always pick them from the lists that Init builds,
        /// so they are items of those lists.
        /// </summary>
        private CalendarUnit _fromNumber { get; set; }
        private CalendarUnit _fromCalendarPeriodDay { get; set; }
        private CalendarUnit _fromCalendarPeriodMonthsAndYears { get; set; }
        private CalendarUnit _fromCalendarPeriodStartAndEnd { get; set; }

        private CalendarUnit _toNumber { get; set; }
        private CalendarUnit _toCalendarPeriodDay { get; set; }
        private CalendarUnit _toCalendarPeriodMonthsAndYears { get; set; }
        private CalendarUnit _toCalendarPeriodStartAndEnd { get; set; }

        private CalendarUnit _lenghtNumber { get; set; }
        private CalendarUnit _lenghtCalendarPeriodMesurments { get; set; }

        /// <summary>
        /// Init must run first because every First() call below reads a list it builds. The To side
        /// defaults to the last start/end option while From takes the first. Setting IsToActive
        /// last also clears the length flag.
        /// </summary>
        public CalendarPeriodViewModel(ViewModel parent) : base(parent)
        {
            Init();
            FromCalendarPeriodDay = CalendarPeriodDays.First();
            FromCalendarPeriodMonthsAndYears = CalendarPeriodMonthsAndYears.First();
            FromCalendarPeriodStartAndEnd = CalendarPeriodStartAndEnd.First();
            FromNumber = NumericalMonth.First();

            ToCalendarPeriodDay = CalendarPeriodDays.First();
            ToCalendarPeriodMonthsAndYears = CalendarPeriodMonthsAndYears.First();
            ToCalendarPeriodStartAndEnd = CalendarPeriodStartAndEnd.Last();
            ToNumber = NumericalMonth.First();

            LenghtNumber = NumericalYear.First();
            LenghtCalendarPeriodMesurments = CalendarPeriodMesurments.First();

            IsToActive = true;
        }

        /// <summary>
        /// Loads an existing period. A missing End makes IsToActive false, which turns length on. A
        /// missing Duration makes IsLenghtActive false, which turns To on. If both are missing, the
        /// later Duration branch wins and To stays active. If both are present, neither setter runs
        /// and both flags keep their initial false.
        /// </summary>
        public CalendarPeriodViewModel(ViewModel parent, Bocif.CalendarPeriod period) : base(parent)
        {
            Init();
            if (period.Start != null)
            {
                // First with a predicate throws InvalidOperationException when no NumericalMonth
                // entry has the stored Index, and the same holds for the other lookups in this
                // constructor.
                FromNumber = NumericalMonth.First(o => (o.Index == period.Start.Index));
                FromCalendarPeriodDay = ParseUnit(period.Start.Unit);
                FromCalendarPeriodMonthsAndYears = ParseInterval(period.Start.Interval);
                FromCalendarPeriodStartAndEnd = ParseDirection(period.Start.IndexOrder);
            }
            else
            {
                FromCalendarPeriodDay = CalendarPeriodDays.First();
                FromCalendarPeriodMonthsAndYears = CalendarPeriodMonthsAndYears.First();
                FromCalendarPeriodStartAndEnd = CalendarPeriodStartAndEnd.First();
                FromNumber = NumericalMonth.First();
            }

            if (period.End != null)
            {
                ToNumber = NumericalMonth.First(o => (o.Index == period.End.Index));
                ToCalendarPeriodDay = ParseUnit(period.End.Unit);
                ToCalendarPeriodMonthsAndYears = ParseInterval(period.End.Interval);
                ToCalendarPeriodStartAndEnd = ParseDirection(period.End.IndexOrder);
            }
            else
            {
                IsToActive = false;
                ToCalendarPeriodDay = CalendarPeriodDays.First();
                ToCalendarPeriodMonthsAndYears = CalendarPeriodMonthsAndYears.First();
                ToCalendarPeriodStartAndEnd = CalendarPeriodStartAndEnd.Last();
                ToNumber = NumericalMonth.First();
            }

            if (period.Duration != null)
            {
                // The duration count is matched by Index against NumericalYear, and its unit is
                // matched against each measurement's Duration value.
                LenghtNumber = NumericalYear.First(o => (o.Index == period.Duration.Count));
                LenghtCalendarPeriodMesurments =
                    CalendarPeriodMesurments.First(o => (o.Duration == period.Duration.Unit));
            }
            else
            {
                IsLenghtActive = false;
                LenghtNumber = NumericalYear.First();
                LenghtCalendarPeriodMesurments = CalendarPeriodMesurments.First();
            }
        }

        /// <summary>
        /// Maps a stored interval to its CalendarPeriodMonthsAndYears entry. TERM and MONTHLY match
        /// on the event type alone. NAMED and NUMBERED also match on Index against interval.Item
        /// cast to int. Any other type throws.
        /// </summary>
        private CalendarUnit ParseInterval(Bocif.CalendarEventInterval interval)
        {
            switch (interval.ItemElementName)
            {
                case Bocif.CalendarEventType.TERM:
                    return CalendarPeriodMonthsAndYears.First(o => o.EventType == Bocif.CalendarEventType.TERM);
                case Bocif.CalendarEventType.MONTHLY:
                    return CalendarPeriodMonthsAndYears.First(o => o.EventType == Bocif.CalendarEventType.MONTHLY);
                case Bocif.CalendarEventType.NAMED:
                    return
                        CalendarPeriodMonthsAndYears.First(
                            o => (o.EventType == Bocif.CalendarEventType.NAMED && o.Index == (int) interval.Item));
                case Bocif.CalendarEventType.NUMBERED:
                    // A NUMBERED value that is not yet in the list is inserted at position 14,
                    // labelled with Item.ToString(), so that the loaded value can be selected.
                    // Insert throws if the list has fewer than 14 entries. Only this instance's
                    // list changes, because Init creates it with ToList.
                    if (CalendarPeriodMonthsAndYears.All(
                        o => o.EventType != Bocif.CalendarEventType.NUMBERED || o.Index != (int) interval.Item))
                    {
                        CalendarPeriodMonthsAndYears.Insert(14,
                            new CalendarUnit(interval.Item.ToString(), (int) interval.Item,
                                Bocif.CalendarEventType.NUMBERED));
                    }
                    return
                        CalendarPeriodMonthsAndYears.First(
                            o => (o.EventType == Bocif.CalendarEventType.NUMBERED && o.Index == (int) interval.Item));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A null unit, a null Item, or an Item that is a bare object all map to the Index 0 day
        /// entry. This mirrors ToCalendarPeriod, which writes new object() for Index 0. A unit of
        /// any other type makes the as-cast yield null, and reading Item then throws
        /// NullReferenceException.
        /// </summary>
        private CalendarUnit ParseUnit(object unit)
        {
            if (unit == null || (unit as Bocif.CalendarEventUnit).Item == null
                || (unit as Bocif.CalendarEventUnit).Item.GetType() == typeof(object))
            {
                return CalendarPeriodDays.First(o => (o.Index == 0));
            }
            return CalendarPeriodDays.First(o => (o.Index == (int) (unit as Bocif.CalendarEventUnit).Item));
        }

        /// <summary>
        /// FromStart maps to Index 0 and FromEnd to Index 1. ToCalendarPeriod applies the reverse:
        /// Index 0 gives FromStart and any other Index gives FromEnd.
        /// </summary>
        private CalendarUnit ParseDirection(Bocif.CalendarEventIndexOrder direction)
        {
            switch (direction)
            {
                case Bocif.CalendarEventIndexOrder.FromStart:
                    return CalendarPeriodStartAndEnd.First(o => o.Index == 0);
                case Bocif.CalendarEventIndexOrder.FromEnd:
                    return CalendarPeriodStartAndEnd.First(o => o.Index == 1);
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
        }

        /// <summary>
        /// Gives each instance its own fresh option lists. Each command only sets its flag to true,
        /// and the paired setter then switches the other mode off.
        /// </summary>
        private void Init()
        {
            PeriodType = PeriodType.CalendarPeriod;
            ActivateLenght = new DelegateCommand(() => { IsLenghtActive = true; });
            ActivateTo = new DelegateCommand(() => { IsToActive = true; });

            NumericalMonth = new List<CalendarUnit>(CalendarUnit.GetNumericalDaysInMonth());
            NumericalYear = new List<CalendarUnit>(CalendarUnit.GetNumericalDaysInYear(false));
            CalendarPeriodDays = CalendarUnit.GetDaysWithSuffix().ToList();
            CalendarPeriodMonthsAndYears = CalendarUnit.GetMonthAndYearsForCalendarPeriodEditor().ToList();
            CalendarPeriodStartAndEnd = CalendarUnit.GetStartAndEnd().ToList();
            CalendarPeriodMesurments = CalendarUnit.GetCalendarMesurments().ToList();
        }

        /// <summary>
        /// Display name shown for this period type.
        /// </summary>
        public override string ToString()
        {
            return "Kalender period";
        }

        public ICommand ActivateLenght { get; set; }

        public ICommand ActivateTo { get; set; }

        /// <summary>
        /// Option lists bound by the view. The selection properties below are expected to hold
        /// items from these lists.
        /// </summary>
        public List<CalendarUnit> CalendarPeriodDays { get; private set;  }
        public List<CalendarUnit> CalendarPeriodMonthsAndYears { get; private set; }
        public List<CalendarUnit> CalendarPeriodStartAndEnd { get; private set; }
        public List<CalendarUnit> CalendarPeriodMesurments { get; private set; }
        public List<CalendarUnit> NumericalMonth { get; private set; }
        public List<CalendarUnit> NumericalYear { get; private set; }

        /// <summary>
        /// Like every selection setter, this stores the value and calls ViewState.RaiseOnChanged
        /// with the parent model. These setters do not raise PropertyChanged themselves.
        /// </summary>
        public CalendarUnit FromNumber
        {
            get { return _fromNumber; }
            set
            {
                _fromNumber = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public CalendarUnit FromCalendarPeriodDay
        {
            get { return _fromCalendarPeriodDay; }
            set
            {
                _fromCalendarPeriodDay = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public CalendarUnit FromCalendarPeriodMonthsAndYears
        {
            get { return _fromCalendarPeriodMonthsAndYears; }
            set
            {
                _fromCalendarPeriodMonthsAndYears = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public CalendarUnit FromCalendarPeriodStartAndEnd
        {
            get { return _fromCalendarPeriodStartAndEnd; }
            set
            {
                _fromCalendarPeriodStartAndEnd = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public CalendarUnit ToNumber
        {
            get { return _toNumber; }
            set
            {
                _toNumber = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public CalendarUnit ToCalendarPeriodDay
        {
            get { return _toCalendarPeriodDay; }
            set
            {
                _toCalendarPeriodDay = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public CalendarUnit ToCalendarPeriodMonthsAndYears
        {
            get { return _toCalendarPeriodMonthsAndYears; }
            set
            {
                _toCalendarPeriodMonthsAndYears = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public CalendarUnit ToCalendarPeriodStartAndEnd
        {
            get { return _toCalendarPeriodStartAndEnd; }
            set
            {
                _toCalendarPeriodStartAndEnd = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public CalendarUnit LenghtNumber
        {
            get { return _lenghtNumber; }
            set
            {
                _lenghtNumber = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public CalendarUnit LenghtCalendarPeriodMesurments
        {
            get { return _lenghtCalendarPeriodMesurments; }
            set
            {
                _lenghtCalendarPeriodMesurments = value;
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        /// <summary>
        /// Setting either flag also sets its partner to the opposite value. PropertyChanged is
        /// therefore raised for both names.
        /// </summary>
        public bool IsLenghtActive
        {
            get { return _isLenghtActive; }
            set
            {
                _isLenghtActive = value;
                _isToActive = !value;
                RaisePropertyChangedEvent("IsLenghtActive", "IsToActive");
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        public bool IsToActive
        {
            get { return _isToActive; }
            set
            {
                _isToActive = value;
                _isLenghtActive = !value;
                RaisePropertyChangedEvent("IsLenghtActive", "IsToActive");
                ViewState.RaiseOnChanged(ParentModel, this);
            }
        }

        /// <summary>
        /// Inverse of ParseInterval. TERM and MONTHLY carry a bare object as the item, while NAMED
        /// and NUMBERED carry the Index. For example, a NUMBERED entry with Index 3 becomes (3,
        /// NUMBERED), and ParseInterval finds it again by (int)Item == 3.
        /// </summary>
        private Bocif.CalendarEventInterval ResolveCalendarEventInterval(CalendarUnit calendarPeriodMonthAndYear)
        {
            switch (calendarPeriodMonthAndYear.EventType)
            {
                case Bocif.CalendarEventType.TERM:
                    return new Bocif.CalendarEventInterval(new object(), Bocif.CalendarEventType.TERM);
                case Bocif.CalendarEventType.MONTHLY:
                    return new Bocif.CalendarEventInterval(new object(), Bocif.CalendarEventType.MONTHLY);
                case Bocif.CalendarEventType.NAMED:
                    return new Bocif.CalendarEventInterval(calendarPeriodMonthAndYear.Index, Bocif.CalendarEventType.NAMED);
                case Bocif.CalendarEventType.NUMBERED:
                    return new Bocif.CalendarEventInterval(calendarPeriodMonthAndYear.Index, Bocif.CalendarEventType.NUMBERED);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The start event is always built. A day with Index 0 is written as new object(), which
        /// ParseUnit reads back as the Index 0 day.
        /// </summary>
        public Bocif.CalendarPeriod ToCalendarPeriod()
        {
            var start = new Bocif.CalendarEvent
            {
                Index = FromNumber.Index,
                Unit = new Bocif.CalendarEventUnit
                {
                    Item = ((FromCalendarPeriodDay.Index == 0) ? new object() : FromCalendarPeriodDay.Index)
                },
                Interval = ResolveCalendarEventInterval(FromCalendarPeriodMonthsAndYears),
                IndexOrder = (FromCalendarPeriodStartAndEnd.Index == 0)
                        ? Bocif.CalendarEventIndexOrder.FromStart : Bocif.CalendarEventIndexOrder.FromEnd
            };

            Bocif.CalendarEvent end = null;
            Bocif.CalendarDuration duration = null;

            // The end event is built only in To mode; otherwise it stays null.
            if (_isToActive)
                end = new Bocif.CalendarEvent
                {
                    Index = ToNumber.Index,
                    Unit = new Bocif.CalendarEventUnit
                    {
                        Item = ((ToCalendarPeriodDay.Index == 0) ? new object() : ToCalendarPeriodDay.Index)
                    },
                    Interval = ResolveCalendarEventInterval(ToCalendarPeriodMonthsAndYears),
                    IndexOrder = (ToCalendarPeriodStartAndEnd.Index == 0)
                        ? Bocif.CalendarEventIndexOrder.FromStart : Bocif.CalendarEventIndexOrder.FromEnd
                };

            // The duration is built only in length mode, from the selected count Index and the
            // measurement's Duration.
            if (_isLenghtActive)
                duration = new Bocif.CalendarDuration(LenghtNumber.Index, LenghtCalendarPeriodMesurments.Duration);

            // Argument order is start, duration, end.
            return new Bocif.CalendarPeriod(start, duration, end);
        }
    }
}
