/*
 * Drives the choice of a salary period interval for the organization view. Intervals for a
 * ten-year span around the current year are fetched asynchronously and copied into a list wrapped
 * by a collection view. The user moves between them, by calendar week, or by custom spans of the
 * current length. Every command asks the parent OrganizationViewModel to resolve pending changes
 * with a continuation, and runs that continuation directly when the call returns false. The
 * continuation raises a cancelable ViewState changing event; ChangeIntervalTo then sets the
 * current interval, notifies bindings and ViewState, and saves the dates to preferences that the
 * load callback reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;
using System.Collections.ObjectModel;
using System.Windows.Data;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    #region Models
    /// <summary>
    /// Keeps two notions of current: the collection view's current item (CurrentSalaryPeriod),
    /// which is a fetched interval or null, and _currentInterval, which may also be a week or a
    /// custom span that is not in the list.
    /// </summary>
    public class CustomSalaryPeriodViewModel : ViewModel
    {
        int _startYear;
        int _endYear;

        /// <summary>
        /// Copies of the fetched intervals, rebuilt on each load; _intervalsView wraps this list
        /// and holds the current-item position.
        /// </summary>
        List<SalaryPeriodInterval> _intervals;
        ListCollectionView _intervalsView;

        /// <summary>
        /// _currentInterval is what the rest of the screen sees; _pendingInterval holds a requested
        /// target between a command and its continuation, which resets it to null.
        /// </summary>
        SalaryPeriodInterval _currentInterval;
        SalaryPeriodInterval _pendingInterval;

        public ICommand SelectIntervalCommand { get; private set; }
        public ICommand SelectNextIntervalCommand { get; private set; }
        public ICommand SelectPreviousIntervalCommand { get; private set; }

        public ICommand SelectNextWeekCommand { get; private set; }
        public ICommand SelectPreviousWeekCommand { get; private set; }

        public ICommand SelectNextCustomIntervalCommand { get; private set; }
        public ICommand SelectPreviousCustomIntervalCommand { get; private set; }

        public CustomSalaryPeriodViewModel(ViewModel parent)
            : base(parent)
        {
            // Bounds of the fetched span and of the year groups in Intervals: in 2024 they are
            // 2019 and 2029, and data is requested from 1 Jan 2019 up to 1 Jan 2029.
            _startYear = DateTime.Now.Year - 5;
            _endYear = DateTime.Now.Year + 5;

            _intervals = new List<SalaryPeriodInterval>();
            // GetDefaultView on a List yields a ListCollectionView, which the cast relies on; the
            // changing handler lets listeners veto a move and the changed handler commits it.
            _intervalsView = (ListCollectionView)CollectionViewSource.GetDefaultView(_intervals);
            _intervalsView.CurrentChanging += new CurrentChangingEventHandler(OnCurrentIntervalInViewChanging);
            _intervalsView.CurrentChanged += new EventHandler(OnCurrentIntervalInViewChanged);

            // Lets another part of the app jump this view to a month and the time correction
            // detail.
            ViewState.RegisterOnChanged<MessageControlGoToCorrectionViewCommandMessage>(OnMessageControlGoToCorrectionViewCommandMessage);

            SelectIntervalCommand = new DelegateCommand<SalaryPeriodInterval>(OnSelectInterval);
            // Steps through the fetched list by moving the view's current item, after pending
            // changes are resolved; the continuation runs directly if ResolvePendingChanges
            // returns false.
            SelectNextIntervalCommand = new DelegateCommand(() =>
            {
                if (!(ParentModel as OrganizationViewModel).ResolvePendingChanges(OnDoSelectNextInterval, null))
                {
                    OnDoSelectNextInterval(null, EventArgs.Empty); // continue anyway
                }
            });

            SelectPreviousIntervalCommand = new DelegateCommand(() =>
            {
                if (!(ParentModel as OrganizationViewModel).ResolvePendingChanges(OnDoSelectPreviousInterval, null))
                {
                    OnDoSelectPreviousInterval(null, EventArgs.Empty); // continue anyway
                }
            });

            SelectNextWeekCommand = new DelegateCommand(() =>
            {
                // EndDate is the inclusive last day, so EndDate.AddDays(1) is the exclusive End;
                // when that is a Monday the next week starts there, otherwise GetNextInterval
                // gives the week holding the first of that month.
                _pendingInterval = WeekSalaryPeriodInterval.GetNextInterval(EndDate.AddDays(1));
                if (!(ParentModel as OrganizationViewModel).ResolvePendingChanges(OnDoSelectPeriodInterval, null))
                {
                    OnDoSelectPeriodInterval(null, EventArgs.Empty); // continue anyway
                }
            });

            SelectPreviousWeekCommand = new DelegateCommand(() =>
            {
                // A StartDate on a Monday gives the seven days before it; any other start gives
                // the week containing the first of its month.
                _pendingInterval = WeekSalaryPeriodInterval.GetPreviousInterval(StartDate);
                if (!(ParentModel as OrganizationViewModel).ResolvePendingChanges(OnDoSelectPeriodInterval, null))
                {
                    OnDoSelectPeriodInterval(null, EventArgs.Empty); // continue anyway
                }
            });

            SelectNextCustomIntervalCommand = new DelegateCommand(() =>
            {
                // With no current interval there is no length to shift by, so the command does
                // nothing.
                if (CurrentInterval == null)
                {
                    return;
                }
                // Shifts both ends by the current length, so 1 Mar–1 Apr (31 days) becomes 1 Apr–2
                // May; the length stays fixed instead of following month boundaries.
                _pendingInterval = new SalaryPeriodInterval { Start = CurrentInterval.Start + CurrentIntervalLength, End = CurrentInterval.End + CurrentIntervalLength };
                if (!(ParentModel as OrganizationViewModel).ResolvePendingChanges(OnDoSelectPeriodInterval, null))
                {
                    OnDoSelectPeriodInterval(null, EventArgs.Empty); // continue anyway
                }
            });

            SelectPreviousCustomIntervalCommand = new DelegateCommand(() =>
            {
                if (CurrentInterval == null)
                {
                    return;
                }
                // Mirror of the next-custom step: 1 Apr–2 May minus 31 days gives 1 Mar–1 Apr.
                _pendingInterval = new SalaryPeriodInterval { Start = CurrentInterval.Start - CurrentIntervalLength, End = CurrentInterval.End - CurrentIntervalLength };
                if (!(ParentModel as OrganizationViewModel).ResolvePendingChanges(OnDoSelectPeriodInterval, null))
                {
                    OnDoSelectPeriodInterval(null, EventArgs.Empty); // continue anyway
                }
            });

            // Starts loading intervals; the selection is restored once they arrive in
            // OnSalaryPeriodsChanged.
            Refresh();
        }



        /// <summary>
        /// Selects the calendar month holding the message's time, then broadcasts the
        /// organizational unit, the employee, the detail view and the highlighted time, so other
        /// view models follow.
        /// </summary>
        private void OnMessageControlGoToCorrectionViewCommandMessage(object sender, ViewStateChangedEventArgs<MessageControlGoToCorrectionViewCommandMessage> e)
        {
            DateTime start = new DateTime(e.NewValue.Time.Year, e.NewValue.Time.Month, 1); // start of month
            // End is exclusive: the last day of the month plus one day. A time on 14 Feb 2024
            // gives 1 Feb–1 Mar, so Text shows the short month label.
            DateTime end = new DateTime(e.NewValue.Time.Year, e.NewValue.Time.Month, DateTime.DaysInMonth(e.NewValue.Time.Year, e.NewValue.Time.Month)).AddDays(1);

            var interval = new SalaryPeriodInterval { Start = start, End = end };
            OnSelectInterval(interval);

            ViewState.RaiseOnChanged(this, new SelectOrganizationalUnitViewstateCommand { Id = e.NewValue.OuId });
            ViewState.RaiseOnChanged(this, new SelectedEmployeeChangedMessage { ResourceMembershipId = e.NewValue.ResourceMembershipId, EmploymentId = e.NewValue.EmploymentId, EmployeeId = e.NewValue.EmployeeId });
            ViewState.RaiseOnChanged(this, new SelectedDetailView { View = DetailView.TimeCorrection });
            ViewState.RaiseOnChanged(this, new HighlightedTime { Time = e.NewValue.Time });
        }

        /// <summary>
        /// Common entry for selecting a given interval; the target is parked in _pendingInterval
        /// because the continuation receives only a sender and event args.
        /// </summary>
        private void OnSelectInterval(SalaryPeriodInterval interval)
        {
            _pendingInterval = interval;
            if (!(ParentModel as OrganizationViewModel).ResolvePendingChanges(OnDoSelectInterval, null))
            {
                OnDoSelectInterval(null, EventArgs.Empty); // continue anyway
            }
        }

        /// <summary>
        /// Asks ViewState listeners first; MoveCurrentToNext then also fires CurrentChanging and
        /// CurrentChanged. Moving past the last item leaves CurrentItem null, which
        /// OnCurrentIntervalInViewChanged ignores.
        /// </summary>
        private void OnDoSelectNextInterval(object s, EventArgs a)
        {
            if (QueryCanChangeInterval(true))
            {
                _intervalsView.MoveCurrentToNext();
            }
        }

        private void OnDoSelectPreviousInterval(object s, EventArgs a)
        {
            if (QueryCanChangeInterval(true))
            {
                _intervalsView.MoveCurrentToPrevious();
            }
        }

        /// <summary>
        /// Continuation for the week and custom steps: their targets need not be list items, so the
        /// interval is applied directly instead of through the view.
        /// </summary>
        private void OnDoSelectPeriodInterval(object s, EventArgs a)
        {
            if (_pendingInterval != null)
            {
                if (QueryCanChangeInterval(true))
                {
                    ChangeIntervalTo(_pendingInterval);
                }
            }
            // Cleared whether or not the change was vetoed, so an old target is not picked up by a
            // later continuation.
            _pendingInterval = null;
        }

        private void OnDoSelectInterval(object s, EventArgs a)
        {
            if (_pendingInterval != null)
            {
                // A target found in the list is selected through the view, which keeps its current
                // item in step; ChangeIntervalTo then runs from the CurrentChanged handler. If the
                // target already equals the view's current item, MoveCurrentTo raises no change,
                // so the target is applied directly, for example when returning to a listed month
                // after a custom span.
                if (_intervalsView.Contains(_pendingInterval) && !_pendingInterval.Equals(this.CurrentSalaryPeriod))
                {
                    _intervalsView.MoveCurrentTo(_pendingInterval);
                }
                else if (QueryCanChangeInterval(true))
                {
                    ChangeIntervalTo(_pendingInterval);
                }
            }

            _pendingInterval = null;
        }

        /// <summary>
        /// Raises a changing notification for SalaryPeriodInterval through ViewState; a listener
        /// that sets the cancel flag blocks the change, and the result is true when none did.
        /// </summary>
        private bool QueryCanChangeInterval(bool isCancelable)
        {
            bool isCanceled;
            ViewState.RaiseOnChanging<SalaryPeriodInterval>(this, isCancelable, out isCanceled);
            return !isCanceled;
        }

        /// <summary>
        /// Commits a new shown interval: bindings for all dependent properties are refreshed,
        /// ViewState listeners get the new interval, and its bounds are saved under the preference
        /// keys that are read after the next load.
        /// </summary>
        void ChangeIntervalTo(SalaryPeriodInterval interval)
        {
            _currentInterval = interval;
            RaisePropertyChangedEvent("CurrentInterval", "CurrentSalaryPeriod", "Intervals", "Weeks", "StartDate", "EndDate", "CurrentIntervalLength");
            ViewState.RaiseOnChanged(this, _currentInterval);

            Preferences.SetValue("ViewPeriod_Start", _currentInterval.Start);
            Preferences.SetValue("ViewPeriod_End", _currentInterval.End);
        }

        /// <summary>
        /// Vetoes a move in the collection view when a ViewState listener cancels, passing on
        /// whether the view allows cancelling.
        /// </summary>
        void OnCurrentIntervalInViewChanging(object sender, CurrentChangingEventArgs e)
        {
            e.Cancel = !QueryCanChangeInterval(e.IsCancelable);
        }

        void OnCurrentIntervalInViewChanged(object sender, EventArgs e)
        {
            // CurrentItem is null after the view moves off either end; the shown interval is then
            // left as it is.
            if (CurrentSalaryPeriod != null)
            {
                ChangeIntervalTo(this.CurrentSalaryPeriod);
            }
        }

        void Refresh()
        {
            // Requests salary periods for the default organization from 1 Jan of _startYear up to
            // 1 Jan of _endYear, with the resulting array handed to OnSalaryPeriodsChanged.
            DoAsyncWork(() =>
            {
                return BocifModel.Current.GetSalaryPeriodService()
                    .GetSalaryPeriods(
                        WebTime.Bocif.OrganizationIdentifier.Default,
                        null,
                        new WebTime.Bocif.ViewPeriod(new DateTime(_startYear, 1, 1), new DateTime(_endYear, 1, 1)));
            }
            , OnSalaryPeriodsChanged);
        }

        private void OnSalaryPeriodsChanged(WebTime.Bocif.SalaryPeriod[] periods)
        {
            // Only the first returned salary period is used; with an empty array the list and the
            // selection stay unchanged.
            WebTime.Bocif.SalaryPeriod period = periods.FirstOrDefault();
            if (period != null)
            {
                _intervals.Clear();
                // Intervals are copied into this module's own type, which gives them value
                // equality and the label logic.
                foreach (SalaryPeriodInterval i in period.Intervals.Select(i => new SalaryPeriodInterval { Start = i.Start, End = i.End }))
                {
                    _intervals.Add(i);
                }

                // The saved preference dates are read, with the interval containing the current
                // time passed as the third argument to TryGetValue; restoring then goes through
                // OnSelectInterval like any user selection.
                var current = FindInterval(DateTime.Now);
                var selected = new SalaryPeriodInterval();
                Preferences.TryGetValue("ViewPeriod_Start", s => { selected.Start = s; }, current.Start);
                Preferences.TryGetValue("ViewPeriod_End", s => { selected.End = s; }, current.End);

                OnSelectInterval(selected);

                RaisePropertyChangedEvent("Intervals");
            }
        }

        /// <summary>
        /// Linear scan with Start inclusive and End exclusive, so a time exactly at one interval's
        /// End matches the next interval; returns null when no interval contains it.
        /// </summary>
        SalaryPeriodInterval FindInterval(DateTime dateTime)
        {
            int i = 0;
            foreach (SalaryPeriodInterval interval in _intervals)
            {
                if ((interval.Start <= dateTime) && (interval.End > dateTime))
                {
                    return interval;
                }

                i++;
            }
            return null;
        }


        /// <summary>
        /// The collection view's current item, which is null after moving off either end.
        /// </summary>
        public SalaryPeriodInterval CurrentSalaryPeriod
        {
            get
            {
                return (SalaryPeriodInterval)_intervalsView.CurrentItem;
            }
        }

        public SalaryPeriodInterval CurrentInterval
        {
            get
            {
                return _currentInterval;
            }
        }

        /// <summary>
        /// Span used by the custom next and previous commands; one day when nothing is selected.
        /// </summary>
        public TimeSpan CurrentIntervalLength
        {
            get
            {
                if (_currentInterval == null)
                {
                    return TimeSpan.FromDays(1);
                }
                else
                {
                    return _currentInterval.End - _currentInterval.Start;
                }
            }
        }

        /// <summary>
        /// The setter keeps the existing exclusive End and clamps the start to at least one day
        /// before it: with 1 Mar–1 Apr, setting 5 Apr gives 30 Mar–1 Apr.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                if (_currentInterval == null)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    return _currentInterval.Start;
                }
            }
            set
            {
                OnSelectInterval(new SalaryPeriodInterval { Start = value >= EndDate ? EndDate.AddDays(-1) : value, End = EndDate.AddDays(1) });
            }
        }

        /// <summary>
        /// End is stored exclusive, so the getter shows the inclusive last day. The setter converts
        /// back and keeps at least one day: with a start of 10 Mar, setting 5 Mar gives End 11 Mar,
        /// a one-day interval.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                if (_currentInterval == null)
                {
                    return DateTime.MaxValue;
                }
                else
                {
                    return _currentInterval.End.AddDays(-1);
                }
            }
            set
            {
                OnSelectInterval(new SalaryPeriodInterval { Start = StartDate, End = (value.AddDays(1) <= StartDate ? StartDate.AddDays(1) : value.AddDays(1)) });
            }
        }


        /// <summary>
        /// Mixed items for a picker: first the list interval containing the current interval's
        /// start, if there is one, then one SalaryPeriodYear for each year from _startYear to
        /// _endYear - 1 that has intervals starting in it.
        /// </summary>
        public IEnumerable<object> Intervals
        {
            get
            {
                if (CurrentInterval != null)
                {
                    var current = FindInterval(CurrentInterval.Start);
                    if (current != null)
                    {
                        yield return current;
                    }
                }

                for (int year = _startYear; year < _endYear; year++)
                {
                    List<SalaryPeriodInterval> intervals = _intervals.Where(i => i.Start.Year == year).ToList();
                    if (intervals.Count > 0)
                    {
                        yield return new SalaryPeriodYear { Year = year, Intervals = intervals };
                    }
                }
            }
        }

        /// <summary>
        /// Null with no selection; otherwise the weeks touching the month of the current start,
        /// with the week equal to the current interval flagged.
        /// </summary>
        public IEnumerable<WeekSalaryPeriodInterval> Weeks
        {
            get
            {
                if (_currentInterval == null)
                {
                    return null;
                }

                return WeekSalaryPeriodInterval.GetWeeksFromInterval(_currentInterval);
            }
        }
    }

    /// <summary>
    /// Groups one year's intervals for the Intervals picker, labelled by the year.
    /// </summary>
    public class SalaryPeriodYear
    {
        public int Year { get; set; }
        public string Text
        {
            get { return Year.ToString(); }
        }

        public List<SalaryPeriodInterval> Intervals { get; set; }
    }

    /// <summary>
    /// An interval with an inclusive Start and an exclusive End, which is how FindInterval, IsNow
    /// and EndDate treat it.
    /// </summary>
    public class SalaryPeriodInterval
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        public virtual string Text
        {
            get
            {
                if ((Start.Day == 1) && (End.Day == 1)) // close enough to a single month
                {
                    return string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0:MMM}`{0:yy}{1}", Start, IsNow ? "˚" : "").Caseify();
                }

                // Range label on two lines; an End at midnight is exclusive, so 4 Mar–11 Mar 00:00
                // is shown ending on 10 Mar.
                return string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0:%d} {0:MMM}`{0:yy}\r\n{1:%d} {1:MMM}`{1:yy}", Start, End.TimeOfDay == TimeSpan.Zero ? End.AddDays(-1) : End);
            }
        }

        /// <summary>
        /// True when the current time lies in Start up to but not including End; the labels append
        /// a marker when it holds.
        /// </summary>
        public bool IsNow
        {
            get
            {
                return Start <= DateTime.Now && End > DateTime.Now;
            }
        }

        /// <summary>
        /// Always empty, unlike SalaryPeriodYear.Intervals.
        /// </summary>
        public IEnumerable<object> Intervals
        {
            get
            {
                return Enumerable.Empty<object>();
            }
        }

        /// <summary>
        /// Value equality on Start and End, so a freshly built interval, such as one restored from
        /// preferences, equals the list entry with the same dates; subclass instances also equal a
        /// base interval with the same dates. The hash combines both dates to stay consistent with
        /// this.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SalaryPeriodInterval && ((SalaryPeriodInterval)obj).Start == this.Start && ((SalaryPeriodInterval)obj).End == this.End;
        }

        public override int GetHashCode()
        {
            return this.Start.GetHashCode() ^ this.End.GetHashCode();
        }
    }


    /// <summary>
    /// Label variant that adds a trailing arrow to the base text.
    /// </summary>
    public class NextSalaryPeriodInterval : SalaryPeriodInterval
    {
        public override string Text
        {
            get
            {
                return base.Text + " »";
            }
        }
    }

    /// <summary>
    /// Label variant that puts a leading arrow before the base text.
    /// </summary>
    public class PreviousSalaryPeriodInterval : SalaryPeriodInterval
    {
        public override string Text
        {
            get
            {
                return "« " + base.Text;
            }
        }
    }

    /// <summary>
    /// Monday-based seven-day intervals with helpers for listing weeks and stepping between them.
    /// </summary>
    public class WeekSalaryPeriodInterval : SalaryPeriodInterval
    {
        /// <summary>
        /// Builds fresh week objects on every enumeration and sets IsCurrent only on the week whose
        /// bounds equal the interval; if none match, none is flagged.
        /// </summary>
        public static IEnumerable<WeekSalaryPeriodInterval> GetWeeksFromInterval(SalaryPeriodInterval interval)
        {
            foreach (WeekSalaryPeriodInterval week in GetWeeksFromDate(interval.Start))
            {
                if (week.Start == interval.Start && week.End == interval.End)
                {
                    week.IsCurrent = true;
                }
                yield return week;
            }
        }

        /// <summary>
        /// Starts at the week holding the first of date's month and keeps going while a week's
        /// start or exclusive end falls in that month. For March 2024 this yields 26 Feb–4 Mar
        /// through 25 Mar–1 Apr and stops at 1 Apr–8 Apr.
        /// </summary>
        public static IEnumerable<WeekSalaryPeriodInterval> GetWeeksFromDate(DateTime date)
        {
            var interval = GetWeekForDate(date);
            while (interval.Start.Month == date.Month || interval.End.Month == date.Month)
            {
                yield return interval;
                // interval.End is a Monday here, so GetNextInterval returns the following week.
                interval = GetNextInterval(interval.End);
            }
        }

        public static WeekSalaryPeriodInterval GetWeekForDate(DateTime date)
        {
            // Shifts DayOfWeek so Monday maps to 0 and Sunday to 6, for the first of date's month
            // rather than date itself: 1 Mar 2024 is a Friday, giving 4, so the week runs 26 Feb–4
            // Mar.
            int weekday = (((int)new DateTime(date.Year, date.Month, 1).DayOfWeek + 6) % 7);
            var start = new DateTime(date.Year, date.Month, 1).AddDays(-weekday);
            return new WeekSalaryPeriodInterval { Start = start, End = start.AddDays(7) };
        }

        public static WeekSalaryPeriodInterval GetNextInterval(DateTime date)
        {
            // Only a Monday is taken as a week start; other dates resolve through GetWeekForDate
            // to the first week of their month.
            if (date.DayOfWeek != DayOfWeek.Monday)
            {
                return GetWeekForDate(date);
            }
            else
            {
                return new WeekSalaryPeriodInterval { Start = date, End = date.AddDays(7) };
            }
        }

        public static WeekSalaryPeriodInterval GetPreviousInterval(DateTime date)
        {
            if (date.DayOfWeek != DayOfWeek.Monday)
            {
                return GetWeekForDate(date);
            }
            else
            {
                return new WeekSalaryPeriodInterval { Start = date.AddDays(-7), End = date };
            }
        }

        public override string Text
        {
            get
            {
                // Only a Monday start with an End exactly seven days later counts as a week.
                if (Start.DayOfWeek != DayOfWeek.Monday || End != Start.AddDays(7))
                {
                    // this interval isn't a week.
                    return "???";
                }

                int weekNumber = Start.GetWeekNumber();
                // Shows the week number, the two-digit year and the first and last day of the
                // month in the week; 4 Mar to 11 Mar shows days 4-10, plus the marker when the
                // week contains now.
                return string.Format("v{0}`{1:yy} ({2}-{3}){4}", weekNumber, Start, Start.Day, End.AddDays(-1).Day, IsNow ? "˚" : "");
            }
        }

        /// <summary>
        /// Set by GetWeeksFromInterval on the week matching the selected interval.
        /// </summary>
        public bool IsCurrent { get; set; }
    }
    #endregion

    #region Views

    /// <summary>
    /// Holds the toolbar's child view models, each created with this model as parent: the hierarchy
    /// model first, then the clock model.
    /// </summary>
    public class OrganizationToolbarViewModel : ViewModel
    {
        ObservableCollection<ViewModel> toolbarModels;

        public OrganizationToolbarViewModel(ViewModel parent)
            : base(parent)
        {
            toolbarModels = new ObservableCollection<ViewModel>();
            toolbarModels.Add(new OrganizationHierarchyModel(this));
            toolbarModels.Add(new OrganizationClockViewModel(this));
        }

        public ObservableCollection<ViewModel> ToolbarModels
        {
            get { return toolbarModels; }
        }
    }
    #endregion
}
