/*
 * Main view model of the personal time client. It registers itself as the notification service,
 * waits for the connection model to change, then loads the current employee and builds the list of
 * tab view models. Control runs from the constructor to BocifModelChanged when a connection
 * becomes current, then through an asynchronous employee load to OnEmployeeLoaded, which checks
 * rights before deciding which tabs to add. The same instance is the parent of every tab, gives
 * them the shared server clock and shows their notifications.
 */
namespace LanvoTo.WebTime.PersonalClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRITANEX.Collections;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;
    using LanvoTo.WebTime.ViewModels;

    public class PersonalClientViewModel : ViewModel, INotificationService
    {
        private LogonViewModel _logonModel;
        private List<ViewModel> _viewModels;
        private List<string> _rights;
        private ServerClockViewModel _serverClock;
        private bool hasNotification;
        private string notification;

        /// <summary>
        /// Localization is initialized and the services are registered before any child view model
        /// is created, and the ModelChanged handler is attached before the logon model exists, so a
        /// connection made through it is seen.
        /// </summary>
        public PersonalClientViewModel()
        {
            SR.Initialize();
            ViewService.RegisterService<INotificationService>(this);
            ViewService.RegisterService<IMessageBoxService>(new MessageBoxHelper());

            BocifModel.ModelChanged += BocifModelChanged;
            
            _logonModel = new LogonViewModel(this, true);
            _rights = new List<string>();
            _serverClock = new ServerClockViewModel(this);

            // Runs last, so a language passed in the activation URI is applied after localization
            // has been initialized.
            PersonalClientInstaller.EnsureInstallState();
        }
        
        private void BocifModelChanged(object sender, EventArgs args)
        {
            // With no current model nothing is loaded, and the existing tabs are left as they are.
            if(BocifModel.Current != null)
            {
                BocifModel.Current.EnableNotifications();

                //Do Global Initialization
                GlobalViewModel.Init();
                this._logonModel.CheckLogo();
                
                // The employee query runs through DoAsyncWork, and OnEmployeeLoaded receives its
                // result; the filter and include paths are passed through unchanged.
                DoAsyncWork(()=> BocifModel.Current.Employees.Get("!", ViewPeriod.UntilNow, "employeeimage|employment/contract/contractreason/registrationreasongroup/registrationreason|employment/resourcemembership/accountbalance/account|employment/resourcemembership/organizationalunit/costcentre|"),
                    OnEmployeeLoaded
                );
            }
        }

        void OnEmployeeLoaded(Employee employee)
        {
            // A null result changes nothing: no tabs are built and no connection flags are
            // announced.
            if (employee != null)
            {
                this.MessageControlViewModel = new MessageControlViewModel(this, false);
                this.RaisePropertyChangedEvent("MessageControlViewModel");

                // Rights must be checked before the tab list is built, because ShowDeviation
                // decides whether the deviation tab is added.
                this.CheckRights(employee);
                this._serverClock.UpdateClock();
                // The tab order is fixed: overview, workday and register, then deviation if
                // permitted, then the two project tabs when the licence allows project reporting.
                // Each tab gets this instance as its parent and the same employee.
                this.ViewModels = new List<ViewModel>() 
                { 
                    new OverviewViewModel(this, true, employee),
                    new PersonalWorkdayViewModel(this, true, employee),
                    new RegisterViewModel(this, true, employee),
                };

                if (ShowDeviation)
                {
                    this.ViewModels.Add(new NewDeviationViewModel(this, true, employee));
                }

                if (LicenseViewModel.Current.HasProjectReporting)
                {
                    this.ViewModels.Add(new ProjectRegistrationViewModel(this, true, employee));
                    this.ViewModels.Add(new ActivityProgressWeekViewModel(this, true, employee));
                }

                // WindowWidth is a plain auto-property, so its change is announced here together
                // with the connection flags.
                WindowWidth = 525;
                this.RaisePropertyChangedEvent("IsConnected", "IsNotConnected", "WindowWidth");
            }
        }

        /// <summary>
        /// Asks the server for six rights in one call and maps them to the deviation flags. All
        /// flags are reset first. Lacking either RegistrationReason_Read or Contract_Read ends the
        /// check with ShowDeviation false. Each create right then sets its own flag. Example: both
        /// read rights granted, only DeviationExit_Create granted and Deviation_Read denied gives
        /// ShowDeviationExit true but ShowDeviation false.
        /// </summary>
        private void CheckRights(Employee employee)
        {
            string employeeId = employee.Id.ToInternalInt().ToString();
            Dictionary<string, string> permissionArguments = new Dictionary<string, string>();
            ShowDeviation = ShowDeviationEntry = ShowDeviationExit = ShowDeviationFullDayAbsence = false;

            permissionArguments.Add("employeeid", employeeId);
            permissionArguments.Add("attributes", "RegistrationReason_Read,Contract_Read,DeviationEntry_Create,DeviationExit_Create,DeviationFullDayAbsence_Create,Deviation_Read");
            // First throws if the result has no entry for a requested attribute, so the server is
            // expected to return one entry for each attribute listed.
            var permissionChecks = BocifModel.Current.PermissionCheck.GetAll(null, null, permissionArguments).ToList();

            if (permissionChecks.First(o => o.RightsAttribute == RightsAttribute.RegistrationReason_Read).HasPermission)
            {
                _rights.Add("RegistrationReason_Read");
                ShowDeviation = true;
            }
            else
            {
                ShowDeviation = false;
                return;
            }

            if (permissionChecks.First(o => o.RightsAttribute == RightsAttribute.Contract_Read).HasPermission)
            {
                _rights.Add("Contract_Read");
                ShowDeviation = true;
            }
            else
            {
                ShowDeviation = false;
                return;
            }

            if (permissionChecks.First(o => o.RightsAttribute == RightsAttribute.DeviationEntry_Create).HasPermission)
            {
                _rights.Add("DeviationEntry_Create");
                ShowDeviation = true;
                ShowDeviationEntry = true;
            }

            if (permissionChecks.First(o => o.RightsAttribute == RightsAttribute.DeviationExit_Create).HasPermission)
            {
                _rights.Add("DeviationExit_Create");
                ShowDeviation = true;
                ShowDeviationExit = true;
            }

            if (permissionChecks.First(o => o.RightsAttribute == RightsAttribute.DeviationFullDayAbsence_Create).HasPermission)
            {
                _rights.Add("DeviationFullDayAbsence_Create");
                ShowDeviation = true;
                ShowDeviationFullDayAbsence = true;
            }

            if (permissionChecks.First(o => o.RightsAttribute == RightsAttribute.DeviationFullDayAbsence_Create).HasPermission)
            {
                _rights.Add("DeviationFullDayAbsence_Create");
                ShowDeviation = true;
                ShowDeviationFullDayAbsence = true;
            }

            //Check if user has access to see list of deviations
            if (ShowDeviation)
            {
                // ShowDeviation is already true here once both read rights passed, so the
                // deviation tab finally depends on Deviation_Read; clearing it leaves the entry,
                // exit and absence flags as they were.
                if (permissionChecks.First(o => o.RightsAttribute == RightsAttribute.Deviation_Read).HasPermission)
                {
                    _rights.Add("Deviation_Read");
                }
                else
                {
                    ShowDeviation = false;
                }
            }
        }

        /// <summary>
        /// These flags are plain auto-properties with no change notification; CheckRights sets them
        /// before the tabs are created.
        /// </summary>
        public bool ShowDeviation
        {
            get;
            set;
        }

        public bool ShowDeviationEntry
        {
            get;
            set;
        }

        public bool ShowDeviationExit
        {
            get;
            set;
        }

        public bool ShowDeviationFullDayAbsence
        {
            get;
            set;
        }

        public ServerClockViewModel ServerClock
        {
            get
            {
                return _serverClock;
            }
        }

        /// <summary>
        /// Both connection flags are computed from BocifModel.Current and are announced only from
        /// OnEmployeeLoaded.
        /// </summary>
        public bool IsConnected
        {
            get { return BocifModel.Current != null; }
        }

        public bool IsNotConnected
        {
            get { return BocifModel.Current == null; }
        }

        public LogonViewModel LogonModel
        {
            get
            {
                return _logonModel;
            }
        }

        public List<ViewModel> ViewModels
        {
            get
            {
                return this._viewModels;
            }
            private set
            {
                this._viewModels = value;
                this.RaisePropertyChangedEvent("ViewModels");
            }
        }

        /// <summary>
        /// Set in OnEmployeeLoaded with an explicit change event, since this auto-property raises
        /// none itself.
        /// </summary>
        public MessageControlViewModel MessageControlViewModel { get; set; }

        #region INotificationService implementation
        /// <summary>
        /// Clears HasNotification at once, then sets the text and the flag again at idle priority.
        /// Each call therefore gives bound views a false-to-true change, even when the same text is
        /// shown twice in a row.
        /// </summary>
        public void DisplayNotification(string text)
        {
            HasNotification = false;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action) (() =>
                                                                                                                                {
                                                                                                                                    this.Notification = text;
                                                                                                                                    this.HasNotification = true;
                                                                                                                                }));
        }

        public bool HasNotification
        {
            get { return hasNotification; }
            // The event is raised on every assignment, even when the value does not change.
            set
            {
                hasNotification = value;
                this.RaisePropertyChangedEvent("HasNotification");
            }
        }

        public string Notification
        {
            get { return notification; }
            set
            {
                notification = value;
                this.RaisePropertyChangedEvent("Notification");
            }
        }
        #endregion

        public int WindowWidth { get; set; }
    }
}
