/*
 * Acts as the root view model of the organization screen, building child view models for
 * hierarchy, resources, salary period, details, employee details and corrections. Project,
 * schedule plan, on-call and personnel ledger children are built only when the current license has
 * those features; otherwise they stay null, and their getters return null. The selected bottom tab
 * is kept in OrganizationPreferences and broadcast through ViewState as a SelectedDetailView
 * message, and the constructor also listens for that message so any sender can switch the tab.
 * Unsaved correction edits are resolved through a SaveStateModule.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Console = System.Console;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.ViewModels;
    using Action = System.Action;
    using ArgumentException = System.ArgumentException;
    using EventArgs = System.EventArgs;
    using EventHandler = System.EventHandler;
    using InvalidOperationException = System.InvalidOperationException;

    public class OrganizationViewModel : ViewModel
    {
        // Hierarchy management.
        private OrganizationHierarchyModel hierarcyModel;

        // Show resource planning.
        private OrganizationResourceViewModel resourceModel;

        // Custom salary period
        private CustomSalaryPeriodViewModel salaryPeriodModel;

        // Detail calendar.
        private OrganizationDetailViewModel detailModel;

        // Employee details and schedule.
        private OrganizationEmployeeDetailViewModel employeeDetailModel;

        // Project calendar.
        private OrganizationProjectViewModel projectModel;

        // Project statistics.
        private ProjectStatisticsViewModel projectStatisticsViewModel;

        // Project activities.
        private ProjectActivitiesViewModel projectActivitiesViewModel;

        // Project detail.
        private ProjectDetailViewModel projectDetailViewModel;

        // Project account.
        private ProjectAccountViewModel projectAccountModel;

        // Work sheet management.
        private OrganizationCorrectionViewModel correctionViewModel;

        /// <summary>
        /// Created only with the project reporting license, so it is null otherwise.
        /// </summary>
        private OrganizationProjectCorrectionViewModel _organizationProjectCorrectionViewModel;

        // Schedule management.
        private OrganizationScheduleViewModel scheduleViewModel;

        // Schedule planning.
        private OrganizationSchedulePlanViewModel organizationSchedulePlanViewModel;

        /// <summary>
        /// Created only with the schedule plan license, together with
        /// organizationSchedulePlanViewModel; the two are always reloaded together.
        /// </summary>
        private SchedulePlanningViewModel schedulePlanningViewModel;

        // OnCallPlanning.
        private OrganizationOnCallPlanViewModel organizationOnCallPlanViewModel;

        /// <summary>
        /// Created only with the on-call license, together with organizationOnCallPlanViewModel,
        /// and reloaded and unloaded as a pair with it.
        /// </summary>
        private OnCallPlanningViewModel onCallPlanningViewModel;
        
        // PersonnelLedger
        private OrganizationPersonnelLedgerViewModel personnelLedgerModel;
        
        // Confirmation.
        private SaveStateModule saveState;

        /// <summary>
        /// Backs IsSchedulePlanViewSelected; setting it to true queues a reload of both schedule
        /// plan children.
        /// </summary>
        private bool isSchedulePlanViewSelected;

        /// <summary>
        /// Backs IsOnCallPlanViewSelected; setting it to true queues a reload of both on-call
        /// children.
        /// </summary>
        private bool isOnCallPlanViewSelected;

        public OrganizationViewModel(ViewModel parent)
            : base(parent)
        {
            // SaveStateModule only stores this parent and reads CorrectionViewModel when queried,
            // so building it before the correction child is harmless.
            this.saveState = new SaveStateModule(this);
            this.hierarcyModel = new OrganizationHierarchyModel(this);
            this.resourceModel = new OrganizationResourceViewModel(this);
            this.salaryPeriodModel = new CustomSalaryPeriodViewModel(this);
            this.detailModel = new OrganizationDetailViewModel(this);
            this.employeeDetailModel = new OrganizationEmployeeDetailViewModel(this);
            this.correctionViewModel = new OrganizationCorrectionViewModel(this);

            // Each license check is read once here; children not built now are never created later
            // by this class.
            if (LicenseViewModel.Current.HasProjectReporting)
            {
                this.projectModel = new OrganizationProjectViewModel(this);
                this.projectStatisticsViewModel = new ProjectStatisticsViewModel(this);
                this.projectActivitiesViewModel = new ProjectActivitiesViewModel(this);
                this.projectDetailViewModel = new ProjectDetailViewModel(this);
                this.projectAccountModel = new ProjectAccountViewModel(this);
                this._organizationProjectCorrectionViewModel = new OrganizationProjectCorrectionViewModel(this);
            }

            if (LicenseViewModel.Current.HasSchedulePlan)
            {
                this.organizationSchedulePlanViewModel = new OrganizationSchedulePlanViewModel(this);
                this.schedulePlanningViewModel = new SchedulePlanningViewModel(this);                
            }

            if (LicenseViewModel.Current.HasOnCall)
            {
                this.organizationOnCallPlanViewModel = new OrganizationOnCallPlanViewModel(this);
                this.onCallPlanningViewModel = new OnCallPlanningViewModel(this);
            }

            if (LicenseViewModel.Current.HasPersonnelLedger)
            {
                this.personnelLedgerModel = new OrganizationPersonnelLedgerViewModel(this);
            }

            // The message's DetailView is cast back to an int tab index, the inverse of the cast
            // in the SelectedBottomTabPage setter.
            ViewState.RegisterOnChanged<SelectedDetailView>(
                (s, a) => { this.SelectedBottomTabPage = (int)a.NewValue.View; });
        }

        // Confirmation.
        public bool ResolvePendingChanges(EventHandler eventHandler, EventHandler errorHandler = null)
        {
            // True means the user chose to save and a save has started, with the handlers called
            // later on finish or error. False means the caller can go on at once: nothing was
            // pending, a save was already running, or the edits were discarded.
            return this.saveState.QueryPendingChanges(eventHandler, errorHandler);
        }

        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The schedule flag is checked first, so when both flags are set only the schedule
            // message is written.
            if (IsSchedulePlanViewSelected)
            {
                Console.Write("ScheduleTab Selected.\n");
            }
            else if (IsOnCallPlanViewSelected)
            {
                Console.Write("OnCallTab Selected.\n");
            }
        }

        public bool IsSchedulePlanViewSelected
        {
            get
            {
                return this.isSchedulePlanViewSelected;
            }

            set
            {
                this.isSchedulePlanViewSelected = value;
                // Only a true value triggers a reload; setting false just clears the flag.
                if (this.isSchedulePlanViewSelected)
                {
                    // BeginInvoke at Input priority defers the reload until the dispatcher of the
                    // calling thread has handled the current work, so the setter returns without
                    // waiting for the reload.
                    Dispatcher.CurrentDispatcher.BeginInvoke(
                        (Action)(() =>
                        {
                            this.schedulePlanningViewModel.Reload();
                            this.organizationSchedulePlanViewModel.Reload();
                        }),
                        DispatcherPriority.Input);
                }
            }
        }

        public bool IsOnCallPlanViewSelected
        {
            get
            {
                return this.isOnCallPlanViewSelected;
            }

            set
            {
                this.isOnCallPlanViewSelected = value;
                if (this.isOnCallPlanViewSelected)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(
                        (Action)(() =>
                        {
                            this.onCallPlanningViewModel.Reload();
                            this.organizationOnCallPlanViewModel.Reload();
                        }),
                        DispatcherPriority.Input);
                }
            }
        }

        /// <summary>
        /// Clears the latent loading activity on both on-call children, the counterpart of the
        /// reload queued by IsOnCallPlanViewSelected.
        /// </summary>
        private void OnCallLoadFinished()
        {
            this.onCallPlanningViewModel.RemoveLatentLoadingActivity();
            this.organizationOnCallPlanViewModel.RemoveLatentLoadingActivity();
        }
        
        // Do we have data to show?
        public bool HasData
        {
            // Always true, so views bound to it always show their content.
            get { return true; }
        }

        public bool HasProjectLicense
        {
            // Reads the current license on every get rather than caching it.
            get { return LicenseViewModel.Current.HasProjectReporting; }
        }

        // Correction management.
        public OrganizationCorrectionViewModel OrganizationCorrectionViewModel
        {
            // Returns the same object as CorrectionViewModel below.
            get { return this.correctionViewModel; }
        }

        public OrganizationProjectCorrectionViewModel OrganizationProjectCorrectionViewModel
        {
            // Null when the license lacks project reporting.
            get { return this._organizationProjectCorrectionViewModel; }
        }

        // Hierarchy management.
        public OrganizationHierarchyModel HierarchyViewModel
        {
            get { return this.hierarcyModel; }
        }

        // Show resource planning.
        public OrganizationResourceViewModel ResourceViewModel
        {
            get { return this.resourceModel; }
        }

        // Custom Salary period
        public CustomSalaryPeriodViewModel SalaryPeriodViewModel
        {
            get { return this.salaryPeriodModel; }
        }

        // Detail calendar.
        public OrganizationDetailViewModel DetailViewModel
        {
            get { return this.detailModel; }
        }

        // Project calendar.
        public OrganizationProjectViewModel ProjectViewModel
        {
            // This and the other project getters return null without the project reporting
            // license.
            get { return this.projectModel; }
        }
        
        // Project statistics.
        public ProjectStatisticsViewModel ProjectStatisticsViewModel
        {
            get { return this.projectStatisticsViewModel; }
        }

        // Project activities.
        public ProjectActivitiesViewModel ProjectActivitiesViewModel
        {
            get { return this.projectActivitiesViewModel; }
        }

        // Project detail.
        public ProjectDetailViewModel ProjectDetailViewModel
        {
            get { return this.projectDetailViewModel; }
        }

        // Employee details and schedule.
        public OrganizationEmployeeDetailViewModel EmployeeDetailViewModel
        {
            get { return this.employeeDetailModel; }
        }

        // Correction management.
        public OrganizationCorrectionViewModel CorrectionViewModel
        {
            get { return this.correctionViewModel; }
        }

        // Project account.
        public ProjectAccountViewModel ProjectAccountViewModel
        {
            get { return this.projectAccountModel; }
        }

        // Org schedule management.
        public OrganizationScheduleViewModel ScheduleViewModel
        {
            get
            {
                // Built lazily on the first get, and only while ShowScheduleView is true. If the
                // preference is false it returns null. Once built, it is kept even if the
                // preference is later turned off.
                if (this.scheduleViewModel == null && OrganizationPreferences.Instance.ShowScheduleView)
                {
                    this.scheduleViewModel = new OrganizationScheduleViewModel(this);
                }

                return this.scheduleViewModel;
            }
        }

        // Org schedule planning.
        public OrganizationSchedulePlanViewModel OrganizationSchedulePlanViewModel
        {
            // Null without the schedule plan license.
            get { return this.organizationSchedulePlanViewModel; }
        }
        
        // Schedule planning.
        public SchedulePlanningViewModel SchedulePlanningViewModel
        {
            get { return this.schedulePlanningViewModel; }
        }

        public OrganizationOnCallPlanViewModel OrganizationOnCallPlanViewModel
        {
            // Null without the on-call license.
            get { return this.organizationOnCallPlanViewModel; }
        }

        public OnCallPlanningViewModel OnCallPlanningViewModel
        {
            get { return this.onCallPlanningViewModel; }
        }
        
        // PersonnelLedger
        public OrganizationPersonnelLedgerViewModel PersonnelLedgerViewModel
        {
            // Null without the personnel ledger license.
            get { return this.personnelLedgerModel; }
        }

        public OrganizationOnCallPlanViewModel OrganizationPersonnelLedgerViewModel
        {
            get { return this.organizationOnCallPlanViewModel; }
        }
        
        // Stores which bottom tab page that is selected.
        public int SelectedBottomTabPage
        {
            // The index is read from preferences on every get, so it is the stored value rather
            // than a field of this object.
            get { return OrganizationPreferences.Instance.OrganizationBottomPaneIndex; }
            set
            {
                // The order is: store the index, notify bindings, then broadcast. For example, a
                // value of 2 is stored as 2, raises PropertyChanged, and sends a message with View
                // = (DetailView)2.
                OrganizationPreferences.Instance.OrganizationBottomPaneIndex = value;
                this.RaisePropertyChangedEvent("SelectedBottomTabPage");
                ViewState.RaiseOnChanged(this, new SelectedDetailView { View = (DetailView)value });
            }
        }

        // Stores which project page that is selected.
        public int SelectedProjectTabPage
        {
            get { return OrganizationPreferences.Instance.OrganizationSelectProjectPaneIndex; }
            // Unlike SelectedBottomTabPage, this setter only stores the index and raises no change
            // notification or message.
            set
            {
                OrganizationPreferences.Instance.OrganizationSelectProjectPaneIndex = value;
            }
        }

        public override string ToString()
        {
            // The localized label for the screen; Name returns the same text for binding.
            return Localization.GetString("Text-Organization");
        }

        public string Name
        {
            get { return this.ToString(); }
        }
    }
}
