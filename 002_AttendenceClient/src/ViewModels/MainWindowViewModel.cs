/*
 * Keeps the attendance window's state: the visible and hidden employee lists, attendance and
 * absence chart data, the selected employee's details, the connection and error status, and the
 * window and column layout read from and written to Preferences. Loading starts in the constructor
 * and runs again whenever the refresh timer ticks after a server notification has set
 * _needRefresh, or when RefreshCommand runs. OnEmployeesLoaded rebuilds both lists, splitting
 * employees by the hidden employee numbers. The hide and restore handlers move rows between those
 * lists and save the hidden numbers. When a connection exists, a second timer polls the
 * notification channel every 20 seconds and shows or hides the error box.
 */
namespace AttendenceClient.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Printing;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using AttendenceClient.Framework;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.Bocif.Client;
    using LanvoTo.WebTime.DataModels;
    using LanvoTo.WebTime.ViewModels;
    using Localization = LanvoTo.WebTime.ViewModels.Localization;

    /// <summary>
    /// View model for the main window, usually reached through the lazily created static Instance.
    /// Most settings properties read and write Preferences directly, so a setting changed in one
    /// session is there on the next start.
    /// </summary>
    public class MainWindowViewModel : ViewModel
    {
        /// <summary>
        /// Backing field for Instance, filled on first access.
        /// </summary>
        private static MainWindowViewModel _instance;
        /// <summary>
        /// Default collection view over _employees, so the FilterEmployees predicate applies to any
        /// control bound to Employees through that view.
        /// </summary>
        private ListCollectionView _employeeView;
        private ObservableCollection<EmployeeViewModel> _employees;
        private string _filterText;
        /// <summary>
        /// Stays false until the first non-empty employee load finishes, which keeps ShowContent
        /// false until then.
        /// </summary>
        private bool _hasLoaded;
        private ICommand _printCommand;
        private ICommand _mailToCommand;
        private ICommand _hideEmployeeCommand;
        private ICommand _restoreEmployeeCommand;
        /// <summary>
        /// Set to true when a print error or an empty employee load puts a message in the error
        /// box, so that CheckServerTimer_Elapsed leaves the box alone. OnRefresh clears it.
        /// </summary>
        private bool _isErrorBoxBusy;
        private ObservableCollection<System.Globalization.CultureInfo> _languages;
        /// <summary>
        /// Employee numbers of hidden employees, parsed from and saved back to a comma-separated
        /// preference.
        /// </summary>
        private List<string> _deselectedEmployeesId;
        /// <summary>
        /// View models for hidden employees, filled by OnEmployeesLoaded and the hide handler and
        /// emptied one by one by the restore handler.
        /// </summary>
        private ObservableCollection<EmployeeViewModel> _deselectedEmployees;
        private System.Timers.Timer _refreshTimer;
        /// <summary>
        /// Set to true by OnResourceChange and read on each refresh-timer tick, so a reload happens
        /// only after a relevant server change.
        /// </summary>
        private bool _needRefresh;
        /// <summary>
        /// Id of the last selected employee, kept so that OnEmployeesLoaded can select that
        /// employee again after it replaces every view model.
        /// </summary>
        private int _lastSelectedEmployeeId;
        
        public MainWindowViewModel(ViewModel parent) : base(parent)
        {
            // Runs first because almost every step after it reads Preferences.
            AppHelper.CreatePreferencesIfNotExists();
            _employees = new ObservableCollection<EmployeeViewModel>();
            _employeeView = (ListCollectionView)CollectionViewSource.GetDefaultView(_employees);
            _employeeView.Filter = FilterEmployees;
            _isErrorBoxBusy = false;
            _languages = new ObservableCollection<CultureInfo>(AppHelper.GetAvailableLanguages());
            // Splitting the stored string keeps a trailing empty entry. For example, "12,34,"
            // becomes ["12","34",""]. The default "-0," becomes ["-0",""].
            _deselectedEmployeesId = Preferences.GetValueOrDefault<string>("Attendance_DeselectedEmployees", "-0,").Split(new char[] {','}).ToList();
            _deselectedEmployees = new ObservableCollection<EmployeeViewModel>();
            EmployeeDetails = new EmployeeDetailViewModel();
            _needRefresh = false;
            // RefreshTimer is in seconds and the timer expects milliseconds. The default 15 gives
            // 15000 ms.
            _refreshTimer = new System.Timers.Timer(RefreshTimer * 1000);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so OnRefresh can also
            // start from outside the UI thread.
            _refreshTimer.Elapsed += _refreshTimer_Elapsed;
            _refreshTimer.Start();
            // Subscribes to later connection changes. The direct call on the next line applies the
            // connection state that already exists when the view model is built.
            BocifModel.ModelChanged += OnBocifModelChanged;
            OnBocifModelChanged(this, EventArgs.Empty);
            // The command can run only while the base class's IsBusy is false.
            RefreshCommand = new DelegateCommand(OnRefresh, () => !IsBusy);
            // Starts the first organization and employee load straight away instead of waiting for
            // a timer tick.
            OnRefresh();
        }

        /// <summary>
        /// The refresh timer has elapsed
        /// </summary>
        /// <param name="sender">Context</param>
        private void _refreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A tick with no pending server change does nothing. A change can therefore take up to
            // RefreshTimer seconds to show up.
            if (_needRefresh)
            {
                OnRefresh();
            }
        }

        /// <summary>
        /// The details of the selected employee
        /// </summary>
        public EmployeeDetailViewModel EmployeeDetails
        {
            get;
            set;
        }

        /// <summary>
        /// The collection of deselected employees
        /// </summary>
        public ObservableCollection<EmployeeViewModel> DeselectedEmployees
        {
            get { return _deselectedEmployees; }
        }

        /// <summary>
        /// Command to refresh the data from the server
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand { get; private set; }

        /// <summary>
        /// The one and only main window ViewModel
        /// </summary>
        public static MainWindowViewModel Instance
        {
            get
            {
                // Created with no parent view model the first time any caller reads Instance.
                if (_instance == null)
                {
                    _instance = new MainWindowViewModel(null); // create the model here
                }
                return _instance;
            }
        }

        /// <summary>
        /// Print Command (Creates pagination of datagrid for printing)
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                // The command is built once, on first read, and then reused. It can execute only
                // while IsBusy is false. The same pattern is used for the mail, hide and restore
                // commands.
                return _printCommand ?? (_printCommand = new RelayCommand(param => OnPrintClick(param), param => !IsBusy));
            }
        }

        /// <summary>
        /// Mail to command (opens mail program according to mailto:
        /// </summary>
        public ICommand MailToCommand
        {
            get
            {
                return _mailToCommand ?? (_mailToCommand = new RelayCommand(param => OnMailToClick(param), param => !IsBusy));
            }
        }

        /// <summary>
        /// Hide employee command (Adds the employees to a list of hidden employees)
        /// </summary>
        public ICommand HideEmployeeCommand
        {
            get
            {
                return _hideEmployeeCommand ?? (_hideEmployeeCommand = new RelayCommand(param => OnHideEmployeeClick(param), param => !IsBusy));
            }
        }

        /// <summary>
        /// Restore employee command
        /// </summary>
        public ICommand RestoreEmployeeCommand
        {
            get
            {
                return _restoreEmployeeCommand ?? (_restoreEmployeeCommand = new RelayCommand(param => OnRestoreEmployeeClick(param), param => !IsBusy));
            }
        }

        /// <summary>
        /// The filter text
        /// </summary>
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                // After storing the text, the view is refreshed so that FilterEmployees runs again
                // on every row with the new text.
                _filterText = value;
                RaisePropertyChangedEvent("FilterText");
                _employeeView.Refresh();
            }
        }

        /// <summary>
        /// Collection of all the languages this application supports
        /// </summary>
        public ObservableCollection<System.Globalization.CultureInfo> Languages
        {
            get { return _languages; }
        }

        /// <summary>
        /// The current language
        /// </summary>
        public System.Globalization.CultureInfo Language
        {
            get
            {
                // Falls back to the current UI culture's name when no preference exists. If the
                // stored name is not among Languages, for example "xx-XX", the current UI culture
                // is returned instead of a match.
                string lang = Preferences.GetValueOrDefault<string>("Client_Culture", Thread.CurrentThread.CurrentUICulture.Name);

                if (Languages.Any(o => o.Name == lang))
                {
                    return Languages.First(l => l.Name == lang);
                }

                return Thread.CurrentThread.CurrentUICulture;
            }

            set
            {
                // Only saves the culture name and raises the change. Nothing here changes the
                // thread's culture.
                Preferences.SetValue<string>("Client_Culture", value.Name);
                RaisePropertyChangedEvent("Language");
            }
        }

        /// <summary>
        /// Is the application connected to a server?
        /// </summary>
        public bool IsConnected
        {
            // Connection is judged only by whether BocifModel.Current exists, not by the
            // notification channel's state.
            get { return (BocifModel.Current != null); }
        }

        /// <summary>
        /// Is the application not connected to the server?
        /// </summary>
        public bool IsNotConnected
        {
            get { return (BocifModel.Current == null); }
        }

        /// <summary>
        /// The list of employees to display in the grid
        /// </summary>
        public ObservableCollection<EmployeeViewModel> Employees
        {
            get { return _employees; }
        }

        /// <summary>
        /// Does any of the employees have an employee number?
        /// </summary>
        public bool HasEmployeeNumbers
        {
            get
            {
                if (_employees != null)
                {
                    // True when at least one visible employee has a non-empty number. Hidden
                    // employees are not counted.
                    return _employees.Where(e => e.EmployeeNumber != null && e.EmployeeNumber.Length > 0).Count() > 0;
                }

                return false;
            }
        }

        /// <summary>
        /// The name of the company
        /// </summary>
        public string CompanyName
        {
            get
            {
                if (_employees != null)
                {
                    // Uses the name of the first organization held by the current model.
                    return BocifModel.Current.Organizations.First().Name;
                }

                return null;
            }
        }

        /// <summary>
        /// The graph data for the attendance chart.
        /// The first string in the tupple is a string describing present/awway.
        /// The second value is the number of employees belonging to the chart
        /// </summary>
        public KeyValuePair<string, int>[] AttendenceChart
        {
            get
            {
                // Two entries, inside and outside, both counted from the visible list only. With
                // 10 visible employees of whom 7 are attending, the result is (inside, 7) and
                // (outside, 3). Hidden employees are in neither count.
                return new KeyValuePair<string, int>[] { new KeyValuePair<string, int>(Application.Current.Resources["Text-Inside"].ToString(), _employees.Where(e => e.IsAttending).Count()),
                                                         new KeyValuePair<string, int>(Application.Current.Resources["Text-Outside"].ToString(), _employees.Where(e => !e.IsAttending).Count()) };
            }
        }

        /// <summary>
        /// The graph data for the absence chart
        /// The string in the tupple is a reason for absence (Vacation, sick etc)
        /// The int value is the number of employees absent with given reason
        /// </summary>
        public List<KeyValuePair<string, int>> AbsenceChart
        {
            get
            {
                List<KeyValuePair<string, int>> data = new List<KeyValuePair<string, int>>();
                List<string> reasons = new List<string>();
                // This query is deferred, so each Count below runs it again over _employees.
                IEnumerable<EmployeeViewModel> absents = _employees.Where(e => !e.IsAttending);

                foreach (EmployeeViewModel emp in absents)
                {
                    // Collects each distinct reason once, in order of first appearance.
                    IEnumerable<string> res = reasons.Where(r => r == emp.AbsenceReson);

                    if (res.Count() == 0)
                    {
                        reasons.Add(emp.AbsenceReson);
                    }
                }

                foreach (string reson in reasons)
                {
                    // An empty reason gets the localized unknown-absence label instead of an empty
                    // key. For example, absences Vacation, Sick, Vacation and "" give (Vacation,
                    // 2), (Sick, 1) and (unknown, 1).
                    if (reson == string.Empty)
                    {
                        data.Add(new KeyValuePair<string, int>(Application.Current.Resources["Text-UnknownAbsence"].ToString(), absents.Count(s => s.AbsenceReson == reson)));
                    }
                    else
                    {
                        data.Add(new KeyValuePair<string, int>(reson, absents.Count(s => s.AbsenceReson == reson)));
                    }
                }

                return data;
            }
        }

        /// <summary>
        /// The current date and time
        /// </summary>
        public string CurrentDateTime
        {
            // A new value on every read. CheckServerTimer_Elapsed raises its change every 20
            // seconds, so a bound clock updates at that rate.
            get { return DateTime.Now.ToString(); }
        }

        /// <summary>
        /// The number of absent employees
        /// </summary>
        public string AbsenceCount
        {
            // Returned as a string and, like the charts, counts visible employees only.
            get { return _employees.Where(e => !e.IsAttending).Count().ToString(); }
        }

        /// <summary>
        /// Should the content of the application be displayed?
        /// </summary>
        public bool ShowContent
        {
            // Content shows only after a successful load and while no error is displayed.
            get { return (_hasLoaded && !ShowErrorBox); }
        }

        /// <summary>
        /// The error message to display
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Should the error box be displayed?
        /// </summary>
        public bool ShowErrorBox { get; set; }

        private bool _showDetailsPopup;
        /// <summary>
        /// Should the details popup be displayed?
        /// </summary>
        public bool ShowDetailsPopup
        {
            get { return _showDetailsPopup; }
            set
            {
                _showDetailsPopup = value;
                RaisePropertyChangedEvent("ShowDetailsPopup");
            }
        }

        private EmployeeViewModel _selectedEmployee;
        /// <summary>
        /// The currently selected employee
        /// </summary>
        public EmployeeViewModel SelectedEmployee
        {
            get { return _selectedEmployee; }
            set
            {
                // Setting null stores null and raises the change, but keeps the earlier id and
                // leaves the details as they were.
                _selectedEmployee = value;

                if (_selectedEmployee != null)
                {
                    // The id is remembered before the details are loaded so that a later reload
                    // can find this employee again among the new view models.
                    _lastSelectedEmployeeId = _selectedEmployee.Employee.Id.ToInternalInt().Value;
                    EmployeeDetails.LoadDetails(_selectedEmployee.Employee.Id.ToInternalInt().Value);
                }

                RaisePropertyChangedEvent("SelectedEmployee");
            }
        }

        /// <summary>
        /// The window position top in pixels
        /// </summary>
        public string WindowPositionTop
        {
            get 
            { 
                // Window position and size are stored as strings. "10" is the default for both top
                // and left.
                return Preferences.GetValueOrDefault<string>("Attendance_WindowPositionTop", "10");
            }
            set
            {
                Preferences.SetValue<string>("Attendance_WindowPositionTop", value);
                RaisePropertyChangedEvent("WindowPositionTop");
            }
        }

        /// <summary>
        /// Time in seconds before refresh
        /// </summary>
        public int RefreshTimer
        {
            get
            {
                // Seconds between refresh checks. Defaults to 15 when no preference is set.
                return Preferences.GetValueOrDefault<int>("Attendance_RefreshTimer", 15);
            }
            set
            {
                Preferences.SetValue<int>("Attendance_RefreshTimer", value);
                RaisePropertyChangedEvent("RefreshTimer");

                // The new value is saved before the timer is restarted. Stopping and starting
                // applies the interval at once: for example, 30 becomes 30000 ms. Timer.Interval
                // rejects zero or negative values with an ArgumentException, even though the value
                // has already been saved.
                _refreshTimer.Stop();
                _refreshTimer.Interval = value * 1000;
                _refreshTimer.Start();
            }
        }

        /// <summary>
        /// The window position left in pixels
        /// </summary>
        public string WindowPositionLeft
        {
            get { 
                return Preferences.GetValueOrDefault<string>("Attendance_WindowPositionLeft", "10");
            }
            set
            {
                Preferences.SetValue<string>("Attendance_WindowPositionLeft", value);
                RaisePropertyChangedEvent("WindowPositionLeft");
            }
        }

        /// <summary>
        /// Should the window be always be visible at the position it's placed
        /// </summary>
        public bool AlwaysOnTop
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("Attendance_AlwaysOnTop", false);
            }
            set
            {
                Preferences.SetValue<bool>("Attendance_AlwaysOnTop", value);
                RaisePropertyChangedEvent("AlwaysOnTop");
            }
        }

        /// <summary>
        /// Should the column Employee Latest Registration be shown?
        /// </summary>
        public bool IsColumnEmployeeLatestRegistrationVisible
        {
            get
            {
                // Defaults to showing the latest-registration column.
                return Preferences.GetValueOrDefault<bool>("Attendance_IsColumnEmployeeLatestRegistrationVisible", true);
            }
            set
            {
                Preferences.SetValue<bool>("Attendance_IsColumnEmployeeLatestRegistrationVisible", value);
                RaisePropertyChangedEvent("IsColumnEmployeeLatestRegistrationVisible");
            }
        }

        /// <summary>
        /// The window width in pixels
        /// </summary>
        public string WindowWidth
        {
            get {
                return Preferences.GetValueOrDefault<string>("Attendance_WindowWidth", "800"); 
            }
            set
            {
                Preferences.SetValue<string>("Attendance_WindowWidth", value);
                RaisePropertyChangedEvent("WindowWidth");
            }
        }

        /// <summary>
        /// The window height in pixels
        /// </summary>
        public string WindowHeight
        {
            get { 
                return Preferences.GetValueOrDefault<string>("Attendance_WindowHeight", "620"); 
            }
            set
            {
                Preferences.SetValue<string>("Attendance_WindowHeight", value);
                RaisePropertyChangedEvent("WindowHeight");
            }
        }

        /// <summary>
        /// The column size of status
        /// </summary>
        public int ColumnStatusWidth
        {
            get
            {
                // Each column width follows the same pattern: a pixel width saved under its own
                // Attendance_ key, with a default used when the key is missing.
                return Preferences.GetValueOrDefault<int>("Attendance_ColumnStatusWidth", 60);
            }
            set
            {
                Preferences.SetValue<int>("Attendance_ColumnStatusWidth", value);
                RaisePropertyChangedEvent("ColumnStatusWidth");
            }
        }

        /// <summary>
        /// The column size of name
        /// </summary>
        public int ColumnNameWidth
        {
            get
            {
                return Preferences.GetValueOrDefault<int>("Attendance_ColumnNameWidth", 120);
            }
            set
            {
                Preferences.SetValue<int>("Attendance_ColumnNameWidth", value);
                RaisePropertyChangedEvent("ColumnNameWidth");
            }
        }

        /// <summary>
        /// The column width of unit
        /// </summary>
        public int ColumnUnitWidth
        {
            get
            {
                return Preferences.GetValueOrDefault<int>("Attendance_ColumnUnitWidth", 100);
            }
            set
            {
                Preferences.SetValue<int>("Attendance_ColumnUnitWidth", value);
                RaisePropertyChangedEvent("ColumnUnitWidth");
            }
        }

        /// <summary>
        /// The column width of Employee Number
        /// </summary>
        public int ColumnEmployeeNumberWidth
        {
            get
            {
                return Preferences.GetValueOrDefault<int>("Attendance_ColumnEmployeeNumberWidth", 100);
            }
            set
            {
                Preferences.SetValue<int>("Attendance_ColumnEmployeeNumberWidth", value);
                RaisePropertyChangedEvent("ColumnEmployeeNumberWidth");
            }
        }

        /// <summary>
        /// The column width of Employee Latest Registration
        /// </summary>
        public int ColumnEmployeeLatestRegistrationWidth
        {
            get
            {
                return Preferences.GetValueOrDefault<int>("Attendance_ColumnEmployeeLatestRegistrationWidth", 100);
            }
            set
            {
                Preferences.SetValue<int>("Attendance_ColumnEmployeeLatestRegistrationWidth", value);
                RaisePropertyChangedEvent("ColumnEmployeeLatestRegistrationWidth");
            }
        }

        /// <summary>
        /// The column width of Organizational Tree
        /// </summary>
        public int ColumnOrganizationalTreeWidth
        {
            get
            {
                return Preferences.GetValueOrDefault<int>("Attendance_ColumnOrganizationalTreeWidth", 100);
            }
            set
            {
                Preferences.SetValue<int>("Attendance_ColumnOrganizationalTreeWidth", value);
                RaisePropertyChangedEvent("ColumnOrganizationalTreeWidth");
            }
        }

        /// <summary>
        /// The column width of is Hidden
        /// </summary>
        public int ColumnHideEmployeeWidth
        {
            get
            {
                return Preferences.GetValueOrDefault<int>("Attendance_ColumnHideEmployeeWidth", 100);
            }
            set
            {
                Preferences.SetValue<int>("Attendance_ColumnHideEmployeeWidth", value);
                RaisePropertyChangedEvent("ColumnHideEmployeeWidth");
            }
        }

        /// <summary>
        /// An empty filter shows everyone. Otherwise a row matches on a case-insensitive substring
        /// of the name, unit or employee number. A null name or unit that gets checked throws.
        /// </summary>
        private bool FilterEmployees(object emp)
        {
            // The view only passes EmployeeViewModel items, so the cast holds for rows of
            // _employees.
            EmployeeViewModel employee = (EmployeeViewModel)emp;

            if (string.IsNullOrEmpty(_filterText))
            {
                return true;
            }

            // Both sides are lowercased on each call. For example, the filter "ANN" matches the
            // name "Anna".
            if (employee.Name.ToLower().Contains(_filterText.ToLower()))
            {
                return true;
            }

            if (employee.OrganizationalUnit.ToLower().Contains(_filterText.ToLower()))
            {
                return true;
            }

            if (employee.EmployeeNumber != null && employee.EmployeeNumber.ToLower().Contains(_filterText.ToLower()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Is the server licensed for project
        /// </summary>
        public bool HasProjectLicense { get; set; }

        /// <summary>
        /// Is the server licened for costcentres
        /// </summary>
        public bool HasCostcentreLicense { get; set; }

        /// <summary>
        /// Is the column with organizalTreeNodes visible
        /// </summary>
        public bool IsColumnOrganizationalTreeVisible
        {
            get
            {
                // Unlike the latest-registration column, this column starts hidden.
                return Preferences.GetValueOrDefault<bool>("Attendance_IsColumnOrganizationalTreeVisible", false);
            }
            set
            {
                Preferences.SetValue<bool>("Attendance_IsColumnOrganizationalTreeVisible", value);
                RaisePropertyChangedEvent("IsColumnOrganizationalTreeVisible");
            }
        }

        private void OnBocifModelChanged(object sender, EventArgs args)
        {
            // Pairs an empty work step with a completion step, so OnConnected runs through the
            // same DoAsyncWork path as the data loads.
            DoAsyncWork(
                () =>
                {
                    // nothing
                },
                () =>
                {
                    OnConnected(BocifModel.Current != null);
                });
        }

        /// <summary>
        /// Called when we connected/disconnected to the bocif server
        /// </summary>
        /// <param name="isConnected">Connection status</param>
        private void OnConnected(bool isConnected)
        {
            // Both properties are raised together because they always change as a pair.
            RaisePropertyChangedEvent("IsConnected", "IsNotConnected");

            if (isConnected)
            {
                // Notifications are turned on before the handlers are attached.
                // OnNotificationsConnected subscribes to the calculation queue, and
                // OnResourceChange marks that a refresh is needed.
                BocifModel.Current.EnableNotifications();
                BocifModel.Current.Notifications.Connected += OnNotificationsConnected;
                BocifModel.Current.Notifications.ResourceChanged += this.OnResourceChange;

                // A new 20-second polling timer is created on each connect. It is held only
                // through its Elapsed subscription.
                System.Timers.Timer checkServerTimer = new System.Timers.Timer(20000);
                checkServerTimer.Elapsed += CheckServerTimer_Elapsed;
                checkServerTimer.Start();
            }
        }

        /// <summary>
        /// The check server timer elapsed
        /// </summary>
        /// <param name="sender">Event</param>
        /// <param name="e">Context</param>
        private void CheckServerTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // While a print error or an empty-load message is showing, the poll returns early so
            // that message stays up.
            if (_isErrorBoxBusy)
            {
                return;
            }

            // When the notification channel has dropped, this tries to reconnect and shows the
            // reconnecting message.
            if (BocifModel.Current.Notifications.IsConnected == false)
            {
                try
                {
                    BocifModel.Current.Notifications.Connect();
                    ShowErrorBox = false;
                }
                catch (Exception)
                {
                    ErrorMessage = Application.Current.Resources["Text-ServerDisconnectedTryingToReconnect"].ToString();
                    ShowErrorBox = true;
                }

                ErrorMessage = Application.Current.Resources["Text-ServerDisconnectedTryingToReconnect"].ToString();
                ShowErrorBox = true;
            }
            else
            {
                ShowErrorBox = false;
            }

            // CurrentDateTime is raised here as well, so a bound clock updates with every poll.
            RaisePropertyChangedEvent("ErrorMessage", "ShowErrorBox", "CurrentDateTime");
        }

        /// <summary>
        /// Something was updated on server
        /// </summary>
        /// <param name="sender">Event</param>
        /// <param name="e">Context</param>
        private void OnResourceChange(object sender, ResourceChangedEventArgs e)
        {
            // Only the deletion of a calculation-queue entry counts as a reason to reload. Other
            // resource changes are ignored.
            if (e.Resource == "CalcQueue" && e.Type == "Delete")
            {
                _needRefresh = true;
            }
        }

        /// <summary>
        /// Subscribe to calc queue when connected to server
        /// </summary>
        /// <param name="sender">Context</param>
        /// <param name="e">Context</param>
        private void OnNotificationsConnected(object sender, EventArgs e)
        {
            // Caluculation queue
            BocifModel.Current.Notifications.Subscribe("calcqueue", null, null);
        }

        /// <summary>
        /// Refresh data
        /// </summary>
        private void OnRefresh()
        {
            // Clearing the busy flag lets the server poll manage the error box again. _needRefresh
            // is reset before the loads start, so a change that arrives during loading triggers
            // one more refresh.
            _isErrorBoxBusy = false;
            _needRefresh = false;

            try
            {
                Dictionary<string, string> queryParameters = new Dictionary<string, string>();
                // Passed to the employee query as the "onlyprimary" parameter set to "true".
                queryParameters.Add("onlyprimary", "true");
                // A pipe-separated list of related data to fetch with each employee, starting with
                // the latest registration.
                string include = "registration;getlatest=true|employment/attendancestatus|employment/resourcemembership/organizationalunit|employment/contract";

                // The two loads are started one after the other. Nothing here controls which of
                // them finishes first.
                DoAsyncWork(
                () =>
                {
                    return BocifModel.Current.Organization.GetAll(ViewPeriod.Now);
                },
                (organizations) =>
                {
                    OnOrganizationLoaded(organizations);
                });

                DoAsyncWork(
                () =>
                {
                    return BocifModel.Current.Employees.GetAll(ViewPeriod.Now, include, null, queryParameters);
                },
                (emps) =>
                {
                    OnEmployeesLoaded(emps);
                });
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                ShowErrorBox = true;
                RaisePropertyChangedEvent("ShowErrorBox", "ErrorMessage");
            }
        }

        /// <summary>
        /// Organization loaded from server
        /// </summary>
        /// <param name="organizations">The organizations</param>
        private void OnOrganizationLoaded(Organization[] organizations)
        {
            // Licensing is read from the first organization returned. An empty array makes First
            // throw.
            HasProjectLicense = organizations.First().Licensing.ProjectReporting;
            HasCostcentreLicense = organizations.First().Licensing.CostCentreReporting;
            RaisePropertyChangedEvent("HasProjectLicense", "HasCostcentreLicense");
        }

        /// <summary>
        /// Mail to click
        /// </summary>
        /// <param name="o">Context</param>
        private void OnMailToClick(object o)
        {
            // The command parameter's text becomes the process to start, for example a mailto:
            // address that the system hands to its registered mail program.
            ProcessStartInfo p = new ProcessStartInfo(o.ToString());
            Process.Start(p);
        }

        /// <summary>
        /// Hide employee click
        /// </summary>
        /// <param name="o">Context</param>
        private void OnHideEmployeeClick(object o)
        {
            // The hide command's parameter is an Employee, while the restore command's parameter
            // is an EmployeeViewModel.
            Employee emp = o as Employee;

            // The visible row is found by employee number. First throws if no visible row has that
            // number.
            EmployeeViewModel toRemove = _employees.First(e => e.EmployeeNumber == emp.EmployeeNumber);
            _employees.Remove(toRemove);

            _deselectedEmployees.Add(new EmployeeViewModel(emp));
            _deselectedEmployeesId.Add(emp.EmployeeNumber);

            string newDeselectedEmployeesIdString = "";

            // The list is rebuilt without empty entries. For example, ["-0","","12"] becomes
            // "-0,12,". Each id ends with a comma, matching the format the constructor parses.
            foreach (string id in _deselectedEmployeesId)
            {
                if (id != "")
                {
                    newDeselectedEmployeesIdString += id + ",";
                }
            }

            Preferences.SetValue<string>("Attendance_DeselectedEmployees", newDeselectedEmployeesIdString);
            RaisePropertyChangedEvent("Employees", "DeselectedEmployees");
        }

        /// <summary>
        /// Restore employee click
        /// </summary>
        /// <param name="o">Context</param>
        private void OnRestoreEmployeeClick(object o)
        {
            EmployeeViewModel toRestore = o as EmployeeViewModel;

            // The restored employee is added at the end of the visible list. The view's filter
            // still applies to it.
            _employees.Add(toRestore);
            _deselectedEmployees.Remove(toRestore);
            // List.Remove removes only the first matching number, so a number stored twice stays
            // hidden once.
            _deselectedEmployeesId.Remove(toRestore.EmployeeNumber);

            string newDeselectedEmployeesIdString = "";

            foreach (string id in _deselectedEmployeesId)
            {
                if (id != "")
                {
                    newDeselectedEmployeesIdString += id + ",";
                }
            }

            Preferences.SetValue<string>("Attendance_DeselectedEmployees", newDeselectedEmployeesIdString);
            RaisePropertyChangedEvent("Employees", "DeselectedEmployees");
        }

        /// <summary>
        /// Print clicked
        /// </summary>
        /// <param name="o">Context</param>
        private void OnPrintClick(object o)
        {
            try
            {
                DataGrid dataGridPrint = new DataGrid();
                // The command parameter is the grid to print.
                dataGridPrint = o as DataGrid;

                // Open Dialog..
                PrintDialog printDialog = new PrintDialog();
                // The dialog starts on the default local print queue, with that queue's default
                // ticket set to landscape.
                printDialog.PrintQueue = LocalPrintServer.GetDefaultPrintQueue();
                printDialog.PrintTicket = printDialog.PrintQueue.DefaultPrintTicket;
                printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;

                if (printDialog.ShowDialog() == true)
                {
                    // The hide-button column is left out of the printout by matching its localized
                    // header text.
                    List<string> skipCollumns = new List<string>();
                    skipCollumns.Add(Localization.GetString("Text-DG-HideEmployee"));
                    // Pages are sized to the printable area the dialog reports after the user
                    // confirms.
                    DataGridPaginator paginator = new DataGridPaginator(dataGridPrint, new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight), skipCollumns);
                    printDialog.PrintDocument(paginator, "");
                }
            }
            catch (Exception ex)
            {
                // The busy flag stops the 20-second server poll from clearing this error message.
                _isErrorBoxBusy = true;
                ErrorMessage = ex.Message;
                ShowErrorBox = true;
                RaisePropertyChangedEvent("ShowErrorBox", "ErrorMessage");
            }
        }

        /// <summary>
        /// Employees loaded from server
        /// </summary>
        /// <param name="emps">The employees as array</param>
        private void OnEmployeesLoaded(Employee[] emps)
        {
            // An empty result leaves both lists as they were, shows the rights message and sets
            // the busy flag, so the server poll does not hide that message.
            if (emps.Count() == 0)
            {
                _isErrorBoxBusy = true;
                ErrorMessage = Application.Current.Resources["Text-CantFindEmployeesCheckUserRights"].ToString();
                ShowErrorBox = true;
                RaisePropertyChangedEvent("ErrorMessage", "ShowErrorBox", "ShowContent");
                return;
            }

            // Both lists are emptied and rebuilt from the server result. Every view model is new,
            // so the earlier SelectedEmployee object no longer appears in either list.
            ShowErrorBox = false;
            _employees.Clear();
            _deselectedEmployees.Clear();

            foreach (var emp in emps)
            {
                // Whether an employee is hidden depends only on the employee number, so employees
                // who share a number, or have none, are sorted into the same list.
                if (!_deselectedEmployeesId.Contains(emp.EmployeeNumber))
                {
                    _employees.Add(new EmployeeViewModel(emp));
                }
                else
                {
                    _deselectedEmployees.Add(new EmployeeViewModel(emp));
                }
            }

            // Only a non-empty load reaches this point, so ShowContent can become true only after
            // one.
            _hasLoaded = true;

            // The charts, counts and lists are computed from _employees, so they are raised
            // together after the rebuild.
            RaisePropertyChangedEvent(
                "AttendenceChart",
                "AbsenceChart",
                "ShowContent",
                "ShowErrorBox",
                "ErrorMessage",
                "Employees",
                "DeselectedEmployees",
                "HasEmployeeNumbers");

            // Selects the previously selected employee again by id, which also reloads
            // EmployeeDetails. If that employee is now hidden or missing, the selection stays as
            // it was.
            if (_employees.Any(o => o.Employee.Id.ToInternalInt().Value == _lastSelectedEmployeeId))
            {
                SelectedEmployee = Employees.First(o => o.Employee.Id.ToInternalInt().Value == _lastSelectedEmployeeId);
            }
        }
    }
}
