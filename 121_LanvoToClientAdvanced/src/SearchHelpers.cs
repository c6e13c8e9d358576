/*
 * Debounces typed search text, runs a search over the current salary period and fills an
 * observable list of result view models. Each text change restarts a 500 ms dispatcher timer. When
 * the timer fires, the text (with slashes and backslashes removed) is searched in the background.
 * When the result arrives it is kept only if the text has not changed in the meantime. Text
 * starting with "emp:", "rm:" or "emt:" plus an integer looks up one record by id, and any other
 * text goes to the general search service. A shared placeholder item fills the list whenever there
 * is nothing else to show, and employee and unit results raise view-state messages when navigated
 * to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Security.Permissions;
using System.Security.Cryptography;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using System.Collections.ObjectModel;
using LanvoTo.WebTime.ViewModels;
using System.Windows.Threading;

namespace LanvoTo.Client.Advanced
{
	public class SearchViewModel : M3.Presentation.ViewModel.ViewModel
	{
        /// <summary>
        /// One instance is reused for the whole lifetime, so the list never holds more than one
        /// placeholder at a time.
        /// </summary>
        private Placeholder placeholder;
        private ObservableCollection<Object> results;
        /// <summary>
        /// Raw text as typed; the stripped form is recomputed from it on every read of
        /// EscapedSearchText.
        /// </summary>
        private String unescapedSearchText;
        /// <summary>
        /// Restarted on every text change, so a search runs only once typing has paused for the
        /// full interval.
        /// </summary>
        private DispatcherTimer delayTimer;
        /// <summary>
        /// Stripped text captured at the last change and handed to the delayed handler when the
        /// timer fires.
        /// </summary>
        private String delayedText;
        /// <summary>
        /// Both period fields stay DateTime.MinValue until the first salary-period notification,
        /// and searches are skipped until then.
        /// </summary>
        private DateTime periodStart;
        private DateTime periodEnd;

        public SearchViewModel( M3.Presentation.ViewModel.ViewModel parent )
			: base(parent)
		{
            placeholder = new Placeholder(this);
			results = new ObservableCollection<Object>();
			// Start with the placeholder so the bound list is never empty before the first search.
			ClearResults(true);
            // The timer is bound to ModelDispatcher at DataBind priority, so Tick is raised on
            // that dispatcher's thread.
            delayTimer = new DispatcherTimer( DispatcherPriority.DataBind, ModelDispatcher );
            delayTimer.Interval = dispatcherDelay;
            delayTimer.Tick += new EventHandler( delayTimer_Tick );
            // A period change stores the new bounds and resets the list, but it does not search
            // again by itself.
            ViewState.RegisterOnChanged<SalaryPeriodInterval>( OnSalaryPeriodChanged );
        }

        /// <summary>
        /// Callers pass false just before adding real results, and true whenever the list should
        /// show only the placeholder.
        /// </summary>
        private void ClearResults( bool withPlaceholder )
        {
            results.Clear();

            if ( withPlaceholder ) {
                results.Add( placeholder );
            }
        }

		public String SearchText
		{
			get { return unescapedSearchText; }
			set
			{
				unescapedSearchText = value;
                OnSearchTextChanged();
				RaisePropertyChangedEvent("SearchText");
			}
		}

        private String EscapedSearchText
        {
            // Example: "a/b\c" becomes "abc", so a slash or backslash never reaches the prefix
            // checks or the search service.
            get { return unescapedSearchText.Replace("/", String.Empty).Replace("\\", String.Empty); }
        }

        private void OnSearchTextChanged()
        {
            // Stopping and restarting resets the interval: typing "ab" and then "abc" within 500
            // ms gives one tick, carrying "abc".
            if ( delayTimer.IsEnabled )
            {
                delayTimer.Stop();
            }

            delayedText = EscapedSearchText;
            delayTimer.Start();
        }

        private void delayTimer_Tick( object sender, EventArgs e )
        {
            // A DispatcherTimer repeats until stopped, so it is stopped here to search only once
            // per pause.
            delayTimer.Stop();
            OnSearchTextChangedDelayed( delayedText );
        }

        private void OnSalaryPeriodChanged( object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args )
        {
            periodStart = args.NewValue.Start;
            periodEnd = args.NewValue.End;
            ClearResults(true);
        }

        private void OnSearchTextChangedDelayed( String text )
        {
            // Returns without touching the list, so the placeholder stays until a period has been
            // set.
            if ( periodStart == DateTime.MinValue || periodEnd == DateTime.MinValue ) {
                return;
            }

            ViewPeriod period = new ViewPeriod( periodStart, periodEnd );

            // Empty or one-character text, or text that no longer matches the current search text,
            // shows only the placeholder. Example: "a" gives the placeholder, while "ab" starts a
            // search.
            if ( String.IsNullOrEmpty( text ) || 
                text.Length <= 1 || 
                !text.Equals( EscapedSearchText ) )
            {
                ClearResults(true);
            }
			else
			{
				// The text and period are captured in the closures, and the text is passed to the
				// callback so that late results can be recognised.
				DoAsyncWork<SearchResultSet>( () => Search( text, period ), (SearchResultSet r) => OnSearchResultSet(r, text) );
			}
		}

        private SearchResultSet Search(String text, ViewPeriod period)
        {
            int asInt;
            // A prefix is used only if the rest parses as an int. "emp:x" fails TryParse and falls
            // through, so the literal text goes to the general search.
            if ( text.StartsWith( "emp:" ) && Int32.TryParse( text.Substring( 4 ), out asInt ) )
            {
                Employee[] e = BocifModel.Current.GetEmployeeService()
                    .GetEmployeesWithInclude( OrganizationIdentifier.Default, new EmployeeIdentifier[] {
                            new EmployeeIdentifier() { Item = new Identifier() { Value = asInt.ToString() }, ItemElementName = EmployeeIdentifierType.EmploymentID }
                        },
                        period, "employment/resourcemembership/organizationalunit" );
                // A null service result becomes a null set, which OnSearchResultSet ignores,
                // leaving the previous list in place.
                if ( e == null )
                {
                    return null;
                }
                return new SearchResultSet() { Employee = e };
            }
            else if ( text.StartsWith( "rm:" ) && Int32.TryParse( text.Substring( 3 ), out asInt ) )
            {
                var orgUnit = BocifModel.Current.GetResourceMembershipService().GetResourceMembershipsWithInclude( OrganizationIdentifier.Default, asInt.ToIdentifierArray(), period, "employment/employee|organizationalunit" );

                // Only the first returned membership is used, even if the service returns several.
                if ( orgUnit != null &&
                    Enumerable.Any( orgUnit ) && 
                    Enumerable.First( orgUnit ) != null )
                {
                    // Builds an employee graph with exactly one employment holding exactly one
                    // membership. This is the shape that EmployeeSearchResultViewModel.OnNavigate
                    // reads through First().
                    Employee e = Enumerable.First( orgUnit ).Employment.Employee;
                    e.Employments = new Employment[] { Enumerable.First( orgUnit ).Employment };
                    e.Employments[0].ResourceMemberships = new ResourceMembership[] { Enumerable.First( orgUnit ) };
                    return new SearchResultSet() { Employee = new Employee[] { e } };
                }
                else
                {
                    return null;
                }
            }
            else if ( text.StartsWith( "emt:" ) && Int32.TryParse( text.Substring( 4 ), out asInt ) )
            {
                var employment = BocifModel.Current.GetEmploymentService().GetEmploymentsWithInclude( OrganizationIdentifier.Default, asInt.ToIdentifierArray(), period, "employee|resourcemembership/organizationalunit" );
                if ( employment != null &&
                    Enumerable.Any( employment ) && 
                    Enumerable.First( employment ) != null )
                {
                    // The employee found through the first employment gets every returned
                    // employment attached, not just that one.
                    Employee e = Enumerable.First( employment ).Employee;
                    e.Employments = employment;
                    return new SearchResultSet() { Employee = new Employee[] { e } };
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return BocifModel.Current.GetSearchService().GetSearchResultSet( OrganizationIdentifier.Default, text, period );
            }
        }

        private void OnSearchResultSet( SearchResultSet resultSet, String queryText )
        {
            // Drops stale results. Example: if the query "ab" returns after the text has become
            // "abc", the result is ignored.
            if ( queryText == EscapedSearchText )
            {
                // A null set leaves the current list unchanged, including any earlier results.
                if ( resultSet != null )
                {
                    ClearResults( false );
                    if ( resultSet.Employee != null )
                    {
                        // Employees without a Name are skipped, because their ToString formats the
                        // Name.
                        foreach ( Employee e in resultSet.Employee.Where( e => e != null && e.Name != null ) )
                        {
                            results.Add( new EmployeeSearchResultViewModel( this, e ) );
                        }
                    }
                    if ( resultSet.OrganizationalUnit != null )
                    {
                        foreach ( OrganizationalUnit o in resultSet.OrganizationalUnit )
                        {
                            results.Add( new OrganizationalUnitSearchResultViewModel( this, o ) );
                        }
                    }
                    if ( resultSet.Contract != null )
                    {
                        foreach ( Contract c in resultSet.Contract )
                        {
                            results.Add( new ContractSearchResultViewModel( this, c ) );
                        }
                    }
                    if ( resultSet.Schedule != null )
                    {
                        foreach ( PlannedSchedule s in resultSet.Schedule )
                        {
                            results.Add( new ScheduleSearchResultViewModel( this, s ) );
                        }
                    }
                    // If every group was null, empty or filtered out, the placeholder is restored
                    // so the list is not left blank.
                    if ( results.Count == 0 )
                    {
                        ClearResults(true);
                    }
                }
            }
        }

		public ObservableCollection<Object> SearchResults
		{
			get { return results; }
		}

        private static readonly TimeSpan dispatcherDelay = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// A result entry whose IsPlaceholder is true lets views show a "nothing to show" row
        /// instead of a result.
        /// </summary>
        public class Placeholder : SearchResultViewModel
        {
            public Placeholder( M3.Presentation.ViewModel.ViewModel parent )
                : base( parent )
            {
            }

            public override Boolean IsPlaceholder
            {
                get { return true; }
            }
        }
	}

	public class SearchResultViewModel : M3.Presentation.ViewModel.ViewModel
	{
		public System.Windows.Input.ICommand GoToCommand { get; private set; }

		public SearchResultViewModel( M3.Presentation.ViewModel.ViewModel parent )
			: base(parent)
		{
			// GoTo is always enabled, and the base OnNavigate does nothing, so contract and
			// schedule results have no navigation.
			GoToCommand = new DelegateCommand( OnNavigate, CanNavigate );
		}

        public Boolean CanNavigate()
		{
            return true;
		}

        protected virtual void OnNavigate()
		{
		}

        public String Type
        {
            // The runtime class name, e.g. "EmployeeSearchResultViewModel", lets views tell result
            // kinds apart.
            get { return GetType().Name; }
        }

        public virtual Boolean IsPlaceholder
        {
            get { return false; }
        }
	}

    public class EmployeeSearchResultViewModel : SearchResultViewModel
	{
		private Employee employee;
		public EmployeeSearchResultViewModel( M3.Presentation.ViewModel.ViewModel parent, Employee employee )
			: base(parent)
		{
			this.employee = employee;
		}
        public String EmployeeNumber
		{
			get { return employee.EmployeeNumber; }
		}
        protected override void OnNavigate()
		{
            try
            {
                // Uses the first employment and its first primary membership, selecting the unit
                // before announcing the employee. Any exception, such as a missing primary
                // membership or a null id, is caught and discarded, so nothing further happens.
                ViewState.RaiseOnChanged( this, new SelectOrganizationalUnitViewstateCommand() {
                    Id = employee.Employments.First().ResourceMemberships.First( o => o.IsPrimary ).OrganizationalUnit.Id.ToInternalInt().Value } );

                ViewState.RaiseOnChanged( this, new SelectedEmployeeChangedMessage() {
                    ResourceMembershipId = employee.Employments.First().ResourceMemberships.First( o => o.IsPrimary ).Id.ToInternalInt().Value, 
                    EmploymentId = employee.Employments.First().Id.ToInternalInt().Value,
                    EmployeeId = employee.Id.ToInternalInt().Value
                } );
            }
            catch
            {
            }
        }
        public override String ToString()
		{
            return employee.Name.Format();
		}
	}

    public class OrganizationalUnitSearchResultViewModel : SearchResultViewModel
    {
        private OrganizationalUnit unit;
        public OrganizationalUnitSearchResultViewModel( M3.Presentation.ViewModel.ViewModel parent, OrganizationalUnit unit )
            : base( parent )
        {
            this.unit = unit;
        }
        protected override void OnNavigate()
        {
            try
            {
                // Unit navigation only selects the unit; an exception while reading the id is
                // swallowed.
                ViewState.RaiseOnChanged( this, new SelectOrganizationalUnitViewstateCommand() {
                    Id = unit.Id.ToInternalInt().Value } );
            }
            catch
            {
            }
        }
        public override String ToString()
        {
            return unit.Name;
        }
    }

    public class ContractSearchResultViewModel : SearchResultViewModel
    {
        private Contract contract;
        public ContractSearchResultViewModel( M3.Presentation.ViewModel.ViewModel parent, Contract contract )
            : base( parent )
        {
            this.contract = contract;
        }
        public override String ToString()
        {
            return contract.Name;
        }
    }

    public class ScheduleSearchResultViewModel : SearchResultViewModel
    {
        private PlannedSchedule schedule;
        public ScheduleSearchResultViewModel( M3.Presentation.ViewModel.ViewModel parent, PlannedSchedule schedule )
            : base( parent )
        {
            this.schedule = schedule;
        }
        public override String ToString()
        {
            return schedule.Name;
        }
    }
}
