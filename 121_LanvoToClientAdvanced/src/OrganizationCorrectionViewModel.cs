/*
 * Backs a day-by-day time correction view for one selected employment over a salary period.
 * OnRefresh fetches the employment through BocifModel. The static CreateModelsForEmployment turns
 * it into a private CorrectionModels bag, and OnResourceModelsChanged swaps that bag into the
 * fields and rebuilds one OrganizationWorkDayModel per day, which pulls its items back through the
 * per-date getters. Edits run on lists cloned in OnBeginEdit, and the Invalidate methods tell days
 * to redraw. Server notifications and ViewState messages trigger reloads, debounced by a one-shot
 * timer, while display toggles live in user preferences.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;
using System.Timers;

namespace LanvoTo.Client.Advanced
{
    public partial class OrganizationCorrectionViewModel : EditableViewModel, IRegistrationOwner
    {
        #region Private Members
        /// <summary>
        /// Debounce delay for the one-shot refreshTimer. Each qualifying notification restarts the
        /// timer, so a burst of notifications arriving within 100 ms produces a single
        /// TimeCorrectionUpdate.
        /// </summary>
        private const long refreshDelay = 100; // ms

        /// <summary>
        /// Preference keys. The display toggles, view scale and registration resolution properties
        /// read and write user preferences under these names instead of keeping instance fields.
        /// </summary>
        private const string Preferences_ShowEffectiveIntervals = "OrganizationCorrection_ShowEffectiveIntervals";
        private const string Preferences_ShowTransferAccounts = "OrganizationCorrection_ShowTransferAccounts";
        private const string Preferences_ShowTimeBanks = "OrganizationCorrection_ShowTimeBanks";
        private const string Preferences_ViewScale = "OrganizationCorrection_ViewScale";
        private const string Preferences_RegistrationResolution = "OrganizationCorrection_RegistrationResolution";
        /// <summary>
        /// Name under which _accountExpandState stores which standard account groups are expanded.
        /// OnRefresh saves the state before the account list is replaced, and it is reapplied after
        /// a load.
        /// </summary>
        private const string Preferences_ExpandState = "OrganizationCorrection_AccountExpandState";

        /// <summary>
        /// Dynamic properties for the editable lists. OnResourceModelsChanged sets them through
        /// SetPropertyValue with an explicit flag, and OnBeginEdit replaces their values with
        /// clones.
        /// </summary>
        private static readonly IDynamicProperty RegistrationsProperty = RegisterProperty<List<LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel>>("Registrations", typeof(OrganizationCorrectionViewModel));
        private static readonly IDynamicProperty NotesProperty = RegisterProperty<List<CorrectionNoteModel>>("Notes", typeof(OrganizationCorrectionViewModel));
        private static readonly IDynamicProperty ManualTransactionsProperty = RegisterProperty<List<CorrectionManualTransactionModel>>("ManualTransactions", typeof(OrganizationCorrectionViewModel));
        private static readonly IDynamicProperty ScheduleSubstitutionsProperty = RegisterProperty<List<CorrectionScheduleSubstitutionViewModel>>("ScheduleSubstitutions", typeof(OrganizationCorrectionViewModel));
        private static readonly IDynamicProperty PlannedScheduleProperty = RegisterProperty<List<CorrectionPlannedHourlyScheduleIntervalModel>>("PlannedSchedule", typeof(OrganizationCorrectionViewModel));
        private static readonly IDynamicProperty CostCentreRegistrationsProperty = RegisterProperty<List<CorrectionCostCentreRegistrationViewModel>>("CostCentreRegistrations", typeof(OrganizationCorrectionViewModel));
        private static readonly IDynamicProperty PersonnelLedgerRegistrationsProperty = RegisterProperty<List<CorrectionPersonnelLedgerRegistrationViewModel>>("PersonnelLedgerRegistrations", typeof(OrganizationCorrectionViewModel));

        /// <summary>
        /// Static, so every instance shares it. It is filled by the first constructor that finds it
        /// null and is handed to each load as ManualTransactionAccounts.
        /// </summary>
        private static List<AccountSelectorModelItem> _manualTransactionAccountsCache = null;

        /// <summary>
        /// Result bag built by the static CreateModelsForEmployment. None of it reaches the view
        /// model's fields until OnResourceModelsChanged copies it in, so a load that is dropped
        /// leaves the current data as it was.
        /// </summary>
        private class CorrectionModels
        {
            /// <summary>
            /// Internal id of the first membership flagged IsPrimary, or null when there is none.
            /// It becomes _primaryResourceId, which time banks and TimeCorrectionUpdate messages
            /// use.
            /// </summary>
            public int? PrimaryResourceMembershipId { set; get; }

            public List<LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel> Registrations { set; get; }
            public List<CorrectionNoteModel> Notes { set; get; }
            public List<CorrectionCostCentreRegistrationViewModel> CostCentreRegistrations { set; get; }
            public List<CorrectionPersonnelLedgerRegistrationViewModel> PersonnelLedgerRegistrations { set; get; }
            public List<LanvoTo.WebTime.ViewModels.CorrectionManualTransactionModel> ManualTransactions { set; get; }
            public List<CorrectionScheduleSubstitutionViewModel> ScheduleSubsitutions { set; get; }
            public List<CorrectionPlannedHourlyScheduleIntervalModel> PlannedScheduleIntervals { set; get; }
            /// <summary>
            /// ResourceMemberships holds the employment's memberships that are not on-call.
            /// AllResourceMemberships holds candidate memberships for cost-centre units the
            /// employment does not belong to yet, and stays null when no such units were found.
            /// </summary>
            public List<CorrectionSecondaryResourceMembershipViewModel> ResourceMemberships { set; get; }
            public List<CorrectionSecondaryResourceMembershipViewModel> AllResourceMemberships { set; get; }
            public ScheduleIntervalTypeSelectorModel AbsenceIntervalTypes { set; get; }
            public ScheduleIntervalTypeSelectorModel AttendanceIntervalTypes { set; get; }
            public ScheduleIntervalTypeSelectorModel SupplementIntervalTypes { set; get; }
            public List<CorrectionPlannedIntervalModel> PlannedIntervals { set; get; }
            public List<InquiryCorrectionPlannedIntervalViewModel> InquiryIntervals { set; get; }
            public List<CorrectionResultingIntervalModel> ResultingIntervals { set; get; }
            public List<CorrectionAccountTransactionViewModel> Transactions { set; get; }
            public List<CorrectionAccountModel> Accounts { set; get; }
            public List<AccountSelectorModelItem> ManualTransactionAccounts { set; get; }
            public List<CorrectionStandardAccountGroupModel> StandardAccounts { set; get; }
            public AdministrationLevels AdministrationLevels { set; get; }
            /// <summary>
            /// Workday intervals grouped by workday date, each paired with the internal id of its
            /// resource membership. GetAdministrationForDate reads it.
            /// </summary>
            public Dictionary<DateTime, KeyValuePair<int, WorkdayInterval>[]> AdministrationIndex { set; get; }
            public List<KeyValuePair<int, WorkdayInterval>> WorkdayIntervals { set; get; }
            public List<CorrectionAlertModel> Alerts { set; get; }
            public OrganizationCorrectionPeriodDetails Details { set; get; }
            public AttendanceSchedulePeriodCollection AttendanceSchedulePeriods { set; get; }
            public bool IsCostCentreEnabled { set; get; }
        }

        /// <summary>
        /// Planned intervals other than the Inquiry type. IsEffectiveScheduleType splits them into
        /// plain planned and effective intervals per day.
        /// </summary>
        private List<CorrectionPlannedIntervalModel> _plannedIntervals = new List<CorrectionPlannedIntervalModel>();
        /// <summary>
        /// Planned intervals of the Inquiry type, kept apart from _plannedIntervals and served by
        /// GetInquiryIntervalsForDate.
        /// </summary>
        private List<InquiryCorrectionPlannedIntervalViewModel> _inquiryIntervals = new List<InquiryCorrectionPlannedIntervalViewModel>();
        /// <summary>
        /// Resulting intervals. IsSupplementalIntervalScheduleType splits them into resulting and
        /// supplemental intervals per day, and FlagAdjacentIntervals has already set their start
        /// and end flags.
        /// </summary>
        private List<CorrectionResultingIntervalModel> _resultingIntervals = new List<CorrectionResultingIntervalModel>();
        /// <summary>
        /// Account transactions of the loaded employment. The per-day sums and AccountTotals filter
        /// them by standard account group.
        /// </summary>
        private List<CorrectionAccountTransactionViewModel> _transactions = new List<CorrectionAccountTransactionViewModel>();
        private List<CorrectionStandardAccountGroupModel> _standardAccounts = new List<CorrectionStandardAccountGroupModel>();
        private List<CorrectionSecondaryResourceMembershipViewModel> _resourceMemberships = new List<CorrectionSecondaryResourceMembershipViewModel>();
        private List<CorrectionSecondaryResourceMembershipViewModel> _allResourceMemberships = new List<CorrectionSecondaryResourceMembershipViewModel>();
        private List<PersonnelLedgerViewModel> _personnelLedgers = new List<PersonnelLedgerViewModel>();

        private List<CorrectionAccountModel> _accounts = new List<CorrectionAccountModel>();
        private List<AccountSelectorModelItem> _manualTransactionAccounts = new List<AccountSelectorModelItem>();
        private List<CorrectionAlertModel> _alerts = new List<CorrectionAlertModel>();
        private List<CorrectionTimeBankAccountViewModel> _timebanks = new List<CorrectionTimeBankAccountViewModel>();
        /// <summary>
        /// Empty until a load, so GetAdministrationForDate returns an empty model for every date
        /// before any data arrives.
        /// </summary>
        private Dictionary<DateTime, KeyValuePair<int, WorkdayInterval>[]> _administrationIndex = new Dictionary<DateTime, KeyValuePair<int, WorkdayInterval>[]>();
        private List<KeyValuePair<int, WorkdayInterval>> _workdayIntervals = new List<KeyValuePair<int, WorkdayInterval>>();
        private AdministrationLevels _administrationLevels = new AdministrationLevels();
        /// <summary>
        /// Holds group expand state across reloads under the Preferences_ExpandState key.
        /// </summary>
        private CorrectionStandardAccountGroupModelExpandState _accountExpandState = new CorrectionStandardAccountGroupModelExpandState(Preferences_ExpandState);

        /// <summary>
        /// Salary period bounds from the last SalaryPeriodInterval message. While they are null,
        /// ViewPeriodStart and ViewPeriodEnd report DateTime.MinValue and OnRefresh clears the data
        /// instead of loading.
        /// </summary>
        private DateTime? _periodStart;
        private DateTime? _periodEnd;
        /// <summary>
        /// Set from SelectedEmployeeChangedMessage. _employmentId gates refreshes and
        /// RefreshCommand, and a load result whose queried id no longer matches it is dropped.
        /// </summary>
        private int? _selectedResourceId;
        /// <summary>
        /// Assigned only when a load is applied, from the primary membership. Time banks,
        /// fulfillment and update messages use it.
        /// </summary>
        private int? _primaryResourceId = null;
        private int? _employmentId = null;
        private int? _employeeId = null;
        private int? _currentOuId = null;

        /// <summary>
        /// Copied from each load. It gates CreateCostCentreRegistrationCommand and the search for a
        /// pre-active cost-centre registration.
        /// </summary>
        private bool _isCostCentreEnabled = false;

        /// <summary>
        /// Set when a personnel ledger registration is added or removed during an edit. OnEndSave
        /// then broadcasts a PersonnelLedgerRegistrationUpdatedMessage and clears it, and starting
        /// or cancelling an edit also clears it.
        /// </summary>
        private bool _isPersonnelLedgerRegistrationUpdated = false;

        /// <summary>
        /// One model per calendar day of the view period, rebuilt by CreateDayModels. It is null
        /// until the first build.
        /// </summary>
        private List<OrganizationWorkDayModel> _days = null;

        private bool _isUpdating = false;
        private bool _isEmployeeBusy = false;

        private object _pendingRefresh;

        /// <summary>
        /// Kind of interval that the next time selection creates. None means no painting is in
        /// progress.
        /// </summary>
        private enum PaintMode
        {
            /// <summary>
            /// Break has no case in CanPaintInMode, so PaintIntervalCommand stays disabled for it,
            /// and OnTimeSelectionFinished ignores it.
            /// </summary>
            None,
            Attendance,
            Break,
            Supplement,
            Absence,
            Substitution,
        }

        /// <summary>
        /// Set when an update arrives while editing or while the model is not up. OnIsBusyChanged
        /// runs the deferred refresh once busy clears, and OnRefresh resets it when it starts a
        /// load.
        /// </summary>
        private bool _isPendingRefresh = false;
        /// <summary>
        /// Paint mode stays set until a selection finishes, is aborted, or the edit is cancelled.
        /// </summary>
        private PaintMode _paintMode = PaintMode.None;

        /// <summary>
        /// Last time highlighted through ViewState. CreateDayModels consumes it and resets it to
        /// null, and _highlightedDay holds that day's index in _days, or -1 when no day is
        /// highlighted.
        /// </summary>
        private HighlightedTime _highlightedTime = null;
        private int _highlightedDay = 0;

        private bool _isRefreshByCommand = false;

        private AttendanceSchedulePeriodCollection _attendanceSchedulePeriods;

        /// <summary>
        /// Selector models refreshed in OnRefresh. Their collections back RegistrationReasons,
        /// Schedules and CostCentres.
        /// </summary>
        private RegistrationReasonSelectorModel _registrationReasons;
        private ScheduleSelectorModel _schedules;
        private CostCentreSelectorModel _costCentres;

        private DateTime _lastRefresh;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, hence the dispatcher call
        /// in DoDelayedResourceChanged. delayedResourceChangedId is the resource the pending update
        /// is for.
        /// </summary>
        private Timer refreshTimer;
        private int? delayedResourceChangedId;
        #endregion

        #region Commands

        /// <summary>
        /// Reloads data and personnel ledgers. It is enabled only outside edit mode and after an
        /// employment has been selected.
        /// </summary>
        public ICommand RefreshCommand
        {
            get;
            private set;
        }

        public ICommand ToggleShowEffectiveIntervalsCommand
        {
            get;
            private set;
        }

        public ICommand ToggleShowTransferAcccountCommands
        {
            get;
            private set;
        }
        
        public ICommand ToggleShowTimebanksCommands
        {
            get;
            private set;
        }

        /// <summary>
        /// The parameter is the clicked time. Its guard treats DateTime.MinValue as no time.
        /// </summary>
        public ICommand CreateRegistrationCommand
        {
            get;
            private set;
        }

        public ICommand DeleteRegistrationCommand
        {
            get;
            private set;
        }

        public ICommand CreateNoteCommand
        {
            get;
            private set;
        }

        public ICommand DeleteNoteCommand
        {
            get;
            private set;
        }

        public ICommand CreateCostCentreRegistrationCommand
        {
            get;
            private set;
        }

        public ICommand DeleteCostCentreRegistrationCommand
        {
            get;
            private set;
        }

        public ICommand SelectCostCentreRegistrationCommand
        {
            get;
            private set;
        }

        public ICommand CreateManualTransactionCommand
        {
            get;
            private set;
        }

        public ICommand DeleteManualTransactionCommand
        {
            get;
            private set;
        }

        public ICommand CreateScheduleSubstitutionCommand
        {
            get;
            private set;
        }

        public ICommand DeleteScheduleSubstitutionCommand
        {
            get;
            private set;
        }

        public ICommand CreatePlannedAbsenceCommand
        {
            get;
            private set;
        }

        public ICommand CreatePlannedWholeDayAbsenceCommand
        {
            get;
            private set;
        }

        public ICommand CreatePlannedAbsenceUntilNoticeCommand
        {
            get;
            private set;
        }

        public ICommand DeletePlannedAbsenceCommand
        {
            get;
            private set;
        }

        public ICommand CreatePlannedAttendanceCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The parameter is a PaintMode name and switches the next time selection into that mode.
        /// </summary>
        public ICommand PaintIntervalCommand
        {
            get;
            private set;
        }

        public ICommand SetResolutionCommand
        {
            get;
            private set;
        }

        public ICommand SetViewScaleCommand
        {
            get;
            private set;
        }

        public ICommand PrintCommand
        {
            get;
            private set;
        }

        public ICommand TakeScreenshotCommand
        {
            get;
            private set;
        }

        public ICommand AdministrationFulfillmentCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Receives the painted time range and creates the interval for the current paint mode.
        /// </summary>
        public ICommand TimeSelectionFinishedCommand
        {
            get;
            private set;
        }

        public ICommand TimeSelectionAbortedCommand
        {
            get;
            private set;
        }


        public ICommand CreatePersonnelLedgerRegistrationCommand
        {
            get;
            private set;
        }

        public ICommand DeletePersonnelLedgerRegistrationCommand
        {
            get;
            private set;
        }


        public ICommand RecalculateDayCommand
        {
            get;
            private set;
        }

        public ICommand RecalculateWeekCommand
        {
            get;
            private set;
        }

        public ICommand RecalculateMonthCommand
        {
            get;
            private set;
        }

        public ICommand RecalculatePeriodCommand
        {
            get;
            private set;
        }

        #endregion
        
        #region Constructor
        /// <summary>
        /// Starts read-only. IsReadOnly turns false only when a load is applied in
        /// OnResourceModelsChanged, and ClearData sets it back to true.
        /// </summary>
        public OrganizationCorrectionViewModel(ViewModel parent)
            : base(parent)
        {
            IsReadOnly = true;

            _registrationReasons = new RegistrationReasonSelectorModel(this);

            _costCentres = new CostCentreSelectorModel(this);
            _schedules = new ScheduleSelectorModel(this);

            _lastRefresh = DateTime.MinValue;

            // Refreshing during an edit would discard it, so the guard excludes edit mode and also
            // requires a selected employment.
            this.RefreshCommand = new DelegateCommand(OnRefreshCommand, () => !this.IsEditing && _employmentId != null);
            this.ToggleShowEffectiveIntervalsCommand = new DelegateCommand(() => this.ShowEffectiveIntervals = !this.ShowEffectiveIntervals);
            this.ToggleShowTransferAcccountCommands = new DelegateCommand(() => this.ShowTransferAccounts = !this.ShowTransferAccounts);
            // Toggling time banks reloads them: LoadTimeBanks fetches balances when the toggle is
            // on and empties Timebanks when it is off.
            this.ToggleShowTimebanksCommands = new DelegateCommand(() =>
            {
                this.ShowTimeBanks = !this.ShowTimeBanks;
                this.LoadTimeBanks();
            });

            // Creation commands take the clicked time, and their guards require edit mode and a
            // time other than DateTime.MinValue. Delete commands only require edit mode.
            this.CreateRegistrationCommand = new DelegateCommand<DateTime>(OnCreateRegistration, dt => this.IsEditing && dt != DateTime.MinValue);
            this.DeleteRegistrationCommand = new DelegateCommand<LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel>(OnDeleteRegistration, r => this.IsEditing);

            this.CreateNoteCommand = new DelegateCommand<DateTime>(OnCreateNote, dt => this.IsEditing && dt != DateTime.MinValue);
            this.DeleteNoteCommand = new DelegateCommand<CorrectionNoteModel>(OnDeleteNote, r => this.IsEditing);

            // Cost-centre registrations can also be created only when the loaded employment has
            // cost centres enabled.
            this.CreateCostCentreRegistrationCommand = new DelegateCommand<DateTime>(OnCreateCostCentreRegistration, dt => this.IsEditing && this._isCostCentreEnabled && dt != DateTime.MinValue);
            this.DeleteCostCentreRegistrationCommand = new DelegateCommand<CorrectionCostCentreRegistrationViewModel>(OnDeleteCostCentreRegistration, _ => this.IsEditing);
            this.SelectCostCentreRegistrationCommand = new DelegateCommand<object>(OnSelectCostCentreRegistration, _ => this.IsEditing);

            this.CreateManualTransactionCommand = new DelegateCommand<DateTime>(OnCreateManualTransaction, dt => this.IsEditing && dt != DateTime.MinValue);
            this.DeleteManualTransactionCommand = new DelegateCommand<CorrectionManualTransactionModel>(OnDeleteManualTransaction, r => this.IsEditing);

            this.DeleteScheduleSubstitutionCommand = new DelegateCommand<CorrectionScheduleSubstitutionViewModel>(OnDeleteScheduleSubstitution, r => this.IsEditing);

            // Absence creation needs at least one absence type, checked by CanPaintInMode.
            // Whole-day absence spans midnight to midnight of the clicked date, and until-notice
            // absence runs to DateTime.MaxValue.
            this.CreatePlannedWholeDayAbsenceCommand = new DelegateCommand<DateTime>(OnCreateWholeDayPlannedAbsence, dt => this.IsEditing && this.CanPaintInMode(PaintMode.Absence));
            this.CreatePlannedAbsenceUntilNoticeCommand = new DelegateCommand<DateTime>(OnCreatePlannedAbsenceUntilNotice, dt => this.IsEditing && this.CanPaintInMode(PaintMode.Absence));
            this.DeletePlannedAbsenceCommand = new DelegateCommand<CorrectionPlannedHourlyScheduleIntervalModel>(OnDeletePlannedAbsence, r => this.IsEditing);

            this.CreatePersonnelLedgerRegistrationCommand = new DelegateCommand<DateTime>(OnCreatePersonnelLedgerRegistration, dt => this.IsEditing && dt != DateTime.MinValue);
            this.DeletePersonnelLedgerRegistrationCommand = new DelegateCommand<CorrectionPersonnelLedgerRegistrationViewModel>(OnDeletePersonnelLedgerRegistration, _ => this.IsEditing);

            // The recalculation commands have no can-execute delegate. Each posts an employee
            // update carrying recalculate=true for a range built from the passed time.
            this.RecalculateDayCommand = new DelegateCommand<DateTime>(OnRecalculateDay);
            this.RecalculateWeekCommand = new DelegateCommand<DateTime>(OnRecalculateWeek);
            this.RecalculateMonthCommand = new DelegateCommand<DateTime>(OnRecalculateMonth);
            this.RecalculatePeriodCommand = new DelegateCommand(OnRecalculatePeriod);

            // The parameter is a PaintMode member name such as "Absence". Enum.Parse throws
            // ArgumentException for a name that is not a member, in both the execute and the
            // can-execute delegate.
            this.PaintIntervalCommand = new DelegateCommand<String>(
                s =>
                {
                    this.BeginPaint((PaintMode)Enum.Parse(typeof(PaintMode), s));
                },
                s => this.IsEditing && this.CanPaintInMode((PaintMode)Enum.Parse(typeof(PaintMode), s)));
            SetResolutionCommand = new DelegateCommand<String>(OnSetResolution);
            // The invariant culture makes "1.5" read as one and a half whatever the user's locale.
            SetViewScaleCommand = new DelegateCommand<String>(s => ViewScale = double.Parse(s, CultureInfo.InvariantCulture));

            PrintCommand = new DelegateCommand(OnPrint);
            TakeScreenshotCommand = new DelegateCommand<UIElement>(OnTakeScreenshot);

            this.AdministrationFulfillmentCommand = new DelegateCommand<AdministrationFulfillmentViewModel>(OnFulfillAdministration);


            // A finished selection counts only while painting in edit mode. An aborted selection
            // just leaves paint mode.
            this.TimeSelectionFinishedCommand = new DelegateCommand<TimePainterRange>(OnTimeSelectionFinished, r => this.IsEditing && this.IsPainting);
            this.TimeSelectionAbortedCommand = new DelegateCommand(CancelPaint);

            // ViewState messages drive highlighting, salary period changes, employee selection,
            // recalculation updates, personnel ledger updates and external refresh requests.
            ViewState.RegisterOnChanged<HighlightedTime>(OnHighlightTime);
            // The Changing subscription lets OnSalaryPeriodChanging veto a period change while an
            // edit is open.
            ViewState.RegisterOnChanging<SalaryPeriodInterval>(OnSalaryPeriodChanging);
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanging<SelectedEmployeeChangedMessage>(OnSelectedEmployeeChanging);
            ViewState.RegisterOnChanged<SelectedEmployeeChangedMessage>(OnSelectedEmployeeChanged);
            ViewState.RegisterOnChanged<TimeCorrectionUpdate>(OnTimeCorrectionUpdate);
            ViewState.RegisterOnChanged<PersonnelLedgerUpdatedMessage>(OnPersonnelLedgerUpdate);

            ViewState.RegisterOnChanged<RefreshOrganizationCorrectionViewMessage>(OnExternalRefreshCommand);

            // Watches IsBusy so that a refresh deferred while busy runs once busy turns false.
            this.OnPropertyChanged<bool>("IsBusy", this.OnIsBusyChanged);

            // Without a notification channel no resource events arrive, so reloads depend on
            // commands and ViewState messages.
            if (BocifModel.Current.Notifications != null)
            {
                BocifModel.Current.Notifications.ResourceChanged += ResourceChanged;
                BocifModel.Current.Notifications.Connected += OnNotificationsConnected;
            }

            // Fills the shared account list from the "account" groups once for the process.
            if (_manualTransactionAccountsCache == null)
                _manualTransactionAccountsCache = AccountSelectorModelItem.Create(this, BocifModel.Current.AccountGroups.GetAll("account")).ToList();

            // With AutoReset false, each Start produces a single Elapsed. ResourceChanged restarts
            // the timer to debounce events.
            this.refreshTimer = new Timer(refreshDelay);
            this.refreshTimer.Elapsed += DoDelayedResourceChanged;
            this.refreshTimer.AutoReset = false;
        }

        /// <summary>
        /// Fires once after the debounce delay. It turns the stored resource id into a
        /// TimeCorrectionUpdate, which comes back to OnTimeCorrectionUpdate through ViewState.
        /// </summary>
        private void DoDelayedResourceChanged(object sender, ElapsedEventArgs e)
        {
            this.refreshTimer.Stop();

            if (this.delayedResourceChangedId != null)
            {
                // Elapsed runs on a thread-pool thread, so the message is raised on the model
                // dispatcher at Send priority. Dispatcher.Invoke blocks this thread until the
                // handlers finish.
                this.ModelDispatcher.Invoke(new Action(() =>
                {
                    ViewState.RaiseOnChanged(null, new TimeCorrectionUpdate(this.delayedResourceChangedId.ToIdentifierArray()));
                }), DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Lets other views request a reload through RefreshOrganizationCorrectionViewMessage. A
        /// message with Refresh false is ignored.
        /// </summary>
        private void OnExternalRefreshCommand(object sender, ViewStateChangedEventArgs<RefreshOrganizationCorrectionViewMessage> e)
        {
            if (e.NewValue.Refresh)
            {
                OnRefreshCommand();
            }
        }

        /// <summary>
        /// Recalculates one day. The period starts and ends at the passed time, and the request
        /// carries recalculate=true for the selected employee.
        /// </summary>
        private void OnRecalculateDay(DateTime dateTime)
        {
            this.DoAsyncWork(() =>
            {
                var period = new ViewPeriod(dateTime, dateTime);

                BocifModel.Current.Employees.Update(new Employee { Id = _employeeId.ToIdentifierArray() }, _employeeId.ToString(), period, new Dictionary<string, string> { { "recalculate", "true" } });
            });
        }

        private void OnRecalculateWeek(DateTime dateTime)
        {
            // Weeks start on Monday. DayOfWeek numbers Sunday as 0, so a Sunday gives -1 and wraps
            // to 6, while a Wednesday (3) goes back 2 days.
            int offsetDaysToWeekStart = (int)dateTime.DayOfWeek - 1;
            if (offsetDaysToWeekStart < 0)
                offsetDaysToWeekStart += 7;

            var startOfWeek = dateTime.AddDays(-1 * offsetDaysToWeekStart).Date;
            // The end is the following Monday at 00:00, seven days after the start, so the range
            // covers Monday through Sunday.
            var endOfWeek = startOfWeek.AddDays(7);

            var period = new ViewPeriod(startOfWeek, endOfWeek);

            this.DoAsyncWork(() =>
            {
                BocifModel.Current.Employees.Update(new Employee { Id = _employeeId.ToIdentifierArray() }, _employeeId.ToString(), period, new Dictionary<string, string> { { "recalculate", "true" } });
            });
        }

        private void OnRecalculateMonth(DateTime dateTime)
        {
            // The month runs from the 1st at 00:00 to the day after the last day. For a 30-day
            // month the end is the 1st of the next month at 00:00.
            var lastDayInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
            var startOfMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
            var endOfMonth = new DateTime(dateTime.Year, dateTime.Month, lastDayInMonth).AddDays(1);

            var period = new ViewPeriod(startOfMonth, endOfMonth);

            this.DoAsyncWork(() =>
            {
                BocifModel.Current.Employees.Update(new Employee { Id = _employeeId.ToIdentifierArray() }, _employeeId.ToString(), period, new Dictionary<string, string> { { "recalculate", "true" } });
            });
        }

        /// <summary>
        /// Uses the current view bounds, which are DateTime.MinValue while no salary period has
        /// been set.
        /// </summary>
        private void OnRecalculatePeriod()
        {
            this.DoAsyncWork(() =>
            {
                BocifModel.Current.Employees.Update(new Employee { Id = _employeeId.ToIdentifierArray() }, _employeeId.ToString(), new ViewPeriod(this.ViewPeriodStart, this.ViewPeriodEnd), new Dictionary<string, string> { { "recalculate", "true" } });
            });
        }

        /// <summary>
        /// Runs a refresh deferred by OnTimeCorrectionUpdate once busy clears, but only outside
        /// edit mode and with an employment selected. Otherwise _isPendingRefresh stays set for a
        /// later chance.
        /// </summary>
        private void OnIsBusyChanged(bool isBusy)
        {
            if (!this.IsEditing && !isBusy)
            {
                if (_isPendingRefresh && _employmentId != null)
                {
                    OnRefresh();
                }
            }
        }
        #endregion

        /// <summary>
        /// Any personnel ledger change broadcast elsewhere reloads the ledger list.
        /// </summary>
        private void OnPersonnelLedgerUpdate(object sender, ViewStateChangedEventArgs<PersonnelLedgerUpdatedMessage> e)
        {
            this.OnRefreshPersonnelLedgers();
        }

        /// <summary>
        /// Reloads all personnel ledgers for the view period with a direct call rather than through
        /// DoAsyncWork. Before any salary period is set, the list is emptied.
        /// </summary>
        private void OnRefreshPersonnelLedgers()
        {
            if (this._periodStart.HasValue && this._periodEnd.HasValue)
            {
                var ledgers = BocifModel.Current.PersonnelLedger.GetAll(new ViewPeriod(this.ViewPeriodStart, this.ViewPeriodEnd), null).ToList();

                this.PersonnelLedgers = ledgers.Select(r => new PersonnelLedgerViewModel(this, r)).ToList();
            }
            else
            {
                this.PersonnelLedgers = new List<PersonnelLedgerViewModel>();
            }
        }

        /// <summary>
        /// On (re)connecting, checks whether the calc queue still has entries for the employment in
        /// the view period. If so it raises a TimeCorrectionUpdate, so the view reloads.
        /// </summary>
        private void OnNotificationsConnected(object sender, EventArgs e)
        {
            if (this._employmentId.HasValue && BocifModel.Current.Notifications != null)
            {
                var period = new ViewPeriod(this.ViewPeriodStart, this.ViewPeriodEnd);

                var calcQueues = BocifModel.Current.CalcQueue.GetAll(period, null, new Dictionary<string, string> { { "employmentid", this._employmentId.Value.ToString() } });

                if (calcQueues != null && calcQueues.Any())
                {
                    ViewState.RaiseOnChanged(null, new TimeCorrectionUpdate(this._primaryResourceId.ToIdentifierArray()));
                }
            }
        }

        /// <summary>
        /// Handles server resource events for the selected employment only. A calc queue error is
        /// reported and refreshes at once, while a calc queue delete or an employment change
        /// schedules a debounced refresh for the primary membership.
        /// </summary>
        private void ResourceChanged(object sender, LanvoTo.WebTime.Bocif.Client.ResourceChangedEventArgs e)
        {
            if (!this._employmentId.HasValue) return;
            // On an error, the pending debounce is stopped, because an update is raised directly
            // below.
            if (e.Identifier == this._employmentId.Value.ToString() && e.Resource == "CalcQueue" && e.Type == "Error")
            {
                if (refreshTimer.Enabled)
                {
                    refreshTimer.Stop();
                }

                this.SetIsBusy(false);
                // Shows the event's message in an OK box, then clears busy and raises the update
                // without waiting for the timer.
                ViewService.GetService<IMessageBoxService>().ShowOk(this, "Beräkningsfel", e.Message);
                ViewState.RaiseOnChanged(null, new TimeCorrectionUpdate(this._primaryResourceId.ToIdentifierArray()));
            }

            // A deleted calc queue entry ends the recalculation, so busy clears here and a reload
            // is scheduled.
            if (e.Identifier == this._employmentId.Value.ToString() && e.Resource == "CalcQueue" && e.Type == "Delete")
            {
                this.SetIsBusy(false);
                // Stop, reset and Start restart the countdown, so several events within
                // refreshDelay collapse into one update.
                delayedResourceChangedId = this._primaryResourceId;
                refreshTimer.Stop();
                refreshTimer.Interval = refreshDelay;
                refreshTimer.Start();
            }

            // Employment changes also reload, through the same debounce.
            if (e.Identifier == this._employmentId.Value.ToString() && e.Resource == "Employment")
            {
                delayedResourceChangedId = this._primaryResourceId;
                refreshTimer.Stop();
                refreshTimer.Interval = refreshDelay;
                refreshTimer.Start();
            }
        }

        /// <summary>
        /// Clears busy. It reloads at once when not editing, the model is up and an employment is
        /// selected; otherwise it marks the refresh as pending for OnIsBusyChanged.
        /// </summary>
        private void OnTimeCorrectionUpdate(object sender, ViewStateChangedEventArgs<TimeCorrectionUpdate> u)
        {
            SetIsBusy(false);
            if (!this.IsEditing && this.ModelState == ViewModelState.Up && _employmentId != null)
            {
                OnRefresh();
            }
            else
            {
                _isPendingRefresh = true;
            }
        }

        #region Public Properies

        /// <summary>
        /// Returns DateTime.MinValue while no salary period has been received. ViewPeriodEnd does
        /// the same.
        /// </summary>
        public DateTime ViewPeriodStart
        {
            get
            {
                return _periodStart != null ? _periodStart.Value : DateTime.MinValue;
            }
        }

        public DateTime ViewPeriodEnd
        {
            get
            {
                return _periodEnd != null ? _periodEnd.Value : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Backed by preferences. The getter reads the stored value on each access and defaults to
        /// false.
        /// </summary>
        public bool ShowEffectiveIntervals
        {
            get
            {
                return Preferences.GetValueOrDefault(Preferences_ShowEffectiveIntervals, false);
            }
            set
            {
                Preferences.SetValue(Preferences_ShowEffectiveIntervals, value);
                this.RaisePropertyChangedEvent("ShowEffectiveIntervals");
            }
        }

        public bool ShowTransferAccounts
        {
            get
            {
                return Preferences.GetValueOrDefault(Preferences_ShowTransferAccounts, false);
            }
            set
            {
                Preferences.SetValue(Preferences_ShowTransferAccounts, value);
                // Also raises StandardAccounts and AccountTotals, because both filter on this
                // flag, and each day's cached account sums are invalidated for the same reason.
                this.RaisePropertyChangedEvent("ShowTransferAccounts", "StandardAccounts", "AccountTotals");

                if (_days != null)
                {
                    foreach (OrganizationWorkDayModel model in _days)
                    {
                        model.InvalidateAccountTransactions();
                    }
                }
            }
        }

        public bool ShowTimeBanks
        {
            get
            {
                return Preferences.GetValueOrDefault(Preferences_ShowTimeBanks, false);
            }
            set
            {
                Preferences.SetValue(Preferences_ShowTimeBanks, value);
                // HasTimeBanks depends on this flag, so it is raised too. LoadTimeBanks is called
                // separately by the toggle command.
                this.RaisePropertyChangedEvent("ShowTimeBanks", "HasTimeBanks");
            }
        }

        /// <summary>
        /// Defaults to 1.0. It is set from SetViewScaleCommand.
        /// </summary>
        public double ViewScale
        {
            get
            {
                return Preferences.GetValueOrDefault(Preferences_ViewScale, 1.0d);
            }
            set
            {
                Preferences.SetValue(Preferences_ViewScale, value);
                this.RaisePropertyChangedEvent("ViewScale");
            }
        }

        /// <summary>
        /// Stored as minutes, default 5. RoundDateTime snaps the time of each newly created item to
        /// this step.
        /// </summary>
        public TimeSpan RegistrationResolution
        {
            get
            {
                return TimeSpan.FromMinutes(Preferences.GetValueOrDefault(Preferences_RegistrationResolution, 5.0));
            }
            set
            {
                Preferences.SetValue(Preferences_RegistrationResolution, value.TotalMinutes);
                this.RaisePropertyChangedEvent("RegistrationResolution");
            }
        }

        /// <summary>
        /// True only when time banks are shown and at least one was loaded.
        /// </summary>
        public bool HasTimeBanks
        {
            get
            {
                return this.ShowTimeBanks && this._timebanks != null && this._timebanks.Count > 0;
            }
        }

        public bool IsUpdating
        {
            get
            {
                return _isUpdating;
            }
            set
            {
                _isUpdating = value;
                this.RaisePropertyChangedEvent("IsUpdating");
            }
        }

        /// <summary>
        /// Set after each applied load from whether the calc queue still has entries for the
        /// employment in the view period.
        /// </summary>
        public bool IsEmployeeBusy
        {
            get
            {
                return _isEmployeeBusy;
            }
            set
            {
                _isEmployeeBusy = value;
                this.RaisePropertyChangedEvent("IsEmployeeBusy");
            }
        }

        public bool IsPainting
        {
            get
            {
                return (_paintMode != PaintMode.None);
            }
        }

        /// <summary>
        /// Enters paint mode, so the next finished time selection creates an interval of this kind.
        /// None is rejected because it means not painting.
        /// </summary>
        private void BeginPaint(PaintMode mode)
        {
            if (mode == PaintMode.None)
                throw new ArgumentException("mode");

            _paintMode = mode;
            this.RaisePropertyChangedEvent("IsPainting");
        }

        /// <summary>
        /// Leaves paint mode and notifies IsPainting. Called after every finished selection, on
        /// abort and on edit cancel.
        /// </summary>
        private void CancelPaint()
        {
            _paintMode = PaintMode.None;
            this.RaisePropertyChangedEvent("IsPainting");
        }

        /// <summary>
        /// Painting needs something to paint with. Substitution needs at least one schedule, while
        /// attendance, absence and supplement need a selector with at least one type. The
        /// attendance and supplement selectors stay null when the primary membership lacks the
        /// matching schedule, which disables those modes. Break and None always give false.
        /// </summary>
        private bool CanPaintInMode(PaintMode mode)
        {
            switch (mode)
            {
                case PaintMode.Substitution:
                    return _schedules != null && _schedules.Schedules.Any();
                case PaintMode.Attendance:
                case PaintMode.Absence:
                case PaintMode.Supplement:
                    var selector =
                        mode == PaintMode.Attendance ? AttendanceIntervalTypes :
                        mode == PaintMode.Absence ? AbsenceIntervalTypes :
                        mode == PaintMode.Supplement ? SupplementIntervalTypes : null;

                    return selector != null && selector.Types.Any();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Set by CreatePreActiveRegistrations: a real registration still in force at the period
        /// start, or a default with IsEmpty set.
        /// </summary>
        private CorrectionCostCentreRegistrationViewModel _preActiveCostCentreRegistration; // registration right before the view period

        public CorrectionCostCentreRegistrationViewModel PreActiveCostCentre
        {
            get
            {
                return this._preActiveCostCentreRegistration;
            }
        }

        /// <summary>
        /// Chosen the same way as the cost-centre one, but without the cost-centre-enabled
        /// condition.
        /// </summary>
        private CorrectionPersonnelLedgerRegistrationViewModel _preActivePersonnelLedgerRegistration; // registration right before the view period

        public CorrectionPersonnelLedgerRegistrationViewModel PreActivePersonnelLedger
        {
            get
            {
                return this._preActivePersonnelLedgerRegistration;
            }
        }

        /// <summary>
        /// Period details for the primary membership. It is null when the employment has no primary
        /// membership, and after ClearData.
        /// </summary>
        private OrganizationCorrectionPeriodDetails _details;

        public OrganizationCorrectionPeriodDetails Details
        {
            get
            {
                return _details;
            }
            private set
            {
                _details = value;
            }
        }

        /// <summary>
        /// Assigned by CreateDayModels. Setting it notifies the view to rebind the day list.
        /// </summary>
        public List<OrganizationWorkDayModel> Days
        {
            get
            {
                return _days;
            }
            set
            {
                _days = value;
                this.RaisePropertyChangedEvent("Days");
            }
        }

        /// <summary>
        /// Backed by a dynamic property. During edit mode it holds the clones made in OnBeginEdit,
        /// and the other editable lists below work the same way.
        /// </summary>
        public List<LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel> Registrations
        {
            get
            {
                return GetPropertyValue<List<LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel>>(RegistrationsProperty);
            }
            set
            {
                SetPropertyValue(RegistrationsProperty, value);
            }
        }

        public List<CorrectionNoteModel> Notes
        {
            get
            {
                return GetPropertyValue<List<CorrectionNoteModel>>(NotesProperty);
            }
            set
            {
                SetPropertyValue(NotesProperty, value);
            }
        }

        public List<CorrectionManualTransactionModel> ManualTransactions
        {
            get
            {
                return GetPropertyValue<List<CorrectionManualTransactionModel>>(ManualTransactionsProperty);
            }
            set
            {
                SetPropertyValue(ManualTransactionsProperty, value);
            }
        }

        public List<CorrectionScheduleSubstitutionViewModel> ScheduleSubstitutions
        {
            get
            {
                return GetPropertyValue<List<CorrectionScheduleSubstitutionViewModel>>(ScheduleSubstitutionsProperty);
            }
            set
            {
                SetPropertyValue(ScheduleSubstitutionsProperty, value);
            }
        }

        public List<CorrectionPlannedHourlyScheduleIntervalModel> PlannedSchedule
        {
            get
            {
                return GetPropertyValue<List<CorrectionPlannedHourlyScheduleIntervalModel>>(PlannedScheduleProperty);
            }
            set
            {
                SetPropertyValue(PlannedScheduleProperty, value);
            }
        }

        public List<CorrectionCostCentreRegistrationViewModel> CostCentreRegistrations
        {
            get
            {
                return GetPropertyValue<List<CorrectionCostCentreRegistrationViewModel>>(CostCentreRegistrationsProperty);
            }
            set
            {
                SetPropertyValue(CostCentreRegistrationsProperty, value);
            }
        }

        public List<CorrectionPersonnelLedgerRegistrationViewModel> PersonnelLedgerRegistrations
        {
            get
            {
                return GetPropertyValue<List<CorrectionPersonnelLedgerRegistrationViewModel>>(PersonnelLedgerRegistrationsProperty);
            }
            set
            {
                SetPropertyValue(PersonnelLedgerRegistrationsProperty, value);
            }
        }

        /// <summary>
        /// Setting it also raises HasTimeBanks, which depends on the count.
        /// </summary>
        public List<CorrectionTimeBankAccountViewModel> Timebanks
        {
            get
            {
                return this._timebanks;
            }
            set
            {
                this._timebanks = value;
                this.RaisePropertyChangedEvent("Timebanks", "HasTimeBanks");
            }
        }

        /// <summary>
        /// Live collection owned by the selector, scoped to the employee and period in OnRefresh.
        /// </summary>
        public ObservableCollection<RegistrationReasonSelectorModelItem> RegistrationReasons
        {
            get
            {
                return _registrationReasons.Reasons;
            }
        }

        /// <summary>
        /// After a load this is the shared static cache. OnCreateManualTransaction preselects its
        /// first entry.
        /// </summary>
        public List<AccountSelectorModelItem> ManualTransactionAccounts
        {
            get
            {
                return this._manualTransactionAccounts;
            }
            set
            {
                this._manualTransactionAccounts = value;
                this.RaisePropertyChangedEvent("ManualTransactionAccounts");
            }
        }

        public ObservableCollection<ScheduleSelectorModelItem> Schedules
        {
            get
            {
                return _schedules.Schedules;
            }
        }

        public ObservableCollection<CostCentreSelectorModelItem> CostCentres
        {
            get
            {
                return this._costCentres.CostCentres;
            }
        }

        private ScheduleIntervalTypeSelectorModel _absenceIntervalTypes;

        /// <summary>
        /// After a load this selector exists even when the employment has no hourly absence
        /// schedule, then built over null types. The attendance and supplement selectors may stay
        /// null.
        /// </summary>
        public ScheduleIntervalTypeSelectorModel AbsenceIntervalTypes
        {
            get
            {
                return this._absenceIntervalTypes;
            }
            private set
            {
                this._absenceIntervalTypes = value;
                this.RaisePropertyChangedEvent("AbsenceIntervalTypes");
            }
        }

        private ScheduleIntervalTypeSelectorModel _attendanceIntervalTypes;

        public ScheduleIntervalTypeSelectorModel AttendanceIntervalTypes
        {
            get
            {
                return this._attendanceIntervalTypes;
            }
            private set
            {
                this._attendanceIntervalTypes = value;
                this.RaisePropertyChangedEvent("AttendanceIntervalTypes");
            }
        }

        private ScheduleIntervalTypeSelectorModel _supplementIntervalTypes;

        public ScheduleIntervalTypeSelectorModel SupplementIntervalTypes
        {
            get
            {
                return this._supplementIntervalTypes;
            }
            private set
            {
                this._supplementIntervalTypes = value;
                this.RaisePropertyChangedEvent("SupplementIntervalTypes");
            }
        }

        /// <summary>
        /// Index into Days of the highlighted day, or -1. CreateDayModels writes the field
        /// directly, and the notification follows from OnResourceModelsChanged.
        /// </summary>
        public int HighlightedDay
        {
            get
            {
                return _highlightedDay;
            }
            private set
            {
                _highlightedDay = value;
                this.RaisePropertyChangedEvent("HighlightedDay");
            }
        }

        /// <summary>
        /// Accounts derived from the loaded transactions, replaced as a whole on each load.
        /// </summary>
        public IEnumerable<CorrectionAccountModel> Accounts
        {
            get
            {
                return this._accounts;
            }
        }

        /// <summary>
        /// Transfer-type groups are hidden unless ShowTransferAccounts is on. The filter is applied
        /// on each read.
        /// </summary>
        public IEnumerable<CorrectionStandardAccountGroupModel> StandardAccounts
        {
            get
            {
                if (!this.ShowTransferAccounts)
                {
                    return this._standardAccounts.Where(s => s.Type != StandardAccountType.Transfer);
                }
                return this._standardAccounts;
            }
        }

        /// <summary>
        /// Null when no workday intervals are loaded. Otherwise each read builds a new model over
        /// all intervals.
        /// </summary>
        public AdministrationViewModel Administration
        {
            get
            {
                if (!this._workdayIntervals.Any())
                {
                    return null;
                }
                return new AdministrationViewModel(this, this._workdayIntervals, this._administrationLevels, true, false);
            }
        }
        #endregion Public Properies

        #region Private Methods
        #region Getters
        /// <summary>
        /// Interval getters use a strict overlap test, End &gt; DayStart and Start &lt; DayEnd, so
        /// an interval ending exactly at midnight belongs only to the earlier day. This one returns
        /// the planned intervals whose type is not an effective type.
        /// </summary>
        public IEnumerable<CorrectionPlannedIntervalModel> GetPlannedIntervalsForDate(DateTime DayStart, DateTime DayEnd)
        {
            return _plannedIntervals.Where(p => (p.End > DayStart && p.Start < DayEnd) && !OrganizationCorrectionViewModel.IsEffectiveScheduleType(p.Type));
        }

        /// <summary>
        /// Inquiry intervals use the same strict overlap test, without any type split.
        /// </summary>
        public IEnumerable<InquiryCorrectionPlannedIntervalViewModel> GetInquiryIntervalsForDate(DateTime DayStart, DateTime DayEnd)
        {
            return _inquiryIntervals.Where(p => p.End > DayStart && p.Start < DayEnd);
        }

        /// <summary>
        /// Complement of GetPlannedIntervalsForDate over the same overlap test: only the effective
        /// types.
        /// </summary>
        public IEnumerable<CorrectionPlannedIntervalModel> GetEffectiveIntervalsForDate(DateTime DayStart, DateTime DayEnd)
        {
            return _plannedIntervals.Where(p => (p.End > DayStart && p.Start < DayEnd) && OrganizationCorrectionViewModel.IsEffectiveScheduleType(p.Type));
        }

        /// <summary>
        /// Resulting intervals that are not supplemental types. The start and end flags set by
        /// FlagAdjacentIntervals travel with them.
        /// </summary>
        public IEnumerable<CorrectionResultingIntervalModel> GetResultingIntervalsForDate(DateTime DayStart, DateTime DayEnd)
        {
            return _resultingIntervals.Where(p => (p.End > DayStart && p.Start < DayEnd) && !OrganizationCorrectionViewModel.IsSupplementalIntervalScheduleType(p.Type));
        }

        /// <summary>
        /// Supplemental resulting intervals, which FlagAdjacentIntervals left unflagged.
        /// </summary>
        public IEnumerable<CorrectionResultingIntervalModel> GetSupplementalIntervalsForDate(DateTime DayStart, DateTime DayEnd)
        {
            return _resultingIntervals.Where(p => p.End > DayStart && p.Start < DayEnd && OrganizationCorrectionViewModel.IsSupplementalIntervalScheduleType(p.Type));
        }

        /// <summary>
        /// Alerts are points in time: start inclusive, end exclusive. An alert exactly at midnight
        /// belongs to the day that starts then.
        /// </summary>
        public IEnumerable<CorrectionAlertModel> GetAlertsForDate(DateTime DayStart, DateTime DayEnd)
        {
            return _alerts.Where(a => a.Time >= DayStart && a.Time < DayEnd);
        }

        /// <summary>
        /// Types listed here count as effective, and every other planned type is served as a plain
        /// planned interval.
        /// </summary>
        private static bool IsEffectiveScheduleType(ScheduleStandardIntervalType type)
        {
            switch (type)
            {
                case ScheduleStandardIntervalType.Attendence:
                case ScheduleStandardIntervalType.Absence:
                case ScheduleStandardIntervalType.PeriodicUnemployment:
                case ScheduleStandardIntervalType.ScheduleGap:
                case ScheduleStandardIntervalType.SickLeave:
                case ScheduleStandardIntervalType.DoctorVisit:
                case ScheduleStandardIntervalType.MilitaryService:
                case ScheduleStandardIntervalType.Suspension:
                case ScheduleStandardIntervalType.Vabarn:
                case ScheduleStandardIntervalType.EducationInsteadOfAttendance:
                case ScheduleStandardIntervalType.LeaveOfAbsence:
                case ScheduleStandardIntervalType.LeaveOfAbsenceVAB:
                case ScheduleStandardIntervalType.Unreported:
                case ScheduleStandardIntervalType.RTPDeviation:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Types listed here move a resulting interval into the supplemental set. They also keep it
        /// out of the adjacency flagging.
        /// </summary>
        private static bool IsSupplementalIntervalScheduleType(ScheduleStandardIntervalType type)
        {
            switch (type)
            {
                case ScheduleStandardIntervalType.Unknown:
                case ScheduleStandardIntervalType.OutsideSalaryPeriod:
                case ScheduleStandardIntervalType.Sunday:
                case ScheduleStandardIntervalType.Work:
                case ScheduleStandardIntervalType.Attest:
                case ScheduleStandardIntervalType.AlphaAttest:
                case ScheduleStandardIntervalType.SickAttest:
                case ScheduleStandardIntervalType.OtherAttest:
                case ScheduleStandardIntervalType.Public:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Point-in-time items match when their Date equals dayStart exactly, and dayEnd takes no
        /// part in the filter. Notes, cost-centre, manual transaction and personnel ledger getters
        /// work the same way.
        /// </summary>
        public IEnumerable<LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel> GetRegistrationsForDate(DateTime dayStart, DateTime dayEnd)
        {
            return Registrations.Where(r => r.Date == dayStart);
        }

        public IEnumerable<CorrectionNoteModel> GetNotesForDate(DateTime dayStart, DateTime dayEnd)
        {
            return Notes.Where(n => n.Date == dayStart);
        }

        public IEnumerable<CorrectionCostCentreRegistrationViewModel> GetCostCentreRegistrationsForDate(DateTime dayStart, DateTime dayEnd)
        {
            return CostCentreRegistrations.Where(n => n.Date == dayStart);
        }

        public IEnumerable<CorrectionManualTransactionModel> GetManualTransactionsForDate(DateTime dayStart, DateTime dayEnd)
        {
            return ManualTransactions.Where(n => n.Date == dayStart);
        }

        public IEnumerable<CorrectionScheduleSubstitutionViewModel> GetScheduleSubsititutionsForDate(DateTime dayStart, DateTime dayEnd)
        {
            // Substitutions compare the date part of their DateTime, so any time on that day
            // matches.
            return ScheduleSubstitutions.Where(n => n.DateTime.Date == dayStart);
        }

        public IEnumerable<CorrectionPlannedHourlyScheduleIntervalModel> GetPlannedAbsenceForDate(DateTime dayStart, DateTime dayEnd)
        {
            // Planned absence uses the interval overlap test, so a multi-day absence appears on
            // each day it touches.
            return PlannedSchedule.Where(p => p.Group == ScheduleIntervalGroup.Absence && p.IsOverlapping(dayStart, dayEnd));
        }

        public IEnumerable<CorrectionPlannedHourlyScheduleIntervalModel> GetPlannedAttendanceForDate(DateTime dayStart, DateTime dayEnd)
        {
            // Break is included because supplement intervals are created in the Break group, so
            // they show together with attendance.
            return PlannedSchedule.Where(p => (p.Group == ScheduleIntervalGroup.Attendance || p.Group == ScheduleIntervalGroup.Break) && p.IsOverlapping(dayStart, dayEnd));
        }

        public IEnumerable<CorrectionPersonnelLedgerRegistrationViewModel> GetPersonnelLedgerRegistrationsForDate(DateTime dayStart, DateTime dayEnd)
        {
            return PersonnelLedgerRegistrations.Where(n => n.Date == dayStart);
        }

        /// <summary>
        /// Builds one sum per visible standard account group from the transactions whose
        /// TransactionTime falls on dayStart's date. A group with no transactions on that day still
        /// gets an entry built from an empty list.
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> GetAccountTransactionsForDate(DateTime dayStart)
        {
            var sums = new List<CorrectionAccountSumViewModel>();
            sums = StandardAccounts.Select(sa =>
                CorrectionAccountSumViewModel.Create(this, sa, _transactions
                    .Where(t => t.TransactionTime.Date == dayStart.Date && sa.IsTransactionInAccount(t)).ToList())).ToList();

            return sums;
        }

        /// <summary>
        /// Recomputed lazily on each enumeration over all loaded transactions, and honours the
        /// transfer filter through StandardAccounts.
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> AccountTotals
        {
            get
            {
                return StandardAccounts.Select(sa =>
                    CorrectionAccountSumViewModel.Create(this, sa, _transactions.Where(t => sa.IsTransactionInAccount(t))));
            }
        }

        public List<CorrectionSecondaryResourceMembershipViewModel> ResourceMemberships
        {
            get
            {
                return this._resourceMemberships;
            }
            set
            {
                this._resourceMemberships = value;
                this.RaisePropertyChangedEvent("ResourceMemberships");
            }
        }


        public List<CorrectionSecondaryResourceMembershipViewModel> AllResourceMemberships {
            get
            {
                return this._allResourceMemberships;
            }
            set
            {
                this._allResourceMemberships = value;
                this.RaisePropertyChangedEvent("AllResourceMemberships");
            }
        }


        /// <summary>
        /// Checks the candidate list, which stays null when the load found no cost-centre units.
        /// </summary>
        public bool HasResourceMemberships {
            get
            {
                return this._allResourceMemberships != null && this._allResourceMemberships.Count>0;
            }
        }


        /// <summary>
        /// Case-insensitive substring match on each candidate's ToString. A blank or whitespace
        /// filter returns the whole list, so a filter of "sal" keeps a candidate whose text
        /// contains "Sales".
        /// </summary>
        public List<CorrectionSecondaryResourceMembershipViewModel> FilteredResourceMemberships
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this._resourceMembershipSearchFilter))
                {
                    return AllResourceMemberships;
                }
                else
                {
                    return AllResourceMemberships.Where(o => o.ToString().ToLower().Contains(this._resourceMembershipSearchFilter.ToLower())).ToList();
                }
            }
        }


        /// <summary>
        /// FilteredResourceMemberships is derived from this value, so it is raised as well.
        /// </summary>
        public string ResourceMembershipSearchFilter
        {
            get
            {
                return this._resourceMembershipSearchFilter;
            }
            set
            {
                this._resourceMembershipSearchFilter = value;
                this.RaisePropertyChangedEvent("ResourceMembershipSearchFilter");
                this.RaisePropertyChangedEvent("FilteredResourceMemberships");
            }
        }

        
        public List<PersonnelLedgerViewModel> PersonnelLedgers
        {
            get
            {
                return this._personnelLedgers;
            }
            set
            {
                this._personnelLedgers = value;
                this.RaisePropertyChangedEvent("PersonnelLedgers");
            }
        }

        /// <summary>
        /// Looks up the exact DateTime key, which the index stores as a workday's date at midnight.
        /// A date with no entry yields a model over an empty array rather than null.
        /// </summary>
        public AdministrationViewModel GetAdministrationForDate(DateTime date)
        {
            KeyValuePair<int, WorkdayInterval>[] intervals;
            if (this._administrationIndex.TryGetValue(date, out intervals))
            {
                return new AdministrationViewModel(this, intervals, this._administrationLevels, false, true);
            }
            return new AdministrationViewModel(this, new KeyValuePair<int, WorkdayInterval>[0], this._administrationLevels, false, true);
        }

        /// <summary>
        /// True when an interval's time falls in the day and it is explicitly flagged invalid. An
        /// unspecified flag counts as valid.
        /// </summary>
        public bool HasInvalidWorkdayInterval(DateTime DayStart, DateTime DayEnd)
        {
            return this._workdayIntervals.Any(w => w.Value.Time >= DayStart && w.Value.Time < DayEnd && w.Value.IsInvalidSpecified && w.Value.IsInvalid);
        }

        private string _resourceMembershipSearchFilter;
        #endregion Getters

        #region Event Handlers
        private void OnSelectedEmployeeChanging(object sender, ViewStateChangingEventArgs<SelectedEmployeeChangedMessage> args)
        {
        }

        /// <summary>
        /// Acts only when the employee or the employment actually changes. It stops a pending
        /// debounce so no update for the old employment fires, moves the employment and calc queue
        /// subscriptions to the new employment, and then reloads.
        /// </summary>
        private void OnSelectedEmployeeChanged(object sender, ViewStateChangedEventArgs<SelectedEmployeeChangedMessage> args)
        {
            if (args.NewValue.EmployeeId != _employeeId || args.NewValue.EmploymentId != _employmentId)
            {
                if(this.refreshTimer.Enabled)
                {
                    this.refreshTimer.Stop();
                }

                if (BocifModel.Current.Notifications != null && this._employmentId != null)
                {
                    BocifModel.Current.Notifications.Unsubscribe("employment", this._employmentId.Value.ToString(), null);
                    BocifModel.Current.Notifications.Unsubscribe("calcqueue", this._employmentId.Value.ToString(), null);
                }

                var info = args.NewValue;

                _selectedResourceId = info.ResourceMembershipId;
                _employmentId = info.EmploymentId;
                _employeeId = info.EmployeeId;

                if (BocifModel.Current.Notifications != null && this._employmentId != null)
                {
                    BocifModel.Current.Notifications.Subscribe("employment", this._employmentId.Value.ToString(), null);
                    BocifModel.Current.Notifications.Subscribe("calcqueue", this._employmentId.Value.ToString(), null);
                }
                OnRefresh();
            }
        }

        /// <summary>
        /// Moves the highlight from the previously highlighted date to the new one by comparing
        /// date parts. While busy only the time is stored, and CreateDayModels applies it at the
        /// next rebuild.
        /// </summary>
        private void OnHighlightTime(object sender, ViewStateChangedEventArgs<HighlightedTime> args)
        {
            DateTime oldHighlightedDate = (_highlightedTime != null) ? _highlightedTime.Time : DateTime.MinValue;
            _highlightedTime = args.NewValue;
            if (!IsBusy)
            {
                for (int i = 0; i < _days.Count; i++)
                {
                    if (_days[i].DayStart.Date == oldHighlightedDate.Date)
                    {
                        _days[i].IsHighlighted = false;
                    }
                    if (_days[i].DayStart.Date == _highlightedTime.Time.Date)
                    {
                        _days[i].IsHighlighted = true;
                        this.HighlightedDay = i;
                    }
                }
            }
        }

        /// <summary>
        /// Vetoes salary period changes during an edit, so the reload that follows a change cannot
        /// discard unsaved edits.
        /// </summary>
        private void OnSalaryPeriodChanging(object sender, ViewStateChangingEventArgs<SalaryPeriodInterval> args)
        {
            if (IsEditing)
            {
                args.Cancel = true;
            }
        }

        /// <summary>
        /// Stores the new bounds and rebuilds the days before loading, so empty day models exist
        /// while the data arrives.
        /// </summary>
        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
            _periodStart = args.NewValue.Start;
            _periodEnd = args.NewValue.End;

            OnRefreshDays();
        }
        #endregion Event Handlers

        #region Refresh Data

        /// <summary>
        /// Builds one day model per calendar step from ViewPeriodStart up to, but not including,
        /// ViewPeriodEnd. A period from the 1st to the 31st at 00:00 gives 30 days. The do-while
        /// always adds at least one day, so with both bounds unset a single day at
        /// DateTime.MinValue is created.
        /// </summary>
        private void CreateDayModels()
        {
            List<OrganizationWorkDayModel> newDays = new List<OrganizationWorkDayModel>();

            // Resets the index to -1. Only a highlighted day sets it again, through the field, so
            // no second notification is raised here.
            HighlightedDay = -1;

            DateTime day = ViewPeriodStart;
            do
            {
                bool highlighted = _highlightedTime != null && _highlightedTime.Time.Date == day;
                if (highlighted)
                {
                    _highlightedDay = newDays.Count;
                }
                newDays.Add(new OrganizationWorkDayModel(this, day, highlighted));
            }
            while ((day = day.AddDays(1)) < ViewPeriodEnd);

            _days = newDays;
            // The pending highlight is consumed here, and later highlights go through
            // OnHighlightTime.
            _highlightedTime = null;
            this.Days = newDays;
        }

        
        /// <summary>
        /// Runs after a salary period change: rebuilds days, notifies both bounds, reloads ledgers
        /// when licensed, then loads data.
        /// </summary>
        private void OnRefreshDays()
        {
            this.CreateDayModels();

            this.RaisePropertyChangedEvent("ViewPeriodStart", "ViewPeriodEnd");


            if (LicenseViewModel.Current.HasPersonnelLedger)
            {
                this.OnRefreshPersonnelLedgers();
            }
            
            OnRefresh();
        }


        /// <summary>
        /// Manual refresh also reloads personnel ledgers when the licence allows, then loads data.
        /// </summary>
        private void OnRefreshCommand()
        {
            this._isRefreshByCommand = true;

            if (LicenseViewModel.Current.HasPersonnelLedger)
            {
                this.OnRefreshPersonnelLedgers();
            }
            OnRefresh();
        }

        /// <summary>
        /// Reloads everything for the current employment and period. An open edit is cancelled
        /// first, and the account expand state is saved before the group list is replaced.
        /// </summary>
        private void OnRefresh()
        {
            if (this.IsEditing)
            {
                this.OnCancelEdit();
            }

            this._accountExpandState.Save(this._standardAccounts);

            if (_periodStart != null && _periodEnd != null && _employmentId != null)
            {
                // Captured so that OnResourceModelsChanged can drop the result if another
                // employment was selected while loading.
                int queriedId = this._employmentId.Value;
                var identifier = _employmentId.ToString();
                var viewPeriod = new ViewPeriod(ViewPeriodStart, ViewPeriodEnd);


                // Every organisational unit in the tree that has a cost centre, flattened over
                // SubUnits. These units seed the candidate memberships.
                var organizationalUnits = BocifModel.Current.OrganizationalUnits
                    .GetAll(viewPeriod, "subsidiary|costcentre")
                    .Flatten(o => o.SubUnits)
                    .Where(o => o.Value.CostCentre != null)
                    .ToList();

                // Cleared before starting, so updates that arrive later can mark a new pending
                // refresh.
                this._isPendingRefresh = false;

                // With project reporting licensed, the include list adds activity, project and
                // activity progress data. The other branch fetches the same data without those
                // parts.
                if (LicenseViewModel.Current.HasProjectReporting)
                {
                    // DoAsyncWork pairs the fetch-and-build work with a completion that applies
                    // the models, and with an error handler that clears the view.
                    this.DoAsyncWork
                    (
                        () => CreateModelsForEmployment
                        (
                            BocifModel.Current.Employments.Get
                            (
                                identifier,
                                viewPeriod,
                                "contract" +
                                "|employee/costcentreregistration;getpreviousinside=true" +
                                "|employee/personnelledgerregistration;getpreviousinside=true" +
                                "|plannedschedule/scheduleintervaltype+plannedscheduledetails" +
                                "|resourcemembership/organizationalunit/costcentre" +
                                "|resourcemembership/schedulesubstitution" +
                                "|resourcemembership/plannedschedule/scheduleintervaltype+plannedscheduledetails" +
                                "|resourcemembership/workday/manualaccounttransaction/employee" +
                                "|resourcemembership/workday/scheduleinterval+workdaynote" +
                                "|resourcemembership/workday/workdayinterval/registration+resultinginterval+workdayintervaladministration" +
                                "|resourcemembership/workday/workdayinterval/accounttransaction/account/accountdomain" +
                                "|resourcemembership/workday/workdayinterval/accounttransaction/activity/project" +
                                "|resourcemembership/workday/workdayinterval/accounttransaction/activity/activityItem" +
                                "|resourcemembership/workday/activityprogress;getpreviousinside=true/activity/activityItem" +
                                "|resourcemembership/workday/activityprogress;getpreviousinside=true/activity/project"
                            ),
                            this,
                            viewPeriod,
                            organizationalUnits
                        ),

                        m => this.OnResourceModelsChanged(m, queriedId),
                        null,
                        e => this.ClearData()
                    );
                }
                else
                {
                    this.DoAsyncWork
                    (
                        () => CreateModelsForEmployment
                        (
                            BocifModel.Current.Employments.Get
                            (
                                identifier,
                                viewPeriod,
                                "contract" +
                                "|employee/costcentreregistration;getpreviousinside=true" +
                                "|employee/personnelledgerregistration;getpreviousinside=true" +
                                "|plannedschedule/scheduleintervaltype+plannedscheduledetails" +
                                "|resourcemembership/organizationalunit/costcentre" +
                                "|resourcemembership/schedulesubstitution" +
                                "|resourcemembership/plannedschedule/scheduleintervaltype+plannedscheduledetails" +
                                "|resourcemembership/workday/manualaccounttransaction/employee" +
                                "|resourcemembership/workday/scheduleinterval+workdaynote" +
                                "|resourcemembership/workday/workdayinterval/registration+resultinginterval+workdayintervaladministration" +
                                "|resourcemembership/workday/workdayinterval/accounttransaction/account/accountdomain" +
                                "|resourcemembership/workday/workdayinterval/accounttransaction"),
                            this,
                            viewPeriod,
                            organizationalUnits
                        ),

                        m => this.OnResourceModelsChanged(m, queriedId),
                        null,
                        e => this.ClearData()
                    );
                }

                // The reason selector is scoped to the employee and the view period before it
                // refreshes.
                _registrationReasons.EmployeeId = _employeeId;
                _registrationReasons.ViewPeriod = viewPeriod;
                _registrationReasons.Refresh();

                _schedules.Refresh();
                _costCentres.Refresh();
            }
            else
            {
                // Without a period or an employment there is nothing to load, so the view shows
                // empty data.
                ClearData();
            }
        }

        /// <summary>
        /// Replaces every list with an empty one and resets the details. It then rebuilds the
        /// placeholder pre-active registrations and the day models, so the view shows empty days,
        /// and returns to read-only. A failed load ends here too.
        /// </summary>
        private void ClearData()
        {
            Registrations = new List<LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel>();
            Notes = new List<CorrectionNoteModel>();
            CostCentreRegistrations = new List<CorrectionCostCentreRegistrationViewModel>();
            PersonnelLedgerRegistrations = new List<CorrectionPersonnelLedgerRegistrationViewModel>();
            ManualTransactions = new List<CorrectionManualTransactionModel>();
            ScheduleSubstitutions = new List<CorrectionScheduleSubstitutionViewModel>();
            ManualTransactionAccounts = new List<AccountSelectorModelItem>();
            PlannedSchedule = new List<CorrectionPlannedHourlyScheduleIntervalModel>();
            _plannedIntervals = new List<CorrectionPlannedIntervalModel>();
            _inquiryIntervals = new List<InquiryCorrectionPlannedIntervalViewModel>();
            ResourceMemberships = new List<CorrectionSecondaryResourceMembershipViewModel>();
            AllResourceMemberships = new List<CorrectionSecondaryResourceMembershipViewModel>();
            _resultingIntervals = new List<CorrectionResultingIntervalModel>();
            _transactions = new List<CorrectionAccountTransactionViewModel>();
            _accounts = new List<CorrectionAccountModel>();
            _standardAccounts = new List<CorrectionStandardAccountGroupModel>();
            _workdayIntervals = new List<KeyValuePair<int, WorkdayInterval>>();
            _administrationIndex = new Dictionary<DateTime, KeyValuePair<int, WorkdayInterval>[]>();
            _administrationLevels = new AdministrationLevels();
            _alerts = new List<CorrectionAlertModel>();
            this.Timebanks = new List<CorrectionTimeBankAccountViewModel>();
            Details = null;
            _attendanceSchedulePeriods = null;

            _preActiveCostCentreRegistration = null;

            _preActivePersonnelLedgerRegistration = null;

            // Null lists always produce the IsEmpty placeholders.
            CreatePreActiveRegistrations(null, null);
            CreateDayModels();

            this.RaisePropertyChangedEvent("Administration", "Accounts", "StandardAccounts", "AccountTotals", "Details", "PreActiveCostCentre", "PreActivePersonnelLedger");

            IsReadOnly = true;
        }

        /// <summary>
        /// Builds an unsaved, non-primary membership for a unit that starts at the given time. Its
        /// end comes from a period built with DateTime.MaxValue and is marked not specified.
        /// </summary>
        private static ResourceMembership CreateResourceMembership(OrganizationalUnit organizationalUnit, DateTime start)
        {
            var period = new ViewPeriod(DateTime.Today, DateTime.MaxValue);

            period.Start = start;
            return new ResourceMembership
            {
                OrganizationalUnit = organizationalUnit,
                Created = period.Start,
                CreatedSpecified = true,
                Deleted = period.End,
                DeletedSpecified = false,
                IsPrimarySpecified = true,
                IsPrimary = false,
                IsAttestationDelegatedSpecified = true,
                IsAttestationDelegated = true,
                IsPayrollDelegatedSpecified = true,
                IsPayrollDelegated = false
            };
        }

        /// <summary>
        /// Static builder run as DoAsyncWork's work. It writes only into a new CorrectionModels and
        /// uses parent as the owner of the models it creates. It returns null when the employment
        /// or its memberships are missing, which OnResourceModelsChanged ignores.
        /// </summary>
        private static CorrectionModels CreateModelsForEmployment(Employment employment, OrganizationCorrectionViewModel parent, ViewPeriod period, List<KeyValuePair<TreePosition, LanvoTo.WebTime.Bocif.OrganizationalUnit>> organizationalUnits)
        {
            if (LicenseViewModel.Current.HasProjectReporting)
            {
                // With project reporting licensed, the raw employment is broadcast before any
                // models are built.
                ViewState.RaiseOnChanged(parent, new OrganizationCorrectionViewUpdateMessage(employment, period));
            }


            if (employment != null && employment.ResourceMemberships != null)
            {
                int employmentId = employment.Id.ToInternalInt().Value;
                int employeeId = employment.Employee.Id.ToInternalInt().Value;

                // First membership flagged IsPrimary. When there is none, attendance, supplement
                // and details are left unset.
                ResourceMembership primaryResource = employment.ResourceMemberships.FirstOrDefault(r => r.IsPrimary);

                var models = new CorrectionModels();

                using (Logger.WriteTime("Create TimeCorrection Models"))
                {
                    models.PrimaryResourceMembershipId = primaryResource == null ? (int?)null : primaryResource.Id.ToInternalInt();

                    // Workdays of all memberships, flattened. Registrations, notes, manual
                    // transactions and the interval lists start from here.
                    var resources = employment.ResourceMemberships
                        .SelectMany(r => r.Workdays);

                    models.Registrations = resources
                        .SelectMany(w =>
                            w.WorkdayIntervals
                                .SelectMany(wi => wi.Registrations))
                        .Select(r => new LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel(parent, parent, r))
                        .ToList();

                    models.Notes = resources
                        .SelectMany(w => w.Notes)
                        .Select(n => new CorrectionNoteModel(parent, n))
                        .ToList();

                    // On-call memberships are left out of the selectable memberships.
                    models.ResourceMemberships = employment.ResourceMemberships
                       .Where(o => !o.IsOnCallEnabled)
                       .Select(r => new CorrectionSecondaryResourceMembershipViewModel(parent, r))
                       .ToList();
                    // Candidates start as one new membership per cost-centre unit, each dated from
                    // the employment's creation.
                    if (organizationalUnits.Count > 0)
                    {
                        models.AllResourceMemberships = organizationalUnits
                            .Select(r => new CorrectionSecondaryResourceMembershipViewModel(parent, CreateResourceMembership(r.Value, employment.Created)))
                            .ToList();
                        // drop the ones the employment already has a resource membership for
                        foreach (CorrectionSecondaryResourceMembershipViewModel resource in models.ResourceMemberships) {
                            // IsSimilar decides the match. A matched candidate is removed, so only
                            // units the employment has not joined yet remain.
                            CorrectionSecondaryResourceMembershipViewModel matchingResource = models.AllResourceMemberships.Find(w => w.IsSimilar(resource));
                            if (matchingResource != null)
                            {
                                matchingResource.ResourceMembershipId = resource.ResourceMembershipId;
                                models.AllResourceMemberships.Remove(matchingResource);
                            }
                        }
                    }
                    

                    if (employment.Employee != null)
                    {
                        // EmptyIfNull turns a missing list into an empty one. Every cost-centre
                        // registration model receives the employment's memberships to choose from.
                        models.CostCentreRegistrations = employment.Employee.CostCentreRegistrations
                            .EmptyIfNull()
                            .Select(r => new CorrectionCostCentreRegistrationViewModel(parent, parent, models.ResourceMemberships, false, r))
                            .ToList();

                        models.PersonnelLedgerRegistrations = employment.Employee.PersonnelLedgerRegistrations
                            .EmptyIfNull()
                            .Select(r => new CorrectionPersonnelLedgerRegistrationViewModel(parent, parent, false, r))
                            .ToList();
                    }

                    models.ManualTransactions = resources
                        .SelectMany(w => w.ManualTransactions)
                        .Select(a => new CorrectionManualTransactionModel(parent, a))
                        .ToList();

                    models.ManualTransactionAccounts = _manualTransactionAccountsCache;

                    models.ScheduleSubsitutions = employment.ResourceMemberships
                        .Where(r => r.PlannedSchedule != null && r.PlannedSchedule.Substitutions != null)
                        .SelectMany(r => r.PlannedSchedule.Substitutions)
                        .SelectMany(s => CorrectionScheduleSubstitutionViewModel.Create(parent, s))
                        .ToList();

                    models.PlannedScheduleIntervals = new List<CorrectionPlannedHourlyScheduleIntervalModel>();

                    // Absence comes from the employment-level planned schedule, and only when its
                    // item is hourly. Otherwise an absence selector over null types is still
                    // created.
                    if (employment.PlannedSchedule != null
                        && employment.PlannedSchedule != null
                        && employment.PlannedSchedule.Absence != null
                        && employment.PlannedSchedule.Absence.Item is HourlySchedule)
                    {
                        models.AbsenceIntervalTypes = new ScheduleIntervalTypeSelectorModel(parent, ((HourlySchedule)employment.PlannedSchedule.Absence.Item).IntervalTypes, ScheduleIntervalGroup.Absence);
                        models.PlannedScheduleIntervals.AddRange(
                            ((HourlySchedule)employment.PlannedSchedule.Absence.Item).Intervals
                                .Select(i => CorrectionPlannedHourlyScheduleIntervalModel.Create(parent, i, models.AbsenceIntervalTypes)));
                    }
                    else
                    {
                        models.AbsenceIntervalTypes = new ScheduleIntervalTypeSelectorModel(parent, null, ScheduleIntervalGroup.Absence);
                    }

                    // Attendance is built from the primary membership's history split into
                    // schedule periods. The same collection later clamps painted attendance
                    // intervals.
                    if (primaryResource != null && primaryResource.History != null)
                    {
                        PlannedSchedule attendanceSchedule = null;
                        if (primaryResource.PlannedSchedule != null && primaryResource.PlannedSchedule.Attendance != null)
                        {
                            attendanceSchedule = primaryResource.PlannedSchedule.Attendance.Item;
                        }

                        models.AttendanceSchedulePeriods = new AttendanceSchedulePeriodCollection(period, primaryResource.History, attendanceSchedule);
                        models.AttendanceIntervalTypes = new ScheduleIntervalTypeSelectorModel(parent, models.AttendanceSchedulePeriods.GetAttendanceIntervalTypes(), ScheduleIntervalGroup.Attendance);

                        models.PlannedScheduleIntervals.AddRange(
                            models.AttendanceSchedulePeriods.GetIntervals()
                                .Select(i => CorrectionPlannedHourlyScheduleIntervalModel.Create(parent, i, models.AttendanceIntervalTypes)));
                    }

                    // Supplement intervals come from the primary membership's hourly supplement
                    // schedule and are grouped as Break.
                    if (primaryResource != null && primaryResource.PlannedSchedule != null && primaryResource.PlannedSchedule.AttendanceSupplement != null && primaryResource.PlannedSchedule.AttendanceSupplement.Item is HourlySchedule)
                    {
                        models.SupplementIntervalTypes = new ScheduleIntervalTypeSelectorModel(parent, ((HourlySchedule)primaryResource.PlannedSchedule.AttendanceSupplement.Item).IntervalTypes, ScheduleIntervalGroup.Break);
                        models.PlannedScheduleIntervals.AddRange(
                            ((HourlySchedule)primaryResource.PlannedSchedule.AttendanceSupplement.Item).Intervals
                                .Select(i => CorrectionPlannedHourlyScheduleIntervalModel.Create(parent, i, models.SupplementIntervalTypes)));
                    }

                    // Schedule intervals are split on the Inquiry type: the rest become planned
                    // intervals, and inquiries become their own models bound to the employee and
                    // employment ids.
                    models.PlannedIntervals = resources
                        .SelectMany(w => w.Schedule)
                        .Where(o => o.StandardType != ScheduleStandardIntervalType.Inquiry)
                        .Select(i => new CorrectionPlannedIntervalModel(i))
                        .ToList();

                    models.InquiryIntervals = resources
                        .SelectMany(w => w.Schedule)
                        .Where(o => o.StandardType == ScheduleStandardIntervalType.Inquiry)
                        .Select(i => new InquiryCorrectionPlannedIntervalViewModel(null, i, employeeId, employmentId))
                        .ToList();

                    // Each resulting interval is built with the contract's
                    // SickFirstDayIntervalSubType.
                    models.ResultingIntervals = resources
                        .SelectMany(w => w.WorkdayIntervals
                            .SelectMany(wi => wi.ResultingIntervals))
                        .Select(i => new CorrectionResultingIntervalModel(i, employment.Contract.SickFirstDayIntervalSubType))
                        .ToList();

                    // Accounts are derived from the transactions, and standard groups from those
                    // accounts, leaving out the Project type.
                    models.Transactions = CorrectionAccountTransactionViewModel.FromEmployment(employment, parent, false).ToList();
                    models.Accounts = CorrectionAccountModel.FromTransactions(models.Transactions, parent).ToList();


                    if (primaryResource != null)
                    {
                        models.Details = new OrganizationCorrectionPeriodDetails(parent, employment, primaryResource, period);
                    }

                    models.StandardAccounts = CorrectionStandardAccountGroupModel.Group(parent, models.Accounts.Where(a => a.StandardType != StandardAccountType.Project), false).ToList();
                    models.AdministrationLevels = AdministrationLevels.FromWorkdayAdministration(parent
                        , resources.SelectMany(w => w.WorkdayIntervals.Select(wi => wi.Administration)));
                    // Groups the workdays of all memberships by date. Within each workday,
                    // intervals are deduplicated with WorkdayIntervalComparer before being paired
                    // with the membership id, and memberships with a workday on the same date
                    // share one array.
                    models.AdministrationIndex = employment.ResourceMemberships
                        .SelectMany(r => r.Workdays.Select(wd => new { Workday = wd, ResourceId = r.Id.ToInternalInt().Value }))
                        .ToLookup(w => w.Workday.Date.Date)
                        .ToDictionary(w => w.Key, w => w.SelectMany(wd => wd.Workday.WorkdayIntervals.Distinct(WorkdayIntervalComparer.Instance).Select(wi => KeyValuePair.New(wd.ResourceId, wi))).ToArray());

                    // Flat list of every workday interval with its membership id, without
                    // deduplication.
                    models.WorkdayIntervals = employment.ResourceMemberships
                        .SelectMany(r => r.Workdays.SelectMany(w => w.WorkdayIntervals.Select(wi => KeyValuePair.New(r.Id.ToInternalInt().Value, wi)))).ToList();

                    models.Alerts = CorrectionAlertModel.FromEmployment(employment, parent).ToList();

                    // An unspecified flag counts as disabled.
                    models.IsCostCentreEnabled = employment.IsCostCentreEnabledSpecified ? employment.IsCostCentreEnabled : false;

                    // Flags adjacency on the very objects that become _resultingIntervals.
                    FlagAdjacentIntervals(models.ResultingIntervals);
                }

                return models;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Applies a finished load. A null result, or one for an employment other than the current
        /// one, is dropped and the current data stays.
        /// </summary>
        private void OnResourceModelsChanged(CorrectionModels models, int queriedId)
        {
            if (models != null && this._employmentId == queriedId)
            {
                var viewPeriod = new ViewPeriod(ViewPeriodStart, ViewPeriodEnd);

                // A queued calculation shows the employee as busy in the view.
                var calcQueues = BocifModel.Current.CalcQueue.GetAll(viewPeriod, null, new Dictionary<string, string> { { "employmentid", this._employmentId.Value.ToString() } });

                this.IsEmployeeBusy = calcQueues != null && calcQueues.Any();

                _primaryResourceId = models.PrimaryResourceMembershipId;
                // Change Model
                SetPropertyValue(RegistrationsProperty, models.Registrations, false);
                SetPropertyValue(NotesProperty, models.Notes, false);
                SetPropertyValue(CostCentreRegistrationsProperty, models.CostCentreRegistrations, true);
                SetPropertyValue(PersonnelLedgerRegistrationsProperty, models.PersonnelLedgerRegistrations, false);
                SetPropertyValue(ManualTransactionsProperty, models.ManualTransactions, false);
                SetPropertyValue(ScheduleSubstitutionsProperty, models.ScheduleSubsitutions, false);
                SetPropertyValue(PlannedScheduleProperty, models.PlannedScheduleIntervals, false);

                this.ResourceMemberships = models.ResourceMemberships;
                this.AllResourceMemberships = models.AllResourceMemberships;
                this.AbsenceIntervalTypes = models.AbsenceIntervalTypes;
                this.AttendanceIntervalTypes = models.AttendanceIntervalTypes;
                this.SupplementIntervalTypes = models.SupplementIntervalTypes;
                _attendanceSchedulePeriods = models.AttendanceSchedulePeriods;

                _plannedIntervals = models.PlannedIntervals;
                _inquiryIntervals = models.InquiryIntervals;
                _resultingIntervals = models.ResultingIntervals;
                _transactions = models.Transactions;
                _accounts = models.Accounts;
                this.ManualTransactionAccounts = models.ManualTransactionAccounts;
                _standardAccounts = models.StandardAccounts;
                _administrationLevels = models.AdministrationLevels;
                _administrationIndex = models.AdministrationIndex;
                _workdayIntervals = models.WorkdayIntervals;
                _alerts = models.Alerts;
                Details = models.Details;
                // Must be set before CreatePreActiveRegistrations below, which reads it.
                _isCostCentreEnabled = models.IsCostCentreEnabled;

                // Restores the expand state that OnRefresh saved onto the new groups.
                this._accountExpandState.ApplyExpandState(this._standardAccounts);

                // Uses the just-set property values, so the pre-active picks come from the new
                // data.
                CreatePreActiveRegistrations(this.CostCentreRegistrations, this.PersonnelLedgerRegistrations);

                // Days are rebuilt last so that their getters read the new fields.
                CreateDayModels();
                this.RaisePropertyChangedEvent("Administration", "Accounts", "StandardAccounts", "ProjectAccounts", "AccountTotals", "HighlightedDay", "Details", "PreActiveCostCentre", "PreActivePersonnelLedger");

                LoadTimeBanks();

                // The loaded data becomes editable.
                IsReadOnly = false;
            }
        }

        /// <summary>
        /// For each kind, picks the first registration that starts before ViewPeriodStart and is
        /// either open-ended (EndDate is MinValue) or ends after that start, so it is still in
        /// force when the period begins. Without one, a default dated now with IsEmpty set stands
        /// in. Cost-centre registrations are considered only when cost centres are enabled.
        /// </summary>
        private void CreatePreActiveRegistrations(List<CorrectionCostCentreRegistrationViewModel> csRegistrations, List<CorrectionPersonnelLedgerRegistrationViewModel> plRegistrations)
        {
            if (this._isCostCentreEnabled && csRegistrations != null && csRegistrations.Any(o => o.Date < this.ViewPeriodStart && (o.EndDate == DateTime.MinValue || o.EndDate > this.ViewPeriodStart)))
            {
                this._preActiveCostCentreRegistration = csRegistrations.First(o => o.Date < this.ViewPeriodStart && (o.EndDate == DateTime.MinValue || o.EndDate > this.ViewPeriodStart));
                this._preActiveCostCentreRegistration.UseLocal = true;
                this._preActiveCostCentreRegistration.EmpId = this._employeeId;
            }
            else
            {
                this._preActiveCostCentreRegistration = CorrectionCostCentreRegistrationViewModel.CreateDefault(this, this, DateTime.Now);
                this._preActiveCostCentreRegistration.IsEmpty = true;
            }
            if (plRegistrations != null && plRegistrations.Any(o => o.Date < this.ViewPeriodStart && (o.EndDate == DateTime.MinValue || o.EndDate > this.ViewPeriodStart)))
            {
                this._preActivePersonnelLedgerRegistration = plRegistrations.First(o => o.Date < this.ViewPeriodStart && (o.EndDate == DateTime.MinValue || o.EndDate > this.ViewPeriodStart));
                this._preActivePersonnelLedgerRegistration.UseLocal = true;
            }
            else
            {
                this._preActivePersonnelLedgerRegistration = CorrectionPersonnelLedgerRegistrationViewModel.CreateDefault(this, this, DateTime.Now);
                this._preActivePersonnelLedgerRegistration.IsEmpty = true;
            }
        }

        /// <summary>
        /// Fetches the primary membership's account balances up to now in the background. When time
        /// banks are hidden or there is no primary membership, the list is emptied.
        /// </summary>
        private void LoadTimeBanks()
        {
            if (this.ShowTimeBanks && _primaryResourceId != null)
            {
                this.DoAsyncWork(() => BocifModel.Current.ResourceMemberships.Get(_primaryResourceId.ToString(), ViewPeriod.UntilNow, "accountbalance/account"),
                    (r) => { this.Timebanks = CorrectionTimeBankAccountViewModel.FromResource(r, this).ToList(); });
            }
            else
            {
                this.Timebanks = new List<CorrectionTimeBankAccountViewModel>();
            }
        }

        /// <summary>
        /// While this is false, new registrations get RegistrationType.Unspecified instead of a
        /// guessed type.
        /// </summary>
        private readonly static bool _guessRegistrationType = false;

        /// <summary>
        /// Sorts the non-supplemental intervals by start. Where one ends exactly where the next
        /// starts, it clears the end flag of the first and the start flag of the second, so
        /// 08:00-10:00 and 10:00-12:00 read as one span. A one-minute gap or an overlap leaves both
        /// flags as they are.
        /// </summary>
        private static void FlagAdjacentIntervals(List<CorrectionResultingIntervalModel> resultingIntervals)
        {
            List<CorrectionResultingIntervalModel> resultingIntervalsList = resultingIntervals.Where(r => OrganizationCorrectionViewModel.IsSupplementalIntervalScheduleType(r.Type) != true).ToList();
            if (resultingIntervalsList.Count > 0)
            {
                resultingIntervalsList.Sort((a, b) =>
                {
                    return a.Start.CompareTo(b.Start);
                });

                CorrectionResultingIntervalModel last = resultingIntervalsList[0];
                for (int i = 1; i < resultingIntervalsList.Count(); i++)
                {
                    CorrectionResultingIntervalModel current = resultingIntervalsList[i];
                    if (last.End == current.Start)
                    {
                        last.IsEnd = false;
                        current.IsStart = false;
                    }
                    last = current;
                }
            }
        }

        /// <summary>
        /// Null redraws every day. Otherwise it redraws only the day whose range holds the time,
        /// start inclusive and end exclusive. Nothing happens before day models exist.
        /// </summary>
        public void InvalidateEvents(DateTime? date)
        {
            if (_days != null)
            {
                if (date == null)
                {
                    // Invalidate all days
                    _days.ForEach(d => d.InvalidateEvents());
                }
                else
                {
                    // Invalidate a date
                    foreach (OrganizationWorkDayModel model in
                        _days.Where(d => d.DayStart <= date && d.DayEnd > date))
                    {
                        model.InvalidateEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Redraws each day that strictly overlaps the range. It relies on _days having been built.
        /// </summary>
        public void InvalidateEvents(DateTime start, DateTime end)
        {
            // Invalidate a date
            foreach (OrganizationWorkDayModel model in
                _days.Where(d => end > d.DayStart && start < d.DayEnd))
            {
                model.InvalidateEvents();
            }
        }

        /// <summary>
        /// Same selection as InvalidateEvents(DateTime?), but it refreshes only the planned
        /// intervals of each day.
        /// </summary>
        public void InvalidatePlannedSchedule(DateTime? date)
        {
            if (_days != null)
            {
                if (date == null)
                {
                    // Invalidate all days
                    _days.ForEach(d => d.InvalidatePlannedIntervals());
                }
                else
                {
                    // Invalidate a date
                    foreach (OrganizationWorkDayModel model in
                        _days.Where(d => d.DayStart <= date && d.DayEnd > date))
                    {
                        model.InvalidatePlannedIntervals();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes planned intervals on every day that strictly overlaps the range.
        /// </summary>
        public void InvalidatePlannedSchedule(DateTime start, DateTime end)
        {
            // Invalidate a date
            foreach (OrganizationWorkDayModel model in
                _days.Where(d => end > d.DayStart && start < d.DayEnd))
            {
                model.InvalidatePlannedIntervals();
            }
        }

        /// <summary>
        /// Marks personnel ledger changes for the broadcast in OnEndSave.
        /// </summary>
        private void InvalidatePersonnelLedgerRegistrations()
        {
            this._isPersonnelLedgerRegistrationUpdated = true;
        }

        private void ResetPersonnelLedgerRegistrationUpdates()
        {
            this._isPersonnelLedgerRegistrationUpdated = false;
        }
        #endregion Refresh data

        #region Save Data

        /// <summary>
        /// Creates server memberships for cost-centre registrations that point at a new candidate
        /// (id 0), one per unit name, spanning the employment's Created and Deleted. It then
        /// re-reads the employment with its memberships, copies the new ids back by matching unit
        /// name, and continues with the regular save.
        /// </summary>
        protected void BeginCreateResource()
        {
            var viewPeriod = new ViewPeriod(this.ViewPeriodStart, this.ViewPeriodEnd);

            var newRegistrations = this.CostCentreRegistrations
                .Where(r => r.ResourceMembership != null && r.ResourceMembership.ResourceMembershipId.Equals(0))
                .GroupBy(g => g.ResourceMembership.OrganizationalUnitName)
                .Select(r => r.FirstOrDefault().ResourceMembership)
                .ToArray();

            if (newRegistrations.Any())
            {
                var employment = BocifModel.Current.Employments.Get(_employmentId.ToString(), ViewPeriod.Now);

                foreach (var resource in newRegistrations)
                {
                    resource.GetResourceMembership.Employment = new Employment { Id = this._employmentId.ToIdentifierArray() };
                    resource.GetResourceMembership.Created = employment.Created;
                    resource.GetResourceMembership.CreatedSpecified = true;
                    resource.GetResourceMembership.Deleted = employment.Deleted;
                    resource.GetResourceMembership.DeletedSpecified = true;

                    // Each new membership is written with the default organisation identifier and
                    // the current view period.
                    BocifModel.Current.GetResourceMembershipService().UpdateResourceMembership(OrganizationIdentifier.Default, resource.GetResourceMembership, ViewPeriod.Now);
                }
            }

            var updatedEmployment = BocifModel.Current.Employments.Get(this._employmentId.ToString(), viewPeriod, "resourcemembership/organizationalunit");

            foreach (var resource in newRegistrations)
            {
                var updatedResource = updatedEmployment
                                    .ResourceMemberships
                                    .Where(r => r.OrganizationalUnit.Name == resource.OrganizationalUnitName)
                                    .FirstOrDefault();

                // Matches by unit name. The id lands on the membership view model shared by the
                // grouped registrations.
                resource.ResourceMembershipId = updatedResource.Id.ToInternalInt().Value;
            }

            this.BeginSaveResources();
        }

        /// <summary>
        /// Memberships must exist on the server before registrations that refer to them are saved,
        /// so new ones are created first when any non-dummy registration needs one.
        /// </summary>
        protected override void OnBeginSave()
        {
            if (this.CostCentreRegistrations.Any(r => !r.IsDummy && r.ResourceMembership != null && r.ResourceMembership.ResourceMembershipId.Equals(0)))
            {
                BeginCreateResource();
            }
            else
            {
                BeginSaveResources();
            }
        }

        /// <summary>
        /// Marks the view busy after saving. Busy clears when a calc queue delete or error event
        /// arrives, or when a TimeCorrectionUpdate is handled.
        /// </summary>
        protected override void OnEndSave()
        {
            base.OnEndSave();
            this.SetIsBusy(true);

            if (_isPersonnelLedgerRegistrationUpdated)
            {
                ViewState.RaiseOnChanged(this, new PersonnelLedgerRegistrationUpdatedMessage("PersonnelLedgerRegistration Updated"));
                ResetPersonnelLedgerRegistrationUpdates();
            }
        }

        protected void OnSaveError(Exception ex)
        {
            base.OnSaveError();
        }

        /// <summary>
        /// Cancelling redraws every day, leaves paint mode and forgets personnel ledger changes.
        /// </summary>
        protected override void OnCancelEdit()
        {
            base.OnCancelEdit();

            _days.ForEach(d => d.InvalidateEvents());
            CancelPaint();
            ResetPersonnelLedgerRegistrationUpdates();
        }

        /// <summary>
        /// Swaps every editable list for clones, so edits change copies rather than the loaded
        /// objects.
        /// </summary>
        protected override void OnBeginEdit()
        {
            base.OnBeginEdit();

            this.Registrations = this.Registrations.Select(r => r.Clone()).ToList();
            this.Notes = this.Notes.Select(n => n.Clone()).ToList();
            this.CostCentreRegistrations = this.CostCentreRegistrations.Select(c => c.Clone()).ToList();
            this.PersonnelLedgerRegistrations = this.PersonnelLedgerRegistrations.Select(c => c.Clone()).ToList();
            this.ManualTransactions = this.ManualTransactions.Select(m => m.Clone()).ToList();
            // Substitutions come in start/other pairs. Only the starts are cloned, and each Clone
            // yields the pair again.
            this.ScheduleSubstitutions = this.ScheduleSubstitutions.Where(s => s.IsStart).SelectMany(s => s.Clone()).ToList();
            // Clone returns object here, so OfType restores the interval model type.
            this.PlannedSchedule = this.PlannedSchedule.Select(p => (object)p.Clone()).OfType<CorrectionPlannedHourlyScheduleIntervalModel>().ToList();

            // Every day redraws so that it shows the cloned items.
            this.InvalidateEvents(null);
            this.ResetPersonnelLedgerRegistrationUpdates();
        }
        #endregion

        #region Edit Data

        /// <summary>
        /// Covers the clicked date from 00:00 to the next midnight.
        /// </summary>
        private void OnCreateWholeDayPlannedAbsence(DateTime dateTime)
        {
            OnCreatePlannedScheduleInterval(dateTime.Date, dateTime.Date.AddDays(1), this.AbsenceIntervalTypes, this.ClampToEmployment);
        }

        /// <summary>
        /// Starts at the rounded clicked time and runs to DateTime.MaxValue.
        /// </summary>
        private void OnCreatePlannedAbsenceUntilNotice(DateTime dateTime)
        {
            OnCreatePlannedScheduleInterval(this.RoundDateTime(dateTime), DateTime.MaxValue, this.AbsenceIntervalTypes, this.ClampToEmployment);
        }

        private void OnTimeSelectionFinished(TimePainterRange range)
        {
            // A zero-length selection creates nothing but still leaves paint mode below.
            if (range.Length > TimeSpan.Zero)
            {
                switch (this._paintMode)
                {
                    case PaintMode.Attendance:
                        // Attendance goes through the schedule periods' clamp, and each interval
                        // it yields becomes a model.
                        OnCreatePlannedScheduleInterval(range.Earliest, range.Latest, this.AttendanceIntervalTypes, this._attendanceSchedulePeriods.ClampToHourlySchedule);
                        break;
                    case PaintMode.Absence:
                        OnCreatePlannedScheduleInterval(range.Earliest, range.Latest, this.AbsenceIntervalTypes, this.ClampToEmployment);
                        break;
                    case PaintMode.Supplement:
                        OnCreatePlannedScheduleInterval(range.Earliest, range.Latest, this.SupplementIntervalTypes, this.ClampToEmployment);
                        break;
                    case PaintMode.Substitution:
                        OnCreateScheduleSubstitution(range.Earliest, range.Latest);
                        break;
                }
            }

            CancelPaint();
        }

        /// <summary>
        /// Passes the interval through unchanged as a single item. It serves as the filter for
        /// absence and supplement.
        /// </summary>
        private IEnumerable<HourlyScheduleInterval> ClampToEmployment(HourlyScheduleInterval interval)
        {
            yield return interval;
        }

        /// <summary>
        /// Creates planned intervals of the selector's current type, or of its first type when none
        /// is chosen. Nothing happens without a selector or a type. Each interval the filter yields
        /// is added, its days are redrawn, and it is selected later.
        /// </summary>
        private void OnCreatePlannedScheduleInterval(DateTime start, DateTime end, ScheduleIntervalTypeSelectorModel selector, Func<HourlyScheduleInterval, IEnumerable<HourlyScheduleInterval>> filter)
        {
            if (selector == null) return;

            // either use Current or the first of Types
            var type = (selector.Current != null) ? selector.Current : selector.Types.FirstOrDefault();
            if (type != null)
            {
                var temp = new HourlyScheduleInterval
                {
                    Start = start,
                    End = end,
                    Item = type.GetIntervalType()
                };

                foreach (HourlyScheduleInterval realInterval in filter.Invoke(temp))
                {
                    var interval = CorrectionPlannedHourlyScheduleIntervalModel.Create(this, realInterval, selector);
                    this.PlannedSchedule.Add(interval);
                    InvalidatePlannedSchedule(interval.Start, interval.End);
                    // SelectDefault is queued at ApplicationIdle, so it runs after the UI has
                    // processed the new interval.
                    ModelDispatcher.Invoke(new Action(() => interval.SelectDefault()), DispatcherPriority.ApplicationIdle);
                }
            }
        }

        /// <summary>
        /// Creates a manual registration for the current employee at the rounded time, adds it,
        /// redraws its day and selects it for editing.
        /// </summary>
        private void OnCreateRegistration(DateTime dateTime)
        {
            var registration = new LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel(this, this,
                new Registration
                {
                    Employee = new Employee { Id = this._employeeId.ToIdentifierArray() },
                    Source = new RegistrationSource { Type = RegistrationSourceType.Manual },
                    TimeSpecified = true,
                    Time = RoundDateTime(dateTime),
                    TypeSpecified = true,
                    Type = _guessRegistrationType
                        ? GuesstimateRegistrationTypeAt(dateTime)
                        : RegistrationType.Unspecified
                });
            Registrations.Add(registration);
            InvalidateEvents(dateTime);
            registration.IsSelected = true;
        }

        /// <summary>
        /// Looks for the nearest start or end of an Absence planned interval within four hours. A
        /// start means Entry and an end means Exit. For an absence from 12:00 to 13:00, a click at
        /// 12:50 is 50 minutes from the start and 10 minutes from the end, so it gives Exit. With
        /// no boundary in reach it gives Unspecified.
        /// </summary>
        private RegistrationType GuesstimateRegistrationTypeAt(DateTime dateTime)
        {
            var kind =
                (from p in _plannedIntervals
                 where p.Type == ScheduleStandardIntervalType.Absence
                 from e in new[]
                            {
                                new
                                {
                                    Distance = TimeSpan.FromTicks(Math.Abs((p.Start - dateTime).Ticks)),
                                    Type = (RegistrationType?)RegistrationType.Entry
                                },
                                new
                                {
                                    Distance = TimeSpan.FromTicks(Math.Abs((p.End - dateTime).Ticks)),
                                    Type = (RegistrationType?)RegistrationType.Exit
                                }
                            }
                 where e.Distance.TotalHours < 4
                 orderby e.Distance
                 select e.Type).FirstOrDefault();
            return kind ?? RegistrationType.Unspecified;
        }

        private void OnDeleteRegistration(LanvoTo.WebTime.ViewModels.CorrectionRegistrationModel registration)
        {
            if (registration.IsFromTerminal)
            {
                // can't remove these, but must be able to show them as deleted instead
                registration.IsDeleted = true;
            }
            else
            {
                Registrations.Remove(registration);
            }
            // The day of the registration is redrawn in both cases.
            InvalidateEvents(registration.DateTime);
        }

        /// <summary>
        /// A new note starts with empty text at the rounded time and is selected for editing.
        /// </summary>
        private void OnCreateNote(DateTime dateTime)
        {
            var note = new CorrectionNoteModel(this, new WorkdayNote
            {
                Text = string.Empty,
                Time = RoundDateTime(dateTime),
                TimeSpecified = true
            });
            this.Notes.Add(note);
            InvalidateEvents(note.DateTime);
            note.IsSelected = true;
        }

        private void OnDeleteNote(CorrectionNoteModel note)
        {
            Notes.Remove(note);
            InvalidateEvents(note.DateTime);
        }

        /// <summary>
        /// Creates a default cost-centre registration at the rounded time and selects it.
        /// </summary>
        private void OnCreateCostCentreRegistration(DateTime dateTime)
        {
            var note = CorrectionCostCentreRegistrationViewModel.CreateDefault(this, this, RoundDateTime(dateTime));
            this.CostCentreRegistrations.Add(note);
            InvalidateEvents(note.DateTime);
            note.IsSelected = true;
        }

        private void OnDeleteCostCentreRegistration(CorrectionCostCentreRegistrationViewModel costCentreRegistration)
        {
            this.CostCentreRegistrations.Remove(costCentreRegistration);
            InvalidateEvents(costCentreRegistration.DateTime);
        }

        /// <summary>
        /// Assigns the chosen membership to the first selected registration only. A parameter that
        /// is not a membership view model becomes null through the as cast.
        /// </summary>
        private void OnSelectCostCentreRegistration(object costCentreSelection)
        {
            foreach (CorrectionCostCentreRegistrationViewModel registration in CostCentreRegistrations)
            {
                if (registration.IsSelected) {
                    registration.ResourceMembership = (costCentreSelection as CorrectionSecondaryResourceMembershipViewModel);
                    break;
                }
            }
        }

        /// <summary>
        /// Also flags personnel ledger changes, so saving broadcasts them.
        /// </summary>
        private void OnCreatePersonnelLedgerRegistration(DateTime dateTime)
        {
            var note = CorrectionPersonnelLedgerRegistrationViewModel.CreateDefault(this, this, RoundDateTime(dateTime));
            this.PersonnelLedgerRegistrations.Add(note);
            InvalidateEvents(note.DateTime);
            note.IsSelected = true;
            this.InvalidatePersonnelLedgerRegistrations();
        }

        private void OnDeletePersonnelLedgerRegistration(CorrectionPersonnelLedgerRegistrationViewModel personnelLedgerRegistration)
        {
            this.PersonnelLedgerRegistrations.Remove(personnelLedgerRegistration);
            InvalidateEvents(personnelLedgerRegistration.DateTime);

            this.InvalidatePersonnelLedgerRegistrations();
        }

        /// <summary>
        /// Preselects the first account. With an empty account list the account is null.
        /// </summary>
        private void OnCreateManualTransaction(DateTime dateTime)
        {
            var transaction = new CorrectionManualTransactionModel(this, RoundDateTime(dateTime), _manualTransactionAccounts.FirstOrDefault());
            ManualTransactions.Add(transaction);
            InvalidateEvents(transaction.DateTime);
            transaction.IsSelected = true;
        }

        private void OnDeleteManualTransaction(CorrectionManualTransactionModel transaction)
        {
            ManualTransactions.Remove(transaction);
            InvalidateEvents(transaction.DateTime);
        }

        /// <summary>
        /// Uses the first available schedule, and does nothing when there is none. Create can
        /// return several entries: all of them are redrawn, and the first is selected.
        /// </summary>
        private void OnCreateScheduleSubstitution(DateTime start, DateTime end)
        {
            var schedule = this._schedules.Schedules.FirstOrDefault();

            if (schedule != null)
            {
                List<CorrectionScheduleSubstitutionViewModel> substitutions = CorrectionScheduleSubstitutionViewModel.Create(this, start, end, schedule).ToList();
                this.ScheduleSubstitutions.AddRange(substitutions);

                foreach (CorrectionScheduleSubstitutionViewModel substitution in substitutions)
                {
                    InvalidateEvents(substitution.DateTime);
                }

                substitutions[0].IsSelected = true;
            }
        }

        /// <summary>
        /// Removes both halves of the pair and redraws both dates.
        /// </summary>
        private void OnDeleteScheduleSubstitution(CorrectionScheduleSubstitutionViewModel substitution)
        {
            ScheduleSubstitutions.Remove(substitution);
            ScheduleSubstitutions.Remove(substitution.Other);
            InvalidateEvents(substitution.DateTime);
            InvalidateEvents(substitution.Other.DateTime);
        }

        /// <summary>
        /// Redraws every shown calendar day the absence touches, including the end date.
        /// </summary>
        private void OnDeletePlannedAbsence(CorrectionPlannedHourlyScheduleIntervalModel interval)
        {
            PlannedSchedule.Remove(interval);
            // Walks each date from the start to the end date inclusive, but stops before
            // ViewPeriodEnd. An until-notice absence ending at DateTime.MaxValue therefore walks
            // only the shown days.
            for (var d = interval.Start.Date; d <= interval.End.Date && d < ViewPeriodEnd; d = d.AddDays(1))
            {
                InvalidateEvents(d);
            }
        }

        /// <summary>
        /// Parses minutes with the current culture, so "15" sets a quarter-hour step.
        /// </summary>
        private void OnSetResolution(String resolution)
        {
            RegistrationResolution = TimeSpan.FromMinutes(Double.Parse(resolution));
        }

        /// <summary>
        /// Snaps to the nearest multiple of RegistrationResolution, with halves rounding up. With 5
        /// minutes, 10:07 is 2 minutes past 10:05 and rounds down, while 10:08 is 3 minutes past
        /// and rounds up to 10:10.
        /// </summary>
        private DateTime RoundDateTime(DateTime dateTime)
        {
            long mod = dateTime.Ticks % RegistrationResolution.Ticks;
            if (mod >= RegistrationResolution.Ticks / 2)
            {
                return dateTime.AddTicks(RegistrationResolution.Ticks - mod);
            }
            return dateTime.AddTicks(-mod);
        }

        #endregion Edit data

        #region Fulfill Administration

        /// <summary>
        /// Writes administration fulfillment back to the resource memberships in the background,
        /// then raises an update and reloads.
        /// </summary>
        private void OnFulfillAdministration(AdministrationFulfillmentViewModel fulfillment)
        {
            // When the parent's ResolvePendingChanges returns true, the fulfillment is abandoned.
            if ((this.ParentModel as OrganizationViewModel).ResolvePendingChanges(null, null))
                return;

            // Collected before the background work starts, so the work runs over a fixed list.
            var resources = AdministrationViewModel.GetResourceWorkdayIntervalsFromFulfillment(fulfillment).ToList();
            this.DoAsyncWork(() =>
            {
                resources.ForEach(r => BocifModel.Current.ResourceMemberships.Update(r, r.Id[0].Value, ViewPeriod.Now));
            }, () =>
            {
                // Runs after the updates: it announces the change for the primary membership and
                // reloads this view.
                ViewState.RaiseOnChanged(this, new TimeCorrectionUpdate(this._primaryResourceId.ToIdentifierArray()));
                OnRefresh();
            });
        }
        #endregion Fulfill Administration

        #region Print & screenshot
        private System.Windows.Media.Visual printVisual = null;
        public void SetPrintVisual(System.Windows.Media.Visual visual)
        {
            this.printVisual = visual;
        }

        /// <summary>
        /// Prints a new OrganizationCorrectionView bound to this view model, so the preview shows
        /// the current data.
        /// </summary>
        private void OnPrint()
        {
            PrintHelper.PrintPreview(new OrganizationCorrectionView()
            {
                DataContext = this
            });
        }

        /// <summary>
        /// Renders the element to PNG at scale 1.0 and writes it as screenshot.png in the working
        /// directory, replacing any earlier file. It then opens the file with the shell's default
        /// handler.
        /// </summary>
        private void OnTakeScreenshot(System.Windows.UIElement element)
        {
            if (element != null)
            {
                string fileName = "screenshot.png";
                System.IO.File.WriteAllBytes(fileName, PrintHelper.GetPngImage(element,1.0));
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true, Verb = "OPEN" });
            }
        }

        #endregion Print screenshot

        #endregion Private Methods
    }
}
