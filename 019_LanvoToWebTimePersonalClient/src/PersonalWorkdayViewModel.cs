/*
 * Presents one employee's time data for a single selected day: an optional correction alert, that
 * day's registrations in time order, summaries of standard accounts and upcoming planned absence.
 * Changing Day reloads everything. That happens when Day is set directly, through the day and week
 * commands or through the weekday flags, and it also raises change events for Day and all seven
 * flags. Refresh asks BocifModel for the resource membership over a one-day period with a fixed
 * include path, and OnResourceLoaded rebuilds the data from the result before announcing every
 * derived property. A server notification that a CalcQueue entry was deleted also triggers a
 * reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

using M3.Presentation.ViewModel;
using PRITANEX.Collections;

using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;


namespace LanvoTo.WebTime.PersonalClient
{
    public class PersonalWorkdayViewModel : ViewModel
    {
        #region Private
        private Employee _employee;
        private Identifier _resourceId;
        /// <summary>
        /// Starts at today's date; each load covers the window from this value to one day later.
        /// </summary>
        private DateTime _day = DateTime.Today;
        private CorrectionAlertModel _alert;
        private IEnumerable<CorrectionRegistrationModel> _registrations;
        private IEnumerable<CorrectionAccountSumViewModel> _accountSummaries;
        /// <summary>
        /// Created once and then only cleared and refilled, so bindings keep the same instance; the
        /// other data fields are replaced on every load.
        /// </summary>
        private ObservableCollection<SimplePlannedAbsenceContainer> _plannedAbsence;
        #endregion

        #region Construction / destruction
        /// <summary>
        /// Chains to the full constructor with no parent and inheritWorker false.
        /// </summary>
        public PersonalWorkdayViewModel(Employee employee)
            : this(null, false, employee)
        { }
        public PersonalWorkdayViewModel(ViewModel parent, bool inheritWorker, Employee employee)
            : base(parent, inheritWorker)
        {

            _employee = employee;

            // Takes the first id with an empty Source across all memberships of all
            // employments; if none matches, this stays null and Refresh shows no data.
            _resourceId = _employee.Employments.EmptyIfNull().SelectMany(e => e.ResourceMemberships.EmptyIfNull())
                .SelectMany(r => r.Id.EmptyIfNull())
                .FirstOrDefault(id => String.IsNullOrEmpty(id.Source));

            _plannedAbsence = new ObservableCollection<SimplePlannedAbsenceContainer>();
            
            // Each command only assigns Day; the Day setter does the notifying and reloading.
            PreviousWeekCommand = new DelegateCommand(() =>
            {
                Day = Day.AddDays(-7);
            });
            NextWeekCommand = new DelegateCommand(() =>
            {
                Day = Day.AddDays(7);
            });
            NextDayCommand = new DelegateCommand(() =>
            {
                Day = Day.AddDays(1);
            });
            PreviousDayCommand = new DelegateCommand(() =>
            {
                Day = Day.AddDays(-1);
            });
            // Subscribes to CalcQueue notifications keyed by the first employment's internal
            // integer id as text, so the employee needs at least one employment whose id converts
            // with ToInternalInt.
            BocifModel.Current.Notifications.Subscribe(BocifModel.Current.CalcQueue, _employee.Employments.First().Id.ToInternalInt().Value.ToString());
            BocifModel.Current.Notifications.ResourceChanged += new EventHandler<Bocif.Client.ResourceChangedEventArgs>(Notifications_ResourceChanged);

            // Loads the initial day once all commands and subscriptions exist.
            Refresh();
        }

        void Notifications_ResourceChanged(object sender, Bocif.Client.ResourceChangedEventArgs e)
        {
            // Only a Delete on the CalcQueue resource causes a reload; other resources and change
            // types are ignored.
            if (e.Resource == "CalcQueue" && e.Type == "Delete")
                this.Refresh();
        }
        #endregion

        #region Methods
        public void Refresh()
        {
            // The period spans exactly one day, from Day to Day plus 24 hours.
            ViewPeriod viewPeriod = new ViewPeriod(_day, _day.AddDays(1));
            // With no resource id the loader returns null, which OnResourceLoaded treats as no
            // data. The include path requests the planned schedule plus workday intervals with
            // their registrations, administration and account transactions.
            this.DoAsyncWork(
                () => _resourceId == null ? null : BocifModel.Current.ResourceMemberships.Get(_resourceId.ToString(), viewPeriod,
                "employment/plannedschedule/plannedscheduledetails|workday/workdayinterval/registration|workday/workdayinterval/workdayintervaladministration|workday/workdayinterval/accounttransaction/account"),
                OnResourceLoaded);
        }

        private void OnResourceLoaded(ResourceMembership resource)
        {
            // Cleared for both outcomes so absence rows from the previously viewed day never
            // remain.
            _plannedAbsence.Clear();

            if (resource != null)
            {
                // Only the first alert produced for the resource is kept.
                _alert = CorrectionAlertModel.FromResource(resource, this).FirstOrDefault();

                // Flattens registrations across every workday and interval, treating null lists as
                // empty, and sorts them by Time across intervals.
                var registrations = from wd in resource.Workdays.EmptyIfNull()
                                    from wdi in wd.WorkdayIntervals.EmptyIfNull()
                                    from r in wdi.Registrations.EmptyIfNull()
                                    orderby r.Time
                                    select r;
                _registrations = registrations.Select(r => new CorrectionRegistrationModel(this, null, r)).ToList();

                // account transactions and their related models
                var transactions = CorrectionAccountTransactionViewModel.FromResource(resource, this).ToList();
                var allAccounts = CorrectionAccountModel.FromTransactions(transactions, this).ToList();
                var stdGroups = CorrectionStandardAccountGroupModel.Group(this, allAccounts, false).ToList();
                // Other, Salary and VacationCardBalance groups are left out; each remaining group
                // is summarized using only the transactions that group claims through
                // IsTransactionInAccount.
                _accountSummaries = (from sa in stdGroups
                                     where sa.Type != StandardAccountType.Other 
                                        && sa.Type != StandardAccountType.Salary 
                                        && sa.Type != StandardAccountType.VacationCardBalance
                                     select CorrectionAccountSumViewModel.Create(this, sa,
                                        transactions.Where(t => sa.IsTransactionInAccount(t)).ToList())).ToList();

                // Planned absence is shown only when the viewed day is today or later and the
                // employment carries a planned schedule.
                if (_day >= DateTime.Today && 
                    resource.Employment != null &&
                    resource.Employment.PlannedSchedule != null)
                {
                    var hourlySchedule = resource.Employment.PlannedSchedule.Absence.Item as HourlySchedule;
                    if (hourlySchedule.Intervals.Any())
                    {
                        List<HourlyScheduleInterval> intervals = hourlySchedule.Intervals.Cast<HourlyScheduleInterval>().ToList();
                        // Every interval starting today or later is listed, not just those on the
                        // viewed day. For example, a start of 08:00 and an end of 12:00 becomes
                        // "08:00 - 12:00" in a culture with 24-hour short times.
                        foreach (var interval in intervals.Where(o => o.Start.Date >= DateTime.Today))
                        {
                            SimplePlannedAbsenceContainer container = new SimplePlannedAbsenceContainer();
                            container.Time = interval.Start.ToShortTimeString() + " - " + interval.End.ToShortTimeString();
                            // The interval's Item is cast to ScheduleIntervalType, whose Name
                            // labels the row.
                            container.Name = ((ScheduleIntervalType)interval.Item).Name;
                            _plannedAbsence.Add(container);
                        }
                    }
                }
            }
            else
            {
                // Without a resource all data is dropped, so every Has property reports false.
                _alert = null;
                _registrations = null;
                _accountSummaries = null;
            }
            // Names every data-derived property so bindings reread them; a new derived property
            // must be added here or the view will not refresh it.
            this.RaisePropertyChangedEvent("PlannedAbsence", "HasPlannedAbsence", "Registrations", "HasRegistrations", "AccountSummaries", "HasAccounts", "HasAlert", "Alert", "HasAny");
        }
        #endregion
        #region Public interface

        #region Commands
        public ICommand NextDayCommand { get; private set; }
        public ICommand PreviousDayCommand { get; private set; }
        public ICommand PreviousWeekCommand { get; private set; }
        public ICommand NextWeekCommand { get; private set; }
        #endregion

        #region Data access
        public IEnumerable<CorrectionRegistrationModel> Registrations => _registrations;
        /// <summary>
        /// Null and empty both read as false, which covers the time before the first load
        /// completes.
        /// </summary>
        public bool HasRegistrations => _registrations != null && _registrations.Any();

        public IEnumerable<CorrectionAccountSumViewModel> AccountSummaries => _accountSummaries;
        public ObservableCollection<SimplePlannedAbsenceContainer> PlannedAbsence => _plannedAbsence;
        public bool HasPlannedAbsence => _plannedAbsence.Any();
        public bool HasAccounts => _accountSummaries != null && _accountSummaries.Any();
        public CorrectionAlertModel Alert => _alert;
        public bool HasAlert => _alert != null;
        /// <summary>
        /// Planned absence does not count toward this check.
        /// </summary>
        public bool HasAny => this.HasAlert || this.HasRegistrations || this.HasAccounts;

        public string Title => SR.GetString("Text-MyHours");
        #endregion

        #region Selected Day
        public bool IsMonday
        {
            get { return this.Day.DayOfWeek == DayOfWeek.Monday; }
            // Setting false is ignored; setting true moves Day to that weekday within its
            // Monday-to-Sunday week.
            set { if (value) SetDayOfWeek(DayOfWeek.Monday); }
        }
        public bool IsTuesday
        {
            get { return this.Day.DayOfWeek == DayOfWeek.Tuesday; }
            set { if (value) SetDayOfWeek(DayOfWeek.Tuesday); }
        }
        public bool IsWednesday
        {
            get { return this.Day.DayOfWeek == DayOfWeek.Wednesday; }
            set { if (value) SetDayOfWeek(DayOfWeek.Wednesday); }
        }
        public bool IsThursday
        {
            get { return this.Day.DayOfWeek == DayOfWeek.Thursday; }
            set { if (value) SetDayOfWeek(DayOfWeek.Thursday); }
        }
        public bool IsFriday
        {
            get { return this.Day.DayOfWeek == DayOfWeek.Friday; }
            set { if (value) SetDayOfWeek(DayOfWeek.Friday); }
        }
        public bool IsSaturday
        {
            get { return this.Day.DayOfWeek == DayOfWeek.Saturday; }
            set { if (value) SetDayOfWeek(DayOfWeek.Saturday); }
        }
        public bool IsSunday
        {
            get { return this.Day.DayOfWeek == DayOfWeek.Sunday; }
            set { if (value) SetDayOfWeek(DayOfWeek.Sunday); }
        }
        /// <summary>
        /// Weekdays are renumbered Monday 0 through Sunday 6 so that the week runs Monday to
        /// Sunday. With Day on a Sunday (6) and Friday requested (4), diff is -2 and Day moves back
        /// two days.
        /// </summary>
        private void SetDayOfWeek(DayOfWeek dayOfWeek)
        {
            // monday = 1, ..., sunday = 0
            int day = ((int)_day.DayOfWeek + 6) % 7;
            int selectedDay = ((int)dayOfWeek + 6) % 7;
            int diff = selectedDay - day;
            Day = Day.AddDays(diff);
        }

        public DateTime Day
        {
            get { return _day; }
            set
            {
                // There is no equality check, so assigning the same date still raises the events
                // and reloads.
                this._day = value;
                this.RaisePropertyChangedEvent("Day", "IsMonday", "IsTuesday", "IsWednesday", "IsThursday", "IsFriday", "IsSaturday", "IsSunday");
                this.Refresh();
            }
        }
        #endregion
        #endregion
    }
}
