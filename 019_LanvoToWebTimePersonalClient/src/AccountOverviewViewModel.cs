/*
 * Shows one employee's account balance sums and scheduled absences for a one-month period that the
 * user can step backward and forward. Setting Period reloads the employee asynchronously, with
 * account balances and schedule intervals included. The loaded data is narrowed to the primary
 * resource memberships of the first employment. Balances are grouped into standard account
 * categories and summed into AccountSummaries, and absence intervals become
 * ScheduledAbsenceViewModel items sorted by start. A ResultChange in the view state also triggers
 * a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using LanvoTo.WebTime;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{

    public class AccountOverviewViewModel : ViewModel
    {
        private Identifier employeeId;

        /// <summary>
        /// Current month window, running from the first of one month to the first of the next. The
        /// commands derive neighbouring months from it, so the constructor assigns it before either
        /// command can run.
        /// </summary>
        private ViewPeriod period;
        public ICommand PreviousSalaryPeriodCommand { get; private set; }
        public ICommand NextSalaryPeriodCommand { get; private set; }

        public AccountOverviewViewModel(ViewModel parent, bool inheritWorker, Identifier employeeId)
            : base(parent, inheritWorker)
        {
            // First day of the current month; any day in a month maps to day 1 of that month.
            DateTime start = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            this.employeeId = employeeId;

            // The new window ends where the current one starts, so periods stay adjacent. The
            // month before a January window lands in December of the previous year through
            // GetPrevious.
            PreviousSalaryPeriodCommand = new DelegateCommand(delegate { Period = new ViewPeriod(GetPrevious(period.Start), period.Start); });
            NextSalaryPeriodCommand = new DelegateCommand(delegate { Period = new ViewPeriod(period.End, GetNext(period.End)); });

            // Set the current month initially, this will trigger a refresh as well
            Period = new ViewPeriod(start, GetNext(start));

            // Registered after the initial Period assignment, which has already started the first
            // load through the setter.
            ViewState.RegisterOnChanged<ResultChange>(delegate { Refresh(); });
        }

        /// <summary>
        /// Returns the first of the following month and ignores the day of the input. Month 12
        /// rolls over to month 1 of the next year.
        /// </summary>
        private DateTime GetNext(DateTime start)
        {
            return new DateTime(start.Month == 12 ? start.Year + 1 : start.Year,
                start.Month == 12 ? 1 : start.Month + 1,
                1);
        }

        /// <summary>
        /// Returns the first of the preceding month. Month 1 rolls back to month 12 of the previous
        /// year.
        /// </summary>
        private DateTime GetPrevious(DateTime start)
        {
            return new DateTime(start.Month == 1 ? start.Year - 1 : start.Year,
                start.Month == 1 ? 12 : start.Month - 1,
                1);
        }

        public ViewPeriod Period
        {
            get { return period; }
            // Every assignment reloads, even if the new value equals the old one, because the
            // setter does no equality check.
            set
            {
                period = value;
                RaisePropertyChangedEvent("Period");

                Refresh();
            }
        }

        private void Refresh()
        {
            // The first delegate fetches the data and the second receives its result. The include
            // string requests account balances with their accounts and workday schedule intervals,
            // joined by '|'. The employee is looked up by employee number.
            DoAsyncWork<Employee[]>(
                delegate
                {
                    return BocifModel.Current.GetEmployeeService().GetEmployeesWithInclude(OrganizationIdentifier.Default,
                                new EmployeeIdentifier[] { new EmployeeIdentifier() { Item = employeeId, ItemElementName = EmployeeIdentifierType.EmployeeNumber } }, period,
                                "employment/resourcemembership/accountbalance/account" + "|employment/resourcemembership/workday/scheduleinterval");
                },
                delegate(Employee[] e)
                {
                    // A null or empty result reaches OnEmployeeLoaded as null, which clears
                    // AccountSummaries.
                    OnEmployeeLoaded(e.EmptyIfNull().FirstOrDefault());
                }
            );
        }

        private void OnEmployeeLoaded(Employee employee)
        {
            // Data is used only if there is an employee, a first employment and at least one
            // resource membership in it.
            if (employee != null && employee.Employments.EmptyIfNull().FirstOrDefault() != null && employee.Employments.First().ResourceMemberships.EmptyIfNull().FirstOrDefault() != null)
            {
                // Only show primary account balances
                IEnumerable<ResourceMembership> memberships = employee.Employments.First().ResourceMemberships.Where(o => o.IsPrimarySpecified && o.IsPrimary);

                if (!memberships.Any())
                {
                    AccountSummaries = null;
                    return;
                }

                // Create a temp list for faster processing
                List<CorrectionAccountModel> accounts = CorrectionAccountModel.FromResourceBalances(memberships, this, false, t => t != StandardAccountType.NoAccount && t != StandardAccountType.None && t != StandardAccountType.Other).ToList();

                // Group it by account types
                var standardAccountGroups = CorrectionStandardAccountGroupModel.Group(this, accounts, true).ToList();

                // Go through all balances and map them to their standard account category
                var balances = memberships.First().AccountBalance.Select(b => CorrectionAccountBalanceViewModel.Create(this, b)).ToList();

                // Go through all standard balances and create a sum for each
                AccountSummaries = standardAccountGroups.Select(sa => CorrectionAccountSumViewModel.Create(this, sa, balances.Where(b => sa.IsBalanceInAccount(b)), null)).ToList();

                AbsenceSchedules = ScheduledAbsenceViewModel.Create(memberships.First()).ToList();

            }
            else
            {
                AccountSummaries = null;
            }
        }

        public IEnumerable<CorrectionAccountSumViewModel> AccountSummaries
        {
            get { return accountSummaries; }
            set
            {
                accountSummaries = value;
                // HasAccounts is derived from the list, so bindings on it are notified together
                // with the list.
                RaisePropertyChangedEvent("AccountSummaries", "HasAccounts");
            }
        }

        public bool HasAccounts
        {
            get { return accountSummaries != null && accountSummaries.Any(); }
        }

        public IEnumerable<ScheduledAbsenceViewModel> AbsenceSchedules
        {
            get { return absenceSchedules; }
            set
            {
                absenceSchedules = value;
                RaisePropertyChangedEvent("AbsenceSchedules", "HasAbsence");
                RaisePropertyChangedEvent("Test");
            }
        }

        public bool HasAbsence
        {
            get { return absenceSchedules != null && absenceSchedules.Any(); }
        }

        private IEnumerable<CorrectionAccountSumViewModel> accountSummaries;
        private IEnumerable<ScheduledAbsenceViewModel> absenceSchedules;
    }

    /// <summary>
    /// One scheduled absence interval, exposing its start, end and type as localized display
    /// strings.
    /// </summary>
    public class ScheduledAbsenceViewModel : ViewModel
    {
        public ScheduledAbsenceViewModel(DateTime start, DateTime end, ScheduleStandardIntervalType type)
        {
            this.start = start;
            this.end = end;
            this.type = type;
        }

        public static IEnumerable<ScheduledAbsenceViewModel> Create(ResourceMembership resource)
        {
            // Flattens the schedule intervals of every workday and keeps those whose standard type
            // counts as absence.
            List<ScheduleInterval> absences = resource.Workdays.SelectMany(t => t.Schedule).Where(t => IsAbsenceType(t.StandardType)).ToList().EmptyIfNull().ToList();

            if (absences != null && absences.Count() > 0)
            {
                // Sorted by start so the items are produced in chronological order. The method is
                // an iterator, so this runs only when the result is enumerated.
                List<ScheduleInterval> sorted = absences.OrderBy(a => a.Start).ToList();

                foreach (var s in sorted)
                    yield return new ScheduledAbsenceViewModel(s.Start, s.End, s.StandardType);
            }
        }

        /// <summary>
        /// Six interval types count as absence, including planned and paid variants; every other
        /// type is excluded.
        /// </summary>
        private static bool IsAbsenceType(ScheduleStandardIntervalType t)
        {
            switch (t)
            {
                case ScheduleStandardIntervalType.Absence:
                case ScheduleStandardIntervalType.AbsenceWithPay:
                case ScheduleStandardIntervalType.HolidayOrAbsence:
                case ScheduleStandardIntervalType.PlannedAbsence:
                case ScheduleStandardIntervalType.PlannedAbsenceWithPay:
                case ScheduleStandardIntervalType.PlannedAbsenceWithPayFirstDay:
                    return true;
                default:
                    return false;
            }
        }

        public string StartDate
        {
            // Localized label followed by the date and time in the current culture's short
            // formats. The trailing spaces separate this text from EndDate when the two are shown
            // side by side.
            get { return Localization.GetString("Text-Start") + ": " + start.ToShortDateString() + " " + start.ToShortTimeString() + "    "; }
        }

        public string EndDate
        {
            get { return Localization.GetString("Text-End") + ": " + end.ToShortDateString() + " " + end.ToShortTimeString(); }
        }
        
        public string Name
        {
            // The localization key is built from the enum name; type Absence gives the key
            // "Text-ScheduleInterval-Absence".
            get { return Localization.GetString("Text-ScheduleInterval-" + type.ToString())  + "  "; }
        }
        
        /// <summary>
        /// Set by the constructor and read by the display properties above.
        /// </summary>
        public DateTime start;
        public DateTime end;
        public ScheduleStandardIntervalType type;
        public string name;
    }
}
