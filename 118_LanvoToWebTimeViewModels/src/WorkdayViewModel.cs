/*
 * View model for one employee's single day. It resolves a resource id once, loads that resource
 * membership for the selected day asynchronously, and turns the result into an alert, time-ordered
 * registrations and account summaries. Changing Day, directly or through the next/previous
 * commands, reloads the data. In design mode a fixed sample resource replaces the load. Every load
 * outcome, including an empty one, ends in OnResourceLoaded, which replaces all three results and
 * raises change notifications for every dependent property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class WorkdayViewModel : ViewModel
    {
        private Employee _employee;
        /// <summary>
        /// This is fixed at construction. When it is null, Refresh never loads and only clears.
        /// </summary>
        private Identifier _resourceId;
        private DateTime _day;

        private CorrectionAlertModel _alert;
        private IEnumerable<CorrectionRegistrationModel> _registrations;
        private IEnumerable<CorrectionAccountSumViewModel> _accountSummaries;

        public ICommand NextDayCommand { get; private set; }
        public ICommand PreviousDayCommand { get; private set; }

        public WorkdayViewModel(Employee employee) : this(null, false, employee) { }

        public WorkdayViewModel(ViewModel parent, bool inheritWorker, Employee employee)
            : base(parent, inheritWorker)
        {
			_day = DateTime.Today;
			_employee = employee;
			// Takes the first id whose Source is null or empty across all resource memberships of
			// all employments. The result is null when none exists.
			_resourceId = (from e in _employee.Employments.EmptyIfNull()
						   from r in e.ResourceMemberships.EmptyIfNull()
						   from id in r.Id.EmptyIfNull() 
						   where String.IsNullOrEmpty(id.Source) 
						   select id).FirstOrDefault();            
			
            // Both commands go through the Day setter, so each step raises the Day change and
            // triggers a reload.
            NextDayCommand = new DelegateCommand(() => { this.Day = this.Day.AddDays(1); });
            PreviousDayCommand = new DelegateCommand(() => { this.Day = this.Day.AddDays(-1); });
            // This has to run after _resourceId and _day are set, because Refresh reads both.
            Refresh();
        }

        public void Refresh()
        {         
			if (!DesignHelper.InDesignMode)
			{
				// Without a resource id, the results are still cleared and notified, so bindings
				// show empty rather than stale data.
				if (_resourceId == null)
				{
					OnResourceLoaded(null);
					return;
				}
				// The period spans one day, from the start of _day to the next day. For 15 Nov
				// this is 15 Nov 00:00 to 16 Nov 00:00.
				ViewPeriod viewPeriod = new ViewPeriod(_day, _day.AddDays(1));
				// The include string asks for registrations, interval administrations and account
				// transactions with their accounts, which are the parts OnResourceLoaded reads.
				// viewPeriod is captured here, so this request keeps its period even if Day
				// changes before the work runs.
				Action refresh = () => DoAsyncWork(
					() => BocifModel.Current.ResourceMemberships.Get(_resourceId.ToString(),
						viewPeriod,
						"workday/workdayinterval/registration|workday/workdayinterval/workdayintervaladministration|workday/workdayinterval/accounttransaction/account"),
					OnResourceLoaded);
				refresh();
			}
			else
			{
				// Design-time sample with two registrations, so the designer has something to
				// render.
				OnResourceLoaded(new ResourceMembership() { Workdays = new Workday[] { new Workday() { 
					WorkdayIntervals = new WorkdayInterval[] {new WorkdayInterval() {Registrations = new Registration[] {
					new Registration() { 
					Time = new DateTime(2010, 11, 15, 8, 14, 0), TimeSpecified = true, Type = RegistrationType.TimeStart, TypeSpecified = true }
				,   new Registration() { 
					Time = new DateTime(2010, 11, 15, 14, 23, 0), TimeSpecified = true, Type = RegistrationType.WorkTimeDeduction, TypeSpecified = true, Reason = new RegistrationReason() { Text = "Sjuk"}}
					}}}}}});
			}
        }

        private void OnResourceLoaded(ResourceMembership resource)
        {
			if (resource != null)
            {	
                // create alert
                _alert = CorrectionAlertModel.FromResource(resource, this).FirstOrDefault();

                // Create basic view model
                var interval = from wd in resource.Workdays.EmptyIfNull()
                               from wdi in wd.WorkdayIntervals.EmptyIfNull()
                               from r in wdi.Registrations.EmptyIfNull()
                               orderby r.Time
                               select r;

                // The list is materialized so that repeated enumeration by bindings and Any() does
                // not rebuild the registration models.
                _registrations = interval.Select(r => new CorrectionRegistrationModel(this, null, r)).ToList();

                // Create transactions
                var transactions = CorrectionAccountTransactionViewModel.FromResource(resource, this).ToList();

                // Get Accounts
                var accounts = CorrectionAccountModel.FromTransactions(transactions, this).ToList();

                // Create account summaries
                var tmpSummaries = CorrectionStandardAccountGroupModel.Group(this, accounts, false).ToList();

				// Calculated totals, over-indebtedness and balance carry groups are left out. Each
				// remaining summary receives only the transactions that its group reports as
				// belonging to it.
				_accountSummaries = (from sa in tmpSummaries
									 where sa.Type != StandardAccountType.TotalCalculated &&
										   sa.Type != StandardAccountType.OverIndebtedness &&
										   sa.Type != StandardAccountType.BalanceCarry
									 select CorrectionAccountSumViewModel.Create(this, sa, transactions.Where(t => sa.IsTransactionInAccount(t)).ToList())).ToList();
            }
			else
			{
				_alert = null;
				_registrations = null;
				_accountSummaries = null;
			}

			// The Has* and HasAny flags are derived from the fields, so they are notified together
			// with the collections.
			RaisePropertyChangedEvent("Registrations", "HasRegistrations", "AccountSummaries", "HasAccounts", "HasAlert", "Alert", "HasAny");
		}

        public virtual DateTime Day
        {
            get { return _day; }
            set 
            {
                // Assigning the current day does nothing: no event is raised and nothing reloads.
                if (_day != value)
                {
                    _day = value;
                    RaisePropertyChangedEvent("Day");
                    Refresh();
                }
            }
        }

        public IEnumerable<CorrectionRegistrationModel> Registrations
        {
            get { return _registrations; }
        }

        public bool HasRegistrations
        {
            // This is false for both a null and an empty list.
            get { return _registrations != null && _registrations.Any(); }
        }

        public IEnumerable<CorrectionAccountSumViewModel> AccountSummaries
        {
            get { return _accountSummaries; }
        }

        public bool HasAccounts
        {
			get { return _accountSummaries != null && _accountSummaries.Any(); }
        }

        public CorrectionAlertModel Alert
        {
            get { return _alert; }
        }

        public bool HasAlert
        {
            get { return _alert != null; }
        }

        public bool HasAny
        {
            // This is true when at least one of the alert, registrations or account summaries is
            // present.
            get { return HasAlert || HasRegistrations || HasAccounts; }
        }    
    }
}
