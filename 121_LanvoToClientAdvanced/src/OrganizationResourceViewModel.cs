/*
 * Lists the employee resource memberships of the selected organizational unit for the selected
 * salary period and keeps that list current, while also launching reports and Excel exports.
 * Changes to the unit, the period or the selected employee arrive through ViewState and call
 * OnRefresh. OnRefresh loads the unit asynchronously, and OnOrganizationalUnitLoaded rebuilds the
 * account and schedule models, the grouped rows, their expansion, busy flags and selection.
 * Calculation-queue notifications mark rows busy and queue employment ids in
 * pendingResourceUpdates, and FlushPendingUpdates reloads those ids one employment at a time once
 * no full refresh is running. Selection changes pass through the collection view's CurrentChanging
 * and CurrentChanged events and the parent's pending-changes check before a
 * SelectedEmployeeChangedMessage is raised. Column view, sort order, expansion and the last
 * selection are stored in Preferences, so they survive reloads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Data;

using M3.Presentation.ViewModel;

using LanvoTo.WebTime.Bocif.Client;

using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;

using LanvoTo.WebTime.DataModels;
using System.Windows;
using System.Threading;
using System.Collections;
using System.Windows.Threading;
using System.Timers;

namespace LanvoTo.Client.Advanced
{
    public class OrganizationResourceViewModel : ViewModel
    {
        /// <summary>
        /// Used as a System.Timers.Timer interval, which is in milliseconds, so 60000 is one minute
        /// between flushes.
        /// </summary>
        private const long FlushInterval = 60000;
        /// <summary>
        /// Null until a unit is selected. Every command guarded by IsValidAndNotBusy stays disabled
        /// while it is null, and OnRefresh then only clears the list.
        /// </summary>
        private int? currentOuId;

        /// <summary>
        /// The unit from the last full load. OnRefreshResourceMembership patches its Resources
        /// array in place of reloading the whole unit.
        /// </summary>
        private OrganizationalUnit organizationalUnit;
        /// <summary>
        /// Set from SalaryPeriodInterval. Every load and report builds a new ViewPeriod from
        /// periodStart and periodEnd.
        /// </summary>
        private DateTime periodStart;
        private DateTime periodEnd;

        private NewResourceModel newResource;

        /// <summary>
        /// One flat list that holds both group rows (one per employment) and, for expanded groups,
        /// child rows with a single membership each. resourceView is the default view over this
        /// list.
        /// </summary>
        private BulkObservableCollection<ResourceListModel> resources = new BulkObservableCollection<ResourceListModel>();
        private ListCollectionView resourceView;

        /// <summary>
        /// Refreshed with the current view period on every OnRefresh.
        /// </summary>
        private PayrollTransactionList payrollTransactionList;

        private List<CorrectionAccountModel> accounts;
        private List<CorrectionStandardAccountGroupModel> standardAccounts;
        /// <summary>
        /// Saved before each reload and applied again after StandardAccounts is rebuilt, so account
        /// groups keep their open or closed state across refreshes.
        /// </summary>
        private CorrectionStandardAccountGroupModelExpandState accountExpandState;

        private AdministrationLevels administrationLevels;
        private AdministrationViewModel administrationModel;

        private ResourceScheduleDaysViewModel scheduleDays;
        /// <summary>
        /// Clamped into the salary period by CreateScheduleModels before the schedule models use
        /// it.
        /// </summary>
        private DateTime scheduleWindowDate;

        private ResourceListOverviewScheduleViewModel scheduleOverview;

        private ScheduleSelectorModel baseSchedules;

        private System.Timers.Timer flushTimer;
        /// <summary>
        /// The last message raised. Together with isReRefresh it stops an identical selection from
        /// being announced twice.
        /// </summary>
        private SelectedEmployeeChangedMessage lastNotifiedEmployee;
        /// <summary>
        /// True between BeginResourceListChange and EndResourceListChange. While it is set,
        /// selection events raise nothing, and Expand or Contract calls do not open a nested
        /// change.
        /// </summary>
        private bool suspendRefreshEvent;
        /// <summary>
        /// Set once a message with an EmployeeId has been raised. Reload clears it so that the next
        /// selection is sent even if unchanged.
        /// </summary>
        private bool isReRefresh;
        /// <summary>
        /// True from the start of OnRefresh until its unit load completes. While it is set,
        /// FlushPendingUpdates does nothing, and queued ids wait for the flush at the end of
        /// OnOrganizationalUnitLoaded.
        /// </summary>
        private bool isInRefresh;
        /// <summary>
        /// Employment ids waiting for a single-employment reload. Every read and write happens
        /// under Monitor on this list instance.
        /// </summary>
        private List<int> pendingResourceUpdates;

        /// <summary>
        /// Commands bound by the view. Their enable predicates are fixed here in the constructor.
        /// </summary>
        public ICommand CreateResourceCommand { get; private set; }
        public ICommand DeleteEmployeeCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand SetColumnsCommand { get; private set; }

        public ICommand ShowOrganiztionalUnitReportCommand { get; private set; }
        public ICommand ShowEmploymentReportCommand { get; private set; }
        public ICommand ShowResourceReportCommand { get; private set; }
        public ICommand ShowGlobalReportCommand { get; private set; }
        public ICommand ShowEmploymeeRightsReportCommand { get; private set; }
        public ICommand ShowResourceDetailsUnitInExcelCommand { get; private set; }
        public ICommand ShowResourceDetailsOrganizationInExcelCommand { get; private set; }
        public ICommand ShowAccountDetailsUnitInExcelCommand { get; private set; }
        public ICommand ShowAccountDetailsOrganizationInExcelCommand { get; private set; }
        public ICommand ShowCostCentreAccountDetailsUnitInExcelCommand { get; private set; }
        public ICommand ShowCostCentreAccountDetailsOrganizationInExcelCommand { get; private set; }
        public ICommand ShowAccountDetailsUnitInExcelCommandDay { get; private set; }
        public ICommand ShowAccountDetailsOrganizationInExcelCommandDay { get; private set; }
        public ICommand ShowProjectUnitInExcelCommand { get; private set; }
        public ICommand ShowProjectOrganizationInExcelCommand { get; private set; }
        public ICommand ShowSelectedProjectReportCommand { get; private set; }

        public ICommand AdministrationFulfillmentCommand { get; private set; }

        public ICommand ShowSelectedPersonnelLedgerReportCommand { get; private set; }
        public ICommand ShowSelectedPersonnelLedgerExportCommand { get; private set; }

        public ICommand ShowMultipleProjectsReportCommand { get; private set; }
        public ICommand ShowMultipleProjectsReportCommandOnUnit { get; private set; }

        public ICommand ShowActivityTotalsReportCommand { get; private set; }
        public ICommand ShowSelectedActivityTotalsCommand { get; private set; }


        /// <summary>
        /// Wires up the commands, the collection view events, the ViewState subscriptions and the
        /// notification feed. It throws InvalidOperationException when notifications are
        /// unavailable, and in that case payrollTransactionList is never assigned.
        /// </summary>
        public OrganizationResourceViewModel(ViewModel parent)
            : base(parent)
        {
            
            // The default view is the one bound controls share, so its current item is the row
            // selected in the UI. A list source yields a ListCollectionView, hence the cast.
            resourceView = (ListCollectionView)CollectionViewSource.GetDefaultView(resources);

            newResource = new NewResourceModel(this);
            // Creating a resource triggers a full reload of the unit.
            newResource.ResourceCreated += (s, a) => OnRefresh();

            accountExpandState = new CorrectionStandardAccountGroupModelExpandState("OrganizationResources_AccountExpandState");
            // Starts as an empty message, so RaiseCurrentResourceChangedEvent can read its
            // EmployeeId without a null check.
            lastNotifiedEmployee = new SelectedEmployeeChangedMessage();
            baseSchedules = new ScheduleSelectorModel(this);

            // Most commands need a selected unit and no busy work. Selection-specific ones also
            // need a stored membership or employment id, and the Excel ones also need
            // ExcelHelper.IsExcelInstalled.
            CreateResourceCommand = new DelegateCommand(() => newResource.Show(), IsValidAndNotBusy);
            DeleteEmployeeCommand = new DelegateCommand(OnDeleteEmployee, IsValidNotBusyAndHasSelectedResourceMembership);
            RefreshCommand = new DelegateCommand(OnRefresh, IsValidAndNotBusy);
            // Only checks IsBusy, so the column view can change with no unit selected; OnRefresh
            // then just clears the list.
            SetColumnsCommand = new DelegateCommand<string>(OnSetColumnView, s => !IsBusy);
            ShowOrganiztionalUnitReportCommand = new DelegateCommand<string>(OnShowOrganizationalUnitReport, s => IsValidAndNotBusy());
            ShowResourceReportCommand = new DelegateCommand<string>(OnShowResourceReport, s => IsValidNotBusyAndHasSelectedResourceMembership());
            ShowEmploymentReportCommand = new DelegateCommand<string>(OnShowEmploymentReport, s => IsValidNotBusyAndHasSelectedEmployment());
            ShowGlobalReportCommand = new DelegateCommand<string>(OnShowGlobalReport, s => IsValidAndNotBusy());
            ShowEmploymeeRightsReportCommand = new DelegateCommand<string>(OnShowRightsReport, s => IsValidNotBusyAndHasSelectedResourceMembership());
            // The commands from here on, apart from the Excel ones, have no enable predicate and
            // stay enabled.
            AdministrationFulfillmentCommand = new DelegateCommand<AdministrationFulfillmentViewModel>(OnFulfillAdministration);
            ShowResourceDetailsUnitInExcelCommand = new DelegateCommand(OnShowResourceDetailsUnitInExcelCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowResourceDetailsOrganizationInExcelCommand = new DelegateCommand(OnShowResourceDetailsOrganizationInExcelCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowAccountDetailsUnitInExcelCommand = new DelegateCommand(OnShowAccountDetailsUnitInExcelCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowAccountDetailsOrganizationInExcelCommand = new DelegateCommand(OnShowAccountDetailsOrganizationInExcelCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowCostCentreAccountDetailsUnitInExcelCommand = new DelegateCommand(OnShowCostCentreAccountDetailsUnitInExcelCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowCostCentreAccountDetailsOrganizationInExcelCommand = new DelegateCommand(OnShowCostCentreAccountDetailsOrganizationInExcelCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowAccountDetailsUnitInExcelCommandDay = new DelegateCommand(OnShowAccountDetailsUnitInExcelDailyCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowAccountDetailsOrganizationInExcelCommandDay = new DelegateCommand(OnShowAccountDetailsOrganizationInExcelDailyCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowProjectUnitInExcelCommand = new DelegateCommand(OnShowProjectDetailBalancesUnitInExcelCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowProjectOrganizationInExcelCommand = new DelegateCommand(OnShowProjectDetailBalancesOrganizationInExcelCommand, () => IsValidAndNotBusy() && ExcelHelper.IsExcelInstalled);
            ShowSelectedProjectReportCommand = new DelegateCommand<string>(OnShowSelectedProjectReport);
            ShowMultipleProjectsReportCommand = new DelegateCommand(OnShowMultipleProjectsReport);
            ShowMultipleProjectsReportCommandOnUnit = new DelegateCommand(OnShowMultipleProjectsReportOnUnit);
            ShowActivityTotalsReportCommand = new DelegateCommand(OnShowActivityTotalsReport);
            ShowSelectedActivityTotalsCommand = new DelegateCommand<string>(OnShowSelectedActivityTotalsReport);
            ShowSelectedPersonnelLedgerReportCommand = new DelegateCommand<string>(OnShowSelectedPersonnelLedgerReport);
            ShowSelectedPersonnelLedgerExportCommand = new DelegateCommand<string>(OnShowSelectedPersonnelLedgerExport);
            
            // CurrentChanging lets ViewState listeners veto a selection change. CurrentChanged
            // routes the change through the parent's pending-changes check.
            resourceView.CurrentChanging += new CurrentChangingEventHandler(OnCurrentResourceChanging);
            resourceView.CurrentChanged += new EventHandler(OnCurrentResourceChanged);
            pendingResourceUpdates = new List<int>();
                        
            // The unit, period and selected-employee handlers all end in OnRefresh. A schedule
            // window change only moves the schedule windows and does not reload.
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<SelectedOrganizationalUnit>(OnOrganizationalUnitChanged);
            ViewState.RegisterOnChanged<SelectedEmployeeChangedMessage>(OnSelectedEmployeeChangedMessage);
            ViewState.RegisterOnChanged<ResourceScheduleWindowChanged>((s, e) => OnScheduleWindowChanged(e.NewValue.Date));

            if (BocifModel.Current.Notifications != null)
            {
                // Subscribes to the calc queue feed. ResourceChanged events drive
                // OnCalculatedEmployee, and a reconnect runs OnNotificationsConnected.
                BocifModel.Current.Notifications.Subscribe("calcqueue", null, null);
                BocifModel.Current.Notifications.ResourceChanged += OnCalculatedEmployee;
                BocifModel.Current.Notifications.Connected += OnNotificationsConnected;
            }
            else
            {
                throw new InvalidOperationException("Notification not ready.");
            }

            payrollTransactionList = new PayrollTransactionList(this);
        }

        /// <summary>
        /// Stops the timer while flushing so a slow flush cannot overlap the next tick, then
        /// restarts it with the one-minute interval.
        /// </summary>
        private void Flush_Tick(object sender, ElapsedEventArgs e)
        {
            flushTimer.Stop();
            FlushPendingUpdates();
            flushTimer.Interval = FlushInterval;
            flushTimer.Start();
        }

        /// <summary>
        /// Read-only access to the period the list was last asked to load.
        /// </summary>
        public DateTime ViewPeriodStart
        {
            get { return periodStart; }
        }

        public DateTime ViewPeriodEnd
        {
            get { return periodEnd; }
        }

        /// <summary>
        /// Notifications sent while disconnected are not received, so busy rows may never get their
        /// clearing Delete. A full refresh recomputes IsBusy from CalcQueue.GetAll in
        /// OnOrganizationalUnitLoaded.
        /// </summary>
        private void OnNotificationsConnected(object sender, EventArgs e)
        {
            if (resources.Where(r => r.IsBusy).Any())
            {
                OnRefresh();
            }
        }

        /// <summary>
        /// Time the last Delete notification was handled. It throttles the calc queue query to one
        /// per two seconds.
        /// </summary>
        private DateTime _lastRefresh = DateTime.MinValue;

        /// <summary>
        /// Identifier is parsed with int.Parse, which throws on non-numeric text. For CalcQueue it
        /// is compared with employment ids, and for WorkdayIntervalAdministration with membership
        /// ids.
        /// </summary>
        private void OnCalculatedEmployee(object sender, ResourceChangedEventArgs e)
        {
            int emtId = int.Parse(e.Identifier);

            if (e.Resource.Equals("CalcQueue"))
            {

                // Notifications for employments not shown in the list are ignored.
                if (!(resources.Where(r => r.EmploymentId == emtId).Any()))
                {
                    return;
                }

                // The period string from the notification is "start:end", both dates in one format,
                // so each holds the same number of colons and the middle colon joins them, whatever
                // length each date formats to.
                string[] periodParts = e.Period.Split(':');
                // Worked example: if each date formats with two colons, Split gives 6 parts and
                // countRes is 3, so parts 0 to 2 rebuild the start and parts 3 to 5 the end. A
                // date without colons gives 2 parts and countRes 1.
                int countRes = periodParts.Length / 2;

                // DateTime.Parse uses the current culture and throws FormatException when the text
                // does not match it.
                DateTime newFirst = DateTime.Parse(String.Join(":", periodParts, 0, countRes));
                DateTime newLast = DateTime.Parse(String.Join(":", periodParts, countRes, countRes));

                // Overlap test: the notification is kept unless its whole range ends before
                // periodStart or begins after periodEnd.
                if (newLast < periodStart || newFirst > periodEnd) { return; } // Return if not in selected period


                if (e.Type.Equals("Delete"))  // Delete is connected to "Calculate", wait before delete isBusy
                {
                    // A Delete that arrives inside the two-second window is dropped entirely, so
                    // its employment is not queued from this notification.
                    if ((DateTime.Now - _lastRefresh).TotalSeconds > 2)  // If you spam calculate dont check for more than every 2 second
                    {
                        _lastRefresh = DateTime.Now;
                        // Employment ids still in the calc queue. Rows whose employment is listed
                        // here keep IsBusy.
                        var currentCalcQueue = BocifModel.Current.CalcQueue.GetAll().Select(o => o.EmploymentId.ToInternalInt().Value);

                        // With a non-empty queue, only rows no longer queued are cleared. With an
                        // empty queue, every busy row is cleared.
                        if (currentCalcQueue.Any())
                        {
                            resources.Where(r => r.IsBusy && !currentCalcQueue.Contains(r.EmploymentId)).ToList().ForEach(i => i.IsBusy = false);
                        }
                        else
                        {
                            resources.Where(r => r.IsBusy).ToList().ForEach(i => i.IsBusy = false);
                        }

                        // Some times isbusy is never set back to false; Fallback is if you switch employee if will always set isBusy = false
                        // Also if you spam calculate and you do a switch in timeperiod. Even after a refresh the isBusy is false and you cant calculate correctly. 
                        // We keep track of do refresh after isBusy and after a delete.
                        bool lockTaken = false;
                        List<int> lockObject = null;
                        try
                        {
                            // The ref overload sets lockTaken only when the lock is acquired, so
                            // the finally block exits only a lock it holds. lockObject keeps the
                            // instance that was locked.
                            Monitor.Enter(lockObject = pendingResourceUpdates, ref lockTaken);

                            // Each employment is queued at most once however many Deletes arrive.
                            if (!pendingResourceUpdates.Contains(emtId))
                            {
                                pendingResourceUpdates.Add(emtId);
                            }
                        }
                        finally
                        {
                            if (lockTaken) { Monitor.Exit(lockObject); }
                        }

                        // Runs at once. If a full refresh is in progress this does nothing, and
                        // the id waits for the flush in OnOrganizationalUnitLoaded.
                        FlushPendingUpdates();
                    }
                }
                else if (e.Type.Equals("Create"))
                {
                    // Create marks every row of the employment busy, both the group row and any
                    // child rows. Rows already busy are left alone.
                    resources.Where(r => r.EmploymentId == emtId && !r.IsBusy)
                             .ToList().ForEach(i => i.IsBusy = true);
                }
            }
            else if (e.Resource.Equals("WorkdayIntervalAdministration"))
            {
                // An administration change reloads the notified membership if a row shows it.
                if (resources.Any(r => r.Resources.Any(m => m.Id.ToInternalInt().Value == emtId)))
                    this.OnRefreshResourceMembership(emtId);
            }

        }



        /// <summary>
        /// For each queued employment, starts an asynchronous reload through OnRefreshEmployment,
        /// then empties the queue under the same lock. The clear does not wait for the reloads to
        /// finish.
        /// </summary>
        private void FlushPendingUpdates()
        {
            // While a full unit refresh runs, queued ids stay in the list, because that refresh
            // will flush them when it completes.
            if (!isInRefresh)  // Only refresh is not already refreshing
            {
                bool lockTaken = false;
                List<int> lockObject = null;

                try
                {
                    Monitor.Enter(lockObject = pendingResourceUpdates, ref lockTaken);

                    foreach (var id in pendingResourceUpdates)
                    {
                        // ResourceId of the employment's primary row. It is 0 when no primary row
                        // is present, because FirstOrDefault on int yields 0.
                        int resId = resources.Where(r => r.EmploymentId == id && r.IsPrimary).Select(r => r.ResourceId).FirstOrDefault();
                        OnRefreshEmployment(id, resId);
                    }
                    pendingResourceUpdates.Clear();
                }
                finally
                {
                    if (lockTaken) { Monitor.Exit(lockObject); }
                }
             }
        }

        /// <summary>
        /// Clearing isReRefresh lets the refresh announce the selection again, even when it equals
        /// the last one.
        /// </summary>
        public void Reload()
        {
            isReRefresh = false;
            this.OnRefresh();
        }

        private bool IsValidAndNotBusy()
        {
            return currentOuId.HasValue && !IsBusy;
        }

        /// <summary>
        /// LastSelectedEmployee is rebuilt from Preferences on each read. The command is enabled
        /// only when a membership id is stored.
        /// </summary>
        private bool IsValidNotBusyAndHasSelectedResourceMembership()
        {
            if (currentOuId.HasValue && !IsBusy && LastSelectedEmployee != null)
            {
                return LastSelectedEmployee.ResourceMembershipId.HasValue;
            }
            return false;
        }

        /// <summary>
        /// Same check as above, but it requires a stored employment id instead.
        /// </summary>
        private bool IsValidNotBusyAndHasSelectedEmployment()
        {
            if (currentOuId.HasValue && !IsBusy && LastSelectedEmployee != null)
            {
                return LastSelectedEmployee.EmploymentId.HasValue;
            }
            return false;
        }

        /// <summary>
        /// Each sort direction is a stored preference; null means that column is not sorted.
        /// </summary>
        public ListSortDirection? IsPrimaryColumnSortDirection
        {
            get
            {
                return Preferences.GetValueOrDefault<ListSortDirection?>("OrganizationResources_IsPrimaryColumnSortDirection");
            }
            set
            {
                Preferences.SetValue<ListSortDirection?>("OrganizationResources_IsPrimaryColumnSortDirection", value);
            }
        }

        public ListSortDirection? NameColumnSortDirection
        {
            get
            {
                return Preferences.GetValueOrDefault<ListSortDirection?>("OrganizationResources_NameColumnSortDirection");
            }
            set
            {
                Preferences.SetValue<ListSortDirection?>("OrganizationResources_NameColumnSortDirection", value);
            }
        }

        public ListSortDirection? EmployeeNumberColumnSortDirection
        {
            get
            {
                return Preferences.GetValueOrDefault<ListSortDirection?>("OrganizationResources_EmployeeNumberColumnSortDirection");
            }
            set
            {
                Preferences.SetValue<ListSortDirection?>("OrganizationResources_EmployeeNumberColumnSortDirection", value);
            }
        }

        /// <summary>
        /// A new dictionary on each read. DefaultSortMemberPath and DefaultSortDirection both take
        /// the first entry with a direction, in the order the dictionary enumerates.
        /// </summary>
        private IDictionary<string, ListSortDirection?> SortColumns
        {
            get
            {
                return new Dictionary<string, ListSortDirection?>()
                {
                    { "NameSortKey", NameColumnSortDirection },
                    { "IsPrimarySortKey", IsPrimaryColumnSortDirection },
                    { "EmployeeNumberSortKey", EmployeeNumberColumnSortDirection }
                };
            }
        }

        public string DefaultSortMemberPath
        {
            get
            {
                // Example: with only the employee number sorted descending, the path is
                // EmployeeNumberSortKey. With nothing sorted, the path is NameSortKey and the
                // direction is Ascending.
                return SortColumns.Where(s => s.Value.HasValue).Select(s => s.Key).FirstOrDefault() ?? "NameSortKey";            
            }
        }

        public ListSortDirection DefaultSortDirection
        {
            get
            {
                var direction = SortColumns.Where(s => s.Value.HasValue).Select(s => s.Value).FirstOrDefault();

                return direction == null ? ListSortDirection.Ascending : (ListSortDirection)direction;
            }
        }

        /// <summary>
        /// SortDescription is a struct, so an empty SortDescriptions gives its default, whose
        /// Direction is Ascending; null is not returned here.
        /// </summary>
        public ListSortDirection? GetSortDirection()
        {
            return resourceView.SortDescriptions.FirstOrDefault().Direction;
        }

        /// <summary>
        /// Kept in Preferences as three separate keys. The getter returns a new message each time,
        /// so comparisons against it go through Equals, not reference identity.
        /// </summary>
        private SelectedEmployeeChangedMessage LastSelectedEmployee
        {
            get
            {
                return new SelectedEmployeeChangedMessage
                {
                    ResourceMembershipId = Preferences.GetValueOrDefault<int?>("OrganizationResources_LastResourceMembershipId"),
                    EmploymentId = Preferences.GetValueOrDefault<int?>("OrganizationResources_LastEmploymentId"),
                    EmployeeId = Preferences.GetValueOrDefault<int?>("OrganizationResources_LastEmployeeId")
                };
            }
            set
            {
                // The setter stores nothing for null or for a message without an EmploymentId, so
                // such values leave the previous selection in Preferences.
                if (value != null)
                {
                    if (value.EmploymentId.HasValue)
                    {
                        Preferences.SetValue<int?>("OrganizationResources_LastResourceMembershipId", value.ResourceMembershipId);
                        Preferences.SetValue<int?>("OrganizationResources_LastEmploymentId", value.EmploymentId);
                        Preferences.SetValue<int?>("OrganizationResources_LastEmployeeId", value.EmployeeId);
                    }
                }
            }
        }

        /// <summary>
        /// Stored as comma-terminated ids: 5 and 9 become "5,9,". RemoveEmptyEntries drops the
        /// trailing empty piece on read, and int.Parse runs only when the result is enumerated.
        /// </summary>
        private IEnumerable<int> ExpandedEmployments
        {
            get
            {
                string value;
                if (Preferences.TryGetValue<string>("OrganizationResources_ExpandedEmployments", out value))
                {
                    var ids = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    return ids.Select(s => int.Parse(s));
                }
                return Enumerable.Empty<int>();
            }
            set
            {
                // The value is enumerated here, at assignment. A lazy query over the current rows
                // is therefore captured before those rows are replaced.
                Preferences.SetValue<string>("OrganizationResources_ExpandedEmployments", string.Concat(value.Select(id => id + ",").ToArray()));
            }
        }

        /// <summary>
        /// ShowResourceDetails defaults to true, and the accounts and schedule flags default to
        /// false. Their private setters are changed only by OnSetColumnView.
        /// </summary>
        public bool ShowResourceDetails
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationResources_ShowResourceDetails", true);
            }
            private set
            {
                Preferences.SetValue("OrganizationResources_ShowResourceDetails", value);
                RaisePropertyChangedEvent("ShowResourceDetails");
            }
        }

        public bool ShowResourceAccounts
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationResources_ShowResourceAccounts");
            }
            private set
            {
                Preferences.SetValue("OrganizationResources_ShowResourceAccounts", value);
                RaisePropertyChangedEvent("ShowResourceAccounts");
            }
        }

        public bool ShowResourceSchedule
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationResources_ShowResourceSchedule");
            }
            private set
            {
                Preferences.SetValue("OrganizationResources_ShowResourceSchedule", value);
                RaisePropertyChangedEvent("ShowResourceSchedule");
            }
        }

        public PayrollTransactionList PayrollTransactionList
        {
            get
            {
                return payrollTransactionList;
            }
        }

        /// <summary>
        /// Skipped during a bulk replace or while changes are suspended, so rebuilding the list
        /// never asks listeners to veto. Otherwise their cancel result is copied to the view.
        /// </summary>
        private void OnCurrentResourceChanging(object sender, CurrentChangingEventArgs args)
        {
            if (!resources.IsReplacing && !suspendRefreshEvent)
            {
                bool cancel;
                // This is not the way an ordinary ViewStateChanged event works but since old code rely on this we will not change it for now.
                ViewState.RaiseOnChanging<SelectedEmployeeChangedMessage>(this, args.IsCancelable, out cancel);
                args.Cancel = cancel;
            }
        }

        /// <summary>
        /// When pending changes cannot be resolved, the view's current item goes back to the row
        /// selected before.
        /// </summary>
        private void OnPendingChangesError(object sender, EventArgs args)
        {
            resourceView.MoveCurrentTo(lastSelection);
        }

        /// <summary>
        /// When the row really changed and the parent's ResolvePendingChanges returns true, this
        /// handler returns, leaving the change to the two callbacks passed. In every other case it
        /// is applied at once.
        /// </summary>
        private void OnCurrentResourceChanged(object sender, EventArgs args)
        {
            pendingSelection = (ResourceListModel)((ICollectionView)sender).CurrentItem;
            if (pendingSelection != lastSelection &&
                ((OrganizationViewModel)ParentModel).ResolvePendingChanges(OnPerformCurrentResourceChanged, OnPendingChangesError))  // Implementation of the ViewStateChanged event which should be used instead.
            {
                return;
            }
            OnPerformCurrentResourceChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Applies the row captured when CurrentChanged fired, which may be later through the
        /// parent's callback.
        /// </summary>
        private void OnPerformCurrentResourceChanged(object s, EventArgs a)
        {
            ResourceListModel selected = pendingSelection;
            lastSelection = selected;

            if (!resources.IsReplacing && !suspendRefreshEvent)
            {
                // During a rebuild lastSelection is still updated, but no message is raised.
                RaiseCurrentResourceChangedEvent(selected);
            }
        }

        /// <summary>
        /// Builds the message from the row's ids, or an empty message for no row.
        /// </summary>
        private void RaiseCurrentResourceChangedEvent(ResourceListModel selected)
        {
          
            var message = selected != null ? new SelectedEmployeeChangedMessage{ EmployeeId=selected.EmployeeId, EmploymentId = selected.EmploymentId, ResourceMembershipId = selected.ResourceId } : new SelectedEmployeeChangedMessage();


            // The message is suppressed only when an employee was announced before, isReRefresh is
            // set, and the stored selection equals the new message.
            if (lastNotifiedEmployee.EmployeeId != null && (isReRefresh && LastSelectedEmployee.Equals(message)))
            {
                return; // Do not send the exsact same message if the selection is the same as last
            }

            else
            {
                // The assignment stores the message in Preferences (when it has an EmploymentId),
                // and the same object is then raised through ViewState.
                M3.Presentation.ViewModel.ViewState.RaiseOnChanged(this, LastSelectedEmployee = message);
                lastNotifiedEmployee = message;

                if (message.EmployeeId != null)
                {
                    // A message without an employee leaves isReRefresh unchanged.
                    isReRefresh = true;
                }

                UpdateCurrentResourceDescription();
            }
        }

        /// <summary>
        /// A unit without an Id sets currentOuId to null, and OnRefresh then clears the list.
        /// </summary>
        private void OnOrganizationalUnitChanged(object sender, ViewStateChangedEventArgs<SelectedOrganizationalUnit> args)
        {
            currentOuId = args.NewValue.Id;
            OnRefresh();
        }

        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
            periodStart = args.NewValue.Start;
            periodEnd = args.NewValue.End;
            OnRefresh();
        }

        /// <summary>
        /// Stores a copy of the incoming ids (or an empty message for null), updates the caption,
        /// then reloads the whole unit.
        /// </summary>
        private void OnSelectedEmployeeChangedMessage(object sender, ViewStateChangedEventArgs<SelectedEmployeeChangedMessage> e)
        {
            LastSelectedEmployee = e.NewValue != null ? new SelectedEmployeeChangedMessage
            {
                EmployeeId = e.NewValue.EmployeeId,
                EmploymentId = e.NewValue.EmploymentId,
                ResourceMembershipId = e.NewValue.ResourceMembershipId
            }
            :new SelectedEmployeeChangedMessage();
            UpdateCurrentResourceDescription();
            OnRefresh();
        }

        /// <summary>
        /// Requires the stored employment to be in the list. If it is not, empr is null and
        /// nothing is deleted.
        /// </summary>
        private void OnDeleteEmployee()
        {
            ResourceListModel empr = null;

            int? employmentId = LastSelectedEmployee.EmploymentId;
            empr = resources.FirstOrDefault(r => r.EmploymentId == employmentId.Value);
            if (empr == null) { return; }

            // The confirmation shows the name and employee number on the first line, followed by
            // the localized removal warning.
            string message = empr.FullName + " " + empr.EmployeeNumber + "\n";
            message += Localization.GetString("Text-Message-EmployeeWillBePermanentlyRemoved");

            if (ViewService.GetService<IMessageBoxService>().ShowOkCancel(this, message) == MessageBoxResult.OK)
            {
                // The employee id comes from the stored selection, not from the row found above.
                var empid = LastSelectedEmployee.EmployeeId.ToIdentifier();

                // Deletes with ViewPeriod.Always on the background worker, then reloads the unit
                // when it completes.
                DoAsyncWork(() => BocifModel.Current.GetEmployeeService().DeleteEmployee(OrganizationIdentifier.Default,
                    empid, ViewPeriod.Always), OnRefresh);
            }
        }

        /// <summary>
        /// Reloads one membership and patches the cached unit's Resources array, so the row can be
        /// rebuilt without a full unit load. The include paths are relative to the membership.
        /// </summary>
        private void OnRefreshResourceMembership(int resourceMembershipId)
        {
            accountExpandState.Save(StandardAccounts);

            var viewPeriod = new ViewPeriod(periodStart, periodEnd);

            string include = "employment/employee|organizationalunit/costcentre|oncall/plannedschedule|workday/scheduleinterval";

            // The include paths depend on the column view, in the same way as in OnRefresh.
            if (ShowResourceDetails)
            {
                include += "|employment/contract|plannedschedule";
            }

            if (ShowResourceAccounts)
            {
                include += "|accountbalance/account|workdayintervaladministrationsummary";
            }

            DoAsyncWork2(() => BocifModel.Current.ResourceMemberships.Get(resourceMembershipId.ToString(), viewPeriod, include),
                         rm =>
                         {
                             // Null means the membership no longer exists for the period. It is
                             // removed from the cache, and OnResourceMembershipLoaded then finds
                             // nothing and removes the row.
                             if (rm == null)
                             {
                                 List<ResourceMembership> organizationUnitResources = organizationalUnit.Resources.ToList();
                                 organizationUnitResources.RemoveAll(o => o.Id.ToInternalInt().Value == resourceMembershipId);
                                 organizationalUnit.Resources = organizationUnitResources.ToArray();
                                 OnResourceMembershipLoaded(organizationalUnit, resourceMembershipId, viewPeriod);
                                 return;
                             }

                             List<ResourceMembership> orgResources = organizationalUnit.Resources.ToList();

                             // Finds the employment of the reloaded membership, then drops only the
                             // cached copy of that membership before adding the new one. eid
                             // is 0 when the id is not cached.
                             int eid = orgResources.Where(r => r.Id.ToInternalInt().Value == resourceMembershipId).Select(r => r.Employment.Id.ToInternalInt().Value).FirstOrDefault();

                             // Any cached copy is dropped before the new one is added, so the id
                             // appears once in the array.
                             orgResources.RemoveAll(o => o.Id.ToInternalInt().Value == resourceMembershipId);
                             orgResources.Add(rm);
                             organizationalUnit.Resources = orgResources.ToArray();
                             OnResourceMembershipLoaded(organizationalUnit, resourceMembershipId, viewPeriod);
                         });
        }

        /// <summary>
        /// Reloads one employment with all its memberships. The include paths are relative to the
        /// employment, and only rows already in the list are updated.
        /// </summary>
        private void OnRefreshEmployment(int emtId, int rmId)
        {
            accountExpandState.Save(StandardAccounts);

            var viewPeriod = new ViewPeriod(periodStart, periodEnd);

            string include = "employee|resourcemembership/employment/employee|resourcemembership/organizationalunit/costcentre|resourcemembership/oncall/plannedschedule|resourcemembership/workday/scheduleinterval";

            if (ShowResourceDetails)
            {
                include += "|resourcemembership/employment/contract|resourcemembership/plannedschedule";
            }

            if (ShowResourceAccounts)
            {
                include += "|resourcemembership/accountbalance/account|resourcemembership/workdayintervaladministrationsummary";
            }

            DoAsyncWork2(() => BocifModel.Current.Employments.Get(emtId.ToString(), viewPeriod, include),
                                   emt => OnEmploymentLoaded(emt, viewPeriod));
        }

        /// <summary>
        /// Full reload of the selected unit. With no unit selected, it only empties the list.
        /// </summary>
        private void OnRefresh()
        {
            if (!currentOuId.HasValue)
            {
                resources.Clear();
                return;
            }

            // Set before the asynchronous call so that notification flushes wait until the list is
            // rebuilt.
            isInRefresh = true;

            // The expand state must be saved before CreateAccountModels replaces StandardAccounts.
            accountExpandState.Save(StandardAccounts);

            // The id is captured so OnOrganizationalUnitLoaded can compare it with currentOuId. A
            // result for a unit the user has since left is then discarded.
            int queriedId = currentOuId.Value;

            var viewPeriod = new ViewPeriod(periodStart, periodEnd);


            // Details view adds contract and schedule data, accounts view adds balances and
            // administration summaries, and sub-unit mode adds the sub-unit tree.
            string include = "resourcemembership/employment/employee|resourcemembership/organizationalunit/costcentre|resourcemembership/oncall/plannedschedule|resourcemembership/workday/scheduleinterval";

            if (ShowResourceDetails)
            {
                include += "|resourcemembership/employment/contract|resourcemembership/plannedschedule";
            }

            if (ShowResourceAccounts)
            {
                include += "|resourcemembership/accountbalance/account|resourcemembership/workdayintervaladministrationsummary";
            }
            if (ShowSubUnitEmployees)
            {
                include += "|subunit";
            }

            DoAsyncWork(() => BocifModel.Current.OrganizationalUnits.Get(queriedId.ToString(), viewPeriod, include),
                                   ou => OnOrganizationalUnitLoaded(ou, queriedId, viewPeriod, true));

            // Runs alongside the unit load and does not wait for it.
            this.PayrollTransactionList.Refresh(viewPeriod);
        }

        /// <summary>
        /// Flattens the unit tree, treats null Resources as empty, and keeps one membership per id
        /// using the id comparer.
        /// </summary>
        private IEnumerable<ResourceMembership> GetAllResources(OrganizationalUnit unit)
        {
            if (unit == null)
            {
                return Enumerable.Empty<ResourceMembership>();
            }

            return unit.DescendantsAndSelf()
                       .SelectMany(o => (IEnumerable<ResourceMembership>)o.Resources ?? Enumerable.Empty<ResourceMembership>())
                       .Distinct(ResourceMembershipIdEqualityComparer.Instance);
        }

        /// <summary>
        /// Same as GetAllResources, but keeps only memberships whose employment and employee are
        /// both loaded.
        /// </summary>
        private IEnumerable<ResourceMembership> GetAllResourcesWithEmployees(OrganizationalUnit unit)
        {
            if (unit == null)
            {
                return Enumerable.Empty<ResourceMembership>();
            }

            return unit.DescendantsAndSelf().SelectMany(o => (IEnumerable<ResourceMembership>)o.Resources ?? Enumerable.Empty<ResourceMembership>())
                                            .Distinct(ResourceMembershipIdEqualityComparer.Instance)
                                            .Where(r => r.Employment != null && r.Employment.Employee != null);
        }

        /// <summary>
        /// Builds fresh group models for the loaded employment and copies them into matching
        /// existing rows with Set. Employments with no row in the list are not added.
        /// </summary>
        private void OnEmploymentLoaded(Employment employment, ViewPeriod viewPeriod)
        {
            if (employment != null)
            {
                List<ResourceMembership> resourceMemberships = employment.ResourceMemberships.ToList();
                if (resourceMemberships != null && resourceMemberships.Any())
                {
                    // Memberships lacking an employee name or number are left out, matching the
                    // filter of the full load.
                    var resourceGroups = resourceMemberships.Where(r => r.Employment.Employee.Name != null && r.Employment.Employee.EmployeeNumber != null)
                                                            .ToLookup(r => r.Employment, EmploymentEqualityComparer.Instance);
                    
                    var groupedResources =
                        resourceGroups.Select(rg => new ResourceListModel(this, true, rg.Key, rg.ToList(), StandardAccounts, administrationLevels, scheduleDays, baseSchedules, viewPeriod));

                    foreach (var resource in groupedResources)
                    {
                        // Matches rows by EmploymentId, which both group rows and child rows
                        // carry. The first row in list order is updated.
                        var firstResource = resources.Where(o => o.EmploymentId == resource.EmploymentId).Select(b => b);

                        if (firstResource != null && firstResource.Any())
                        {
                            var groupedresource = firstResource.First();
                            groupedresource.Set(resource);


                            // For an expanded group, each child row whose membership id matches is
                            // rebuilt from a single-membership model that uses the group's
                            // employment and period.
                            if (groupedresource.IsGroup && groupedresource.IsExpanded)
                            {
                                foreach (var subResource in groupedresource.Resources)
                                {
                                    if (resources.Any(o => o.ResourceId == subResource.Id.ToInternalInt().Value && !o.IsGroup))
                                    {

                                        var currentResource = resources.Where(o => o.ResourceId == subResource.Id.ToInternalInt().Value && !o.IsGroup).First();

                                        var rmodel = new ResourceListModel(this, false, groupedresource.Employment, new List<ResourceMembership> { subResource }, StandardAccounts, administrationLevels, scheduleDays, baseSchedules, groupedresource.ViewPeriod);

                                        currentResource.Set(rmodel);

                                        // To update the data
                                        RaisePropertyChangedEvent("Employees");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates or removes the row for one membership after OnRefreshResourceMembership has
        /// patched the unit cache. The membership is looked up across the whole unit tree.
        /// </summary>
        private void OnResourceMembershipLoaded(OrganizationalUnit organizationalUnit, int resourceId, ViewPeriod viewPeriod)
        {
            if (organizationalUnit != null)
            {

                IEnumerable<ResourceMembership> orgUnitResouceMembership = organizationalUnit.DescendantsAndSelf()
                                                                                             .SelectMany(o => (IEnumerable<ResourceMembership>)o.Resources ?? Enumerable.Empty<ResourceMembership>())
                                                                                             .Distinct(ResourceMembershipIdEqualityComparer.Instance);

                var resourceMemberships =
                    orgUnitResouceMembership.Where(r => r.Employment != null && r.Employment.Employee != null && r.Id.ToInternalInt().Value == resourceId).ToList();

                if (resourceMemberships != null && resourceMemberships.Any())
                {
                    var resourceGroups = resourceMemberships.Where(r => r.Employment.Employee.Name != null && r.Employment.Employee.EmployeeNumber != null)
                                                            .ToLookup(r => r.Employment, EmploymentEqualityComparer.Instance);

                    var groupedResources =
                        resourceGroups.Select(rg => new ResourceListModel(this, true, rg.Key, rg.ToList(), StandardAccounts, administrationLevels, scheduleDays,baseSchedules, viewPeriod));

                    
                    // Only an existing row is updated; a membership with no row is not added here.
                    if (resources.Any(o => o.ResourceId == resourceId))
                    {
                        var resource = resources.Where(o => o.ResourceId == resourceId);

                        var firstResource = resource.Select(b => b).First();

                        // Copies the rebuilt group model into the first row whose ResourceId
                        // matches.
                        firstResource.Set(groupedResources.First());

                        if (firstResource.IsGroup && firstResource.IsExpanded)
                        {
                            foreach (var subResource in firstResource.Resources)
                            {
                                if (resources.Any(o => o.ResourceId == subResource.Id.ToInternalInt().Value && !o.IsGroup))
                                {                                
                                    
                                    var currentResource = resources.Where(o => o.ResourceId == subResource.Id.ToInternalInt().Value && !o.IsGroup).First();

                                    var rmodel = new ResourceListModel(this, false, firstResource.Employment, new List<ResourceMembership> { subResource }, StandardAccounts, administrationLevels, scheduleDays, baseSchedules,firstResource.ViewPeriod);

                                    currentResource.Set(rmodel);

                                    // To update the data
                                    RaisePropertyChangedEvent("Employees");

                                }
                            }

                        }
                    }
                }
                else
                {
                    // With no matching membership, the row is taken out. ListCollectionView.Remove
                    // also removes it from the underlying resources collection.
                    if (resources.Any(o => o.ResourceId == resourceId))
                    {
                        var resource = resources.Where(o => o.ResourceId == resourceId).First();

                        if (resourceView.Contains(resource))
                        {
                            resourceView.Remove(resource);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a unit load. updateView is true only when the load came from OnRefresh, and only
        /// then is the refresh state ended and the queue flushed.
        /// </summary>
        private void OnOrganizationalUnitLoaded(OrganizationalUnit organizationalUnit, int queriedId, ViewPeriod viewPeriod, bool updateView = false)
        {
            // Check if this is the organization the call was made for
            if (currentOuId != queriedId)
            {
                // A stale full-unit result still ends isInRefresh and flushes queued ids before it
                // is dropped.
                if (updateView) // Check if we are updating the whole org
                {
                    isInRefresh = false;
                    FlushPendingUpdates();
                }
                return;
            }

            this.organizationalUnit = organizationalUnit;

            if (organizationalUnit != null)
            {                
                // Ids of the loaded unit and all its descendants.
                var ouIds = organizationalUnit.DescendantsAndSelf()
                                              .Select(o => o.Id.ToInternalInt().Value)
                                              .ToList();

                List<ResourceMembership> orgUnitResouceMembership = GetAllResourcesWithEmployees(organizationalUnit).ToList();
                // Keeps only memberships whose own OrganizationalUnit id is inside the loaded
                // tree.
                orgUnitResouceMembership = orgUnitResouceMembership.Where(o => ouIds.Contains(o.OrganizationalUnit.Id.ToInternalInt().Value)).ToList();

                // Must run before the rows are built, because each ResourceListModel is given
                // StandardAccounts, administrationLevels, scheduleDays and baseSchedules.
                CreateAccountModels(orgUnitResouceMembership);
                CreateScheduleModels(orgUnitResouceMembership);

                try
                {   
                    // Saves which employments are expanded from the old rows and suspends
                    // selection events until the finally block.
                    BeginResourceListChange();

                    // OrderBy puts non-primary memberships first (false sorts before true).
                    // ToLookup keeps that order inside each employment's group, so the primary
                    // membership ends each group's list.
                    var resourceGroups = orgUnitResouceMembership.Where(r => r.Employment.Employee.Name != null && r.Employment.Employee.EmployeeNumber != null)
                                                                 .OrderBy(r => r.IsPrimary)
                                                                 .ToLookup(r => r.Employment, EmploymentEqualityComparer.Instance);

                    // One group row per employment, flagged true as a group.
                    resources.ReplaceWithRange(resourceGroups.Select(rg => new ResourceListModel(this, true, rg.Key, rg.ToList(), StandardAccounts, administrationLevels, scheduleDays, baseSchedules, viewPeriod)));

                    // Re-expands groups whose employment ids were saved by
                    // BeginResourceListChange, by setting IsExpanded on each.
                    resources.Join(ExpandedEmployments, r => r.EmploymentId, i => i, (r, i) => r).ToList()
                             .ForEach(r => r.IsExpanded = true);

                    // Busy flags are recomputed from the calc queue for the period, replacing
                    // whatever state the notifications had set.
                    var empBusy = BocifModel.Current.CalcQueue.GetAll(viewPeriod).Select(id => id.EmploymentId.ToInternalInt().Value).ToList();

                    var currentBusy = resources.Where(e => empBusy.Any(i => i == e.EmploymentId)).Select(b => b).ToList();
                    currentBusy.ForEach(i => i.IsBusy = true);

                    if (!ShowEmptyAttendance)
                    {
                        // When empty attendance is hidden, rows that are not primary and have no
                        // positive attendance transaction are dropped.
                        resources.RemoveAll(r => !r.IsPrimary && (r.AccountTransactions == null || !r.AccountTransactions.Any(rg => rg. AmountAsDouble > 0 && rg.Account.Type == StandardAccountType.Attendance)));
                    }

                    // Runs while suspendRefreshEvent is true, so lastSelection is recorded but no
                    // selection message is raised here.
                    SetSelectionToLastOrFirst();

                    // Announces the filtered membership list to other view models.
                    ViewState.RaiseOnChanged(this, new OrganizationalunitResourcesChanged { Resources = orgUnitResouceMembership });
                }
                finally
                {
                    // In finally, so the suspend flag is reset and the view refreshed even if
                    // building the rows throws.
                    EndResourceListChange();
                }
            }
            else
            {
                resources.Clear();
            }

            // Refreshes the caption for the stored selection against the new rows.
            UpdateCurrentResourceDescription();

            if (updateView) // Check if we are updating the whole org
            {
                isInRefresh = false;
                FlushPendingUpdates();
            }
        }

        /// <summary>
        /// The ExpandedEmployments setter evaluates the query at once, reading the rows before they
        /// are replaced.
        /// </summary>
        private void BeginResourceListChange()
        {
            suspendRefreshEvent = true;
            ExpandedEmployments = resources.Where(r => r.IsGroup && r.IsExpanded).Select(r => r.EmploymentId);
        }

        private void EndResourceListChange()
        {
            suspendRefreshEvent = false;
            // Refresh re-applies the view's sorting and filtering to everything changed while
            // suspended.
            resourceView.Refresh();
        }

        /// <summary>
        /// Appends one non-group row per membership of the group, each built with the group's
        /// employment and period.
        /// </summary>
        private void ExpandResourceListItemInternal(ResourceListModel model)
        {
            foreach (ResourceMembership resourceMembership in model.Resources)
            {
                resources.Add(new ResourceListModel(this, false, model.Employment, new List<ResourceMembership> { resourceMembership}, StandardAccounts, administrationLevels, scheduleDays, baseSchedules, model.ViewPeriod));
            }
        }

        /// <summary>
        /// Removes the non-group rows of the group's memberships. The i-- compensates for the shift
        /// after RemoveAt: with rows [G, c1, c2], removing c1 at index 1 sets i back to 0, so the
        /// next step checks c2 at index 1.
        /// </summary>
        private void ContractResourceListItemInternal(ResourceListModel model)
        {
            HashSet<int> rids = new HashSet<int>(model.Resources.Select(r => r.Id.ToInternalInt().Value));
            for (int i = 0; i < resources.Count; i++)
            {
                if (!resources[i].IsGroup && rids.Contains(resources[i].ResourceId))
                {
                    resources.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// When already inside a list change, such as the re-expansion in
        /// OnOrganizationalUnitLoaded, it only adds rows. Otherwise it wraps the change in its own
        /// begin and end.
        /// </summary>
        public void ExpandResourceListItem(ResourceListModel model)
        {
            if (suspendRefreshEvent)
            {
                ExpandResourceListItemInternal(model);
            }
            else
            {
                try
                {
                    this.BeginResourceListChange();
                    this.ExpandResourceListItemInternal(model);
                }
                finally
                {
                    this.EndResourceListChange();
                }
            }
        }

        /// <summary>
        /// Mirrors ExpandResourceListItem for removing a group's child rows.
        /// </summary>
        public void ContractResourceListItem(ResourceListModel model)
        {
            if (suspendRefreshEvent)
            {
                ContractResourceListItemInternal(model);
            }
            else
            {
                try
                {
                    this.BeginResourceListChange();
                    this.ContractResourceListItemInternal(model);
                }
                finally
                {
                    this.EndResourceListChange();
                }
            }
        }

        /// <summary>
        /// Builds account models only in the accounts view, and only when some membership carries
        /// balances or an administration summary.
        /// </summary>
        private void CreateAccountModels(IEnumerable<ResourceMembership> resources)
        {
            if (ShowResourceAccounts && resources.Any(r => r.AccountBalance != null || r.WorkdayAdministrationSummary != null))
            {
                // Accounts joins regular balances, without OtherAttendance or OtherAbsence, with
                // the total-balance accounts. It is set before StandardAccounts because the
                // grouping reads it.
                Accounts = CorrectionAccountModel.FromResourceBalances(resources, this, false, t => t != StandardAccountType.OtherAttendance && t != StandardAccountType.OtherAbsence).Concat(
                           CorrectionAccountModel.FromResourceBalances(resources, this, true, CorrectionStandardAccountGroupModel.ShowsTotalBalance)).ToList();

                StandardAccounts = CorrectionStandardAccountGroupModel.Group(this, Accounts,true)
                                                                      .Where(s => s.Type != StandardAccountType.OtherAttendance).ToList(); // Added filter for other attendance.

                // Restores the expand state saved before the reload, now that the groups are new
                // objects.
                accountExpandState.ApplyExpandState(StandardAccounts);

                administrationLevels = AdministrationLevels.FromWorkdayAdministrationSummary(this, resources.Where(r => r.WorkdayAdministrationSummary != null).Select(r => r.WorkdayAdministrationSummary));

                Administration = new AdministrationViewModel(this, resources.Select(r => r.WorkdayAdministrationSummary), administrationLevels, true, false, null, null);
            }
            else
            {
                // Only Accounts and Administration are cleared. StandardAccounts and
                // administrationLevels keep their previous values.
                Accounts = null;
                Administration = null;
            }
        }

        private void CreateScheduleModels(IEnumerable<ResourceMembership> resources)
        {
            // Setting null first raises a change, so bindings drop the old model before the new
            // one arrives.
            ScheduleDays = null;

            // Clamps the window into the period, which is treated as ending before periodEnd's
            // date. A date before the start moves to periodStart; a date on or after the end's
            // date moves to the day before it.
            if (scheduleWindowDate < periodStart.Date)
            {
                scheduleWindowDate = periodStart;
            }
            else if (scheduleWindowDate >= periodEnd.Date)
            {
                scheduleWindowDate = periodEnd.Date.AddDays(-1);
            }

            ScheduleDays = new ResourceScheduleDaysViewModel(this, new ViewPeriod(periodStart, periodEnd), scheduleWindowDate);
            
            ScheduleOverview = new ResourceListOverviewScheduleViewModel(this, resources, scheduleWindowDate);
        }

        /// <summary>
        /// Moves the window of every row and of the overview. ScheduleDays is not rebuilt here.
        /// </summary>
        private void OnScheduleWindowChanged(DateTime date)
        {
            scheduleWindowDate = date;

            if (resources != null)
            {
                foreach (ResourceListModel resource in resources)
                {
                    resource.SetScheduleWindow(date);
                }
            }

            if (scheduleOverview != null)
            {
                scheduleOverview.SetWindow(date);
            }
        }

        /// <summary>
        /// Selects the row of the stored employment if present, otherwise the first row.
        /// </summary>
        private void SetSelectionToLastOrFirst()
        {
            if (resources.Count > 0)
            {
                // The stored EmploymentId must be non-null; otherwise no row matches and the first
                // row is selected.
                ResourceListModel selected = resources.FirstOrDefault(r => r.EmploymentId == LastSelectedEmployee.EmploymentId && LastSelectedEmployee.EmploymentId != null);
                
                if (selected != null)
                {
                    resourceView.MoveCurrentTo(selected);
                }
                else
                {
                    resourceView.MoveCurrentToFirst();
                }
            }
            else
            {
                LastSelectedEmployee = new SelectedEmployeeChangedMessage();
            }
        }

        public NewResourceModel NewResource
        {
            get
            {
                return newResource;
            }
        }

        public ICollectionView CollectionView
        {
            get
            {
                return resourceView;
            }
        }

        public OrganizationalUnit OrganizationalUnit
        {
            get
            {
                return organizationalUnit;
            }
        }

        /// <summary>
        /// Exposes the raw list, including both group rows and child rows.
        /// </summary>
        public BulkObservableCollection<ResourceListModel> Employees
        {
            get
            {
                return resources;
            }
        }

        /// <summary>
        /// Each setter of these model properties raises its change notification so the bound panels
        /// rebind.
        /// </summary>
        public List<CorrectionAccountModel> Accounts
        {
            get
            {
                return accounts;
            }
            private set
            {
                accounts = value;

                RaisePropertyChangedEvent("Accounts");
            }
        }

        public List<CorrectionStandardAccountGroupModel> StandardAccounts
        {
            get
            {
                return standardAccounts;
            }
            private set
            {
                standardAccounts = value;

                RaisePropertyChangedEvent("StandardAccounts");
            }
        }

        public AdministrationViewModel Administration
        {
            get
            {
                return administrationModel;
            }
            private set
            {
                administrationModel = value;

                RaisePropertyChangedEvent("Administration");
            }
        }

        /// <summary>
        /// Looks up the stored employment among the rows. The caption becomes null when nothing is
        /// stored or the employment is not listed.
        /// </summary>
        private void UpdateCurrentResourceDescription()
        {
            int? employmentId = LastSelectedEmployee.EmploymentId;
            ResourceListModel employee = null;
            if (employmentId.HasValue && resources != null)
            {                
                employee = resources.FirstOrDefault(r => r.EmploymentId == employmentId.Value);
            }

            CurrentResourceDescription = employee != null ? employee.FormattedName : null;
        }

        private string currentResourceDescription;
        /// <summary>
        /// pendingSelection carries the row from CurrentChanged to the possibly deferred
        /// OnPerformCurrentResourceChanged; lastSelection is the row to return to on error.
        /// </summary>
        private ResourceListModel pendingSelection;
        private ResourceListModel lastSelection;

        public string CurrentResourceDescription
        {
            get { return currentResourceDescription; }
            private set
            {
                currentResourceDescription = value;
                RaisePropertyChangedEvent("CurrentResourceDescription");
            }
        }

        /// <summary>
        /// Accepts "details", "accounts" or "schedule"; any other value turns all three off. It
        /// returns early when the flags already match, so repeating the same view does not reload.
        /// </summary>
        private void OnSetColumnView(string view)
        {
            if (this.ShowResourceDetails == (view == "details") && this.ShowResourceAccounts == (view == "accounts") && this.ShowResourceSchedule == (view == "schedule"))
            {
                return;
            }

            // Clearing all three first means listeners never see two views switched on at once
            // while the flags are reassigned.
            this.ShowResourceDetails = this.ShowResourceAccounts = this.ShowResourceSchedule = false;

            this.ShowResourceDetails = view == "details";
            this.ShowResourceAccounts = view == "accounts";
            this.ShowResourceSchedule = view == "schedule";

            // The include paths depend on these flags, so the unit is reloaded with the new ones.
            OnRefresh();
        }

        /// <summary>
        /// Besides reloading, this flag adds sub-units to the include paths and switches reports
        /// and Excel exports to their sub-unit variants.
        /// </summary>
        public bool ShowSubUnitEmployees
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationResources_ShowSubUnitEmployees");
            }
            set
            {
                Preferences.SetValue("OrganizationResources_ShowSubUnitEmployees", value);
                RaisePropertyChangedEvent("ShowSubUnitEmployees");

                OnRefresh();
            }
        }

        /// <summary>
        /// When false, OnOrganizationalUnitLoaded drops secondary rows with no positive attendance.
        /// </summary>
        public bool ShowEmptyAttendance
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationResources_ShowEmptyAttendance");
            }
            set
            {
                Preferences.SetValue("OrganizationResources_ShowEmptyAttendance", value);
                RaisePropertyChangedEvent("ShowEmptyAttendance");

                OnRefresh();
            }
        }

        /// <summary>
        /// Defaults to true; when false, OnShowReport adds showEmtNr=false.
        /// </summary>
        public bool ShowEmploymentNumberInReports
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationResources_ShowEmploymentNumberInReports",true);
            }
            set
            {
                Preferences.SetValue("OrganizationResources_ShowEmploymentNumberInReports", value);
                RaisePropertyChangedEvent("ShowEmploymentNumberInReports");
            }
        }

        public ResourceScheduleDaysViewModel ScheduleDays
        {
            get
            {
                return scheduleDays;
            }
            private set
            {
                scheduleDays = value;

                RaisePropertyChangedEvent("ScheduleDays");
            }
        }

        public ResourceListOverviewScheduleViewModel ScheduleOverview
        {
            get
            {
                return scheduleOverview;
            }
            private set
            {
                scheduleOverview = value;

                RaisePropertyChangedEvent("ScheduleOverview");
            }
        }

        /// <summary>
        /// Applies a fulfillment to a single membership, to all memberships of an employment, or to
        /// the whole unit when neither id is set. Afterwards it reloads only the affected
        /// membership or the whole unit.
        /// </summary>
        private void OnFulfillAdministration(AdministrationFulfillmentViewModel fulfillment)
        {
            int? resourceId = fulfillment.ResourceMembershipId;
            int? employmentId = fulfillment.EmploymentId;

            var viewPeriod = new ViewPeriod(periodStart, periodEnd);

            // Written on the background worker and read in the completion callback. A single
            // updated membership selects the narrow reload.
            bool singelUpdate = false;
            Identifier[] singelResourceUpdateId = null;

            DoAsyncWork(() =>
            {
                IEnumerable<ResourceMembership> resources;
                if (resourceId.HasValue)
                {
                    resources =
                        new ResourceMembership[]
                        {
                            BocifModel.Current.ResourceMemberships.Get(
                                resourceId.ToString(),
                                viewPeriod,
                                "workday/workdayinterval/workdayintervaladministration")
                        };
                }
                else if (employmentId.HasValue)
                {
                    resources =
                        BocifModel.Current.Employments.Get(
                            employmentId.ToString(),
                            viewPeriod,
                            "resourcemembership/workday/workdayinterval/workdayintervaladministration").ResourceMemberships;

                }
                else
                {
                    // GetAllResources returns an empty sequence for a null unit.
                    resources = GetAllResources(
                            BocifModel.Current.OrganizationalUnits.Get(
                                currentOuId.ToString(),
                                viewPeriod,
                                "resourcemembership/workday/workdayinterval/workdayintervaladministration" +
                                (ShowSubUnitEmployees ? "|subunit" : string.Empty)));
                }

                // Pairs every workday interval with its membership id, so a fulfillment can be
                // mapped back to memberships.
                var viewModel = new AdministrationViewModel(
                        this,
                        resources
                           .Where(r => r.Workdays != null)
                           .SelectMany(
                                r =>
                                    r.Workdays
                                     .Where(wd => wd.WorkdayIntervals != null)
                                     .SelectMany(wd => wd.WorkdayIntervals)
                                     .Select(wi => KeyValuePair.New(r.Id.ToInternalInt().Value, wi))).ToList(),
                       AdministrationLevels.FromType(
                           this,
                           fulfillment.Type,
                           fulfillment.OrganizationalUnit),
                       true, false);

                // Only the first status is used, and within it the first fulfillment with the same
                // IsFulfilled.
                var status = viewModel.Status.FirstOrDefault();

                if (status != null)
                {
                    var matchingFulfillment = status.Fullfillments.FirstOrDefault(f =>
                        f.IsFulfilled == fulfillment.IsFulfilled);

                    if (matchingFulfillment != null)
                    {
                        // Builds one partial membership per id, holding a single workday with just
                        // the affected intervals, to send as the update.
                        var updatedResources =
                            AdministrationViewModel.GetGroupedWorkdayIntervalsFromFulfillment(matchingFulfillment)
                                .Select(r => new ResourceMembership
                                {
                                    Id = r.Key.ToIdentifierArray(),
                                    Workdays =
                                        new[]
                                            {
                                                new Workday
                                                    {
                                                        WorkdayIntervals = r.Value
                                                    }
                                            }
                                })
                                .ToList();

                        if (updatedResources.Count == 1)
                        {
                            // Updates use ViewPeriod.Now.
                            BocifModel.Current.GetResourceMembershipService().UpdateResourceMembership(OrganizationIdentifier.Default, updatedResources.First(), ViewPeriod.Now);

                            singelUpdate = true;
                            singelResourceUpdateId = updatedResources.First().Id;
                        }
                        else
                        {
                            foreach (var resourceMembership in updatedResources)
                            {
                                BocifModel.Current.GetResourceMembershipService().UpdateResourceMembership(OrganizationIdentifier.Default, resourceMembership, ViewPeriod.Now);
                                // With several memberships, or none, singelUpdate stays false, so
                                // the callback raises TimeCorrectionUpdate(null) and reloads the
                                // whole unit.
                                singelUpdate = false;
                            }
                        }
                    }
                }
            }, () => { if (singelUpdate) { ViewState.RaiseOnChanged(this, new TimeCorrectionUpdate(singelResourceUpdateId)); OnRefreshResourceMembership(singelResourceUpdateId.ToInternalInt().Value); } else { ViewState.RaiseOnChanged(this, new TimeCorrectionUpdate(null)); OnRefresh(); } });
        }

        private void OnShowOrganizationalUnitReport(string name)
        {
            // Uses "ous=" in sub-unit mode and "ou=" otherwise. For unit 12 that is "ou=12" or
            // "ous=12".
            OnShowReport(name, (ShowSubUnitEmployees ? "ous=" : "ou=") + currentOuId.ToString());
        }

        private void OnShowEmploymentReport(string name)
        {
            // These report handlers read the stored selection. Their commands are enabled only
            // while the needed id is stored.
            OnShowReport(name, "emt=" + LastSelectedEmployee.EmploymentId.Value.ToString());
        }

        private void OnShowResourceReport(string name)
        {
            OnShowReport(name, "r=" + LastSelectedEmployee.ResourceMembershipId.Value.ToString());
        }

        private void OnShowGlobalReport(string name)
        {
            OnShowReport(name, string.Empty);
        }

        /// <summary>
        /// Builds a semicolon-separated key=value parameter string. Example: "ou=12" with name
        /// sorted ascending, employment numbers hidden and minute format gives
        /// "ou=12;s=ln;d=asc;showEmtNr=false;df=min". With no base parameter, the result is just
        /// "df=min".
        /// </summary>
        private void OnShowReport(string name, string parameter)
        {                       
            // The name sort takes precedence over the employee number sort; the primary column
            // sort is not passed.
            if (NameColumnSortDirection != null)
            {
                parameter += (string.IsNullOrEmpty(parameter) ? string.Empty : ";") + "s=ln;d=" + (NameColumnSortDirection.Value == ListSortDirection.Ascending ? "asc" : "desc");
            }
            else if (EmployeeNumberColumnSortDirection != null)
            {
                parameter += (string.IsNullOrEmpty(parameter) ? string.Empty : ";") + "s=et;d=" + (EmployeeNumberColumnSortDirection.Value == ListSortDirection.Ascending ? "asc" : "desc");
            }

            if (!ShowEmploymentNumberInReports)
            {
                if (string.IsNullOrEmpty(parameter))
                {
                    parameter += "showEmtNr=false";
                }
                else
                {
                    parameter += ";showEmtNr=false";
                }
            }

            var durationFormat = "df=min";

            if (Localization.UseDecimalHourDurationFormat)
            {
                durationFormat = "df=dec";
            }

            if (!string.IsNullOrEmpty(parameter))
            {
                parameter += ";";
            }

            parameter += durationFormat;

            var viewPeriod = new ViewPeriod(periodStart, periodEnd);
           
            // When the parent has a project view model, it is passed to
            // AddDiscardableLinkedLoadingView before the report is requested.
            if ((ParentModel as OrganizationViewModel).ProjectViewModel != null)
            {
                AddDiscardableLinkedLoadingView((ParentModel as OrganizationViewModel).ProjectViewModel);
            }

            // Fetches the report on the background worker and hands the result to
            // ReportHelper.ShowReport.
            DoAsyncWork<Report>(() => BocifModel.Current.GetReportService().GetReport(OrganizationIdentifier.Default, name, parameter, viewPeriod), ReportHelper.ShowReport);
        }

        private void OnShowActivityTotalsReport()
        {
            OnShowReport("activitytotalsreport", string.Empty);
        }

        private void OnShowSelectedActivityTotalsReport(string id)
        {
            OnShowReport("activitytotalsreport", "proj=" + id);
        }

        private void OnShowMultipleProjectsReport()
        {
            OnShowReport("multipleprojectreport", string.Empty);
        }

        private void OnShowMultipleProjectsReportOnUnit()
        {
            OnShowReport("multipleprojectreport", (ShowSubUnitEmployees ? "ous=" : "ou=") + currentOuId.ToString());
        }

        private void OnShowSelectedProjectReport(string selectedProjectId)
        {
            OnShowReport("selectedprojectreport", "proj=" + selectedProjectId);
        }

        private void OnShowSelectedPersonnelLedgerReport(string selectedLedgerId)
        {
            OnShowReport("selectedpersonnelledgerreport","ledger="+ selectedLedgerId);            
        }

        private void OnShowSelectedPersonnelLedgerExport(string selectedLedgerId)
        {
            OnShowReport("selectedpersonnelledgerreportxml", "ledger=" + selectedLedgerId);
        }

        private void OnShowRightsReport(string selectedRights)
        {
            // The command argument is used as the report name, scoped to the stored employment.
            OnShowReport(selectedRights, "emt=" + LastSelectedEmployee.EmploymentId.Value.ToString());
        }

        /// <summary>
        /// The Excel handlers pass the current unit for a unit-level export, or null for the whole
        /// organization, plus flags that choose the list.
        /// </summary>
        private void OnShowResourceDetailsUnitInExcelCommand()
        {
            OpenExcel(currentOuId, true, false, false, false, false);
        }

        private void OnShowResourceDetailsOrganizationInExcelCommand()
        {
            OpenExcel(null, true, false, false, false, false);
        }

        private void OnShowAccountDetailsUnitInExcelCommand()
        {
            OpenExcel(currentOuId, false, true, false, false, false);
        }

        private void OnShowAccountDetailsOrganizationInExcelCommand()
        {
            OpenExcel(null, false, true, false, false, false);
        }

        private void OnShowCostCentreAccountDetailsUnitInExcelCommand()
        {
            OpenExcel(currentOuId, false, false, false, false,true);
        }

        private void OnShowCostCentreAccountDetailsOrganizationInExcelCommand()
        {
            OpenExcel(null, false, false, false, false,true);
        }

        private void OnShowAccountDetailsUnitInExcelDailyCommand()
        {
            OpenExcel(currentOuId, false, true, false,true, false);
        }

        private void OnShowAccountDetailsOrganizationInExcelDailyCommand()
        {
            OpenExcel(null, false, true, false, true, false);
        }

        private void OnShowProjectDetailBalancesUnitInExcelCommand()
        {
            // The project handlers also pass the current column flags, but OpenExcel checks the
            // project flag first.
            OpenExcel(currentOuId, this.ShowResourceDetails, this.ShowResourceAccounts, true, false, false);
        }

        private void OnShowProjectDetailBalancesOrganizationInExcelCommand()
        {
            OpenExcel(null, this.ShowResourceDetails, this.ShowResourceAccounts, true, false, false);
        }

        /// <summary>
        /// Only one list is loaded, chosen in this order: project balances, employee list, account
        /// balances, cost centre balances. showAccountDaily is inverted for the last two, so the
        /// daily commands pass false.
        /// </summary>
        private void OpenExcel(int? organizationalUnit, bool showResourceDetails, bool showAccountDetails, bool showProjectDetailBalances, bool showAccountDaily, bool showCostCentreAccountDetails)
        {
            // The loading activity is removed on the dispatcher once the work ends, or at once if
            // it cannot be queued.
            AddLatentLoadingActivity();

            // The caller's cultures are captured here and set on the pool thread, so Excel lists
            // format with them.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            // Captured on the calling thread so completion and error handling can be posted back
            // to it.
            Dispatcher disp = System.Windows.Application.Current.Dispatcher;

            if (
                !ThreadPool.QueueUserWorkItem(
                    state =>
                    {
                        var oldCulture = Thread.CurrentThread.CurrentCulture;
                        var oldUICulture = Thread.CurrentThread.CurrentUICulture;
                        try
                        {
                            Thread.CurrentThread.CurrentCulture = culture;
                            Thread.CurrentThread.CurrentUICulture = uiCulture;

                            var excelApp = ExcelHelper.OpenExcel();

                            if (showProjectDetailBalances)
                            {
                                // ShowSubUnitEmployees and the period fields are read on the pool
                                // thread when the work runs.
                                excelApp.LoadProjectAccountBalanceList(organizationalUnit, ShowSubUnitEmployees, true, new ViewPeriod(periodStart, periodEnd));
                            }                            
                            else if (showResourceDetails)
                            {
                                excelApp.LoadEmployeeList(organizationalUnit, ShowSubUnitEmployees, new ViewPeriod(periodStart, periodEnd));
                            }
                            else if (showAccountDetails)
                            {
                                excelApp.LoadAccountBalanceList(organizationalUnit, ShowSubUnitEmployees, !showAccountDaily, new ViewPeriod(periodStart, periodEnd));
                            }
                            else if (showCostCentreAccountDetails)
                            {
                                excelApp.LoadCostCentreAccountBalanceList(organizationalUnit, ShowSubUnitEmployees, !showAccountDaily, new ViewPeriod(periodStart, periodEnd));
                            }
                            disp.BeginInvoke(DispatcherPriority.DataBind, new ThreadStart(() => RemoveLatentLoadingActivity()));
                        }
                        catch (UnauthorizedAccessException)
                        {

                            disp.BeginInvoke(DispatcherPriority.DataBind, new System.Threading.ThreadStart(() => {
                                RemoveLatentLoadingActivity();
                                M3.Presentation.ViewModel.ViewService.GetService<LanvoTo.WebTime.ViewModels.IMessageBoxService>().ShowOkCancel(this, Localization.GetString("Text-Message-ExcelAddinMustBeActivated"));
                            }));
                        }
                        catch (Exception e)
                        {
                            disp.BeginInvoke(DispatcherPriority.DataBind, new System.Threading.ThreadStart(() => {
                                RemoveLatentLoadingActivity();
                                M3.Presentation.ViewModel.ViewService.GetService<LanvoTo.WebTime.ViewModels.IMessageBoxService>().ShowOkCancel(this, Localization.GetString("Text-Message-ErrorOpeningExcel") + e.ToString());
                            }));
                        }
                        finally
                        {
                            // Pool threads are reused, so their original cultures are restored
                            // whatever the outcome.
                            Thread.CurrentThread.CurrentCulture = oldCulture;
                            Thread.CurrentThread.CurrentUICulture = oldUICulture;
                        }
                    }, M3.Presentation.ViewModel.Logger.LastTag))
            {
                // QueueUserWorkItem returned false, so no work will run to remove the activity; it
                // is removed here instead.
                RemoveLatentLoadingActivity();
            }
        }
    }
}
