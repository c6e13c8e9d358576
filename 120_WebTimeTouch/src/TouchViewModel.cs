/*
 * Runs a touch time-clock terminal as a state machine over TouchViewState, where SetState is the
 * one place that changes the screen state, its message and the idle timer that later resets the
 * screen to Idle. A keypad login goes from wakeup to employee number, then to signature if the
 * server rejects the number alone, then fetches the employee and shows the registration screen. A
 * USB scanner login goes through CodeMonitor, which either loads the employee the same way or
 * registers at once. Each server call is handed to DoAsyncWork with success and error callbacks,
 * which return to Idle or to the registration screen. The login and action handlers share
 * _employee, _employeeNumber, _signature, _employeeName and _allCostCenters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PRITANEX.Localization.Messaging;
using M3.Presentation.ViewModel;
using System.Xml.Linq;
using System.IO;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;
using System.Collections.ObjectModel;

namespace WebTimeTouch
{
    /// <summary>
    /// View model behind the terminal screen. The view binds to its commands and properties, and
    /// the child view models for settings, background and server clock get a reference back to it.
    /// </summary>
    public class TouchViewModel : ViewModel
    {
        /// <summary>
        /// Null while the scanner is off. StartUsbReaderMonitor creates it and StopUsbReaderMonitor
        /// disposes it and sets it back to null.
        /// </summary>
        private CodeMonitor _codeMonitor;
        /// <summary>
        /// Name of the configured scanner, read from the XML configuration file. A scan counts only
        /// when its parsed device name equals this value.
        /// </summary>
        private string _deviceName;
        private string _employeeName;
        /// <summary>
        /// Shown to the user. It holds the configured name after loading, or the name of the last
        /// scanner that did not match.
        /// </summary>
        private string _newDeviceName;
        /// <summary>
        /// Starts false. SetState sets it back to false on every state other than Idle while the
        /// RSS reader is enabled.
        /// </summary>
        private bool _expandRss;
        /// <summary>
        /// Default idle timeout for input screens, messages and errors. The EmployeeNumber and
        /// Signature setters also rearm the timer with it on every change.
        /// </summary>
        public static TimeSpan ShortTimeout = TimeSpan.FromSeconds(10);
        public static TimeSpan LongTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Not used in this class. The other shared timeouts are read where they are needed: 10 s
        /// here, 120 s for the settings screen.
        /// </summary>
        public static TimeSpan VeryShortTimeout = TimeSpan.FromSeconds(2);
        public static TimeSpan VeryLongTimeout = TimeSpan.FromSeconds(120);
        /// <summary>
        /// Updated once a second by the clock timer through the Now setter.
        /// </summary>
        private DateTime _now = DateTime.Now;
        private TouchSettingsViewModel _settings;
        private TouchBackgroundViewModel _background;
        /// <summary>
        /// Read through State. It changes only in SetState, or in DesignerState while in design
        /// mode.
        /// </summary>
        private TouchViewState _state;
        private DispatcherTimer _clockTimer;
        /// <summary>
        /// A single countdown. Each call to ResetIdleTimer restarts it, and when it fires,
        /// ResetState returns the screen to Idle.
        /// </summary>
        private DispatcherTimer _idleTimer;
        private string _employeeNumber;
        /// <summary>
        /// Filled by the Signature binding. It is sent as the second credential only on the
        /// signature path.
        /// </summary>
        private string _signature;
        private string _message;
        private TouchEmployeeViewModel _employee;
        private ServerClockViewModel _serverClock;
        /// <summary>
        /// Set during login when the organization has the cost-centre licence, before the employee
        /// is fetched. OnEmployeeRetrieved then replaces it with the subset the employee does not
        /// already belong to.
        /// </summary>
        private List<SimpleCostCentreViewModel> _allCostCenters;

        public TouchViewModel()
        {
            SR.Initialize();

            // Settings must exist first, because the background view model is built from its
            // background type and interval.
            _settings = new TouchSettingsViewModel(this);
            _background = new TouchBackgroundViewModel(_settings.UseBackgroundType, _settings.BackgroundInterval, this);
            _serverClock = new ServerClockViewModel(this);

            // Wakeup can run only from Idle. ResetState calls InvalidateRequerySuggested so the
            // view checks this condition again.
            WakeupCommand = new DelegateCommand(OnWakeup, () => State == TouchViewState.Idle);
            SubmitEmployeeNumber = new DelegateCommand(OnSubmitEmployeeNumber);
            SubmitSignature = new DelegateCommand(OnSubmitSignature);
            // Commands guarded by !IsBusy cannot run while IsBusy is true. OnSubmitRegistration
            // re-queries them after starting its work.
            SubmitRegistration = new DelegateCommand<Identifier>(OnSubmitRegistration, _ => !IsBusy);
            CancelRegistration = new DelegateCommand(OnCancelRegistration, () => !IsBusy);
            PlanAbsence = new DelegateCommand<HourlyScheduleInterval>(OnPlanAbsence, _ => !IsBusy);
            PlanSchedule = new DelegateCommand<HourlyScheduleInterval>(OnPlanSchedule, _ => !IsBusy);
            SwitchCostCentre = new DelegateCommand<CostCentreViewModel>(OnSwitchCostCentre, _ => !IsBusy);
            SwitchNewCostCentre = new DelegateCommand<SimpleCostCentreViewModel>(OnSwitchNewCostCentre, _ => !IsBusy);
            // The settings screen gets the 120-second timeout. Returning to Idle sets no timeout,
            // which stops the idle timer.
            SettingsCommand = new DelegateCommand(() => SetState(TouchViewState.Settings, "", VeryLongTimeout), () => !IsBusy);
            SetIdleStateCommand = new DelegateCommand(() => SetState(TouchViewState.Idle, "", null), () => !IsBusy);
            CancelAbsence = new DelegateCommand(OnCancelAbsence);
            CancelSchedule = new DelegateCommand(OnCancelSchedule);
            CancelPersonnelLedger = new DelegateCommand(OnCancelPersonnelLedger);
            SourceInitializedCommand = new DelegateCommand(UsbReaderInit);
           _expandRss = false;


            // Timers are created before TrySetDeviceName. Its error path calls SetState, which can
            // then arm the idle timer.
            StartTimers();
            TrySetDeviceName();
        }

        /// <summary>
        /// Bound through SourceInitializedCommand. It starts the scanner only when the
        /// ActivateUsbReader setting is on.
        /// </summary>
        public void UsbReaderInit()
        {
            if (_settings.ActivateUsbReader)
            {
                StartUsbReaderMonitor();
            }
        }

        public void StartUsbReaderMonitor()
        {
            // Calling this again is harmless: OnWakeup calls it on every wakeup, but only the
            // first call creates the monitor and subscribes to FoundCode.
            if (_codeMonitor == null)
            {
                // Don't raise events for current plugged in devices
                _codeMonitor = new CodeMonitor(800, true, true);
                _codeMonitor.FoundCode += codeMonitor_FoundCode;
            }
        }
        public void StopUsbReaderMonitor()
        {
            if (_codeMonitor == null)
            {
                return;
            }
            // The handler is detached before Dispose, and the field is cleared so a later
            // StartUsbReaderMonitor builds a new monitor.
            _codeMonitor.FoundCode -= codeMonitor_FoundCode;
            _codeMonitor.Dispose();
            _codeMonitor = null;
        }

        #region Commands

        public ICommand WakeupCommand { get; private set; }
        public ICommand SubmitEmployeeNumber { get; private set; }
        public ICommand SubmitSignature { get; private set; }
        public ICommand SubmitRegistration { get; private set; }
        public ICommand CancelRegistration { get; private set; }
        public ICommand PlanAbsence { get; private set; }
        public ICommand PlanSchedule { get; private set; }
        public ICommand SwitchCostCentre { get; private set; }
        public ICommand SwitchNewCostCentre { get; private set; }
        public ICommand SourceInitializedCommand { get; private set; }
        public ICommand SettingsCommand { get; private set; }
        public ICommand SetIdleStateCommand { get; private set; }
        public ICommand CancelAbsence { get; private set; }
        public ICommand CancelSchedule { get; private set; }
        public ICommand CancelPersonnelLedger { get; private set; }

        #endregion

        #region Action handlers

        /// <summary>
        /// Handles a code read by a USB scanner. Codes are used only when they come from the
        /// configured reader. Any other reader's name is shown in NewDeviceName so it can be
        /// configured, and the screen stays as it is.
        /// </summary>
        private void codeMonitor_FoundCode(object sender, FoundCodeEventArgs e)
        {
            // The device name is the second '#'-separated segment of the raw name, with '&' turned
            // into '-'. For example, "x#ab&cd#y" becomes "ab-cd". This is the same form that is
            // compared with _deviceName and shown in NewDeviceName.
            var deviceName = e.Info.deviceName.Split('#')[1].Replace("&","-");
            if (deviceName == _deviceName)
            {
                // Shows the loading state with no timeout, which stops the idle timer while the
                // server is contacted.
                SetState(TouchViewState.Loading, "Vänta..", null);
                try
                {
                    //För scannad streckkod som login
                    var model = BocifModel.Create(
                        new BocifModelSettings
                        {
                            IdentificationType =
                                LanvoTo.WebTime.Bocif.Client.IdentificationType.Barcode,
                            Uri = new Uri(_settings.ServerUri),
                            Username = e.Code,
                        }
                    );
                    // With UseUsbReaderAsLogin on, the scan logs the employee in and opens the
                    // registration screen. With it off, the scan creates a registration straight
                    // away.
                    if (_settings.UseUsbReaderAsLogin)
                    {
                        var expandChildren =
                            "employment/resourcemembership/accountbalance/account|" +
                            "employment/resourcemembership/organizationalunit/costcentre|" +
                            "employment/contract/contractreason/registrationreasongroup/registrationreason|" +
                            "employment/plannedschedule/scheduleintervaltype";
                        // Uses the same "!" key, period and expand paths as the keypad login.
                        // OnEmployeeRetrieved therefore gets employee data of the same shape on
                        // both paths.
                        Employee emp = model.Employees.Get("!", ViewPeriod.UntilNow, expandChildren);

                        if (HasCostCentreLicence)
                        {
                            var allOUs = model.OrganizationalUnits.GetAll(
                                ViewPeriod.Now, "subsidiary|costcentre");
                            _allCostCenters = GetAllCostcenters(allOUs);
                        }

                        // Invoke runs OnEmployeeRetrieved on the application dispatcher's thread
                        // and waits for it. That is where Employee and its ObservableCollection
                        // are created.
                        Application.Current.Dispatcher.Invoke(new Action(() => OnEmployeeRetrieved(emp)));
                    }

                    else
                    {
                        //Hämta anställd med badgenr
                        var regEmp = model.Employees.GetAll();
                        // Only the first employee in the result is used. With none, the screen
                        // returns to Idle with a fixed text for 10 seconds.
                        if (regEmp.FirstOrDefault() != null)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    // Stores the name before registering, so
                                    // OnRegistrationCompleted can put it in front of the success
                                    // text.
                                    _employeeName = regEmp.First().Name.FirstName + " " + regEmp.First().Name.LastName;
                                    OnSubmitRegistration(regEmp.First());
                                }));
                        }
                        else
                        {
                            SetState(TouchViewState.Idle, "Ingen anställd med det numret..", ShortTimeout);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A credential rejection gets its own fixed text. Any other failure shows the
                    // exception's message. Both return to Idle with ShortTimeout.
                    if (ex is System.Security.Authentication.InvalidCredentialException)
                    {
                        SetState(TouchViewState.Idle, "Du saknar behörighet..", ShortTimeout);
                        return;
                    }
                    SetState(TouchViewState.Idle, ex.Message, ShortTimeout);
                }
            }
            else
            {
                // A scan from an unknown scanner changes only NewDeviceName, so the user can see
                // the name and configure that scanner. State and timers stay as they are.
                NewDeviceName = deviceName;
            }
        }
        #endregion

        #region Async operations

        /// <summary>
        /// Reads from a XML-file to set the terminal's name.
        /// </summary>
        private void TrySetDeviceName()
        {
            try
            {
                // With no configuration file, _deviceName stays null, so no scanner's parsed name
                // matches and every scan only updates NewDeviceName.
                if (File.Exists(_settings.ConfigurationFile))
                {
                    var xml = XDocument.Load(_settings.ConfigurationFile);
                    var root = xml.Element("Settings");
                    // If the Settings or InputReaderDeviceName element is missing, XElement lookup
                    // gives null and reading Value throws. The catch below shows that message for
                    // 3 seconds.
                    _deviceName = root.Element("InputReaderDeviceName").Value;
                    _newDeviceName = _deviceName;
                    // Only NewDeviceName raises a change event here. DeviceName has no change
                    // notification.
                    RaisePropertyChangedEvent("NewDeviceName");
                }
            }
            catch (Exception ex)
            {
                SetState(TouchViewState.Idle, ex.Message, TimeSpan.FromSeconds(3));
            }
        }


        private void StartTimers()
        {
            // No timers are created in the designer. ResetIdleTimer and StopIdleTimer check for a
            // DispatcherTimer, so with no timer they do nothing.
            if (!DesignHelper.InDesignMode)
            {
                _clockTimer = new DispatcherTimer(
                    TimeSpan.FromSeconds(1), DispatcherPriority.Background,
                    (s, a) => Now = DateTime.Now, Dispatcher.CurrentDispatcher);

                // This DispatcherTimer constructor starts the timer at once. Disabling it next
                // leaves it off until SetState or an input setter arms it with a real timeout.
                _idleTimer = new DispatcherTimer(TimeSpan.FromSeconds(10), DispatcherPriority.Background,
                    OnIdleTick,
                    Dispatcher.CurrentDispatcher);
                _idleTimer.IsEnabled = false;
            }
        }

        private void OnIdleTick(object sender, EventArgs args)
        {
            // Any idle timeout, in any state, ends in a full reset to Idle.
            ResetState();
        }

        private void ResetState()
        {
            // SetState with a null timeout stops the timer as well. The Signature and
            // EmployeeNumber setters below then rearm it with ShortTimeout, so it fires again
            // after this reset.
            _idleTimer.IsEnabled = false;
            SetState(TouchViewState.Idle, null, null);
            Employee = null;
            EmployeeNumber = Signature = string.Empty;
            // State has changed to Idle, so the view must re-check CanExecute, for example for
            // WakeupCommand.
            CommandManager.InvalidateRequerySuggested();
        }

        private void ResetIdleTimer(TimeSpan timeout)
        {
            if (_idleTimer is DispatcherTimer)
            {
                // Disabling and re-enabling restarts the countdown from the full interval. For
                // example, a keypress 8 s into a 10 s timeout gives another 10 s.
                _idleTimer.IsEnabled = false;
                _idleTimer.Interval = timeout;
                _idleTimer.IsEnabled = true;
            }
        }

        private void StopIdleTimer()
        {
            if (_idleTimer is DispatcherTimer)
            {
                _idleTimer.IsEnabled = false;
            }
        }

        private void OnWakeup()
        {
            if (_settings.ActivateUsbReader)
            {
                StartUsbReaderMonitor();
            }
            // The Idle check here matches WakeupCommand's CanExecute. A wakeup outside Idle still
            // starts the scanner but leaves the screen unchanged.
            if (State == TouchViewState.Idle)
            {
                SetState(TouchViewState.EnterEmployeeNumber, SR.GetString("Text-InputEmployeeNumber"), ShortTimeout);
            }
        }

        private void OnSubmitEmployeeNumber()
        {
            // Clearing Signature goes through its setter, which rearms the idle timer.
            // StopIdleTimer must come after it so the timer is not left running during loading.
            Signature = string.Empty;
            StopIdleTimer();
            SetState(TouchViewState.Loading, SR.GetString("Text-Loading"), null);
            DoAsyncWork(
                () =>
                {
                    // Logs in with the number alone. If the server answers with
                    // InvalidCredentialException, OnEmployeeWithoutSignatureError treats that as a
                    // request for a signature.
                    Settings.SetCredentials(_employeeNumber, null);
                    // Cost centres are loaded before the employee and kept in _allCostCenters, so
                    // OnEmployeeRetrieved can filter them on the UI side.
                    if (HasCostCentreLicence)
                    {
                        var allOUs = BocifModel.Current.OrganizationalUnits.GetAll(
                            ViewPeriod.Now, "subsidiary|costcentre");
                        _allCostCenters = GetAllCostcenters(allOUs);
                    }
                    return BocifModel.Current.Employees.Get(
                        "!", ViewPeriod.UntilNow,
                            "employment/resourcemembership/accountbalance/account|" +
                            "employment/resourcemembership/organizationalunit/costcentre|" +
                            "employment/contract/contractreason/registrationreasongroup/registrationreason|" +
                            "employment/plannedschedule/scheduleintervaltype");
                },
                OnEmployeeRetrieved, null, OnEmployeeWithoutSignatureError
            );
        }

        /// <summary>
        /// Error callback for the number-only login. Credential rejection moves on to signature
        /// entry, and any other error goes back to number entry with a communication message.
        /// </summary>
        private void OnEmployeeWithoutSignatureError(Exception e)
        {
            if (e is System.Security.Authentication.InvalidCredentialException)
            {
                SetState(TouchViewState.EnterSignature, SR.GetString("Text-InputSignature"), ShortTimeout);
                return;
            }
            SetState(TouchViewState.EnterEmployeeNumber, SR.GetString("Text-ErrorCommunicating"), ShortTimeout);
        }

        private void OnSubmitSignature()
        {
            SetState(TouchViewState.Loading, SR.GetString("Text-Loading"), null);
            DoAsyncWork(
                () =>
                {
                    // Second login attempt with the stored number and the entered signature. It
                    // loads the same data as OnSubmitEmployeeNumber.
                    Settings.SetCredentials(_employeeNumber, _signature);
                    if (HasCostCentreLicence)
                    {
                        var allOUs = BocifModel.Current.OrganizationalUnits.GetAll(
                            ViewPeriod.Now, "subsidiary|costcentre");
                        _allCostCenters = GetAllCostcenters(allOUs);
                    }
                    return BocifModel.Current.Employees.Get(
                        "!", ViewPeriod.UntilNow,
                            "employment/resourcemembership/accountbalance/account|" +
                            "employment/resourcemembership/organizationalunit/costcentre|" +
                            "employment/contract/contractreason/registrationreasongroup/registrationreason|" +
                            "employment/plannedschedule/scheduleintervaltype");
                },
                OnEmployeeRetrieved, null, OnEmployeeError);
        }

        /// <summary>
        /// Success callback for every login path. A null employee means the number was not valid,
        /// and the screen returns to number entry.
        /// </summary>
        private void OnEmployeeRetrieved(Employee employee)
        {
            if (employee != null)
            {
                Employee = new TouchEmployeeViewModel(employee, this);
                _employeeName = Employee.Name;
               

                if (_allCostCenters != null && _allCostCenters.Any())
                {
                    // Cost centres the first employment already belongs to are removed from the
                    // list. For example, all OU ids {3,5,8} and memberships in OU 5 leave {3,8}.
                    // Only the first employment is looked at.
                    var oldCcUnitIds = employee.Employments.First().ResourceMemberships
                        .Where(o => o.OrganizationalUnit != null && o.OrganizationalUnit.CostCentre != null)
                        .Select(o => o.OrganizationalUnit.Id.ToInternalInt().Value).ToList();
                    // The filtered list overwrites the shared field. Each login reloads it while
                    // the licence is present.
                    _allCostCenters = _allCostCenters.Where(o => !oldCcUnitIds.Contains(o.Id)).ToList();
                    Employee.AllCostCenters = new ObservableCollection<SimpleCostCentreViewModel>(_allCostCenters);
                }
                // The registration screen gets no timeout, so the idle timer stays stopped until a
                // handler sets a timeout or resets the screen.
                SetState(TouchViewState.SubmitRegistration, null, null);
            }
            else
            {
                SetState(TouchViewState.EnterEmployeeNumber, SR.GetString("Text-InvalidEmployeeNumber"), ShortTimeout);
            }
        }

        /// <summary>
        /// Error callback for the number-plus-signature login. Both outcomes return to number
        /// entry, and a credential rejection gets the combined wrong-number-or-signature text.
        /// </summary>
        private void OnEmployeeError(Exception e)
        {
            if (e is System.Security.Authentication.InvalidCredentialException)
            {
                SetState(TouchViewState.EnterEmployeeNumber, SR.GetString("Text-InvalidEmployeeNumberOrSignature"), ShortTimeout);
                return;
            }
            SetState(TouchViewState.EnterEmployeeNumber, SR.GetString("Text-ErrorCommunicating"), ShortTimeout);
        }

        /// <summary>
        /// Registration from the registration screen. It uses the logged-in _employee's id and an
        /// optional reason. A null reason sends the registration with no Reason.
        /// </summary>
        private void OnSubmitRegistration(Identifier reasonIdentifier)
        {
            StopIdleTimer();
            var registration = new Registration
            {
                Employee = new Employee { Id = new Identifier[] { _employee.Id } },
                Source = new RegistrationSource
                {
                    Type = RegistrationSourceType.Terminal,
                    Name = _settings.TerminalName,
                },
                Reason = (reasonIdentifier != null ? new RegistrationReason { Id = new Identifier[] { reasonIdentifier } } : null),
            };
            // Completion and failure go through OnRegistrationCompleted and OnRegistrationError,
            // the same as the scanner path.
            DoAsyncWork(
                () => BocifModel.Current.Registrations.Create(registration),
                OnRegistrationCompleted,
                OnRegistrationError);
            // Re-queries CanExecute so commands guarded by !IsBusy reflect the work that has just
            // started.
            CommandManager.InvalidateRequerySuggested();
        }
        private void OnCancelAbsence()
        {
            // Each cancel closes its panel on the employee view model and returns to the
            // registration screen with no message and no timeout.
            _employee.IsPlanAbsenceOpen = false;
            SetState(TouchViewState.SubmitRegistration, null, null);
        }

        private void OnCancelSchedule()
        {
            _employee.IsPlanScheduleOpen = false;
            SetState(TouchViewState.SubmitRegistration, null, null);
        }

        private void OnCancelPersonnelLedger()
        {
            _employee.IsPersonnelLedgerOpen = false;
            SetState(TouchViewState.SubmitRegistration, null, null);
        }

        /// <summary>
        /// Scanner path without login. It sends the employee object exactly as fetched by the
        /// barcode lookup, with no reason.
        /// </summary>
        private void OnSubmitRegistration(Employee regEmp)
        {
            StopIdleTimer();
            SetState(TouchViewState.Loading, "Vänta..", null);
            var registration = new Registration
            {
                Employee = regEmp,
                Source = new RegistrationSource
                {
                    Type = RegistrationSourceType.Terminal,
                    Name = _settings.TerminalName,
                },
                Reason = null,
            };
            DoAsyncWork(
                () => BocifModel.Current.Registrations.Create(registration),
                OnRegistrationCompleted,
                OnRegistrationError);
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnRegistrationError(Exception e)
        {
            // If the exception was caused by argument errors (e.g. wrong registration order) we should inform the user about that
            if (e is ArgumentException)
            {
                // The server's own message is shown with no timeout, so it stays until the next
                // wakeup. Employee and the inputs are kept in this case.
                SetState(TouchViewState.Idle, e.Message, null);
                return;
            }

            // Otherwise present a general error message
            SetState(TouchViewState.Idle, SR.GetString("Text-ErrorCreatingRegistration"), ShortTimeout);
            Employee = null;
            EmployeeNumber = Signature = string.Empty;
        }

        private void OnRegistrationCompleted()
        {
            // The success text is prefixed with the name saved at login, and the name is cleared
            // afterwards. Clearing EmployeeNumber and Signature also rearms the idle timer with
            // ShortTimeout.
            SetState(TouchViewState.Idle, _employeeName + "\n" + SR.GetString("Text-RegistrationSuccessful"), ShortTimeout);
            Employee = null;
            EmployeeNumber = Signature = _employeeName = string.Empty;
        }

        private void OnCancelRegistration()
        {
            ResetState();
        }

        /// <summary>
        /// Adds the employee to a cost centre they do not yet belong to. It creates a new,
        /// non-primary resource membership on the current employment, with attestation delegated.
        /// </summary>
        private void OnSwitchNewCostCentre(SimpleCostCentreViewModel costCentre)
        {
            var newResourceMembership =
                new ResourceMembership
                {
                    
                    // Points to the affected employment.
                    Employment = new Employment
                    {
                        Id = new Identifier[] { Employee.EmploymentId },
                    },

                    // Points to the new cost centre.
                    OrganizationalUnit = new OrganizationalUnit 
                                         { 
                                             Id = costCentre.Id.ToIdentifierArray()
                                         },

                    // And these new properties.
                    IsPrimary = false,
                    IsPrimarySpecified = true,
                    IsAttestationDelegated = true,
                    IsAttestationDelegatedSpecified = true,
                    Created = Employee.Employment.Created,
                    CreatedSpecified = true,
                    Deleted = Employee.Employment.Deleted,
                    DeletedSpecified = true,
                };

            var costCentreRegistration = new CostCentreRegistration
            {
                // Points to the affected employee.
                Employee = new Employee { Id = new Identifier[] { _employee.Id } },

                // Specify the previously defined new resource membership.
                ResourceMembership = newResourceMembership,
            };

            // The choice is removed from the list before the request is sent.
            // OnSwitchCostCentreFailed does not add it back.
            Employee.AllCostCenters.Remove(costCentre);
            SetState(TouchViewState.Loading, SR.GetString("Text-SwitchingCostCentre"), null);

            DoAsyncWork(
                () => BocifModel.Current.CostCentreRegistration.Create(costCentreRegistration),
                OnSwitchCostCentreCompleted,
                OnSwitchCostCentreFailed);
        }

        /// <summary>
        /// Switches to a cost centre the employee already belongs to, by referring only to the id
        /// of that existing resource membership.
        /// </summary>
        private void OnSwitchCostCentre(CostCentreViewModel costCentre)
        {
            var costCentreRegistration = new CostCentreRegistration
            {
                // Points to the affected employee.
                Employee = new Employee { Id = new Identifier[] { _employee.Id } },

                // Specify the new identifier for the resource membership we want to
                // switch the employee to.
                ResourceMembership = new ResourceMembership
                {
                    Id = new Identifier[] { costCentre.ResourceMembershipId }
                },
            };

            SetState(TouchViewState.Loading, SR.GetString("Text-SwitchingCostCentre"), null);

            DoAsyncWork(
                () => BocifModel.Current.CostCentreRegistration.Create(costCentreRegistration),
                OnSwitchCostCentreCompleted,
                OnSwitchCostCentreFailed);
        }

        /// <summary>
        /// Both outcomes close the switch panel and stay on the registration screen with a message
        /// and no timeout.
        /// </summary>
        private void OnSwitchCostCentreCompleted()
        {
            _employee.IsSwitchCostCentreOpen = false;
            SetState(TouchViewState.SubmitRegistration, SR.GetString("Text-CostCenterSwitched"), null);
        }

        private void OnSwitchCostCentreFailed(Exception s)
        {
            _employee.IsSwitchCostCentreOpen = false;
            SetState(TouchViewState.SubmitRegistration, SR.GetString("Text-ErrorSwitchingCostCentre"), null);
        }

        private void OnPlanAbsence(HourlyScheduleInterval interval)
        {
            // With no logged-in employee the command does nothing.
            if (_employee != null)
            {
                // Sends only the employment id and one absence interval in an hourly schedule as
                // an update of that employment.
                var employment = new Employment
                {
                    Id = new Identifier[] { _employee.EmploymentId },
                    PlannedSchedule = new EmploymentPlannedSchedule
                    {
                        Absence = new ScheduleCollection
                        {
                            Item = new HourlySchedule { Intervals = new HourlyScheduleInterval[] { interval } }
                        },
                    }
                };
                SetState(TouchViewState.Loading, SR.GetString("Text-PlanningAbsence"), null);
                DoAsyncWork(
                    () => BocifModel.Current.Employments.Update(employment, _employee.EmploymentId.ToString(), ViewPeriod.Now),
                    OnPlanAbsenceCompleted,
                    OnPlanAbsenceFailed);
            }
        }
        
        /// <summary>
        /// On success the absence panel is refreshed in place and stays open. State returns to the
        /// registration screen.
        /// </summary>
        private void OnPlanAbsenceCompleted()
        {
            _employee.PlanAbsence.Refresh();
            SetState(TouchViewState.SubmitRegistration, null, null);
        }

        private void OnPlanAbsenceFailed(Exception e)
        {
            // The absence panel is closed on every failure. An UnauthorizedAccessException gets
            // the not-allowed text, and any other error gets a general text.
            _employee.IsPlanAbsenceOpen = false;
            if (e is System.UnauthorizedAccessException)
            {
                SetState(TouchViewState.SubmitRegistration, SR.GetString("Text-AbsencePlanningNotAllowed"), null);
                return;
            }

            SetState(TouchViewState.SubmitRegistration, SR.GetString("Text-ErrorPlanningAbsence"), null);
        }

        private void OnPlanSchedule(HourlyScheduleInterval interval)
        {
            if (_employee != null)
            {
                // Builds a resource membership update holding a single schedule substitution for
                // the interval's start and end. The employment's schedule, workdays, attendance
                // and history are left null.
                var updatedResource = new ResourceMembership()
                {
                    Id = _employee.ResourceMembership.Id,
                    Employment = new Employment()
                    {
                        Id = new[] { _employee.EmploymentId },
                        PlannedSchedule = null
                    },
                    Workdays = null,
                    PlannedSchedule = new ResourcePlannedSchedule()
                                      {
                                          Substitutions = new ScheduleSubstitution[] {
                                                                new ScheduleSubstitution {
                                                                    // interval.Item must be a ScheduleIntervalType. The
                                                                    // cast runs here on the calling thread, before
                                                                    // DoAsyncWork is reached. The substitution points to
                                                                    // that interval type's id as a shared seasonal
                                                                    // schedule.
                                                                    Attendance = new ScheduleCollection{ Item = new SeasonalSchedule { Id = ((ScheduleIntervalType)interval.Item).Id, IsShared = true, IsSharedSpecified = true } },
                                                                    Start = interval.Start,
                                                                    StartSpecified = true,
                                                                    End = interval.End,
                                                                    EndSpecified = true,
                                                                    Reason = ScheduleSubstitutionReason.Unknown, ReasonSpecified = false
                                                                }
                                                        },

                                          Attendance = null,
                                          AttendanceSupplement = null
                                      },
                    History = null
                };

                SetState(TouchViewState.Loading, SR.GetString("Text-PlanningSchedule"), null);
                DoAsyncWork(
                    () => BocifModel.Current.ResourceMemberships.Update(updatedResource, _employee.EmploymentId.ToString(), ViewPeriod.Now),
                    OnPlanScheduleCompleted,
                    OnPlanScheduleFailed);
            }
        }

        /// <summary>
        /// Unlike absence planning, success closes the schedule panel and shows a confirmation
        /// text.
        /// </summary>
        private void OnPlanScheduleCompleted()
        {
            _employee.IsPlanScheduleOpen = false;

            SetState(TouchViewState.SubmitRegistration, SR.GetString("Text-SchedulePlannedSuccessfully"), null);
        }

        private void OnPlanScheduleFailed(Exception e)
        {
            _employee.IsPlanScheduleOpen = false;

            // UnauthorizedAccessException gets the not-allowed text, and any other error gets a
            // general text. The panel is closed in both cases.
            if (e is System.UnauthorizedAccessException)
            {
                SetState(TouchViewState.SubmitRegistration, SR.GetString("Text-SchedulePlanningNotAllowed"), null);
                return;
            }

            SetState(TouchViewState.SubmitRegistration, SR.GetString("Text-ErrorPlanningSchedule"), null);
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Flattens the OU tree depth first, with each parent before its sub-units, and keeps only
        /// units with a cost centre. For example, A(cc) → B(no cc) → C(cc) gives [A, C]. A null or
        /// empty array gives an empty list.
        /// </summary>
        private List<SimpleCostCentreViewModel> GetAllCostcenters(OrganizationalUnit[] ous)
        {
            var alist = new List<SimpleCostCentreViewModel>();
            if (ous == null || !ous.Any())
            {
                return alist;
            }
            foreach (OrganizationalUnit ou in ous)
            {
                if (ou.CostCentre != null)
                {
                    alist.Add(new SimpleCostCentreViewModel(ou.CostCentre.Name, ou.Name, ou.Id.ToInternalInt().Value));
                }
                // SubUnits must not be null on any unit, because Any is called on it directly.
                if (ou.SubUnits.Any())
                {
                    alist.AddRange(GetAllCostcenters(ou.SubUnits));
                }
            }
            return alist;
        }

        /// <summary>
        /// Not really dynamic, but dynamic enough for this use.
        /// </summary>
        public bool HasCostCentreLicence
        {
            get
            {
                // Both the Specified flag and the value must be true. The first organization of
                // BocifModel.Current is read again on each call.
                return BocifModel.Current.Organizations.First().Licensing.CostCentreReportingSpecified &&
                       BocifModel.Current.Organizations.First().Licensing.CostCentreReporting;
            }
        }

        #endregion
        #region Bindable properties

        public string EmployeeNumber
        {
            get
            {
                if (!DesignHelper.InDesignMode)
                {
                    return _employeeNumber;
                }
                // Sample value shown only in the designer.
                return "1234561234";
            }
            set
            {
                _employeeNumber = value;
                // Each change, such as a keypress, restarts the 10-second idle countdown.
                ResetIdleTimer(ShortTimeout);
                RaisePropertyChangedEvent("EmployeeNumber");
            }
        }

        public string Signature
        {
            get
            {
                return _signature;
            }
            set
            {
                _signature = value;
                ResetIdleTimer(ShortTimeout);
                RaisePropertyChangedEvent("Signature");
            }
        }
        
        /// <summary>
        /// Every state change passes through here. A timeout restarts the idle countdown and null
        /// stops it. Change events are raised for State, Message and HasMessage, and also for
        /// ExpandRss when the RSS reader is on.
        /// </summary>
        public void SetState(TouchViewState state, string message, TimeSpan? timeout = null)
        {
            _state = state;
            _message = message;
            if (timeout.HasValue)
            {
                ResetIdleTimer(timeout.Value);
            }
            else
            {
                StopIdleTimer();
            }

            if (_settings.UseRssReader)
            {
                // Only Idle keeps the RSS panel's current expansion. Every other state collapses
                // it.
                if (state != TouchViewState.Idle)
                {
                    _expandRss = false;
                }
                RaisePropertyChangedEvent("ExpandRss");
            }

            RaisePropertyChangedEvent("State", "Message", "HasMessage");
        }

        [System.ComponentModel.Browsable(true)]
        public TouchViewState State
        {
            get
            {
                return _state;
            }
            // The assigned value is discarded. Changes to State come only from SetState, or from
            // DesignerState in design mode.
            set
            {
            }
        }

        public string Message
        {
            get
            {
                if (!DesignHelper.InDesignMode)
                {
                    return _message;
                }
                return "Vänligen registera";
            }
        }

        public bool HasMessage
        {
            get
            {
                // Derived from Message. SetState raises its change event together with Message.
                return !string.IsNullOrEmpty(Message);
            }
        }

        public TouchEmployeeViewModel Employee
        {
            get
            {
                return _employee;
            }
            private set
            {
                _employee = value;
                RaisePropertyChangedEvent("Employee");
            }
        }

        public DateTime Now
        {
            get
            {
                return _now;
            }
            private set
            {
                // The assigned value is not used. Each assignment stores the current time.
                _now = System.DateTime.Now;
                RaisePropertyChangedEvent("Now");
            }
        }

        public TouchSettingsViewModel Settings
        {
            get
            {
                return _settings;
            }
        }

        public TouchBackgroundViewModel Background
        {
            get
            {
                return _background;
            }
        }
                     
        public bool ExpandRss
        {     
            get     
            {     
                return _expandRss;     
            }     
            // The setter raises no change event. The view learns of changes only when SetState
            // raises ExpandRss.
            set     
            {     
                _expandRss = value;     
            }     
        }

        public string NewDeviceName
        {
            get
            {
                return _newDeviceName;
            }
            set
            {
                _newDeviceName = value;
                RaisePropertyChangedEvent("NewDeviceName");
            }
        }

        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            // The setter raises no change event. The comparison in codeMonitor_FoundCode reads the
            // field directly.
            set
            {
                _deviceName = value;
            }
        }

        #endregion

        #region Designer-related bindable properties

        [System.ComponentModel.Browsable(true)]
        public TouchViewState DesignerState
        {
            get
            {
                return _state;
            }
            // Lets the designer preview a state. At run time the assignment is ignored.
            set
            {
                // Only make an actual change if in the designer
                if (DesignHelper.InDesignMode)
                {
                    _state = value;
                    RaisePropertyChangedEvent("DesignerState", "State");
                }
            }
        }

        #endregion

        #region Model proxies

        /// <summary>
        /// Created once in the constructor with a reference back to this view model.
        /// </summary>
        public ServerClockViewModel ServerClock
        {
            get
            {
                return _serverClock;
            }
        }

        #endregion
    }
}
