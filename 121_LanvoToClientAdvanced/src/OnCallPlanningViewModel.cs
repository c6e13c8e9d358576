/*
 * Backs an on-call planning view where the user picks a day and saves or removes on-call time for
 * the selected employee. Picking a day resets the plan window to that whole day. Saving builds an
 * OnCall record from the plan dates and times and sends it through BocifModel in the background.
 * Handlers for salary period, organizational unit and selected employee changes keep shared state
 * current, and resource notifications clear the busy flag, report calculation errors or reload the
 * employee list. Column sort directions are stored in Preferences and decide the default sort,
 * while the helper types feed the mode to XAML and pick one day's intervals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif.Client;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace LanvoTo.Client.Advanced
{
	public class OnCallPlanningViewModel : ViewModel
	{
        private int? currentOuId;
        private List<OrganizationPlannedScheduleInterval> intervals = new List<OrganizationPlannedScheduleInterval>();
        private List<LanvoTo.WebTime.Bocif.ScheduleSubstitution> schedules = new List<LanvoTo.WebTime.Bocif.ScheduleSubstitution>();

        private DateTime periodStart;
        private DateTime periodEnd;
        private OrganizationResourceViewModel orgResource;
        private ResourceListOverviewScheduleViewModel scheduleOverview;
        private DateTime selectedDay;
        private OnCallScheduleMode selectedPlanScheduleMode;
        private SelectedPlanScheduleItem selectedPlanScheduleItem = new SelectedPlanScheduleItem();
        private TimeSpan planFromTime;
        private TimeSpan planToTime;
        /// <summary>
        /// Set by StopPopupBubbleEventCommand so that the next OnSelectPlanDay call returns without
        /// clearing or resetting anything; that call also resets the flag, so it only swallows one
        /// selection.
        /// </summary>
        private bool isPopupBubbleEvent;
        private BulkObservableCollection<ResourceListModel> employees;
        private string columnWidth;
        private string columnHeight;
        private string currentOuName;
        /// <summary>
        /// Time of the last reload triggered by a calc-queue delete notification. Its default is
        /// DateTime.MinValue, so the first such notification always reloads.
        /// </summary>
        private DateTime _lastRefresh;

        /// <summary>
        /// Employment whose "calcqueue" notifications are subscribed. It is kept so the old
        /// subscription can be removed when the selected employee changes.
        /// </summary>
        public int? EmploymentId { get; set; }
        public int? ResourceMembershipId { get; set; }
        public ICommand SelectPlanDayCommand { get; private set; }
        public ICommand SavePlannedScheduleCommand { get; private set; }
        public ICommand StopPopupBubbleEventCommand { get; set; }
        public ICommand RefreshCommand { get; private set; }
        
		private void OnRefreshCommand()
        {
            orgResource.Reload();
        }

		/// <summary>
		/// The parent is cast to OrganizationViewModel here and in several properties, so any other
		/// parent type throws InvalidCastException.
		/// </summary>
		public OnCallPlanningViewModel(ViewModel parent)
			: base(parent)
		{
			selectedDay = DateTime.Today;
			selectedPlanScheduleMode = OnCallScheduleMode.ScheduleChange;
            orgResource = ((OrganizationViewModel)parent).ResourceViewModel;
			this.Intervals = new List<OrganizationPlannedScheduleInterval>();
			SelectPlanDayCommand = new DelegateCommand<DateTime>(OnSelectPlanDay);
			SavePlannedScheduleCommand = new DelegateCommand(OnSavePlannedScheduleCommand);
			StopPopupBubbleEventCommand = new DelegateCommand(OnStopPopupBubbleEventCommand);
			RefreshCommand = new DelegateCommand(OnRefreshCommand);

            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<SelectedOrganizationalUnit>(OnOrganizationalUnitChanged);
            ViewState.RegisterOnChanged<SelectedEmployeeChangedMessage>(OnSelectedEmployeeChanged);

            if (BocifModel.Current.Notifications != null)
            {
                BocifModel.Current.Notifications.ResourceChanged += ResourceChanged;
            }
            // Runs before any salary period arrives, when periodStart and periodEnd are both
            // default. The span is then 0 days, which picks the 60/30 sizes.
            SetColumnSize();

            PlanScheduleModes = new List<OnCallScheduleModeComboBoxItem>()
            {
                new OnCallScheduleModeComboBoxItem(){ Description = "Lägg till pass", Mode = OnCallScheduleMode.ScheduleChange },
                new OnCallScheduleModeComboBoxItem(){ Description = "Ta bort planering", Mode = OnCallScheduleMode.RemoveSchedule },
            };
		}

		public class ResourceSchedulePlanWindowChanged
		{
			public System.DateTime Date { get; set; }
		}

        /// <summary>
        /// Resets the time window for the new employee and then moves the calc-queue subscription.
        /// The old employment is unsubscribed before the new one is subscribed. EmploymentId is
        /// only replaced when the new selection carries one.
        /// </summary>
        private void OnSelectedEmployeeChanged(object sender, ViewStateChangedEventArgs<SelectedEmployeeChangedMessage> e)
        {
            ResourceMembershipId = e.NewValue != null ? e.NewValue.ResourceMembershipId : (int?)null;
            planFromTime = TimeSpan.Zero;
            planToTime = TimeSpan.Zero;
            SetIntervalsForSelectedDay();

            BocifModel.Current.Notifications.Subscribe(BocifModel.Current.OnCall);

            if (EmploymentId != null)
            {
                BocifModel.Current.Notifications.Unsubscribe("calcqueue", EmploymentId.Value.ToString());
            }

            if (e.NewValue != null)
            {
                if (e.NewValue.EmploymentId != null)
                {
                    EmploymentId = e.NewValue.EmploymentId;
                    BocifModel.Current.Notifications.Subscribe("calcqueue", EmploymentId.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Matches on exact, case-sensitive string equality of Resource, Type and Identifier.
        /// Calc-queue events count only when Identifier equals the current EmploymentId as text.
        /// </summary>
        private void ResourceChanged(object sender, ResourceChangedEventArgs e)
        {
            if (e.Resource == "OnCall" && e.Type == "Error")
            {
                SetIsBusy(false);
            }
            if (EmploymentId.HasValue && e.Identifier == EmploymentId.Value.ToString() && e.Resource == "CalcQueue" && e.Type == "Error")
            {
                this.SetIsBusy(false);
                var messageBoxService = ViewService.GetService<IMessageBoxService>();
                messageBoxService.ShowOk(this, "Beräkningsfel", e.Message);
            }
            if (EmploymentId.HasValue && e.Identifier == EmploymentId.Value.ToString() && e.Resource == "CalcQueue" && e.Type == "Delete")
            {
                this.SetIsBusy(false);
                // Limits reloads to one per two seconds. For example, with a reload at 0 s, a
                // delete at 1.5 s is skipped and a delete at 3 s reloads again.
                if ((DateTime.Now - _lastRefresh).TotalSeconds > 2)
                {
                    OnRefreshCommand();
                    _lastRefresh = DateTime.Now;
                }
            }
        }        

		private void OnStopPopupBubbleEventCommand()
		{
            isPopupBubbleEvent = true;
		}
        /// <summary>
        /// Combines each plan date with its time of day. After a day is selected the dates are
        /// equal and the times run from zero to one day, so the record spans that midnight to the
        /// next.
        /// </summary>
        private void OnSavePlannedScheduleCommand()
        {
            SetIsBusy(true);

            OnCall onCall = new OnCall();
            onCall.From = PlanFromDate.Add(PlanFromTime);
            onCall.To = PlanToDate.Add(PlanToTime);
            // An empty or reversed range is dropped silently after the busy flag is cleared, so no
            // request is sent.
            if (onCall.From >= onCall.To)
            {
                SetIsBusy(false);
                return;
            }
            
            // Adding a shift needs a chosen schedule. RemoveSchedule mode goes on without one.
            if (SelectedPlanScheduleMode == OnCallScheduleMode.ScheduleChange && SelectedEmployeeSchedule == null)
            {
                SetIsBusy(false);
                return;
            }

            onCall.ResourceMembership = new LanvoTo.WebTime.Bocif.ResourceMembership() { Id = ResourceMembershipId.ToIdentifierArray() };
            if (SelectedPlanScheduleMode == OnCallScheduleMode.ScheduleChange)
            {
                int scheduleId = Convert.ToInt32(SelectedEmployeeSchedule.Id.Value);
                onCall.Schedule = new LanvoTo.WebTime.Bocif.ScheduleCollection() { Item = new LanvoTo.WebTime.Bocif.SeasonalSchedule() { Id = scheduleId.ToIdentifierArray() } };
            }
            else
            {
                // With no schedule, the create request carries only the membership and the time
                // range.
                onCall.Schedule = null;
            }

            // In the code shown, the busy flag set at the start is cleared again by
            // ResourceChanged: on an OnCall error, or on a CalcQueue error or delete for the
            // current employment.
            DoAsyncWork(() => BocifModel.Current.OnCall.Create(onCall, ViewPeriod.Always));
        }

		/// <summary>
		/// Clears cached data and returns the mode to ScheduleChange before the plan dates move, so
		/// each newly picked day starts from adding a shift over the full day.
		/// </summary>
		private void OnSelectPlanDay(DateTime date)
		{
		    if (isPopupBubbleEvent)
	        {
                isPopupBubbleEvent = false;
	            return;
	        }
          
            ClearData();
            SelectedPlanScheduleMode = OnCallScheduleMode.ScheduleChange;
            if (selectedDay != date)
            {
                selectedDay = date;
            }
            PlanFromDate = selectedDay;
            PlanToDate = selectedDay;
            SetIntervalsForSelectedDay();
		}

        public ObservableCollection<ScheduleSelectorModelItem> EmployeeSchedules
        {
            // Read through the parent chain on every access rather than cached, so it follows
            // whichever primary resource membership is current.
            get { return ((OrganizationViewModel)ParentModel).EmployeeDetailViewModel.PrimaryResourceMembership.Schedules.OnCallSchedules; }
        }

        public ScheduleSelectorModelItem SelectedEmployeeSchedule { get; set; }
        public DateTime PlanFromDate { get; set; }
        public DateTime PlanToDate { get; set; }
        
        /// <summary>
        /// The setter also raises SelectedPlanScheduleModeItem because that getter copies the mode
        /// into its item. Bindings that go through the visibility converter then see the new mode.
        /// </summary>
        public OnCallScheduleMode SelectedPlanScheduleMode 
        {
            get
            {
                return selectedPlanScheduleMode;
            }
            set
            {
                selectedPlanScheduleMode = value;
                RaisePropertyChangedEvent("SelectedPlanScheduleMode");
                RaisePropertyChangedEvent("SelectedPlanScheduleModeItem");
            }
        }        

        /// <summary>
        /// Refreshes Mode and HasSchedules on every read and returns the same shared instance each
        /// time.
        /// </summary>
        public SelectedPlanScheduleItem SelectedPlanScheduleModeItem
        {
            get
            {
                selectedPlanScheduleItem.Mode = selectedPlanScheduleMode;
                selectedPlanScheduleItem.HasSchedules = EmployeeSchedules.Count > 0;
                return selectedPlanScheduleItem;
            }
        }

        public List<OnCallScheduleModeComboBoxItem> PlanScheduleModes { get; private set; }        

        public string ColumnWidth
        {
            get { return columnWidth; }
        }
        public string ColumnHeight
        {
            get { return columnHeight; }
        }

        public string CurrentOuName
        {
            get { return this.currentOuName; }
        }

        public List<OrganizationPlannedScheduleInterval> Intervals
        {
            get { return this.intervals; }
            set { this.intervals = value; }
        }

        public ListSortDirection? IsPrimaryColumnSortDirection
        {
            get { return Preferences.GetValueOrDefault<ListSortDirection?>("OnCallPlanningResources_IsPrimaryColumnSortDirection"); }
            set { Preferences.SetValue("OnCallPlanningResources_IsPrimaryColumnSortDirection", value); }
        }
        public ListSortDirection? NameColumnSortDirection
        {
            get { return Preferences.GetValueOrDefault<ListSortDirection?>("OnCallPlanningResources_NameColumnSortDirection"); }
            set { Preferences.SetValue("OnCallPlanningResources_NameColumnSortDirection", value); }
        }

        public ListSortDirection? EmployeeNumberColumnSortDirection
        {
            get { return Preferences.GetValueOrDefault<ListSortDirection?>("OnCallPlanningResources_EmployeeNumberColumnSortDirection"); }
            set { Preferences.SetValue("OnCallPlanningResources_EmployeeNumberColumnSortDirection", value); }
        }

        /// <summary>
        /// A new dictionary is built on each read from the stored preferences, listing Name,
        /// IsPrimary and EmployeeNumber in that order.
        /// </summary>
        private IDictionary<string, ListSortDirection?> SortColumns
        {
            get
            {
                return new Dictionary<string, ListSortDirection?>
                {
                    {"NameSortKey", NameColumnSortDirection},
                    {"IsPrimarySortKey", IsPrimaryColumnSortDirection},
                    {"EmployeeNumberSortKey", EmployeeNumberColumnSortDirection},
                };
            }
        }

        public string DefaultOnCallSortMemberPath
        {
            // Picks the first column with a stored direction. For example, with no Name direction
            // and IsPrimary Descending, this gives "IsPrimarySortKey"; with nothing stored it
            // falls back to "NameSortKey".
            get { return SortColumns.Where(s => s.Value.HasValue).Select(s => s.Key).FirstOrDefault() ?? "NameSortKey"; }
        }

        public ListSortDirection DefaultOnCallSortDirection
        {
            // Matched the same way as the sort path. In the same example this gives Descending,
            // and with nothing stored it gives Ascending.
            get { return SortColumns.Where(s => s.Value.HasValue).Select(s => s.Value).FirstOrDefault() ?? ListSortDirection.Ascending; }
        }

        public BulkObservableCollection<ResourceListModel> Employees 
        {
            get { 
                // Returns null while the on-call plan view is not selected, so the list binds to
                // nothing. Otherwise it stores and returns the resource view model's current
                // collection.
                if (((OrganizationViewModel)base.ParentModel).IsOnCallPlanViewSelected)
                {
                    return employees = this.orgResource.Employees;
                }
                else
                {
                    return null;
                }
            }
            set { this.employees = value; }
        }

        public OrganizationResourceViewModel ResourceViewModel
        {
            get { return this.orgResource; }
        }

        public ResourceListOverviewScheduleViewModel ScheduleOverview
        {
            get { return this.scheduleOverview; }
            private set
            {
                this.scheduleOverview = value;
                RaisePropertyChangedEvent("ScheduleOverview");
            }
        }

        public void Reload()
        {
            // Only raises the change notification. The Employees getter then reads the collection
            // again from the resource view model.
            RaisePropertyChangedEvent("Employees");
        }        

        private void OnOrganizationalUnitChanged(object sender, ViewStateChangedEventArgs<SelectedOrganizationalUnit> args)
        {
            // Reads args.NewValue without a null check, unlike the selected-employee handler.
            this.currentOuId = args.NewValue.Id;
            this.currentOuName = args.NewValue.Name;
            RaisePropertyChangedEvent("CurrentOuName");
        }

        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
            this.periodStart = args.NewValue.Start;
            this.periodEnd = args.NewValue.End;
            SetColumnSize();
        }

		public TimeSpan PlanFromTime 
		{
			get
			{
				return planFromTime;
			}
			set
			{
				planFromTime = value;
			}
		}
		public TimeSpan PlanToTime 
		{
			get
			{
				return planToTime;
			}
			set
			{
				planToTime = value;
			}
		}

        /// <summary>
        /// TimeSpan.Days counts whole days only. A 30-day period gives 60 by 30, and a 60-day
        /// period gives 50 by 25.
        /// </summary>
        private void SetColumnSize()
        {
            int days = (periodEnd - periodStart).Days;
            if (days <= 31)
            {
                columnWidth = "60";
                columnHeight = "30";
            }
            else
            {
                columnWidth = "50";
                columnHeight = "25";
            }
        }

        private void SetIntervalsForSelectedDay()
        {
            PlanFromTime = TimeSpan.Zero;
            // A span of one day marks the end of the day, so together with PlanToDate the window
            // ends at the next midnight.
            PlanToTime = TimeSpan.FromDays(1);
            RaisePropertyChangedEvent("PlanFromTime", "PlanToTime");
        }

        private void ClearData()
        {
            // Empties the lists in place, so the Intervals reference stays the same object.
            this.Intervals.Clear();
            this.schedules.Clear();
        }
	}

    /// <summary>
    /// Puts the mode and whether any schedules exist into one object, so a single binding can drive
    /// the visibility converter.
    /// </summary>
    public class SelectedPlanScheduleItem
    {
        public OnCallScheduleMode Mode { get; set; }
        public bool HasSchedules { get; set; }
    }

    public class OnCallScheduleModeComboBoxItem
    {
        public string Description { get; set; }
        public OnCallScheduleMode Mode { get; set; }
        /// <summary>
        /// Lets a combo box show the description without an item template.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }

    public class OnCallScheduleModeToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// The parameter picks which element is asked about: "ScheduleComboBox" is visible when
        /// adding with schedules, "NoSchedules" when adding without any, and "RemoveSchedule" in
        /// remove mode. A null value or an unknown parameter returns null, and a parameter that is
        /// not a string throws on the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                SelectedPlanScheduleItem spsi = (SelectedPlanScheduleItem)value;
                if ((string)parameter == "ScheduleComboBox")
                {
                    if (spsi.Mode == OnCallScheduleMode.ScheduleChange && spsi.HasSchedules)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                if ((string)parameter == "NoSchedules")
                {
                    if (spsi.Mode == OnCallScheduleMode.ScheduleChange && !spsi.HasSchedules)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                if ((string)parameter == "RemoveSchedule")
                {
                    if (spsi.Mode == OnCallScheduleMode.RemoveSchedule)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }                

            }
            
            return null;
        }
        /// <summary>
        /// One-way only; any attempt to write back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Holds one day of a resource's plan, keeping only the planned intervals that touch that day.
    /// </summary>
    public class ResourceOnCallPlanDayModel : ViewModel
    {
        private DateTime date;
        private DateTime start;
        private DateTime end;
        private List<ResourceSchedulePlannedInterval> intervals;

        public ResourceOnCallPlanDayModel(ViewModel parent, DateTime date, DateTime end, List<ResourceSchedulePlannedInterval> intervals)
            : base(parent)
        {
            this.date = date;
            // Start always begins as the date itself, while End is passed in separately and is not
            // checked against it.
            this.start = date;
            this.end = end;
            // Keeps intervals overlapping the half-open day. For example, an interval from 22:00
            // the evening before to 06:00 is kept, while one ending exactly at this day's midnight
            // is left out.
            this.intervals = intervals.Where(i => i.End > date && i.Start < date.AddDays(1)).ToList();
        }

        public DateTime Date
        {
            get { return this.date; }
            set { this.date = value; }
        }

        public DateTime Start
        {
            get { return this.start; }
            set { this.start = value; }
        }
        public DateTime End
        {
            get { return this.end; }
            set { this.end = value; }
        }

        public List<ResourceSchedulePlannedInterval> Intervals
        {
            get { return this.intervals; }
        }
    }
}
