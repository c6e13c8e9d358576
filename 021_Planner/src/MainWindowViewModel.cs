/*
 * Holds the state of a planning window that edits time plans for the employments of an
 * organizational unit over a one-month period, working against the Bocif server model. Logging in
 * saves the user name and server address to settings.xml, creates the model, loads units and
 * interval types, then loads time plans and favorites for the period. Server calls go through
 * DoAsyncWork with a completion and an error callback, and failures end up in the info popup.
 * Saving or deleting a plan first rewrites the planned hourly schedule of each employment's
 * resource membership, then creates, updates or deletes the plan itself. Server notifications
 * later mark a created or updated plan as stored and no longer dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using M3.Presentation.ViewModel;
using System.IO;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using LanvoTo.WebTime.DataModels;

namespace Planner
{
    /// <summary>
    /// View model behind the main window. Commands and bindable properties call into one shared set
    /// of fields, so a selection or period change made through a property is seen by every command.
    /// </summary>
    public class MainWindowViewModel : ViewModel
    {
        private string _name;
        private OverviewViewModel _overview;
        private ObservableCollection<TimePlanViewModel> _timePlans;
        private List<OrganizationalUnitViewModel> _units;
        public ICommand LoginCommand { get; private set; }
        public ICommand PreviousMonthCommand { get; private set; }
        public ICommand NextMonthCommand { get; private set; }
        public ICommand NewTimePlanCommand { get; private set; }
        public ICommand AddIntervalCommand { get; private set; }
        public ICommand AddEmploymentToSelectedTimePlanCommand { get; private set; }
        public ICommand SaveTimePlanCommand { get; private set; }
        public ICommand DeleteTimePlanCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand CopyTimePlanCommand { get; private set; }
        public ICommand PasteTimePlanCommand { get; private set; }
        public ICommand SaveFavoriteCommand { get; private set; }
        public ICommand AddFavoriteCommand { get; private set; }
        public ICommand DeleteFavoriteCommand { get; private set; }
        public ICommand CloseInfoPopupCommand { get; private set; }
        private OrganizationalUnitViewModel _selectedUnit;
        private ObservableCollection<EmploymentViewModel> _employments;
        private DateTime _from;
        private DateTime _to;
        private TimePlanViewModel _selectedTimePlan;
        private ObservableCollection<HourlyScheduleIntervalTypeViewModel> _scheduleIntervalTypes;
        /// <summary>
        /// Holds references to the plans that were selected at copy time. Cloning happens only when
        /// they are pasted.
        /// </summary>
        private List<TimePlanViewModel> _copiedTimePlans;
        private ObservableCollection<TimePlanViewModel> _myFavoriteTimePlans;
        private ObservableCollection<TimePlanViewModel> _allFavoriteTimePlans;
        private bool _showInfoPopup;
        private string _infoPopupText;
        private string _infoPopupTitle;
        private string _infoPopupHeader;
        private EmploymentViewModel _selectedEmployment;
        /// <summary>
        /// Employee returned at login. Refresh compares its id with each favorite's owner to split
        /// the user's own favorites from all favorites.
        /// </summary>
        private Employee _loggedInUser;
        private PeriodStatisticsViewModel _periodStatisticsViewModel;

        /// <summary>
        /// Overview is assigned before ReloadTimeLine runs, because ReloadTimeLine calls
        /// _overview.SetPeriodRange. Settings are read before that so a stored user name and server
        /// address are in place when the window first binds.
        /// </summary>
        public MainWindowViewModel()
        {
            Name = string.Empty;
            Overview = new OverviewViewModel();
            _timePlans = new ObservableCollection<TimePlanViewModel>();
            _employments = new ObservableCollection<EmploymentViewModel>();

            LoginCommand = new DelegateCommand(OnLoginCommand);
            PreviousMonthCommand = new DelegateCommand(OnPreviousMonthCommand);
            NextMonthCommand = new DelegateCommand(OnNextMonthCommand);
            NewTimePlanCommand = new DelegateCommand(OnNewTimePlanCommand);
            AddEmploymentToSelectedTimePlanCommand = new DelegateCommand<EmploymentViewModel>(OnAddEmploymentToSelectedTimePlanCommand);
            SaveTimePlanCommand = new DelegateCommand(OnSaveTimePlanCommand);
            DeleteTimePlanCommand = new DelegateCommand(OnDeleteTimePlanCommand);
            RefreshCommand = new DelegateCommand(() => Refresh());
            CopyTimePlanCommand = new DelegateCommand(OnCopyTimePlanCommand);
            PasteTimePlanCommand = new DelegateCommand(OnPasteTimePlanCommand);
            SaveFavoriteCommand = new DelegateCommand(OnSaveFavoriteCommand);
            AddFavoriteCommand = new DelegateCommand<TimePlanViewModel>(OnAddFavoriteCommand);
            DeleteFavoriteCommand = new DelegateCommand<TimePlanViewModel>(OnDeleteFavoriteCommand);
            CloseInfoPopupCommand = new DelegateCommand(OnCloseInfoPopupCommand);

            // Attaches the notification subscription each time the Bocif model changes, so a model
            // created at login gets its ResourceChanged handler.
            BocifModel.ModelChanged += BocifModel_ModelChanged;

            // The period starts as the current calendar month. For example, on 14 March _from is 1
            // March and _to is 1 April minus one day, which is 31 March.
            _from = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            _to = _from.AddMonths(1).Subtract(TimeSpan.FromDays(1));

            _copiedTimePlans = new List<TimePlanViewModel>();

            ReadSettings();

            ReloadTimeLine();
        }

        /// <summary>
        /// Clears the popup text and title but leaves the header, and ShowInfo overwrites the
        /// header on the next call.
        /// </summary>
        private void OnCloseInfoPopupCommand()
        {
            ShowInfoPopup = false;
            InfoPopupText = "";
            InfoPopupTitle = "";
        }

        /// <summary>
        /// Turns a null or empty header or title into an empty string, while the text is passed
        /// through unchanged and may be null, as the save checks pass it.
        /// </summary>
        public void ShowInfo(string header, string title, string text)
        {
            InfoPopupHeader = string.IsNullOrEmpty(header) ? "" : header;
            InfoPopupTitle = string.IsNullOrEmpty(title) ? "" : title;
            InfoPopupText = text;
            ShowInfoPopup = true;
        }

        /// <summary>
        /// Reads the values OnLoginCommand wrote, from settings.xml in the working directory. If
        /// the file is absent, UserName and ServerAddress stay unset and the user types them.
        /// </summary>
        private void ReadSettings()
        {
            if (File.Exists("settings.xml"))
            {
                XElement settings = XElement.Load("settings.xml");
                this.UserName = settings.Element("username").Value;
                this.ServerAddress = settings.Element("serveraddress").Value;
            }
        }

        /// <summary>
        /// Deletes the favorite on the server by its id. On success only the favorite lists are
        /// reloaded, so unsaved time plans in the view are kept.
        /// </summary>
        private void OnDeleteFavoriteCommand(TimePlanViewModel favvo)
        {
            DoAsyncWork(() =>
            {
                BocifModel.Current.TimePlanFavorite.Delete(favvo.Id.ToString());
            }, () =>
            {
                Refresh(true);
            }, OnBocifError);
        }

        /// <summary>
        /// Works on a clone, so the favorite in the list is not changed. The new plan is only added
        /// locally and is stored when SaveTimePlanCommand is run on it.
        /// </summary>
        private void OnAddFavoriteCommand(TimePlanViewModel tp)
        {

            TimePlanViewModel newTimePlan = tp.Clone();

            // Moves every interval to the clicked day when the favorite was made for another day.
            // For example, a favorite on 3 May, dropped on 10 May, gets all interval start dates
            // set to 10 May.
            if (ClickDate.Date != newTimePlan.Start.Date)
            {
                foreach (var item in newTimePlan.Intervals)
                {
                    item.StartDate = ClickDate.Date;
                }
            }

            TimePlans.Add(newTimePlan);

            SelectedTimePlan = newTimePlan;
            Overview.Refresh();
        }

        private void OnSaveFavoriteCommand()
        {
            if (_selectedTimePlan == null)
            {
                return;
            }

            // Copies the selected plan's period, intervals and name into a server favorite. The
            // Specified flags follow the XML serialization pattern in which a value-type field is
            // only sent when its flag is true.
            var favvo = new TimePlanFavorite();
            favvo.Start = SelectedTimePlan.Start;
            favvo.StartSpecified = true;
            favvo.End = SelectedTimePlan.End;
            favvo.EndSpecified = true;
            favvo.Intervals = SelectedTimePlan.ToTimePlan().Intervals;
            favvo.Name = SelectedTimePlan.Name;

            // The completion is empty, so the new favorite shows in the lists only after the next
            // Refresh.
            DoAsyncWork(() =>
            {
                BocifModel.Current.TimePlanFavorite.Create(favvo);
            }, () =>
            {

            }, OnBocifError);
        }

        /// <summary>
        /// Does nothing when the copy list is empty. Otherwise it adds one clone per copied plan,
        /// each moved to ClickDate's day like a favorite, and selects the last one added.
        /// </summary>
        private void OnPasteTimePlanCommand()
        {
            if (_copiedTimePlans.Any())
            {
                TimePlanViewModel newTimePlan = null;

                foreach (var tp in _copiedTimePlans)
                {
                    newTimePlan = tp.Clone();

                    if (ClickDate.Date != newTimePlan.Start.Date)
                    {
                        foreach (var item in newTimePlan.Intervals)
                        {
                            item.StartDate = ClickDate.Date;
                        }
                    }

                    TimePlans.Add(newTimePlan);
                }

                SelectedTimePlan = newTimePlan;
                // All employment statistics are rebuilt because the pasted plans may include
                // several employments.
                ReLoadEmployeeStats();
            }
        }

        /// <summary>
        /// Clears first, so copying with nothing selected empties the copy list and a later paste
        /// does nothing.
        /// </summary>
        private void OnCopyTimePlanCommand()
        {
            _copiedTimePlans.Clear();
            if (_timePlans.Any(o => o.IsSelected))
            {
                _copiedTimePlans.AddRange(_timePlans.Where(o => o.IsSelected));
            }
        }

        /// <summary>
        /// Plans already stored on the server (IsUpdate) are deleted remotely, while unsaved plans
        /// are only removed from the local collection.
        /// </summary>
        private void OnDeleteTimePlanCommand()
        {
            if (_selectedTimePlan == null)
            {
                return;
            }

            if (_selectedTimePlan.IsUpdate)
            {
                // Captures the plan in a local so the background work and the completion act on
                // this plan even if the selection changes meanwhile.
                var plan = _selectedTimePlan;
                DoAsyncWork(() =>
                {
                    ViewPeriod period = new ViewPeriod(plan.Start, plan.End);

                    // Before deleting the plan, each employment's resource membership gets an
                    // empty hourly schedule over the plan's start and end, clearing the attendance
                    // that saving this plan wrote.
                    foreach (var emt in plan.Employments)
                    {
                        var res = new ResourceMembership()
                        {
                            Id = emt.ResourceMembershipId.ToIdentifierArray(),
                            PlannedSchedule = new ResourcePlannedSchedule()
                            {
                                Attendance = new ScheduleCollection()
                                {
                                    Item = new HourlySchedule()
                                    {
                                        Intervals = new HourlyScheduleInterval[] { }
                                    }
                                }
                            }
                        };

                        BocifModel.Current.ResourceMemberships.Update(res, emt.ResourceMembershipId.ToString(), period);
                    }

                    BocifModel.Current.TimePlan.Delete(plan.Id.ToString());
                }, () =>
                {
                    // The plan leaves the view only after the server calls succeed. On an error,
                    // OnBocifError shows the popup and the plan stays listed.
                    TimePlans.Remove(plan);
                    Overview.Refresh();
                    ReLoadEmployeeStats();
                }, OnBocifError);
            }
            else
            {
                TimePlans.Remove(_selectedTimePlan);
                Overview.Refresh();
                ReLoadEmployeeStats();
            }
        }

        /// <summary>
        /// Turns on server notifications for the current model and listens for resource changes.
        /// Each model change adds another subscription to that model's Notifications.
        /// </summary>
        private void BocifModel_ModelChanged(object sender, EventArgs args)
        {
            BocifModel.Current.EnableNotifications();
            BocifModel.Current.Notifications.ResourceChanged += Notifications_ResourceChanged;
        }

        /// <summary>
        /// Handles only TimePlan notifications. The subscription keyed by the message is dropped
        /// first, so each save's notification is handled once.
        /// </summary>
        private void Notifications_ResourceChanged(object sender, LanvoTo.WebTime.Bocif.Client.ResourceChangedEventArgs e)
        {
            if (e.Resource == "TimePlan")
            {
                BocifModel.Current.Notifications.Unsubscribe(BocifModel.Current.TimePlan.Name, e.Message);

                // A create notification is matched through NotificationIdString against e.Message.
                // The plan then takes the server id from e.Identifier and is marked as stored, so
                // the next save takes the update path. The selected plan is checked before the
                // rest of the collection.
                if (e.Type == "Create")
                {
                    if (_selectedTimePlan.NotificationIdString == e.Message)
                    {
                        _selectedTimePlan.IsUpdate = true;
                        _selectedTimePlan.Id = Convert.ToInt32(e.Identifier);
                        _selectedTimePlan.IsDirty = false;
                        return;
                    }
                    else if (TimePlans.FirstOrDefault(o => o.NotificationIdString == e.Message) is TimePlanViewModel tp)
                    {
                        tp.IsUpdate = true;
                        tp.Id = Convert.ToInt32(e.Identifier);
                        tp.IsDirty = false;
                        return;
                    }
                }
                else if (e.Type == "Update")
                {
                    if (_selectedTimePlan.NotificationIdString == e.Identifier)
                    {
                        _selectedTimePlan.IsDirty = false;
                        return;
                    }
                    else if (TimePlans.FirstOrDefault(o => o.NotificationIdString == e.Identifier) is TimePlanViewModel tp)
                    {
                        tp.IsDirty = false;
                    }
                }
            }
        }

        /// <summary>
        /// Adds an employment to the selected plan unless it overlaps a plan the employment already
        /// has in its statistics. With nothing selected the command does nothing.
        /// </summary>
        private void OnAddEmploymentToSelectedTimePlanCommand(EmploymentViewModel emt)
        {
            if (SelectedTimePlan != null)
            {
                //är personen planerad redan under planerings intervallet??
                if (emt.Statistics.MyTimePlans.Any(
                    o =>
                    (o.Start >= _selectedTimePlan.Start && o.Start < _selectedTimePlan.End)
                    ||
                    (o.End > _selectedTimePlan.Start && o.End <= _selectedTimePlan.End)
                    ||
                    (_selectedTimePlan.Start >= o.Start && _selectedTimePlan.Start < o.End)
                    ||
                    (_selectedTimePlan.End > o.Start && _selectedTimePlan.End <= o.End)
                    ))
                {
                    ShowInfo("Fel", "Redan planerad", emt.Employee + " är redan planerad under dessa timmar");
                    return;
                }

                SelectedTimePlan.AddEmployment(emt);

                // Only this employment's statistics change, so just its entry is rebuilt.
                ReLoadEmployeeStats(emt.EmploymentId);
            }
        }

        /// <summary>
        /// Creates an unsaved eight-hour placeholder at the clicked time. A click at 09:00 gives
        /// 09:00 to 17:00. The plan is not IsUpdate, so its first save creates it on the server.
        /// </summary>
        private void OnNewTimePlanCommand()
        {
            TimePlanViewModel tp = new TimePlanViewModel(this);
            tp.PlaceholderStart = ClickDate;
            tp.PlaceholderEnd = ClickDate.AddHours(8);
            tp.IsDirty = true;
            tp.Name = "Ny planering";
            TimePlans.Add(tp);
            SelectedTimePlan = tp;
            Overview.Refresh();
        }

        /// <summary>
        /// Saving requires at least one employment and one interval, and otherwise shows a popup
        /// and sends nothing.
        /// </summary>
        private void OnSaveTimePlanCommand()
        {
            if (_selectedTimePlan == null) { return; }

            if (!_selectedTimePlan.Employments.Any())
            {
                ShowInfo("Fel", "Det finns inga anställa i passet", null);
                return;
            }

            if (!_selectedTimePlan.Intervals.Any())
            {
                ShowInfo("Fel", "Det finns inga tids intervaller i passet", null);
                return;
            }

            // Subscribes to notifications under the plan's NotificationIdString before any server
            // call, so the create or update notification can be matched back to this plan and mark
            // it as stored.
            BocifModel.Current.Notifications.Subscribe(BocifModel.Current.TimePlan, _selectedTimePlan.NotificationIdString);

            DoAsyncWork(() =>
            {
                // One hourly schedule, built from the plan, is written to every employment's
                // resource membership over the schedule's own view period.
                HourlySchedule hs = _selectedTimePlan.GetHourlySchedule();

                foreach (var emt in _selectedTimePlan.Employments)
                {
                    var res = new ResourceMembership()
                    {
                        Id = emt.ResourceMembershipId.ToIdentifierArray(),
                        PlannedSchedule = new ResourcePlannedSchedule()
                        {
                            Attendance = new ScheduleCollection()
                            {
                                Item = hs
                            }
                        }
                    };

                    BocifModel.Current.ResourceMemberships.Update(res, emt.ResourceMembershipId.ToString(), hs.ScheduleView);
                }

                // Employments removed from the plan since the last save get an empty schedule over
                // the same view period, and the removed list is cleared so they are not reset
                // again.
                if (_selectedTimePlan.RemovedEmployments.Any())
                {
                    foreach (var emt in _selectedTimePlan.RemovedEmployments)
                    {
                        var res = new ResourceMembership()
                        {
                            Id = emt.ResourceMembershipId.ToIdentifierArray(),
                            PlannedSchedule = new ResourcePlannedSchedule()
                            {
                                Attendance = new ScheduleCollection()
                                {
                                    Item = new HourlySchedule()
                                    {
                                        Intervals = new HourlyScheduleInterval[] { }
                                    }
                                }
                            }
                        };

                        BocifModel.Current.ResourceMemberships.Update(res, emt.ResourceMembershipId.ToString(), hs.ScheduleView);
                    }

                    _selectedTimePlan.RemovedEmployments.Clear();
                }

                // Stored plans are updated by id and new ones are created. The empty completion
                // relies on Notifications_ResourceChanged to update IsUpdate, Id and IsDirty.
                if (_selectedTimePlan.IsUpdate)
                {
                    BocifModel.Current.TimePlan.Update(_selectedTimePlan.ToTimePlan(), _selectedTimePlan.Id.ToString());
                }
                else
                {
                    BocifModel.Current.TimePlan.Create(_selectedTimePlan.ToTimePlan());
                }


            }, () =>
            {
            }, OnBocifError);
        }

        /// <summary>
        /// Moves the period forward one calendar month and recomputes the end as that month's last
        /// day. From 1 January this gives 1 February to 1 March minus one day, which is 28 or 29
        /// February. ReloadTimeLine reloads employments and the overview range, while time plans
        /// are fetched by Refresh.
        /// </summary>
        private void OnNextMonthCommand()
        {
            _from = _from.AddMonths(1);
            _to = _from.AddMonths(1).Subtract(TimeSpan.FromDays(1));
            ReloadTimeLine();
        }

        /// <summary>
        /// Same as OnNextMonthCommand but one month back. From 1 March this gives 1 February to the
        /// last day of February.
        /// </summary>
        private void OnPreviousMonthCommand()
        {
            _from = _from.AddMonths(-1);
            _to = _from.AddMonths(1).Subtract(TimeSpan.FromDays(1));
            ReloadTimeLine();
        }

        /// <summary>
        /// Writes the user name and server address to settings.xml before trying to connect, so
        /// they are kept even if login fails. The password is not written.
        /// </summary>
        private void OnLoginCommand()
        {
            //Spara server och serveraddress
            XElement settings = new XElement("settings");
            settings.Add(new XElement("username", this.UserName));
            settings.Add(new XElement("serveraddress", this.ServerAddress));
            settings.Save("settings.xml");

            DoAsyncWork(() =>
            {
                try
                {
                    // An invalid ServerAddress makes the Uri constructor throw, and the catch
                    // below reports it like any other login failure.
                    BocifModelSettings modelSettings = new BocifModelSettings()
                    {
                        IdentificationType = IdentificationType.ExternalIdentifier,
                        Password = this.Password,
                        Username = this.UserName,
                        Uri = new Uri(this.ServerAddress)
                    };

                    BocifModel.Create(modelSettings);

                    _loggedInUser = BocifModel.Current.Employees.Get("!");

                    // Keeps only the leave of absence, vacation and flextime withdrawal interval
                    // types from the server's full list.
                    _scheduleIntervalTypes = new ObservableCollection<HourlyScheduleIntervalTypeViewModel>(BocifModel.Current.ScheduleIntervalType.GetAll().Select(o => new HourlyScheduleIntervalTypeViewModel(this, o)).Where(o => o.StandardType == ScheduleStandardIntervalType.LeaveOfAbsence || o.StandardType == ScheduleStandardIntervalType.Vacation || o.StandardType == ScheduleStandardIntervalType.FlextimeWithdrawal).ToArray());

                    var res = BocifModel.Current.OrganizationalUnits.GetAll();

                    return res;
                }
                catch (Exception ex)
                {
                    // On any failure the popup shows the message and full exception text, and null
                    // is returned so OnLoginComplete stops.
                    this.ShowInfo("Fel", ex.Message, ex.ToString());
                }

                return null;
            }, OnLoginComplete);

        }

        /// <summary>
        /// Shared error callback for background server work. It shows the exception message as
        /// title and its full text as body.
        /// </summary>
        private void OnBocifError(Exception ex)
        {
            ShowInfo("Fel", ex.Message, ex.ToString());
        }

        /// <summary>
        /// A null array means login failed, and the window stays on the login view.
        /// </summary>
        private void OnLoginComplete(OrganizationalUnit[] units)
        {
            if (units == null)
            {
                return;
            }

            _units = units.Select(o => new OrganizationalUnitViewModel(this, o)).ToList();

            IsLoggedIn = true;
            // IsLoggedIn, Units, ShowLogin and ScheduleIntervalTypes have no notifying setters, so
            // their changes are raised together here once login data is in place.
            RaisePropertyChangedEvent("IsLoggedIn", "Units", "ShowLogin", "ScheduleIntervalTypes");
            Refresh();
        }

        /// <summary>
        /// With onlyFavorites false, it reloads the period's time plans, then both favorite lists.
        /// The overview is refreshed when the work completes.
        /// </summary>
        private void Refresh(bool onlyFavorites = false)
        {
            DoAsyncWork(() =>
            {
                if (!onlyFavorites)
                {
                    // Fetches plans overlapping _from to _to, with interval types, employees,
                    // employments and resource memberships expanded so TimePlanViewModel can build
                    // its employments.
                    var tp = BocifModel.Current.TimePlan.GetAll(new ViewPeriod(
                        _from,
                        _to), "timeplaninterval/scheduleintervaltype|employee/employment/employee|employee/employment/resourcemembership");

                    if (tp.Any())
                    {
                        // Replaces the whole collection through the setter, which raises
                        // TimePlans. Plans not yet saved are dropped from the view.
                        TimePlans = new ObservableCollection<TimePlanViewModel>(tp.Select(o => new TimePlanViewModel(this, o)));
                    }
                    else
                    {
                        TimePlans = new ObservableCollection<TimePlanViewModel>();
                    }
                }

                var favorites = BocifModel.Current.TimePlanFavorite.GetAll("employee|scheduleintervaltype");

                if (favorites.Any())
                {
                    // My favorites are those whose owner's internal id equals the logged-in
                    // employee's, and all favorites include those same entries again as separate
                    // view models.
                    MyFavoriteTimePlans = new ObservableCollection<TimePlanViewModel>(favorites.Where(
                        o => o.Owner.Id.ToInternalInt().Value == _loggedInUser.Id.ToInternalInt().Value).Select(o => new TimePlanViewModel(this, o)));

                    AllFavoriteTimePlans = new ObservableCollection<TimePlanViewModel>(favorites.Select(o => new TimePlanViewModel(this, o)));
                }
                else
                {
                    MyFavoriteTimePlans = new ObservableCollection<TimePlanViewModel>();
                    AllFavoriteTimePlans = new ObservableCollection<TimePlanViewModel>();
                }

                // A new statistics object is created on each refresh, so it reflects the newly
                // loaded plans.
                PeriodStatisticsViewModel = new PeriodStatisticsViewModel(this);
            }, Overview.Refresh, OnBocifError);
        }

        /// <summary>
        /// Loads the selected unit's employments for the current period. A start after the end
        /// shows a message box and loads nothing.
        /// </summary>
        private void GetEmploymentsInUnit()
        {
            var period = new ViewPeriod(_from, _to);

            if (period.Start > period.End)
            {
                MessageBox.Show("Fixa datumet..");
                return;
            }

            DoAsyncWork(() =>
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("onlyprimary", "true");
                // Requests the unit with its subunits, resource memberships, employments,
                // employees and planned schedules. The onlyprimary parameter is set to true.
                return BocifModel.Current.OrganizationalUnits.Get(SelectedUnit.Id.ToString(), period, "subunit|resourcemembership/employment/employee|resourcemembership/plannedschedule", null, parameters);
            }, OnResourcesLoaded);
        }

        /// <summary>
        /// Rebuilds the employment list from the loaded unit tree, keeping only memberships with an
        /// hourly attendance schedule, then recomputes statistics against the current plans.
        /// </summary>
        private void OnResourcesLoaded(OrganizationalUnit unit)
        {
            _employments.Clear();
            FlattenOuEmployees(new[] { unit }, true);
            ReLoadEmployeeStats();
        }

        /// <summary>
        /// Each employment's statistics are built from the loaded plans that contain that
        /// employment. "Employments" is raised because the collection instance stays the same while
        /// its items' statistics are replaced.
        /// </summary>
        public void ReLoadEmployeeStats()
        {
            foreach (var employment in _employments)
            {
                employment.Statistics = new EmploymentStatisticsViewModel(_timePlans.Where(o => o.Employments.Any(e => e.EmploymentId == employment.EmploymentId)).ToList());
            }

            RaisePropertyChangedEvent("Employments");
        }

        /// <summary>
        /// Recomputes statistics for a single employment by id. An id not in the list does nothing.
        /// </summary>
        public void ReLoadEmployeeStats(int emtId)
        {
            var emt = _employments.FirstOrDefault(o => o.EmploymentId == emtId);

            if (emt == null) { return; }

            emt.Statistics = new EmploymentStatisticsViewModel(_timePlans.Where(o => o.Employments.Any(e => e.EmploymentId == emt.EmploymentId)).ToList());

            RaisePropertyChangedEvent("Employments");
        }


        /// <summary>
        /// Walks the unit tree depth-first, adding each unit's resources before those of its
        /// subunits. When onlyResWithHourlySchedule is true, a resource is kept only if its planned
        /// attendance holds an HourlySchedule. The resource's internal id is passed as the
        /// membership id used when saving schedules.
        /// </summary>
        private void FlattenOuEmployees(IEnumerable<OrganizationalUnit> unit, bool onlyResWithHourlySchedule)
        {
            foreach (var ou in unit)
            {
                if (onlyResWithHourlySchedule)
                {
                    foreach (var res in ou.Resources.Where(o => o.PlannedSchedule is ResourcePlannedSchedule ps && ps.Attendance is ScheduleCollection sc && sc.Item is HourlySchedule))
                    {
                        _employments.Add(new EmploymentViewModel(this, res.Employment, res.Id.ToInternalInt().Value));
                    }
                }
                else
                {
                    foreach (var res in ou.Resources)
                    {
                        _employments.Add(new EmploymentViewModel(this, res.Employment, res.Id.ToInternalInt().Value));
                    }
                }

                if (ou.SubUnits != null && ou.SubUnits.Any())
                {
                    FlattenOuEmployees(ou.SubUnits, onlyResWithHourlySchedule);
                }
            }
        }

        /// <summary>
        /// CurrentStatisticsObject does not notify on its own, so the change is raised here.
        /// SelectedEmployment also writes this property, and the last one set wins.
        /// </summary>
        public void SetPeriodStatistics()
        {
            CurrentStatisticsObject = PeriodStatisticsViewModel;
            RaisePropertyChangedEvent(nameof(CurrentStatisticsObject));
        }


        /// <summary>
        /// The setter replaces the collection and notifies, which Refresh depends on since it
        /// assigns new instances.
        /// </summary>
        public ObservableCollection<TimePlanViewModel> TimePlans
        {
            get { return _timePlans; }
            set { _timePlans = value; RaisePropertyChangedEvent("TimePlans"); }
        }



        /// <summary>
        /// Reloads employments for the selected unit, passes the period to the overview, then
        /// raises From and To, which have no notifying setters of their own.
        /// </summary>
        private void ReloadTimeLine()
        {
            GetEmploymentsInUnit();

            _overview.SetPeriodRange(_from, _to);

            RaisePropertyChangedEvent("From", "To");
        }

        /// <summary>
        /// Point in time set from outside. It is the anchor for new plans and the target day for
        /// pasted plans and added favorites.
        /// </summary>
        public DateTime ClickDate { get; set; }

        /// <summary>
        /// Earliest start among loaded plans, or today when there are none.
        /// </summary>
        public DateTime Start
        {
            get { return _timePlans.Any() ? _timePlans.Min(o => o.Start) : DateTime.Today; }
        }

        /// <summary>
        /// Latest end among loaded plans, or the start of tomorrow when there are none.
        /// </summary>
        public DateTime End
        {
            get { return _timePlans.Any() ? _timePlans.Max(o => o.End) : DateTime.Today.AddDays(1); }
        }

        public DateTime From
        {
            get { return _from; }
            // Setting From does not recompute _to, unlike the month commands. Each set reloads the
            // timeline.
            set { _from = value; ReloadTimeLine(); }
        }

        public DateTime To
        {
            get { return _to; }
            set { _to = value; ReloadTimeLine(); }
        }




        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChangedEvent("Name"); }
        }

        /// <summary>
        /// The setter links the overview back to this view model whenever a different, non-null
        /// instance is assigned.
        /// </summary>
        public OverviewViewModel Overview
        {
            get { return _overview; }
            private set
            {
                if (_overview != value)
                {
                    _overview = value;

                    if (_overview != null)
                    {
                        _overview.MainWindow = this;
                    }


                    RaisePropertyChangedEvent("Overview");
                }
            }
        }

        public List<OrganizationalUnitViewModel> Units
        {
            get { return _units; }
        }

        /// <summary>
        /// Every assignment reloads the employment list for the new unit, even when the same unit
        /// is set again.
        /// </summary>
        public OrganizationalUnitViewModel SelectedUnit
        {
            get { return _selectedUnit; }
            set
            {
                _selectedUnit = value;
                RaisePropertyChangedEvent("SelectedUnit");
                GetEmploymentsInUnit();
            }
        }

        public ObservableCollection<EmploymentViewModel> Employments
        {
            get { return _employments; }
        }

        /// <summary>
        /// Selecting an employment also makes it the current statistics object, replacing any
        /// period statistics shown.
        /// </summary>
        public EmploymentViewModel SelectedEmployment
        {
            get
            {
                return _selectedEmployment;
            }
            set
            {
                _selectedEmployment = value;
                CurrentStatisticsObject = _selectedEmployment;
                RaisePropertyChangedEvent(nameof(SelectedEmployment), nameof(CurrentStatisticsObject));
            }
        }

        public string UserName
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string ServerAddress
        {
            get;
            set;
        }

        /// <summary>
        /// True until a Bocif model exists, and that model is only created by login.
        /// </summary>
        public bool ShowLogin
        {
            get
            {
                return BocifModel.Current == null;
            }
        }

        public bool IsLoggedIn
        {
            get;
            set;
        }

        /// <summary>
        /// Also raises PeriodStatisticsViewModel, so bindings on period statistics are re-read when
        /// the selection changes.
        /// </summary>
        public TimePlanViewModel SelectedTimePlan
        {
            get { return _selectedTimePlan; }
            set
            {
                _selectedTimePlan = value;
                RaisePropertyChangedEvent(nameof(SelectedTimePlan), nameof(PeriodStatisticsViewModel));
            }
        }

        /// <summary>
        /// The setter does not notify. The value loaded at login is announced by the property
        /// change raised in OnLoginComplete.
        /// </summary>
        public ObservableCollection<HourlyScheduleIntervalTypeViewModel> ScheduleIntervalTypes
        {
            get { return _scheduleIntervalTypes; }
            set
            {
                _scheduleIntervalTypes = value;
            }
        }

        public ObservableCollection<TimePlanViewModel> MyFavoriteTimePlans
        {
            get { return _myFavoriteTimePlans; }
            set
            {
                _myFavoriteTimePlans = value;
                RaisePropertyChangedEvent(nameof(MyFavoriteTimePlans));
            }
        }

        public ObservableCollection<TimePlanViewModel> AllFavoriteTimePlans
        {
            get { return _allFavoriteTimePlans; }
            set
            {
                _allFavoriteTimePlans = value;
                RaisePropertyChangedEvent(nameof(AllFavoriteTimePlans));
            }
        }

        public bool ShowInfoPopup
        {
            get { return _showInfoPopup; }
            set { _showInfoPopup = value; RaisePropertyChangedEvent(nameof(ShowInfoPopup)); }
        }

        public string InfoPopupTitle
        {
            get { return _infoPopupTitle; }
            set { _infoPopupTitle = value; RaisePropertyChangedEvent(nameof(InfoPopupTitle)); }
        }

        public string InfoPopupText
        {
            get { return _infoPopupText; }
            set { _infoPopupText = value; RaisePropertyChangedEvent(nameof(InfoPopupText)); }
        }

        public string InfoPopupHeader
        {
            get { return _infoPopupHeader; }
            set { _infoPopupHeader = value; RaisePropertyChangedEvent(nameof(InfoPopupHeader)); }
        }

        /// <summary>
        /// Holds either an EmploymentViewModel or the PeriodStatisticsViewModel. It does not raise
        /// change events itself.
        /// </summary>
        public object CurrentStatisticsObject { get; set; }


        /// <summary>
        /// Replaced on every Refresh, and the setter notifies so bindings pick up the new instance.
        /// </summary>
        public PeriodStatisticsViewModel PeriodStatisticsViewModel
        {
            get { return _periodStatisticsViewModel; }
            set
            {
                _periodStatisticsViewModel = value;
                RaisePropertyChangedEvent(nameof(PeriodStatisticsViewModel));
            }
        }
    }
}
