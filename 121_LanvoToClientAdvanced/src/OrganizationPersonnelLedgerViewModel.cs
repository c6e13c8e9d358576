/*
 * Keeps a Name-sorted list of personnel ledgers for the selected organizational unit and salary
 * period, plus the employees registered in the selected ledger. Unit, period and registration
 * changes arrive through ViewState and lead to OnRefresh or OnRefreshEmployees. Both load data
 * with DoAsyncWork and drop results whose period, unit or ledger changed while the load ran. After
 * a ledger reload, the selection is restored from an id kept in Preferences. A selection change is
 * broadcast as a SelectedPersonnelLedgerChangedMessage, and then the employee list reloads. The
 * create, edit, delete and add-employee commands open dialogs or delete through BocifModel, and
 * then refresh.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.DataModels;
    using LanvoTo.WebTime.ViewModels;
    using LanvoTo.WebTime.Bocif;
    using ModelExtensions = LanvoTo.WebTime.DataModels.ModelExtensions;

    public class OrganizationPersonnelLedgerViewModel : ViewModel
    {
        /// <summary>
        /// Bounds of the current salary period, written only by OnSalaryPeriodChanged; async
        /// callbacks compare their captured copies against these fields to discard results for an
        /// older period.
        /// </summary>
        private DateTime _periodStart;
        private DateTime _periodEnd;
        private BulkObservableCollection<PersonnelLedgerListViewModel> _personnelLedgers;
        private ListCollectionView _personnelLedgerView;
        private NewPersonnelLedgerViewModel _newPersonelLedger;
        /// <summary>
        /// Selection that was last broadcast. The edit and add-employee commands,
        /// OnRefreshEmployees and the staleness check in OnEmployeesLoaded key on its Id.
        /// Restoring, deleting and the description use the id stored through
        /// LastSelectedPersonnelLedger instead.
        /// </summary>
        private SelectedPersonnelLedgerChangedMessage _lastNotifiedPersonnelLedger;
        /// <summary>
        /// Null until the first organizational unit message arrives; while null, OnRefresh loads
        /// nothing and the guarded commands cannot execute.
        /// </summary>
        private int? _currentOuId;
        /// <summary>
        /// Set while a collection is being replaced, so CurrentChanged events raised during the
        /// replace or the selection restore are not broadcast as a user selection.
        /// </summary>
        private bool _suspendRefreshEvent;
        /// <summary>
        /// Set once a non-null selection has been broadcast; from then on
        /// RaiseCurrentPersonnelLedgerChangedEvent only rebroadcasts when the new id differs from
        /// the stored one.
        /// </summary>
        private bool _isReRefresh;
        private string _currentDescription;
        private BulkObservableCollection<PersonnelLedgerEmployeeListViewModel> _employees;
        private ListCollectionView _employeesView;

        public OrganizationPersonnelLedgerViewModel(ViewModel parent)
            : base(parent)
        {
            _personnelLedgers = new BulkObservableCollection<PersonnelLedgerListViewModel>();
            // The default view is the one bound lists display, so its Name sort also decides which
            // ledger MoveCurrentToFirst picks.
            _personnelLedgerView = (ListCollectionView)CollectionViewSource.GetDefaultView(_personnelLedgers);
            _personnelLedgerView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // One create dialog model is reused for every create; OnCreatePersonnelLedger resets
            // it before each Show.
            _newPersonelLedger = new NewPersonnelLedgerViewModel(this, false);
            _newPersonelLedger.PersonnelLedgerCreated +=
            (s, a) => OnPersonnelLedgerCreated();
            _lastNotifiedPersonnelLedger = new SelectedPersonnelLedgerChangedMessage();
            _employees = new BulkObservableCollection<PersonnelLedgerEmployeeListViewModel>();
            _employeesView = (ListCollectionView)CollectionViewSource.GetDefaultView(_employees);
            _employeesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            // Guarded commands need a unit id and no running async work; delete and add-employees
            // also need a stored selection id. Edit has no guard.
            this.CreatePersonnelLedgerCommand = new DelegateCommand(this.OnCreatePersonnelLedger, this.IsValidAndNotBusy);
            this.DeletePersonnelLedgerCommand = new DelegateCommand(this.OnDeletePersonnelLedger, this.IsValidNotBusyAndHasSelection);
            this.EditPersonnelLedgerCommand = new DelegateCommand(this.OnEditPersonnelLedgerCommand);
            this.RefreshCommand = new DelegateCommand(this.OnRefresh, this.IsValidAndNotBusy);
            this.AddEmployeesCommand = new DelegateCommand(this.OnAddEmployees, this.IsValidNotBusyAndHasSelection);

            // User selection in the ledger list enters the broadcast path here.
            _personnelLedgerView.CurrentChanged +=
                this.OnCurrentPersonnelLedgerChanged;

            // Registered once in the constructor: a period or unit change reloads the ledgers, and
            // a registration update reloads only the employees.
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(this.OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<SelectedOrganizationalUnit>(this.OnOrganizationalUnitChanged);
            ViewState.RegisterOnChanged<PersonnelLedgerRegistrationUpdatedMessage>(this.OnPersonnelLedgerRegistrationUpdate);
        }

        private void OnEditPersonnelLedgerCommand()
        {
            // Returns without editing if the selected id is no longer in the list. This command has no
            // can-execute guard.
            PersonnelLedgerListViewModel selectedPersonnelLedger = _personnelLedgers.FirstOrDefault(o => o.Id == _lastNotifiedPersonnelLedger.Id);
            if (selectedPersonnelLedger == null)
            {
                return;
            }
            // Editing builds a fresh dialog model with the edit flag set rather than reusing the
            // shared create model; the selected ledger's fields are copied into it.
            NewPersonnelLedgerViewModel editPersonnelLedger = new NewPersonnelLedgerViewModel(this, true);
            editPersonnelLedger.Id = selectedPersonnelLedger.Id.Value;
            editPersonnelLedger.Name = selectedPersonnelLedger.Name;
            editPersonnelLedger.Description = selectedPersonnelLedger.Description;
            editPersonnelLedger.StartDate = selectedPersonnelLedger.From.HasValue ? selectedPersonnelLedger.From.Value : DateTime.MinValue;
            editPersonnelLedger.EndDate = selectedPersonnelLedger.To.HasValue ? selectedPersonnelLedger.To.Value : DateTime.MaxValue;
            editPersonnelLedger.SubsidiaryId = selectedPersonnelLedger.CompanyId;
            // After an edit is saved the whole ledger list reloads, so renamed or re-dated ledgers
            // show and resort.
            editPersonnelLedger.PersonnelLedgerCreated +=
              (s, a) => OnRefresh();
            editPersonnelLedger.Show();
        }

        private void OnPersonnelLedgerRegistrationUpdate(object sender, ViewStateChangedEventArgs<PersonnelLedgerRegistrationUpdatedMessage> e)
        {
            OnRefreshEmployees();
        }

        private bool IsValidAndNotBusy()
        {
            return _currentOuId.HasValue && !this.IsBusy;
        }

        private bool IsValidNotBusyAndHasSelection()
        {
            return _currentOuId.HasValue && !this.IsBusy
                && (LastSelectedPersonnelLedger.Id.HasValue);
        }

        /// <summary>
        /// Selection id persisted in Preferences so it outlives list reloads. The getter builds a
        /// new message on every read, so comparisons rely on the message's value-based Equals.
        /// </summary>
        private SelectedPersonnelLedgerChangedMessage LastSelectedPersonnelLedger
        {
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We just need to log any unexpected error")]
            get
            {
                SelectedPersonnelLedgerChangedMessage message = new SelectedPersonnelLedgerChangedMessage();
                message.Id = Preferences.GetValueOrDefault<int?>("OrganizationPersonnelLedgers_LastSelectedId");
                return message;
            }

            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We just need to log any unexpected error")]
            set
            {
                // A null message or null Id leaves the stored id untouched.
                if (value != null &&
                    (value.Id != null))
                {
                    Preferences.SetValue("OrganizationPersonnelLedgers_LastSelectedId", value.Id);
                }
            }
        }

        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
            // NewValue is read without a null check, so every period message must carry a value.
            _periodStart = args.NewValue.Start;
            _periodEnd = args.NewValue.End;
            this.OnRefresh();
        }

        private void OnOrganizationalUnitChanged(object sender, ViewStateChangedEventArgs<SelectedOrganizationalUnit> args)
        {
            // A null unit id disables the guarded commands, and the following OnRefresh then loads
            // nothing.
            _currentOuId = args.NewValue.Id;
            this.OnRefresh();
        }

        private void OnCurrentPersonnelLedgerChanged(object sender, EventArgs args)
        {
            // CurrentItem is null when the view has no current item; moves caused by
            // ReplaceWithRange or made while _suspendRefreshEvent is set are not broadcast.
            PersonnelLedgerListViewModel selectedPersonnelLedger = (PersonnelLedgerListViewModel)_personnelLedgerView.CurrentItem;

            // Notify new Selecte Id
            if (!_personnelLedgers.IsReplacing && !_suspendRefreshEvent)
            {
                RaiseCurrentPersonnelLedgerChangedEvent(selectedPersonnelLedger);
            }
        }

        private void RaiseCurrentPersonnelLedgerChangedEvent(PersonnelLedgerListViewModel selected)
        {
            SelectedPersonnelLedgerChangedMessage message = new SelectedPersonnelLedgerChangedMessage() { Id = selected == null ? default(int?) : selected.Id };
            // Broadcasts unless a non-null selection was already broadcast, a re-refresh is
            // flagged and the stored id matches. Example: stored 5 and new 5 skips the broadcast
            // and the description update, but employees still reload below. New 7 broadcasts.
            if (_lastNotifiedPersonnelLedger.Id == null || !_isReRefresh || !this.LastSelectedPersonnelLedger.Equals(message))
            {
                // The assignment writes the id to Preferences first; the same message object is
                // then raised and remembered as last notified.
                ViewState.RaiseOnChanged(this, this.LastSelectedPersonnelLedger = message);
                _lastNotifiedPersonnelLedger = message;
                if (message.Id != null)
                {
                    _isReRefresh = true;
                }

                this.UpdateCurrentDescription();
            }

            // Runs even when the broadcast was skipped, so the employee list follows the current
            // selection.
            this.OnRefreshEmployees();
            base.RaisePropertyChangedEvent("SelectedPersonnelLedgerId");
        }

        private void OnCreatePersonnelLedger()
        {
            _newPersonelLedger.Reset();
            _newPersonelLedger.Show();
        }

        private void OnDeletePersonnelLedger()
        {
            // Deletion targets the stored selection id; if no loaded ledger has that id, nothing
            // happens and no prompt is shown.
            if (!_personnelLedgers.Any(p => p.Id == this.LastSelectedPersonnelLedger.Id))
            {
                return;
            }

            if (ViewService
                .GetService<IMessageBoxService>()
                .ShowOkCancel(this, Localization.GetString("Text-Message-PersonnelLedgerWillBePermanentlyRemoved")) == MessageBoxResult.OK)
            {
                // The id is captured before the async call, so a selection change during the
                // prompt or the delete cannot change which ledger is removed.
                Identifier personnelLedgerId = this.LastSelectedPersonnelLedger.Id.ToIdentifier();

                DoAsyncWork(
                    () =>
                    {
                        BocifModel.Current.PersonnelLedger.Delete(personnelLedgerId.ToString());
                    },
                    this.OnPersonnelLedgerDeleted);
            }
        }

        private void OnPersonnelLedgerDeleted()
        {
            // Other listeners learn of the deletion through ViewState before this model reloads
            // its own list.
            ViewState.RaiseOnChanged(this, new PersonnelLedgerUpdatedMessage("PersonnelLedger deleted"));
            this.OnRefresh();
        }

        private void OnPersonnelLedgerCreated()
        {
            ViewState.RaiseOnChanged(this, new PersonnelLedgerUpdatedMessage("PersonnelLedger created"));
            this.OnRefresh();
        }

        private void OnAddEmployees()
        {
            // Uses the notified selection rather than the view's current item. Nothing is shown if
            // that ledger is absent.
            PersonnelLedgerListViewModel selectedPersonnelLedger = _personnelLedgers.FirstOrDefault(o => o.Id == _lastNotifiedPersonnelLedger.Id);
            if (selectedPersonnelLedger == null)
            {
                return;
            }
            AddEmployeesPersonnelLedgerViewModel addEmployees = new AddEmployeesPersonnelLedgerViewModel(this);
            addEmployees.Id = selectedPersonnelLedger.Id.Value;
            addEmployees.Name = selectedPersonnelLedger.Name;
            // The parent must be an OrganizationViewModel; its resource model supplies the
            // employees offered for adding.
            addEmployees.SetEmployees((ParentModel as OrganizationViewModel).ResourceViewModel.Employees);
            addEmployees.PersonnelLedgerRegistrationsCreated +=
              (s, a) => OnRefreshEmployees();
            addEmployees.Show();
        }

        private void OnRefresh()
        {
            if (_currentOuId != null)
            {
                // Unit id and period are captured so a late result can be recognised: an older
                // period is dropped in the callback below, and an older unit in
                // OnPersonnelLedgersLoaded.
                var queriedId = _currentOuId.Value;

                var queriedStart = _periodStart;
                var queriedEnd = _periodEnd;
                ViewPeriod viewPeriod = new ViewPeriod(_periodStart, _periodEnd);
                this.DoAsyncWork(
                    () => { return BocifModel.Current.PersonnelLedger.GetAll(viewPeriod, null); },
                    (ou) => { if (queriedStart == _periodStart && queriedEnd == _periodEnd) { OnPersonnelLedgersLoaded(ou, queriedId, viewPeriod); } });
            }
        }

        private void OnPersonnelLedgersLoaded(IEnumerable<PersonnelLedger> pl, int queriedId, ViewPeriod viewPeriod)
        {
            if (_currentOuId != queriedId)
            {
                // In case the query finished after a period or PersonnelLedger change,
                // we do not want to update the view. Instead we drop this message
                // and continue the work with the later refresh.
                return;
            }

            // A null or empty result clears both lists and leaves the stored selection id as it
            // was.
            if (pl != null && pl.Any())
            {
                try
                {
                    // Suspension covers both the replace and the selection restore, so neither
                    // reaches RaiseCurrentPersonnelLedgerChangedEvent through
                    // OnCurrentPersonnelLedgerChanged.
                    _suspendRefreshEvent = true;
                    _personnelLedgers.ReplaceWithRange(
                            pl.Select(p => new PersonnelLedgerListViewModel(this, p)));

                    this.SetSelectionToLastOrFirst();
                }
                finally
                {
                    _suspendRefreshEvent = false;
                }

                // Refreshing both views re-applies their Name sort after the bulk replace.
                _personnelLedgerView.Refresh();
                _employeesView.Refresh();
            }
            else
            {
                _personnelLedgers.Clear();
                _employees.Clear();
            }

            // Runs on both branches, so after an empty result the description becomes null because
            // the stored id no longer matches any ledger.
            this.UpdateCurrentDescription();
        }

        private void OnRefreshEmployees()
        {
            // Only loads after some non-null selection has been broadcast; the query uses the
            // stored id, which that broadcast set to the same value.
            if (_lastNotifiedPersonnelLedger.Id != null)
            {
                var personnelLedgerId = this.LastSelectedPersonnelLedger.Id.ToString();
                var queriedId = this.LastSelectedPersonnelLedger.Id.Value;
                var queriedStart = _periodStart;
                var queriedEnd = _periodEnd;
                var viewPeriod = new ViewPeriod(_periodStart, _periodEnd);
                // Requests the registrations with the ledger, because OnEmployeesLoaded reads
                // PersonnelLedgerRegistrations from the result.
                var include = "personnelledgerregistration";
                this.DoAsyncWork<PersonnelLedger>(
                    () => { return BocifModel.Current.PersonnelLedger.Get(personnelLedgerId, viewPeriod, include); },
                    (pl) => { if (queriedStart == _periodStart && queriedEnd == _periodEnd) { OnEmployeesLoaded(pl, queriedId, viewPeriod); } });
            }
        }

        private void OnEmployeesLoaded(PersonnelLedger pl, int queriedId, ViewPeriod viewPeriod)
        {
            // A result for a ledger other than the one last broadcast is dropped, as is a null
            // result's effect on a newer selection.
            if (_lastNotifiedPersonnelLedger.Id != queriedId)
            {
                // In case the query finished after a period or PersonnelLedger change,
                // we do not want to update the view. Instead we drop this message
                // and continue the work with the later refresh.
                return;
            }

            if (pl != null)
            {
                try
                {
                    _suspendRefreshEvent = true;
                    // A ledger can hold several registrations for one employee; Distinct by
                    // employee id gives one row per employee, so registrations for employees 4, 4
                    // and 9 give two rows.
                    _employees.ReplaceWithRange(
                            pl.PersonnelLedgerRegistrations.Distinct<PersonnelLedgerRegistration>(PersonnelLedgerEmployeeEqualityComparer.Instance)
                            .Select(p => new PersonnelLedgerEmployeeListViewModel(this, p.Employee)));
                }
                finally
                {
                    _suspendRefreshEvent = false;
                }

                _employeesView.Refresh();
            }
            else
            {
                _employees.Clear();
            }
        }

        private void SetSelectionToLastOrFirst()
        {
            if (_personnelLedgers.Count > 0)
            {
                // Prefers the ledger with the stored id. If it is not loaded, for example after it
                // was deleted, the first ledger in Name order is selected instead.
                var targetObject = _personnelLedgers.Where(p => p.Id == this.LastSelectedPersonnelLedger.Id).FirstOrDefault();
                if (targetObject != null)
                {
                    _personnelLedgerView.MoveCurrentTo(targetObject);
                }
                else
                {
                    _personnelLedgerView.MoveCurrentToFirst();
                }
            }
            else
            {
                this.LastSelectedPersonnelLedger = new SelectedPersonnelLedgerChangedMessage();
            }
        }

        private void UpdateCurrentDescription()
        {
            PersonnelLedgerListViewModel personnelLedger = null;
            // Looks up by the stored id rather than the last broadcast one.
            if (this.LastSelectedPersonnelLedger.Id != null &&
                _personnelLedgers != null)
            {
                personnelLedger = _personnelLedgers.FirstOrDefault(p => p.Id == this.LastSelectedPersonnelLedger.Id);
            }

            // The displayed description is the ledger's Name, not its Description field.
            this.CurrentDescription = personnelLedger == null
                ? null
                : personnelLedger.Name;
        }

        public OrganizationResourceViewModel ResourceViewModel
        {
            get { return ((OrganizationViewModel)ParentModel).ResourceViewModel; }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want to log any exception preventing WelreZo to launch")]
        public string CurrentDescription
        {
            get
            {
                return _currentDescription;
            }
            private set
            {
                _currentDescription = value;
                this.RaisePropertyChangedEvent("CurrentDescription");
            }
        }

        /// <summary>
        /// Follows the last broadcast selection; RaiseCurrentPersonnelLedgerChangedEvent announces
        /// its changes.
        /// </summary>
        public string SelectedPersonnelLedgerId
        {
            get
            {
                return _lastNotifiedPersonnelLedger.Id.ToString();
            }
        }

        /// <summary>
        /// Column sort directions read and write Preferences directly under fixed keys, so the
        /// chosen sort is kept between loads of this model.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want to log any exception preventing WelreZo to launch")]
        public ListSortDirection? WorkPlaceIdColumnSortDirection
        {
            get
            {
                return Preferences.GetValueOrDefault<ListSortDirection?>("OrganizationPersonnelLedger_WorkPlaceIdColumnSortDirection");
            }

            set
            {
                Preferences.SetValue("OrganizationPersonnelLedger_WorkPlaceIdColumnSortDirection", value);
            }
        }

        public BulkObservableCollection<PersonnelLedgerListViewModel> PersonnelLedgers
        {
            get { return _personnelLedgers; }
        }

        public BulkObservableCollection<PersonnelLedgerEmployeeListViewModel> Employees
        {
            get { return _employees; }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want to log any exception preventing WelreZo to launch")]
        public ListSortDirection? EmployeeNameColumnSortDirection
        {
            get
            {
                return Preferences.GetValueOrDefault<ListSortDirection?>("PersonnelLedgerEmployee_NameColumnSortDirection");
            }
            set
            {
                Preferences.SetValue("PersonnelLedgerEmployee_NameColumnSortDirection", value);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want to log any exception preventing WelreZo to launch")]
        public ListSortDirection? EmployeeEmployeeNumberColumnSortDirection
        {
            get
            {
                return Preferences.GetValueOrDefault<ListSortDirection?>("PersonnelLedgerEmployee_EmployeeNumberColumnSortDirection");
            }
            set
            {
                Preferences.SetValue("PersonnelLedgerEmployee_EmployeeNumberColumnSortDirection", value);
            }
        }

        /// <summary>
        /// Built fresh on every read from the two saved employee column directions.
        /// </summary>
        private IDictionary<string, ListSortDirection?> SortColumns
        {
            get
            {
                return new Dictionary<string, ListSortDirection?>
                {
                    { "NameSortKey", this.EmployeeNameColumnSortDirection }, 
                    { "EmployeeNumberSortKey", this.EmployeeEmployeeNumberColumnSortDirection }
                };
            }
        }

        /// <summary>
        /// Returns the key of the first column with a saved direction in the dictionary's
        /// enumeration order, or the name key when none is saved; with only the employee number set
        /// to Descending this gives EmployeeNumberSortKey.
        /// </summary>
        public string DefaultEmployeeSortMemberPath
        {
            get
            {
                return this.SortColumns
                    .Where(s => s.Value.HasValue)
                    .Select(s => s.Key)
                    .FirstOrDefault() ??
                    "NameSortKey";
            }
        }

        /// <summary>
        /// Same lookup as the sort path but returning the direction: the example above gives
        /// Descending, and nothing saved gives Ascending.
        /// </summary>
        public ListSortDirection DefaultEmployeeSortDirection
        {
            get
            {
                return this.SortColumns
                    .Where(s => s.Value.HasValue)
                    .Select(s => s.Value)
                    .FirstOrDefault() ??
                    ListSortDirection.Ascending;
            }
        }

        public ICommand CreatePersonnelLedgerCommand { get; private set; }

        public ICommand DeletePersonnelLedgerCommand { get; private set; }

        public ICommand EditPersonnelLedgerCommand { get; private set; }

        public ICommand RefreshCommand { get; private set; }

        public ICommand AddEmployeesCommand { get; private set; }

        /// <summary>
        /// Treats registrations as equal when their employees' internal int ids match; Equals and
        /// GetHashCode use the same id, so Distinct groups consistently.
        /// </summary>
        private class PersonnelLedgerEmployeeEqualityComparer : IEqualityComparer<PersonnelLedgerRegistration>
        {
            private PersonnelLedgerEmployeeEqualityComparer()
            {
            }

            public bool Equals(PersonnelLedgerRegistration x, PersonnelLedgerRegistration y)
            {
                return x.Employee.Id.ToInternalInt().Value == y.Employee.Id.ToInternalInt().Value;
            }

            public int GetHashCode(PersonnelLedgerRegistration obj)
            {
                return obj.Employee.Id.ToInternalInt().Value;
            }

            /// <summary>
            /// Shared single instance; the private constructor keeps other code from creating more.
            /// </summary>
            public static readonly IEqualityComparer<PersonnelLedgerRegistration> Instance = new PersonnelLedgerEmployeeEqualityComparer();
        }
    }
}
