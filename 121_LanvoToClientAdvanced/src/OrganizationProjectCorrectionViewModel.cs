/*
 * Backs a screen for correcting one employment's project time over a view period, covering
 * activity progress registrations, project intervals split around breaks, and per-project time and
 * unit account sums. An OrganizationCorrectionViewUpdateMessage stores the period and ids.
 * CreateModelsForEmployment then builds a ProjectCorrectionModels bundle inside DoAsyncWork, and
 * OnResourceModelsChanged copies that bundle into the fields, rebuilds the pre-active registration
 * and the day models, and raises change events. The public per-date methods read those fields for
 * one day at a time. Editing clones ActivityProgress; the create and delete commands change that
 * list and invalidate the affected days; saving or refreshing asks for a new build through
 * RefreshOrganizationCorrectionViewMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;
using System.Globalization;
using System.Xml;
using System.Windows.Input;
namespace LanvoTo.Client.Advanced
{
    public class OrganizationProjectCorrectionViewModel : EditableViewModel
    {
        /// <summary>
        /// Holds the ActivityProgress list as a dynamic property, so every replacement goes through
        /// GetPropertyValue and SetPropertyValue rather than a plain field.
        /// </summary>
        private static readonly IDynamicProperty ActivityProgressProperty = EditableViewModel.RegisterProperty<List<CorrectionActivityProgressViewModel>>("ActivityProgress", typeof(OrganizationProjectCorrectionViewModel), false, null);

        /// <summary>
        /// Pairs a synthetic TimeAccount, named after a project and its activity path, with the raw
        /// transactions grouped under it; GetAccountProjectTransactionsForDate sums these per day.
        /// </summary>
        class FakeAccountSummary
        {
            public TimeAccount FakeAccount { get; set; }
            public List<TimeAccountTransaction> Transactions { get; set; }
        }

        /// <summary>
        /// Unit counterpart of FakeAccountSummary: one synthetic UnitAccount per project-and-path
        /// key with its unit transactions, summed per day by GetUnitAccountTransactionsForDate.
        /// </summary>
        class FakeUnitAccountSummary
        {
            public LanvoTo.WebTime.Bocif.UnitAccount FakeAccount { get; set; }
            public List<UnitAccountTransaction> Transactions { get; set; }
        }

        /// <summary>
        /// Carries every result of one build, so the build assigns no field of the view model and
        /// OnResourceModelsChanged can swap all lists in at once; a null bundle means nothing was
        /// built.
        /// </summary>
        class ProjectCorrectionModels
        {
            public int? PrimaryResourceMembershipId { get; set; }
            public List<CorrectionActivityProgressViewModel> ActivityProgress { get; set; }
            public List<CorrectionResultingIntervalModel> ResultingIntervals { get; set; }
            public List<CorrectionProjectIntervalModel> ProjectIntervals { get; set; }
            public List<ProjectAccountGroupModel> ProjectAccounts { get; set; }
            public List<CorrectionAccountModel> TimeAccounts { get; set; }
            public List<CorrectionStandardAccountGroupModel> StandardTimeAccounts { get; set; }
            public List<ProjectUnitAccountGroupModel> ProjectUnitAccounts { get; set; }
            public List<KeyValuePair<int, WorkdayInterval>> WorkdayIntervals { get; set; }
            public OrganizationCorrectionPeriodDetails Details { get; set; }
            public List<CorrectionAccountTransactionViewModel> ProjectTransactions { get; set; }
            public List<CorrectionAccountTransactionViewModel> TimeTransactions { get; set; }
            public List<CorrectionAccountTransactionViewModel> UnitTransactions { get; set; }
            public List<FakeAccountSummary> FakeAccounts { get; set; }
            public List<FakeUnitAccountSummary> FakeUnitAccounts { get; set; }
        }

        /// <summary>
        /// Replaced as a whole by each applied build and read only by the per-day project and unit
        /// sum methods.
        /// </summary>
        private List<FakeAccountSummary> _fakeAccounts = new List<FakeAccountSummary>();
        private List<FakeUnitAccountSummary> _fakeUnitAccounts = new List<FakeUnitAccountSummary>();

        private DateTime? _periodStart;
        private DateTime? _periodEnd;
        private int? _selectedResourceId;
        /// <summary>
        /// Id of the primary resource membership from the last applied build, null when the
        /// employment has none; it is the id sent in TimeCorrectionUpdate messages.
        /// </summary>
        internal int? _primaryResourceId;
        /// <summary>
        /// Set from the update message before the build starts; RefreshCommand, the refresh on
        /// leaving busy and the calculation queue query all require it.
        /// </summary>
        private int? _employmentId;
        /// <summary>
        /// Sent as the employee id by every recalculate command.
        /// </summary>
        private int? _employeeId;
        private int? _currentOuId;
        /// <summary>
        /// Days of the view period in order; HighlightedDay is an index into this list.
        /// </summary>
        List<ProjectWorkDayModel> _days;
        List<CorrectionResultingIntervalModel> _resultingIntervals = new List<CorrectionResultingIntervalModel>();
        List<CorrectionProjectIntervalModel> _projectIntervals = new List<CorrectionProjectIntervalModel>();
        List<CorrectionProjectIntervalModel> _manualProjectIntervals = new List<CorrectionProjectIntervalModel>();
        List<CorrectionAccountTransactionViewModel> _projectTransactions = new List<CorrectionAccountTransactionViewModel>();
        List<CorrectionAccountTransactionViewModel> _unitTransactions = new List<CorrectionAccountTransactionViewModel>();
        List<CorrectionAccountTransactionViewModel> _timeTransactions = new List<CorrectionAccountTransactionViewModel>();
        List<KeyValuePair<int, WorkdayInterval>> _workdayIntervals = new List<KeyValuePair<int, WorkdayInterval>>();
        bool _isUpdating;
        bool _isEmployeeBusy;

        object _pendingRefresh;
        bool _isPendingRefresh;
        /// <summary>
        /// Last highlight received. It is kept even when the days could not be updated, so
        /// CreateDayModels can apply it on the next build and then clear it.
        /// </summary>
        HighlightedTime _highlightedTime;
        int _highlightedDay;
        bool _isRefreshByCommand;
        /// <summary>
        /// Starts empty rather than null, because FilteredProjects, ShowAutoProjectRegistration and
        /// the search setter read its Length.
        /// </summary>
        string _projectsSearchString = "";

        string _resourceMembershipSearchFilter;

        OrganizationCorrectionPeriodDetails _details;

        CorrectionActivityProgressViewModel _preActiveActvityProgressRegistration;

        ProjectSettingsViewModel _projectSettings;
        ActivitySelectorViewModel _activities;

        /// <summary>
        /// Replaced by OnProjectsUpdated; FilteredProjects filters this list on every get.
        /// </summary>
        List<ProjectListViewModel> _projects = new List<ProjectListViewModel>();
        bool _showProjectsList = false;
        bool _showAutoProjectRegistration = false;

        List<CorrectionAccountModel> _timeAccounts = new List<CorrectionAccountModel>();
        List<CorrectionStandardAccountGroupModel> _standardTimeAccounts = new List<CorrectionStandardAccountGroupModel>();
        /// <summary>
        /// Stays null until a build supplies it, and stays null after a build with no project time
        /// transactions; AccountTotals and the per-day project method check for that.
        /// </summary>
        List<ProjectAccountGroupModel> _projectAccounts;
        List<ProjectUnitAccountGroupModel> _projectUnitAccounts;

        /// <summary>
        /// Creates the settings and activity selector children, wires each command with its
        /// enabling rule, and subscribes to view state messages; those subscriptions are what start
        /// every load and highlight change.
        /// </summary>
        public OrganizationProjectCorrectionViewModel(ViewModel parent)
            : base(parent)
        {
            _projectSettings = new ProjectSettingsViewModel(this);
            _activities = new ActivitySelectorViewModel(this, true, false, false);

            // Refresh is offered only outside editing and only after an employment has been
            // loaded.
            RefreshCommand = new DelegateCommand(new Action(OnRefreshCommand), () =>
            {
                return !IsEditing && _employmentId.HasValue;
            });
            // The three create commands need edit mode and a real time from the view;
            // DateTime.MinValue, the default for a missing parameter, disables them.
            CreateActivityProgressCommand = new DelegateCommand<DateTime>(new Action<DateTime>(OnCreateActivityProgress), (dt) =>
            {
                return IsEditing && dt != DateTime.MinValue;
            });

            CreateActivityTransactionCommand = new DelegateCommand<DateTime>(new Action<DateTime>(OnCreateActivityTransaction), (dt) =>
            {
                return IsEditing && dt != DateTime.MinValue;
            });

            CreateActivityUnitCommand = new DelegateCommand<DateTime>(new Action<DateTime>(OnCreateActivityUnit), (dt) =>
            {
                return IsEditing && dt != DateTime.MinValue;
            });


            // Delete is enabled for any item while editing.
            DeleteActivityProgressCommand = new DelegateCommand<CorrectionActivityProgressViewModel>(new Action<CorrectionActivityProgressViewModel>(OnDeleteActivityProgress), _ =>
            {
                return IsEditing;
            });

            SetResolutionCommand = new DelegateCommand<string>(new Action<string>(OnSetResolution));
            // The scale string is parsed with the invariant culture, so "1.5" reads the same under
            // any locale; a non-numeric string throws.
            SetViewScaleCommand = new DelegateCommand<string>((s) =>
            {
                ViewScale = double.Parse(s, CultureInfo.InvariantCulture);
            });

            // The recalculate commands have no enabling rule and run in any mode.
            RecalculateDayCommand = new DelegateCommand<DateTime>(OnRecalculateDay);
            RecalculateWeekCommand = new DelegateCommand<DateTime>(OnRecalculateWeek);
            RecalculateMonthCommand = new DelegateCommand<DateTime>(OnRecalculateMonth);
            RecalculatePeriodCommand = new DelegateCommand(OnRecalculatePeriod);

            // Highlight changes move the highlighted day, update messages start a new build,
            // leaving the busy state may run a pending refresh, and project list updates feed the
            // project picker.
            ViewState.RegisterOnChanged<HighlightedTime>(OnHighlightTime);
            ViewState.RegisterOnChanged<OrganizationCorrectionViewUpdateMessage>(OnTimeCorrectionRefresh);
            this.OnPropertyChanged<bool>("IsBusy", OnIsBusyChanged);
            ViewState.RegisterOnChanged<List<ProjectListViewModel>>(OnProjectsUpdated);
        }

        /// <summary>
        /// Adds a unit registration at the clicked time rounded to RegistrationResolution, with
        /// both unit amounts set to zero. It invalidates only the day holding its start and then
        /// selects it, so FilteredProjects offers the projects valid on its date.
        /// </summary>
        private void OnCreateActivityUnit(DateTime dateTime)
        {
            var activity = CorrectionActivityProgressViewModel.CreateDefault(this, ProjectSettings, RoundDateTime(dateTime));
            activity.IsUnitRegistration = true;
            activity.UnitAmount = 0;
            activity.SecondUnitAmount = 0;
            ActivityProgress.Add(activity);
            InvalidateEvents(activity.StartOrTime);
            activity.IsSelected = true;
        }

        public ICommand RefreshCommand
        {
            get;
            private set;
        }

        public ICommand CreateActivityProgressCommand
        {
            get;
            private set;
        }

        public ICommand CreateActivityTransactionCommand
        {
            get;
            private set;
        }

        public ICommand CreateActivityUnitCommand
        {
            get;
            private set;
        }

        public ICommand DeleteActivityProgressCommand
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

        /// <summary>
        /// Stores the shared project list and raises Projects; the filtering happens lazily in
        /// FilteredProjects.
        /// </summary>
        private void OnProjectsUpdated(object sender, ViewStateChangedEventArgs<List<ProjectListViewModel>> args)
        {
            _projects = args.NewValue;
            RaisePropertyChangedEvent("Projects");
        }

        /// <summary>
        /// Refreshes once busy ends, but only outside editing, with a refresh pending and an
        /// employment loaded.
        /// </summary>
        private void OnIsBusyChanged(bool isBusy)
        {
            if (!IsEditing && !isBusy && _isPendingRefresh && _employmentId.HasValue)
            {
                OnRefresh();
            }
        }

        /// <summary>
        /// When notifications connect, asks the calculation queue for entries for this employment
        /// over the view period; any entry raises a TimeCorrectionUpdate carrying the primary
        /// resource id.
        /// </summary>
        private void OnNotificationsConnected(object sender, EventArgs e)
        {
            if (_employmentId.HasValue && BocifModel.Current.Notifications != null)
            {
                var period = new ViewPeriod(ViewPeriodStart, ViewPeriodEnd);
                var queue = BocifModel.Current.CalcQueue.GetAll(period, null, new Dictionary<string, string> {
                    { "employmentid", _employmentId.Value.ToString() }
                });

                if (queue != null && queue.Any())
                {
                    ViewState.RaiseOnChanged<TimeCorrectionUpdate>(null, new TimeCorrectionUpdate(_primaryResourceId.ToIdentifierArray()));
                }
            }
        }

        /// <summary>
        /// Reacts only to a change of the loaded employment: the resource must equal "Employment"
        /// ignoring case, and the identifier must equal the employment id as text, for example
        /// "42".
        /// </summary>
        private void ResourceChanged(object sender, ResourceChangedEventArgs e)
        {
            if (_employmentId.HasValue && 0 == StringComparer.InvariantCultureIgnoreCase.Compare(e.Resource, "Employment") && _employmentId.Value.ToString() == e.Identifier)
            {
                ViewState.RaiseOnChanged<TimeCorrectionUpdate>(null, new TimeCorrectionUpdate(_primaryResourceId.ToIdentifierArray()));
            }
        }

        /// <summary>
        /// DateTime.MinValue is returned before any period is loaded; CreateDayModels then still
        /// yields a single day.
        /// </summary>
        public DateTime ViewPeriodStart
        {
            get
            {
                if (!this._periodStart.HasValue)
                {
                    return DateTime.MinValue;
                }
                return this._periodStart.Value;
            }
        }

        public DateTime ViewPeriodEnd
        {
            get
            {
                if (!this._periodEnd.HasValue)
                {
                    return DateTime.MinValue;
                }
                return this._periodEnd.Value;
            }
        }

        /// <summary>
        /// Stored in Preferences under a fixed key with default 1.0, so every instance reading that
        /// key shares the same scale.
        /// </summary>
        public double ViewScale
        {
            get
            {
                return LanvoTo.WebTime.ViewModels.Preferences.GetValueOrDefault<double>("OrganizationCorrection_ViewScale", 1.0);
            }
            set
            {
                LanvoTo.WebTime.ViewModels.Preferences.SetValue<double>("OrganizationCorrection_ViewScale", value);
                RaisePropertyChangedEvent("ViewScale");
            }
        }

        /// <summary>
        /// Stored in Preferences as minutes with default 5; RoundDateTime snaps every new
        /// registration to this step.
        /// </summary>
        public TimeSpan RegistrationResolution
        {
            get
            {
                return TimeSpan.FromMinutes(LanvoTo.WebTime.ViewModels.Preferences.GetValueOrDefault<double>("OrganizationCorrection_RegistrationResolution", 5.0));
            }
            set
            {
                LanvoTo.WebTime.ViewModels.Preferences.SetValue<double>("OrganizationCorrection_RegistrationResolution", value.TotalMinutes);
                RaisePropertyChangedEvent("RegistrationResolution");
            }
        }

        public bool IsUpdating
        {
            get
            {
                return this._isUpdating;
            }
            set
            {
                this._isUpdating = value;
                RaisePropertyChangedEvent("IsUpdating");
            }
        }

        public bool IsEmployeeBusy
        {
            get
            {
                return this._isEmployeeBusy;
            }
            set
            {
                this._isEmployeeBusy = value;
                RaisePropertyChangedEvent("IsEmployeeBusy");
            }
        }

        /// <summary>
        /// Casts the parent to OrganizationViewModel, so with any other parent this property and
        /// ProjectActivitiesViewModel throw InvalidCastException.
        /// </summary>
        public OrganizationProjectViewModel OrganizationProjectViewModel
        {
            get
            {
                return ((OrganizationViewModel)ParentModel).ProjectViewModel;
            }
        }

        public ProjectActivitiesViewModel ProjectActivitiesViewModel
        {
            get
            {
                return ((OrganizationViewModel)ParentModel).ProjectActivitiesViewModel;
            }
        }

        public ProjectSettingsViewModel ProjectSettings
        {
            get
            {
                return _projectSettings;
            }
        }

        public bool ShowProjectUnitRegistration
        {
            get
            {
                return _projectSettings.UseProjectUnitRegistration;
            }
        }

        public bool ShowProjectSecondUnitRegistration
        {
            get
            {
                return _projectSettings.UseProjectSecondUnitRegistration;
            }
        }

        public IEnumerable<CorrectionAccountModel> TimeAccounts
        {
            get
            {
                return _timeAccounts;
            }
        }

        public IEnumerable<CorrectionStandardAccountGroupModel> StandardTimeAccounts
        {
            get
            {
                return _standardTimeAccounts;
            }
        }

        public IEnumerable<ProjectAccountGroupModel> ProjectAccounts
        {
            get
            {
                return _projectAccounts;
            }
        }

        public IEnumerable<ProjectUnitAccountGroupModel> ProjectUnitAccounts
        {
            get
            {
                return _projectUnitAccounts;
            }
        }

        /// <summary>
        /// True only after a build added the unit group, which needs at least one unit
        /// registration.
        /// </summary>
        public bool HasProjectUnitAccounts
        {
            get
            {
                return _projectUnitAccounts != null && _projectUnitAccounts.Any();
            }
        }

        /// <summary>
        /// The registration that began before the view period and still runs into it, or the empty
        /// default set by CreatePreActiveRegistrations.
        /// </summary>
        public CorrectionActivityProgressViewModel PreActiveActivityProgress
        {
            get
            {
                return _preActiveActvityProgressRegistration;
            }
        }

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
        /// The setter raises Days; CreateDayModels assigns both the field and this property.
        /// </summary>
        public List<ProjectWorkDayModel> Days
        {
            get
            {
                return this._days;
            }
            set
            {
                this._days = value;
                RaisePropertyChangedEvent("Days");
            }
        }

        public List<CorrectionActivityProgressViewModel> ActivityProgress
        {
            get
            {
                return GetPropertyValue<List<CorrectionActivityProgressViewModel>>(ActivityProgressProperty);
            }
            set
            {
                SetPropertyValue(ActivityProgressProperty, value);
            }
        }

        public ActivitySelectorViewModel ActivitySelector
        {
            get
            {
                return _activities;
            }
        }

        /// <summary>
        /// Empty until an activity is selected. A project qualifies when its optional From and To
        /// bounds include the selected activity's Date; with search text it must also contain that
        /// text, ignoring case. Example: a To one day before the activity date excludes the
        /// project, while a null To never does.
        /// </summary>
        public List<ProjectListViewModel> FilteredProjects
        {
            get
            {
                var selectedActivity = ActivityProgress.Where(o => o.IsSelected).FirstOrDefault();
                if (selectedActivity == null)
                    return new List<ProjectListViewModel>();
                var activityDate = selectedActivity.Date;
                if (_projectsSearchString.Length > 0)
                    return _projects.Where(o => o.Name.ToLower().Contains(_projectsSearchString.ToLower())
                                                && (!o.To.HasValue || o.To.Value >= activityDate)
                                                && (!o.From.HasValue || o.From.Value <= activityDate)).ToList();
                else
                    return _projects.Where(o => (!o.To.HasValue || o.To.Value >= activityDate)
                                               && ((o.From.HasValue && o.From.Value <= activityDate) || !o.From.HasValue)).ToList();
            }
        }

        /// <summary>
        /// The list opens only from two characters on, while ShowAutoProjectRegistration turns
        /// false from the first character, so with exactly one character neither shows.
        /// FilteredProjects is re-raised so the list follows the text.
        /// </summary>
        public string ProjectsSearchText
        {
            get
            {
                return _projectsSearchString;
            }
            set
            {
                _projectsSearchString = value;
                if (_projectsSearchString.Length > 1)
                    ShowProjectsList = true;
                else
                    ShowProjectsList = false;
                RaisePropertyChangedEvent("FilteredProjects", "ShowProjectsList", "ShowAutoProjectRegistration");
            }
        }

        public bool ShowAutoProjectRegistration
        {
            get
            {
                if (_projectsSearchString.Length > 0)
                    return false;
                else
                    return true;
            }
        }

        public bool ShowProjectsList
        {
            get
            {
                return _showProjectsList;
            }
            set
            {
                _showProjectsList = value;
                RaisePropertyChangedEvent("ShowProjectsList");
            }
        }

        public int HighlightedDay
        {
            get
            {
                return this._highlightedDay;
            }
            private set
            {
                _highlightedDay = value;
                RaisePropertyChangedEvent("HighlightedDay");
            }
        }

        /// <summary>
        /// One total per standard account group, each over the time transactions that group claims;
        /// it is recomputed on every get.
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> TimeAccountTotals
        {
            get
            {
                return StandardTimeAccounts.Select(sa => CorrectionAccountSumViewModel.Create(this, sa, _timeTransactions.Where(t => sa.IsTransactionInAccount(t))));
            }
        }

        /// <summary>
        /// Null rather than empty when no build supplied project accounts. Only time-type project
        /// transactions are summed here; unit ones go to UnitAccountTotals.
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> AccountTotals
        {
            get
            {
                if (ProjectAccounts == null)
                    return null;

                return ProjectAccounts.Select(sa =>
                        CorrectionAccountSumViewModel.Create(this, sa, _projectTransactions.Where(t => t is CorrectionTimeAccountTransactionViewModel && sa.IsTransactionInAccount(t, true)))
                    );
            }
        }

        /// <summary>
        /// Same shape as AccountTotals but over unit transactions; it is null until a build runs,
        /// then possibly an empty sequence.
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> UnitAccountTotals
        {
            get
            {
                if (ProjectUnitAccounts == null)
                    return null;

                return ProjectUnitAccounts.Select(sa =>
                    CorrectionAccountSumViewModel.Create(this, sa, _unitTransactions.Where(t => t is CorrectionUnitAccountTransactionViewModel && sa.IsTransactionInAccount(t, true))));
            }
        }

        /// <summary>
        /// Uses a half-open overlap test: an interval ending exactly at DayStart or starting
        /// exactly at DayEnd is left out, while one spanning midnight appears on both days.
        /// Supplemental schedule types are hidden.
        /// </summary>
        public IEnumerable<CorrectionResultingIntervalModel> GetResultingIntervalsForDate(DateTime DayStart, DateTime DayEnd)
        {
            return
                _resultingIntervals.Where(
                    p =>
                    p.End > DayStart && p.Start < DayEnd && !IsSupplementalIntervalScheduleType(p.Type));
        }

        /// <summary>
        /// Returns only automatic intervals; the manual ones from the same list come from
        /// GetManualProjectIntervalsForDate, which uses the same overlap test.
        /// </summary>
        public IEnumerable<CorrectionProjectIntervalModel> GetProjectIntervalsForDate(DateTime DayStart, DateTime DayEnd)
        {
            return
                _projectIntervals.Where(
                    p =>
                    !p.IsManual && p.End > DayStart && p.Start < DayEnd);
        }

        public IEnumerable<CorrectionProjectIntervalModel> GetManualProjectIntervalsForDate(DateTime DayStart, DateTime DayEnd)
        {
            return
                _projectIntervals.Where(
                    p =>
                    p.IsManual && p.End > DayStart && p.Start < DayEnd);
        }

        /// <summary>
        /// Registrations are matched by exact equality of Date with dayStart; entries flagged
        /// IsTransaction go to GetManualActivityProgressForDate instead.
        /// </summary>
        public IEnumerable<CorrectionActivityProgressViewModel> GetActivityProgressForDate(DateTime dayStart, DateTime dayEnd)
        {
            return ActivityProgress.Where(n => !n.IsTransaction && n.Date == dayStart);
        }

        public IEnumerable<CorrectionActivityProgressViewModel> GetManualActivityProgressForDate(DateTime dayStart, DateTime dayEnd)
        {
            return ActivityProgress.Where(n => n.IsTransaction && n.Date == dayStart);
        }

        /// <summary>
        /// Builds a fresh sum model per standard group from that calendar day's time transactions;
        /// the time of day in dayStart is ignored.
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> GetAccountTransactionsForDate(DateTime dayStart)
        {
            var accounts = StandardTimeAccounts.Select(sa => CorrectionAccountSumViewModel.Create(
                this, sa,
                    _timeTransactions.Where(t => t.TransactionTime.Date == dayStart.Date && sa.IsTransactionInAccount(t)).ToList().Select(i => (CorrectionAccountTransactionViewModel)i)
                    )
                ).ToList();
            return accounts;
        }

        /// <summary>
        /// Collapses each fake account's transactions on that date into one synthetic transaction,
        /// then hands the whole collapsed list to every project account group. The result is empty
        /// when there are no project accounts or nothing falls on the day.
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> GetAccountProjectTransactionsForDate(DateTime dayStart)
        {
            var accounts = new List<CorrectionAccountSumViewModel>();

            if (ProjectAccounts != null && ProjectAccounts.Any())
            {
                var correctionAccounts = new List<CorrectionAccountTransactionViewModel>();
                foreach (var s in _fakeAccounts)
                {
                    var acc = s.Transactions;
                    var transactionsForDate = acc.Where(o => o.TransactionTime.Date == dayStart.Date).ToList();
                    if (transactionsForDate.Any())
                    {
                        // Example: 1h and 30m on the day give a total of 1h30m, written as the XML
                        // duration PT1H30M. Time and period come from the first transaction, the
                        // balance forward from the last.
                        TimeSpan totSum = transactionsForDate.Sum(t => t.AmountTS);
                        correctionAccounts.Add(new CorrectionTimeAccountTransactionViewModel(this, null, new TimeAccountTransaction()
                        {
                            Account = s.FakeAccount,
                            Amount = XmlConvert.ToString(totSum),
                            TransactionTime = transactionsForDate.First().TransactionTime,
                            Period = transactionsForDate.First().Period,
                            BalanceForward = XmlConvert.ToString(transactionsForDate.Last().BalanceForwardTS)
                        }));
                    }
                }

                if (correctionAccounts.Any())
                    accounts.AddRange(ProjectAccounts.Select(sa => CorrectionAccountSumViewModel.Create(this, sa, correctionAccounts)).ToList());
            }

            return accounts;
        }

        /// <summary>
        /// Collapses unit transactions the same way, with Amount and SecondAmount summed
        /// separately; for example, 3 and 2 units on the day give 5.
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> GetUnitAccountTransactionsForDate(DateTime dayStart)
        {
            var accounts = new List<CorrectionAccountSumViewModel>();

            if (ProjectUnitAccounts != null && ProjectUnitAccounts.Any())
            {
                var correctionAccounts = new List<CorrectionAccountTransactionViewModel>();
                foreach (var s in _fakeUnitAccounts)
                {
                    var acc = s.Transactions;
                    var transactionsForDate = acc.Where(o => o.TransactionTime.Date == dayStart.Date).ToList();
                    if (transactionsForDate.Any())
                    {
                        var unitSum = transactionsForDate.Sum(t => t.Amount);
                        var secondUnitSum = transactionsForDate.Sum(t => t.SecondAmount);
                        correctionAccounts.Add(new CorrectionUnitAccountTransactionViewModel(this, null, new UnitAccountTransaction()
                        {
                            Account = s.FakeAccount,
                            Amount = unitSum,
                            SecondAmount = secondUnitSum,
                            TransactionTime = transactionsForDate.First().TransactionTime,
                            Period = transactionsForDate.First().Period,
                            BalanceForward = transactionsForDate.Last().BalanceForward
                        }, true));
                    }
                }

                if (correctionAccounts.Any())
                    accounts.AddRange(ProjectUnitAccounts.Select(sa => CorrectionAccountSumViewModel.Create(this, sa, correctionAccounts)).ToList());
            }

            return accounts;
        }

        /// <summary>
        /// Lists the types that GetResultingIntervalsForDate hides; Unknown counts as supplemental,
        /// and every other type is shown.
        /// </summary>
        private static bool IsSupplementalIntervalScheduleType(ScheduleStandardIntervalType type)
        {
            switch (type)
            {
                case ScheduleStandardIntervalType.Unknown:
                case ScheduleStandardIntervalType.HolidaySupplement:
                case ScheduleStandardIntervalType.MinWorkSupplement:
                case ScheduleStandardIntervalType.IsOvertimeWork:
                case ScheduleStandardIntervalType.InlineRule:
                case ScheduleStandardIntervalType.InlineFlex:
                case ScheduleStandardIntervalType.InlineCore:
                case ScheduleStandardIntervalType.InlineOther:
                case ScheduleStandardIntervalType.AbsenceSupplement:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads the previous highlight before replacing it, so its day can be cleared. When busy,
        /// or before days exist, only the new value is stored and CreateDayModels applies it later.
        /// </summary>
        private void OnHighlightTime(object sender, ViewStateChangedEventArgs<HighlightedTime> args)
        {
            var tp = this._highlightedTime != null ? this._highlightedTime.Time : DateTime.MinValue;
            _highlightedTime = args.NewValue;
            if (!IsBusy && _days != null)
            {
                for (int d = 0; d < _days.Count; d++)
                {
                    // Clearing comes before setting, so when the old and new highlights fall on
                    // the same day that day stays highlighted.
                    if (_days[d].DayStart.Date == tp.Date)
                        _days[d].IsHighlighted = false;

                    if (_days[d].DayStart.Date == _highlightedTime.Time.Date)
                    {
                        _days[d].IsHighlighted = true;
                        HighlightedDay = d;
                    }
                }
            }
        }

        /// <summary>
        /// Messages without an employment are ignored and keep the current data. The period and ids
        /// are stored before the build, so ViewPeriodStart and the commands already see the new
        /// employment while it runs; a failed build clears the view.
        /// </summary>
        void OnTimeCorrectionRefresh(object sender, ViewStateChangedEventArgs<OrganizationCorrectionViewUpdateMessage> args)
        {
            if (args.NewValue.UpdatedEmployment == null)
            {
                return;
            }
            _periodStart = new DateTime?(args.NewValue.ViewPeriod.Start);
            _periodEnd = new DateTime?(args.NewValue.ViewPeriod.End);
            this._employmentId = args.NewValue.UpdatedEmployment.Id.ToInternalInt();
            this._employeeId = args.NewValue.UpdatedEmployment.Employee.Id.ToInternalInt();

            DoAsyncWork(() =>
            {
                return CreateModelsForEmployment(args.NewValue.UpdatedEmployment, this, args.NewValue.ViewPeriod);
            }, m =>
            {
                OnResourceModelsChanged(m);
            }, null, 
            e =>
            {
                ClearData();
            });
        }

        /// <summary>
        /// Builds one day model per day from ViewPeriodStart up to but excluding ViewPeriodEnd, and
        /// the do-while always yields at least one day. Example: a Monday 00:00 start and the next
        /// Monday 00:00 end give seven days. A pending highlight marks its day and is then dropped.
        /// </summary>
        private void CreateDayModels()
        {
            List<ProjectWorkDayModel> Days = new List<ProjectWorkDayModel>();
            // Resets the index to -1 so no stale value survives when the new period lacks the
            // highlighted day; the matching index is then written to the field directly and
            // OnResourceModelsChanged raises HighlightedDay.
            HighlightedDay = -1;
            DateTime tp = this.ViewPeriodStart;
            do
            {
                bool isHighlighted = this._highlightedTime != null && this._highlightedTime.Time.Date == tp;
                if (isHighlighted)
                {
                    this._highlightedDay = Days.Count;
                }
                Days.Add(new ProjectWorkDayModel(this, tp, isHighlighted));
                tp = tp.AddDays(1.0);
            }
            while (tp < this.ViewPeriodEnd);
            _days = Days;
            _highlightedTime = null;
            this.Days = Days;
        }

        private void OnRefreshCommand()
        {
            _isRefreshByCommand = true;
            OnRefresh();
        }

        /// <summary>
        /// Cancels any edit in progress first, then asks the owner through view state to reload the
        /// correction view.
        /// </summary>
        private void OnRefresh()
        {
            if (IsEditing)
            {
                OnCancelEdit();
            }
            ViewState.RaiseOnChanged<RefreshOrganizationCorrectionViewMessage>(this, new RefreshOrganizationCorrectionViewMessage(true));
        }

        /// <summary>
        /// Empties the registrations, intervals and details, installs an empty pre-active
        /// registration, rebuilds the days for the stored period, and locks the view read-only.
        /// </summary>
        void ClearData()
        {
            ActivityProgress = new List<CorrectionActivityProgressViewModel>();
            _resultingIntervals = new List<CorrectionResultingIntervalModel>();
            _workdayIntervals = new List<KeyValuePair<int, WorkdayInterval>>();
            _details = null;
            _preActiveActvityProgressRegistration = null;
            CreatePreActiveRegistrations(null);
            CreateDayModels();
            RaisePropertyChangedEvent("Details", "PreActiveActivityProgress");
            IsReadOnly = true;
        }


        /// <summary>
        /// Builds every model the screen shows for one employment over the period. It runs inside
        /// DoAsyncWork, so it only fills the returned map.
        /// It returns null when there is no employment or it has no resource memberships, and
        /// OnResourceModelsChanged then leaves the current state as it is.
        /// </summary>
        private static ProjectCorrectionModels CreateModelsForEmployment(Employment employment, OrganizationProjectCorrectionViewModel parent, ViewPeriod period)
        {
            // A null employment or a null membership list skips everything and returns null.
            if (employment != null && employment.ResourceMemberships != null)
            {
                int employmentId = employment.Id.ToInternalInt().Value;
                int employeeId = employment.Employee.Id.ToInternalInt().Value;
                // Only the first membership flagged primary is used, for the id, the details and
                // the unit transactions; without one, Details stays null.
                ResourceMembership resourceMembership = employment.ResourceMemberships.FirstOrDefault(r => r.IsPrimary);
                ProjectCorrectionModels map = new ProjectCorrectionModels();
                using (Logger.WriteTime("Create TimeCorrection Models", new object[0]))
                {
                    map.PrimaryResourceMembershipId = resourceMembership != null ? resourceMembership.Id.ToInternalInt() : null;
                    // Flattens all workdays of all memberships; every list built below is drawn
                    // from this sequence.
                    IEnumerable<Workday> list = employment.ResourceMemberships.SelectMany(r => r.Workdays);
                    map.ActivityProgress = list.SelectMany(w => w.ActivityProgress).Select(p => new CorrectionActivityProgressViewModel(parent, parent._projectSettings, p)).ToList();
                    var intervalsToShow = new List<ScheduleStandardIntervalType> { ScheduleStandardIntervalType.Work, ScheduleStandardIntervalType.Break, ScheduleStandardIntervalType.Absence, ScheduleStandardIntervalType.MinWork };

                    // FromEmployment with true supplies the project transactions here; the later
                    // call with false supplies the attendance transactions.
                    var transactions = CorrectionAccountTransactionViewModel.FromEmployment(employment, parent, true).ToList();
                    map.ProjectTransactions = new List<CorrectionAccountTransactionViewModel>();
                    // Keeps only the most specific activity at each moment: a transaction is
                    // dropped when another of the same kind at the same TransactionTime belongs to
                    // a child of its activity. Example: with A and its sub-activity A1 both booked
                    // at 08:00, A's transaction is dropped and A1's stays.
                    foreach (var pt in transactions)
                    {
                        if (pt is CorrectionTimeAccountTransactionViewModel && transactions.Where(t => t is CorrectionTimeAccountTransactionViewModel).Select(a => a as CorrectionTimeAccountTransactionViewModel).Where(a => a.TransactionTime == pt.TransactionTime && a.Transaction.Activity.ParentActivity != null && a.Transaction.Activity.ParentActivity.Id.ToInternalInt().Value == ((CorrectionTimeAccountTransactionViewModel)pt).Transaction.Activity.Id.ToInternalInt().Value).Any())
                            continue;
                        if (pt is CorrectionUnitAccountTransactionViewModel && transactions.Where(t => t is CorrectionUnitAccountTransactionViewModel).Select(a => a as CorrectionUnitAccountTransactionViewModel).Where(a => a.TransactionTime == pt.TransactionTime && a.Transaction.Activity.ParentActivity != null && a.Transaction.Activity.ParentActivity.Id.ToInternalInt().Value == ((CorrectionUnitAccountTransactionViewModel)pt).Transaction.Activity.Id.ToInternalInt().Value).Any())
                            continue;

                        map.ProjectTransactions.Add(pt);
                    }

                    // Only progress with a positive first or second unit amount becomes a unit
                    // transaction, and only when its item is an Activity with an ActivityItem; the
                    // cast throws for any other item type.
                    var unitRegistrations = list.SelectMany(o => o.ActivityProgress).Where(ap => ap.UnitAmount > 0 || ap.SecondUnitAmount > 0).ToList();
                    map.UnitTransactions = new List<CorrectionAccountTransactionViewModel>();
                    foreach (var progress in unitRegistrations)
                    {
                        if (((Activity)progress.Item).ActivityItem != null)
                        {
                            UnitAccountTransaction transaction = new UnitAccountTransaction();
                            // The account name is the project name followed by the dash path, for
                            // example P-A-A1.
                            transaction.Account = new UnitAccount
                            {
                                Name = ((Activity)progress.Item).Project.Name + GetProjectTreeStartingAtLastLevel((Activity)progress.Item),
                                StandardType = StandardAccountType.UnitWorkedTime,
                                Group = "Project"
                            };
                            transaction.Activity = (Activity)progress.Item;
                            transaction.TransactionTime = progress.StartOrTime;
                            transaction.Amount = progress.UnitAmount;
                            transaction.SecondAmount = progress.SecondUnitAmount;

                            map.UnitTransactions.Add(CorrectionAccountTransactionViewModel.Create(parent, resourceMembership, transaction));
                        }
                    }

                    // Keeps only Work, Break, Absence and MinWork resulting intervals for display.
                    map.ResultingIntervals = (from i in list.SelectMany(w => w.WorkdayIntervals).SelectMany(wi => wi.ResultingIntervals)
                                              where intervalsToShow.Contains(i.StandardType)
                                              select new CorrectionResultingIntervalModel(i)).ToList();

                    if (resourceMembership != null)
                    {
                        map.Details = new OrganizationCorrectionPeriodDetails(parent, employment, resourceMembership, period);
                    }

                    // Holds only Break-type resulting intervals, used below to move and split
                    // project intervals.
                    var overtimeIntervals = list.SelectMany(w => w.WorkdayIntervals).SelectMany(wi => wi.ResultingIntervals).Where(ri => ri.StandardType == ScheduleStandardIntervalType.Break).ToList();
                    // Transactions without an activity are dropped, and Cast throws if any
                    // remaining one is not a TimeAccountTransaction.
                    var timeTransactions = list.SelectMany(wd => wd.WorkdayIntervals).SelectMany(wdi =>
                        wdi.AccountTransactions.Where(ac => ac.Activity != null)).Cast<TimeAccountTransaction>().ToList();

                    var projectRegistrations = new List<CorrectionProjectIntervalModel>();
                    // Applies the same most-specific-activity rule as above; each kept transaction
                    // becomes an interval from its time lasting AmountTS.
                    foreach (var t in timeTransactions)
                    {
                        if (!timeTransactions.Where(a => a.TransactionTime == t.TransactionTime && a.Activity.ParentActivity != null && a.Activity.ParentActivity.Id.ToInternalInt().Value == t.Activity.Id.ToInternalInt().Value).Any())
                        {
                            projectRegistrations.Add(new CorrectionProjectIntervalModel(t.TransactionTime, t.TransactionTime.Add(t.AmountTS), t.Activity.Project.Name + GetProjectTreeStartingAtLastLevel(t.Activity), t.IsManual));
                        }
                    }

                    map.ProjectIntervals = new List<CorrectionProjectIntervalModel>();
                    // Manual intervals are kept as they are. Automatic ones are moved and split so
                    // worked time falls outside breaks while the booked length is kept.
                    foreach (var interval in projectRegistrations)
                    {
                        if (interval.IsManual)
                        {
                            map.ProjectIntervals.Add(interval);
                            continue;
                        }

                        //check start
                        var inside = overtimeIntervals.Where(b => b.Start > interval.Start && b.End < interval.End);
                        // A break that starts before the interval and ends inside it pushes the
                        // whole interval later by the overlap. Example: interval 09:00-11:00 with
                        // break 08:30-09:15 becomes 09:15-11:15.
                        var start = overtimeIntervals.FirstOrDefault(b => b.Start < interval.Start && b.End > interval.Start && b.End < interval.End);
                        if (start != null)
                        {
                            var length = start.End - interval.Start;
                            interval.Start = start.End;
                            interval.End += length;
                        }

                        // inside is a deferred query over the interval object, so it runs here
                        // with the start and end already moved above. Each break strictly within
                        // splits off a piece ending at the break start; the rest restarts at the
                        // break end and grows by the break length. Example: 09:00-11:00 with break
                        // 10:00-10:30 yields 09:00-10:00 and 10:30-11:30, two hours in all.
                        if (inside.Any())
                        {
                            // OrderBy reads the break list once, when enumeration starts, so the
                            // set of breaks is fixed before End grows inside the loop.
                            foreach (var ins in inside.OrderBy(b => b.Start))
                            {
                                var tmp = new CorrectionProjectIntervalModel(interval.Start, ins.Start, interval.Name, interval.IsManual);
                                interval.Start = ins.End;
                                interval.End += ins.LengthTS.Value;
                                map.ProjectIntervals.Add(tmp);
                            }
                            map.ProjectIntervals.Add(interval);
                        }
                        else
                        {
                            map.ProjectIntervals.Add(interval);
                        }
                    }

                    // The list is built with the map and applied on the UI thread, and
                    // GetAccountProjectTransactionsForDate reads whatever the last applied build left.
                    map.FakeAccounts = new List<FakeAccountSummary>();
                    // Grouped by project name, so two projects sharing a name share one group.
                    var groups = timeTransactions.Where(at => at.Activity != null).GroupBy(g => g.Activity.Project.Name).ToList();
                    if (groups.Any())
                    {
                        List<CorrectionAccountModel> projectAccounts = new List<CorrectionAccountModel>();
                        Dictionary<string, TransactionaActivityLevel> transactionLevels = new Dictionary<string, TransactionaActivityLevel>();
                        foreach (var group in groups)
                        {
                            // Levels are tracked per project group. The key is the transaction
                            // time in ticks, so transactions of one project at the same moment
                            // compete for a single slot.
                            transactionLevels.Clear();
                            var projectName = group.First().Activity.Project.Name;

                            foreach (var transaction in group.Where(a => a is TimeAccountTransaction))
                            {
                                var key = transaction.TransactionTime.Ticks.ToString();
                                var activities = GetActivitiesByLevelsStartingAtLastLevel(transaction.Activity);
                                // The deepest activity path wins each time slot, and on equal
                                // depth the first one seen stays. Example: at 08:00, A (depth 1)
                                // followed by A1 (depth 2) leaves A1.
                                if (transactionLevels.ContainsKey(key))
                                {
                                    if (transactionLevels[key].Level < activities.Count())
                                    {
                                        transactionLevels[key].Level = activities.Count();
                                        transactionLevels[key].Activities = activities;
                                        transactionLevels[key].Name = projectName + GetProjectTreeStartingAtLastLevel(transaction.Activity);
                                    }
                                }
                                else
                                {
                                    transactionLevels.Add(key, new TransactionaActivityLevel { Transaction = transaction, Activities = activities, Level = activities.Count(), Name = projectName + GetProjectTreeStartingAtLastLevel(transaction.Activity) });
                                }
                            }

                            // Slots that resolved to the same project and path name share one fake
                            // account of type Project, so each distinct path gets its own row.
                            foreach (var treeGroup in transactionLevels.Select(t => t.Value).GroupBy(t => t.Name).ToList())
                            {
                                var fakeAccount = new LanvoTo.WebTime.Bocif.TimeAccount { Name = treeGroup.First().Name, StandardType = StandardAccountType.Project };

                                map.FakeAccounts.Add(new FakeAccountSummary { FakeAccount = fakeAccount, Transactions = treeGroup.Select(t => t.Transaction).ToList().Cast<TimeAccountTransaction>().ToList() });
                                projectAccounts.Add(new CorrectionAccountModel(parent, fakeAccount, false));
                            }
                        }

                        // All project rows go into a single group; without any time transaction
                        // that has an activity, ProjectAccounts stays null.
                        map.ProjectAccounts = new List<ProjectAccountGroupModel> { new ProjectAccountGroupModel(parent, projectAccounts) };
                    }

                    map.ProjectUnitAccounts = new List<ProjectUnitAccountGroupModel>();
                    var unitAccounts = new Dictionary<string, List<UnitAccountTransaction>>();
                    // Unit registrations are keyed by project name and activity path joined with a
                    // dash, and each key becomes one UnitAccount named by that key.
                    foreach (var registration in map.ActivityProgress.Where(o => o.IsUnitRegistration))
                    {
                        var key = registration.ProjectName + "-" + registration.ActivityPath;
                        if (!unitAccounts.ContainsKey(key))
                            unitAccounts.Add(key, new List<UnitAccountTransaction>());

                        var unitTransactions = unitAccounts[key];
                        // Only the amounts and the time are copied; the account is attached per
                        // key when the summaries are built below.
                        unitTransactions.Add(new UnitAccountTransaction
                        {
                            Amount = registration.UnitAmount,
                            SecondAmount = registration.SecondUnitAmount,
                            TransactionTime = registration.StartOrTime
                        });
                    }

                    // This list is built with the map like the project summary list. The unit group
                    // is added only when at least one unit registration exists, otherwise
                    // ProjectUnitAccounts is empty, not null.
                    map.FakeUnitAccounts = new List<FakeUnitAccountSummary>();
                    var accounts = new List<CorrectionAccountModel>();
                    foreach (var acc in unitAccounts)
                    {
                        LanvoTo.WebTime.Bocif.UnitAccount uAcc = new LanvoTo.WebTime.Bocif.UnitAccount { Name = acc.Key, StandardType = StandardAccountType.UnitWorkedTime, };
                        
                        map.FakeUnitAccounts.Add(new FakeUnitAccountSummary { FakeAccount = uAcc, Transactions = acc.Value });
                        accounts.Add(new CorrectionAccountModel(parent, uAcc, false));
                    }

                    if (accounts.Any())
                        map.ProjectUnitAccounts.Add(new ProjectUnitAccountGroupModel(parent, accounts));

                    // Pairs each workday interval with its membership id; Value throws if an id
                    // does not convert.
                    map.WorkdayIntervals = employment.ResourceMemberships.SelectMany(r => r.Workdays.SelectMany(w => w.WorkdayIntervals).Select(wi => KeyValuePair.New(r.Id.ToInternalInt().Value, wi))).ToList();
                    map.TimeTransactions = CorrectionAccountTransactionViewModel.FromEmployment(employment, parent, false).ToList();
                    map.TimeAccounts = CorrectionAccountModel.FromTransactions(map.TimeTransactions, parent).ToList();
                    // Only accounts of standard type Attendence are grouped into the standard time
                    // accounts.
                    map.StandardTimeAccounts = CorrectionStandardAccountGroupModel.Group(parent, map.TimeAccounts.Where(a => a.StandardType == StandardAccountType.Attendence), false).ToList();
                }
                return map;
            }
            return null;
        }

        /// <summary>
        /// Walks up to the project and joins the non-project activity names, each prefixed by a
        /// dash, top level first. Example: A1 under A under project P gives "-A-A1", so callers
        /// prepend the project name; a project or null gives an empty string.
        /// </summary>
        private static string GetProjectTreeStartingAtLastLevel(Activity activity)
        {
            if (activity != null && !activity.IsProject)
                return GetProjectTreeStartingAtLastLevel(activity.ParentActivity) + "-" + activity.Name;

            return "";
        }

        /// <summary>
        /// Lists the non-project activities from the leaf up to just below the project, re-indexed
        /// so 0 is the top level. Example: A1 under A gives {0: A, 1: A1}, whose count 2 is the
        /// depth compared above; a project gives an empty map, depth 0.
        /// </summary>
        private static Dictionary<int, string> GetActivitiesByLevelsStartingAtLastLevel(Activity activity)
        {
            if (activity.IsProject)
                return new Dictionary<int, string>();

            var current = activity;
            var dict = new Dictionary<int, string>();
            var i = 0;
            dict.Add(i, current.Name);
            while (current.ParentActivity != null && !current.ParentActivity.IsProject)
            {
                var parent = current.ParentActivity;
                i++;
                dict.Add(i, parent.Name);
                current = parent;
            }
            var activitiesByLevel = new Dictionary<int, string>();
            i = 0;
            foreach (var item in dict.OrderByDescending(o => o.Key))
            {
                activitiesByLevel.Add(i, item.Value);
                i++;
            }

            return activitiesByLevel;
        }

        /// <summary>
        /// Clears busy first whatever the result; a null bundle leaves every field as it was.
        /// ActivityProgress is assigned before CreatePreActiveRegistrations, which reads it. Change
        /// events come last, so listeners read a complete state.
        /// </summary>
        private void OnResourceModelsChanged(ProjectCorrectionModels models)
        {
            this.SetIsBusy(false);
            if (models != null)
            {
                _primaryResourceId = models.PrimaryResourceMembershipId;
                SetPropertyValue(ActivityProgressProperty, models.ActivityProgress, false);
                _resultingIntervals = models.ResultingIntervals;
                _projectIntervals = models.ProjectIntervals;
                _projectAccounts = models.ProjectAccounts;
                _timeAccounts = models.TimeAccounts;
                _standardTimeAccounts = models.StandardTimeAccounts;
                _projectUnitAccounts = models.ProjectUnitAccounts;
                _fakeAccounts = models.FakeAccounts;
                _fakeUnitAccounts = models.FakeUnitAccounts;
                _projectTransactions = models.ProjectTransactions;
                _timeTransactions = models.TimeTransactions;
                _unitTransactions = models.UnitTransactions;
                _workdayIntervals = models.WorkdayIntervals;
                _details = models.Details;
                CreatePreActiveRegistrations(ActivityProgress);
                CreateDayModels();
                RaisePropertyChangedEvent("TimeAccounts", "StandardTimeAccounts", "ProjectAccounts", "ProjectUnitAccounts", "HasProjectUnitAccounts", "TimeAccountTotals", "AccountTotals", "UnitAccountTotals", "HighlightedDay", "Details", "PreActiveActivityProgress");
                IsReadOnly = false;
            }
        }

        /// <summary>
        /// Looks for a registration that began before ViewPeriodStart and either has no end
        /// (EndDate equals MinValue) or ends after it. The first match is reloaded by id with its
        /// activity, activity item and project expanded, falling back to the local copy when the
        /// load returns null. With no match, an empty default dated now is used and marked IsEmpty.
        /// </summary>
        private void CreatePreActiveRegistrations(List<CorrectionActivityProgressViewModel> apRegistrations)
        {
            if (apRegistrations != null && apRegistrations.Any(o => o.Date < ViewPeriodStart && (o.EndDate == DateTime.MinValue || o.EndDate > ViewPeriodStart)))
            {
                var id = apRegistrations.First(o => o.Date < ViewPeriodStart && (o.EndDate == DateTime.MinValue || o.EndDate > ViewPeriodStart)).GetProgress().Id.ToInternalIdentifier().Value;
                var activityProgress = BocifModel.Current.ActivityProgress.Get(id, "activity/activityitem|activity/project");
                if (activityProgress != null)
                    _preActiveActvityProgressRegistration = new CorrectionActivityProgressViewModel(this, activityProgress);
                else
                    _preActiveActvityProgressRegistration = apRegistrations.First(o => o.Date < ViewPeriodStart && (o.EndDate == DateTime.MinValue || o.EndDate > ViewPeriodStart));


            }
            else
            {
                _preActiveActvityProgressRegistration = CorrectionActivityProgressViewModel.CreateDefault(this, ProjectSettings, DateTime.Now);
                _preActiveActvityProgressRegistration.IsEmpty = true;
            }
        }

        /// <summary>
        /// A null date invalidates every day; otherwise only days with DayStart &lt;= date &lt;
        /// DayEnd are invalidated. Nothing happens before the days exist.
        /// </summary>
        public void InvalidateEvents(DateTime? date)
        {
            if (_days != null && !date.HasValue)
            {
                _days.ForEach(d => d.InvalidateEvents());
            }
            else if (_days != null)
            {
                foreach (var workDay in _days.Where(d => d.DayStart <= date.Value && d.DayEnd > date.Value))
                {
                    workDay.InvalidateEvents();
                }
            }
        }

        /// <summary>
        /// Invalidates every day overlapping the span; for example, a registration from 23:00 to
        /// 01:00 touches two days.
        /// </summary>
        public void InvalidateEvents(DateTime start, DateTime end)
        {
            foreach (var workDay in _days.Where(d => end > d.DayStart && start < d.DayEnd))
            {
                workDay.InvalidateEvents();
            }
        }

        protected void OnSaveError(Exception ex)
        {
            OnSaveError();
        }

        /// <summary>
        /// After a save, a reload is requested, so the shown data comes from a fresh build.
        /// </summary>
        protected override void OnEndSave()
        {
            base.OnEndSave();
            OnRefresh();
        }

        protected override void OnCancelEdit()
        {
            base.OnCancelEdit();
        }

        /// <summary>
        /// Replaces the list with clones before editing, so changes during the session go to the
        /// copies, then invalidates all days so they pick up the new objects.
        /// </summary>
        protected override void OnBeginEdit()
        {
            base.OnBeginEdit();
            ActivityProgress = ActivityProgress != null ? ActivityProgress.Select(p => p.Clone()).ToList() : null;
            InvalidateEvents(null);
        }

        private IEnumerable<HourlyScheduleInterval> ClampToEmployment(HourlyScheduleInterval interval)
        {
            yield return interval;
        }

        /// <summary>
        /// Adds a time registration at the clicked time rounded to RegistrationResolution,
        /// invalidates the day of its start, and selects it.
        /// </summary>
        private void OnCreateActivityProgress(DateTime dateTime)
        {
            var activity = CorrectionActivityProgressViewModel.CreateDefault(this, ProjectSettings, RoundDateTime(dateTime));
            activity.IsRegistration = true;
            ActivityProgress.Add(activity);
            InvalidateEvents(activity.StartOrTime);
            activity.IsSelected = true;
        }

        /// <summary>
        /// Adds a manual transaction entry with zero duration at the rounded time;
        /// GetManualActivityProgressForDate returns entries flagged this way.
        /// </summary>
        private void OnCreateActivityTransaction(DateTime dateTime)
        {
            var activity = CorrectionActivityProgressViewModel.CreateDefault(this, ProjectSettings, RoundDateTime(dateTime));
            activity.IsTransaction = true;
            activity.DurationTimeSpan = TimeSpan.Zero;
            ActivityProgress.Add(activity);
            InvalidateEvents(activity.StartOrTime);
            activity.IsSelected = true;
        }

        /// <summary>
        /// With an end, every day the registration spanned is invalidated; otherwise only the day
        /// of its start.
        /// </summary>
        private void OnDeleteActivityProgress(CorrectionActivityProgressViewModel progress)
        {
            ActivityProgress.Remove(progress);
            if (progress.End.HasValue)
            {
                InvalidateEvents(progress.StartOrTime, progress.End.Value);
            }
            else
            {
                InvalidateEvents(progress.StartOrTime);
            }
        }

        /// <summary>
        /// Parses the minutes with the current culture; for example, "15" gives a 15-minute step
        /// that RoundDateTime then uses.
        /// </summary>
        private void OnSetResolution(string resolution)
        {
            RegistrationResolution = TimeSpan.FromMinutes(Double.Parse(resolution));
        }

        /// <summary>
        /// Rounds to the nearest multiple of RegistrationResolution counted from tick zero, with
        /// exactly half rounding up. Example with 5 minutes: 10:07:29 gives 10:05 and 10:07:30
        /// gives 10:10.
        /// </summary>
        private DateTime RoundDateTime(DateTime dateTime)
        {
            var remainder = dateTime.Ticks % RegistrationResolution.Ticks;
            var rounded = remainder >= (RegistrationResolution.Ticks / 2) ?
                dateTime.AddTicks(RegistrationResolution.Ticks - remainder) :
                    dateTime.AddTicks(-remainder);

            return rounded;
        }

        /// <summary>
        /// Sends an employee update, with only the id set and recalculate=true, for a period that
        /// starts and ends at dateTime.
        /// </summary>
        private void OnRecalculateDay(DateTime dateTime)
        {
            DoAsyncWork(() =>
                {
                    // Update the employee to trigger bocif automatic recalc.
                    var employee = new Employee()
                    {
                        Id = (_employeeId).ToIdentifierArray()
                    };
                    BocifModel.Current.Employees.Update(employee, _employeeId.ToString(),
                    new ViewPeriod(dateTime, dateTime),
                    new Dictionary<string, string> { { "recalculate", "true" } });
                });
        }

        /// <summary>
        /// Weeks start on Monday: DayOfWeek minus one, with Sunday's -1 wrapped to 6. Example: a
        /// Wednesday gives 2, so the period runs from the Monday two days earlier at midnight to
        /// the next Monday, seven days later.
        /// </summary>
        private void OnRecalculateWeek(DateTime dateTime)
        {
            var diff = (int)dateTime.DayOfWeek - 1;
            if (diff < 0)
                diff += 7;

            var week = new ViewPeriod(dateTime.AddDays(-1 * diff).Date, dateTime.AddDays(-1 * diff).Date.AddDays(7));
            DoAsyncWork(() =>
                {
                    // Update the employee to trigger bocif automatic recalc.
                    var employee = new Employee()
                    {
                        Id = (_employeeId).ToIdentifierArray()
                    };
                    BocifModel.Current.Employees.Update(employee, _employeeId.ToString(),
                    week,
                    new Dictionary<string, string> { { "recalculate", "true" } });
                });
        }


        /// <summary>
        /// The period runs from the first of the month to the first of the next month; for example,
        /// a 30-day month ends at day 30 plus one day.
        /// </summary>
        private void OnRecalculateMonth(DateTime dateTime)
        {
            DateTime startDate;
            int numberOfdays = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
            startDate = new DateTime(dateTime.Year, dateTime.Month, 1);
            DateTime endDate = new DateTime(dateTime.Year, dateTime.Month, numberOfdays).AddDays(1);

            DoAsyncWork(() =>
                {
                    // Update the employee to trigger bocif automatic recalc.
                    var employee = new Employee()
                    {
                        Id = (_employeeId).ToIdentifierArray()
                    };
                    BocifModel.Current.Employees.Update(employee, _employeeId.ToString(),
                    new ViewPeriod(startDate, endDate),
                    new Dictionary<string, string> { { "recalculate", "true" } });
                });
        }

        /// <summary>
        /// Recalculates the whole loaded period; before any load, both bounds are
        /// DateTime.MinValue.
        /// </summary>
        private void OnRecalculatePeriod()
        {
            DoAsyncWork(() =>
                {
                    // Update the employee to trigger bocif automatic recalc.
                    var employee = new Employee()
                    {
                        Id = (_employeeId).ToIdentifierArray()
                    };
                    BocifModel.Current.Employees.Update(employee, _employeeId.ToString(),
                    new ViewPeriod(ViewPeriodStart, ViewPeriodEnd),
                    new Dictionary<string, string> { { "recalculate", "true" } });
                });
        }
    }
}
