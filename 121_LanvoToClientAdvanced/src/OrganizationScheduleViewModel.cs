/*
 * Drives an editable schedule grid for one resource membership: it listens for employee and
 * salary-period changes, fetches that resource's attendance, supplement and absence schedules plus
 * workday intervals for the visible period, and serves them to day models through
 * GetIntervalsForDate and GetSelectionForDate. Mouse gestures arrive as commands in order:
 * SelectionStarted, SelectionChanged while dragging, then SelectionFinished or SelectionCanceled.
 * Each reads SelectionStart and SelectionEnd, snaps them to SelectionResolution, and then adds,
 * removes or selects intervals according to the tool mode. A single selected interval can be
 * retimed through the Display properties, and saving sends the editable intervals back and
 * reloads.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;
    using System.Windows.Input;
    using M3.Presentation.ViewModel;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Holds the loaded intervals, the interval types, the day models and the drag in progress.
    /// Each day model is built with a reference to this instance, and after every change the
    /// affected day models are invalidated so they redraw from the lists kept here.
    /// </summary>
    public class OrganizationScheduleViewModel : EditableViewModel
    {
        #region Private fields

        // Schedule and date range
        private DateTime? periodStart, periodEnd;       // Period generated from salary period
        /// <summary>
        /// When true, ViewPeriodStart and ViewPeriodEnd widen the salary period by seven days on
        /// each side.
        /// </summary>
        private bool showExtendedPeriod;                // Show extra days before and after period
        /// <summary>
        /// Set by AddIntervals only when an hourly attendance schedule is loaded; it decides
        /// whether read-only workday intervals are shown and whether attendance is sent on save.
        /// </summary>
        private bool editAttendance;                    // The user is allowed to edit the attendance schedule
        /// <summary>
        /// The code sets this true only when exactly one selected interval is not read-only;
        /// OnDisplayChanged does nothing while it is false.
        /// </summary>
        private bool canEditTime;                       // Selected interval is editable by time fields
        /// <summary>
        /// Null until an employee is chosen; while null, OnRefresh clears the view and
        /// RefreshCommand is disabled.
        /// </summary>
        private int? resourceId;                        // Current resource membership identifier
        private int? employmentId;                      // Current employment identifier
        /// <summary>
        /// Rebuilt by OnRefreshDays and null until the first salary period arrives, which is why
        /// OnRefresh checks it before invalidating.
        /// </summary>
        private List<OrganizationScheduleDayModel> days;// The days in the current view

        // Selection
        private ObservableCollection<OrganizationScheduleIntervalType> intervalTypes;
        // Interval types available for the current resource
        private ICollectionView intervalTypesView;      // ICollectionView for current interval type
        private OrganizationScheduleIntervalType currentIntervalType; // The interval type to use for intervals added with drag/drop or the All day command
        /// <summary>
        /// Set from the resource history when a resource loads; OnBeginSave intersects it with the
        /// visible period to get the update range.
        /// </summary>
        private ViewPeriod resourcePeriod;              // The period for which the resource was active
        private ToolMode toolMode;                      // Current tool (single select, multiselect, add, remove)
        /// <summary>
        /// When true, GetIntervalsForSelection splits a multi-day drag into one piece per day with
        /// the same times of day, instead of one continuous span.
        /// </summary>
        private bool blockSelect;                       // Block the selection when clicking with ctrl down (Add, remove)
        private TimeSpan? displayStart;                 // Current start time of the selected interval or selection
        private TimeSpan? displayEnd;                   // Current end time of the selected interval or selection
        private TimeSpan? displayLength;                // Current length of the selected interval or selection
        private DateTime? displayStartDate;             // Current start date of the selected interval or selection
        private DateTime? displayEndDate;               // Current end date of the selected interval or selection
        /// <summary>
        /// Drag start and end are rounded to multiples of this span; it starts at 30 minutes and
        /// SetResolutionCommand changes it.
        /// </summary>
        private TimeSpan selectionResolution;           // Selection snap resolution
        /// <summary>
        /// Preview pieces for the drag in progress; null when no drag is active, in which case
        /// GetSelectionForDate returns the shared empty array.
        /// </summary>
        private List<OrganizationPlannedScheduleSelection> selection;   // Current selection 
        /// <summary>
        /// Intervals whose IsSelected flag is set; OnSelectInterval and UpdateSelectedIntervals
        /// replace the set, while the clearing paths empty it in place.
        /// </summary>
        private HashSet<OrganizationPlannedScheduleInterval> selectedIntervals;   // Current selected intervals

        // These fields only exist to wrap a reference to the correct schedule
        private List<OrganizationPlannedScheduleInterval> Intervals
        {
            // Reads and writes go through IntervalsProperty, so OnBeginEdit and OnRefresh swap
            // whole lists through this setter rather than mutating the stored one.
            get { return this.GetPropertyValue<List<OrganizationPlannedScheduleInterval>>(IntervalsProperty); }
            set { this.SetPropertyValue(IntervalsProperty, value); }
        }

        /// <summary>
        /// Registered once for the type under the name Intervals; the private property above is its
        /// only accessor in this class.
        /// </summary>
        private static readonly IDynamicProperty IntervalsProperty = RegisterProperty<List<OrganizationPlannedScheduleInterval>>("Intervals", typeof(OrganizationScheduleViewModel));

        // A single empty schedule
        private static OrganizationPlannedScheduleInterval[] emptySchedule = new OrganizationPlannedScheduleInterval[0];
        /// <summary>
        /// Returned by GetSelectionForDate when no drag is active, so callers can enumerate without
        /// a null check; the one array is shared by all instances.
        /// </summary>
        private static OrganizationPlannedScheduleSelection[] emptySelection = new OrganizationPlannedScheduleSelection[0];

        #endregion

        #region Public events and properties

        // Commands
        public ICommand RefreshCommand { get; private set; }
        public ICommand ToggleExtendedPeriodCommand { get; private set; }
        public ICommand DeleteIntervalCommand { get; private set; }
        public ICommand SelectIntervalCommand { get; private set; }
        public ICommand SelectionStartedCommand { get; private set; }
        public ICommand SelectionChangedCommand { get; private set; }
        public ICommand SelectionFinishedCommand { get; private set; }
        public ICommand SelectionCanceledCommand { get; private set; }
        public ICommand SelectAllDayComand { get; private set; }
        public ICommand SetResolutionCommand { get; private set; }
        public DateTime SelectionStart { get; set; }
        public DateTime SelectionEnd { get; set; }
        public ICommand SetIntervalTypeCommand { get; private set; }

        #endregion

        /// <summary>
        /// Starts read-only in single-select mode with empty collections, groups interval types by
        /// their Category property, and subscribes to employee, salary-period and time-correction
        /// messages; nothing loads until both a resource and a period have been received.
        /// </summary>
        public OrganizationScheduleViewModel(M3.Presentation.ViewModel.ViewModel parent)
            : base(parent)
        {
            IsReadOnly = true;
            this.toolMode = ToolMode.SingleSelect;

            // Init collections (should be overwritten)
            this.Intervals = new List<OrganizationPlannedScheduleInterval>();
            // The interval type view is created from this instance just below, so the view and
            // IntervalTypes share one collection; later code only clears and refills it.
            this.IntervalTypes = new ObservableCollection<OrganizationScheduleIntervalType>();

            // Set up interval type collection view
            this.intervalTypesView = CollectionViewSource.GetDefaultView(this.intervalTypes);
            this.intervalTypesView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));

            this.selectedIntervals = new HashSet<OrganizationPlannedScheduleInterval>();

            // Default snap for drags; see RoundDateTime for how it is applied.
            this.SelectionResolution = TimeSpan.FromMinutes(30);

            // Set up commands

            this.RefreshCommand = new DelegateCommand(
                this.OnRefresh, () => !this.IsEditing && resourceId.HasValue);
            // Toggling goes through the ShowExtendedPeriod setter, which rebuilds the days and
            // reloads, so like refresh it is blocked while editing.
            this.ToggleExtendedPeriodCommand = new DelegateCommand(
                delegate
                {
                    this.ShowExtendedPeriod = !this.ShowExtendedPeriod;
                }, () => !this.IsEditing);

            // Clicking an interval selects it only while editing in single-select mode; the other
            // tools select through the drag commands.
            this.SelectIntervalCommand = new DelegateCommand<OrganizationPlannedScheduleInterval>(this.OnSelectInterval, i => this.IsEditing && this.toolMode == ToolMode.SingleSelect);
            this.SelectionStartedCommand = new DelegateCommand(this.OnSelectionStarted);
            this.SelectionChangedCommand = new DelegateCommand(this.OnSelectionChanged);
            this.SelectionFinishedCommand = new DelegateCommand(this.OnSelectionFinished);
            this.SelectionCanceledCommand = new DelegateCommand(this.OnSelectionCanceled);
            this.SelectAllDayComand = new DelegateCommand<DateTime>(this.OnSelectAllDay);
            // Moves the current item of the collection view that
            // CurrentIntervalType reads.
            this.SetIntervalTypeCommand = new DelegateCommand<OrganizationScheduleIntervalType>(c => this.CurrentIntervalType = c);
            this.SetResolutionCommand = new DelegateCommand<string>(this.OnSetResolution);

            // Enabled only while editing with at least one interval selected; OnDeleteInterval
            // still keeps read-only intervals that are in the selection.
            this.DeleteIntervalCommand = new DelegateCommand(
                this.OnDeleteInterval, () => this.IsEditing && selectedIntervals != null && selectedIntervals.Count > 0);

            // Register for state changed messages
            ViewState.RegisterOnChanged<SelectedEmployeeChangedMessage>(this.OnSelectedEmployeeChanged);
            // The changing handler can veto a period switch while editing; the changed handler
            // then rebuilds the days for the new period.
            ViewState.RegisterOnChanging<SalaryPeriodInterval>(this.OnSalaryPeriodChanging);
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(this.OnSalaryPeriodChanged);
            // A time correction reported elsewhere triggers a reload, but not during editing,
            // because OnRefresh would cancel the open edit.
            ViewState.RegisterOnChanged<TimeCorrectionUpdate>((s, e) =>
            {
                if (!this.IsEditing && resourceId.HasValue)
                {
                    this.OnRefresh();
                }
            });
        }

        #region Properties

        /// <summary>
        /// Setting the value always rebuilds the days and reloads, even when it does not change.
        /// </summary>
        public bool ShowExtendedPeriod
        {
            get { return this.showExtendedPeriod; }
            set
            {
                this.showExtendedPeriod = value;
                this.OnRefreshDays();
                this.RaisePropertyChangedEvent("ShowExtendedPeriod");
            }
        }

        // This is the start of the current view period
        public DateTime ViewPeriodStart
        {
            // Returns DateTime.MinValue until a salary period is known; with the extended view a
            // period starting on the 8th is shown from the 1st.
            get
            {
                if (!this.periodStart.HasValue)
                {
                    return DateTime.MinValue;
                }

                if (this.showExtendedPeriod)
                {
                    return this.periodStart.Value.AddDays(-7);
                }

                return this.periodStart.Value;
            }
        }

        // This is the end of the current view period
        public DateTime ViewPeriodEnd
        {
            // Returns DateTime.MinValue until a period is known; with the extended view the end
            // moves seven days later.
            get
            {
                if (!this.periodEnd.HasValue)
                {
                    return DateTime.MinValue;
                }

                if (this.showExtendedPeriod)
                {
                    return this.periodEnd.Value.AddDays(7);
                }

                return this.periodEnd.Value;
            }
        }

        // This is the time of day that the currently selected interval starts
        public TimeSpan? DisplayStart
        {
            get
            {
                return this.displayStart;
            }

            // Used by bindings: after storing the value, OnDisplayChanged pushes it into the
            // selected interval when CanEditTime allows it.
            set
            {
                this.displayStart = value;
                this.OnDisplayChanged("DisplayStart");
                this.RaisePropertyChangedEvent("DisplayStart");
            }
        }

        /// <summary>
        /// Stores the value and notifies the view without calling OnDisplayChanged; code that
        /// mirrors an interval or a drag into the display fields uses these Internal setters so the
        /// write does not loop back into the interval.
        /// </summary>
        private void SetDisplayStartInternal(TimeSpan? value)
        {
            this.displayStart = value;
            this.RaisePropertyChangedEvent("DisplayStart");
        }

        // This is the time of day that the currently selected interval ends
        public TimeSpan? DisplayEnd
        {
            get
            {
                return this.displayEnd;
            }

            set
            {
                this.displayEnd = value;
                this.OnDisplayChanged("DisplayEnd");
                this.RaisePropertyChangedEvent("DisplayEnd");
            }
        }

        private void SetDisplayEndInternal(TimeSpan? value)
        {
            this.displayEnd = value;
            this.RaisePropertyChangedEvent("DisplayEnd");
        }

        // This is the interval length of the currently selected interval
        public TimeSpan? DisplayLength
        {
            get
            {
                return this.displayLength;
            }

            // OnDisplayChanged builds the end from the date and time fields only, so a typed
            // length is overwritten afterwards by end minus start.
            set
            {
                this.displayLength = value;
                this.OnDisplayChanged("DisplayLength");
                this.RaisePropertyChangedEvent("DisplayLength");
            }
        }

        private void SetDisplayLengthInternal(TimeSpan? value)
        {
            this.displayLength = value;
            this.RaisePropertyChangedEvent("DisplayLength");
        }

        // This is the date that the currently selected interval starts
        public DateTime? DisplayStartDate
        {
            get
            {
                return this.displayStartDate;
            }

            set
            {
                this.displayStartDate = value;
                this.OnDisplayChanged("DisplayStartDate");
                this.RaisePropertyChangedEvent("DisplayStartDate");
            }
        }

        private void SetDisplayStartDateInternal(DateTime? value)
        {
            this.displayStartDate = value;
            this.RaisePropertyChangedEvent("DisplayStartDate");
        }

        // This is the date that the currently selected interval ends
        public DateTime? DisplayEndDate
        {
            get
            {
                return this.displayEndDate;
            }

            set
            {
                this.displayEndDate = value;
                this.OnDisplayChanged("DisplayEndDate");
                this.RaisePropertyChangedEvent("DisplayEndDate");
            }
        }

        private void SetDisplayEndDateInternal(DateTime? value)
        {
            this.displayEndDate = value;
            this.RaisePropertyChangedEvent("DisplayEndDate");
        }

        // Selection resolution, visually represents the size of a pixel (regardless of physical pixel size)
        public TimeSpan SelectionResolution
        {
            get
            {
                return this.selectionResolution;
            }

            // Changing the resolution does not re-snap existing intervals; it only affects later
            // drags.
            set
            {
                this.selectionResolution = value;
                this.RaisePropertyChangedEvent("SelectionResolution");
            }
        }

        // The days in the current view
        public List<OrganizationScheduleDayModel> Days
        {
            get { return this.days; }
            set
            {
                this.days = value;
                this.RaisePropertyChangedEvent("Days");
            }
        }

        // The interval types for the current resource
        public ObservableCollection<OrganizationScheduleIntervalType> IntervalTypes
        {
            get { return this.intervalTypes; }
            set
            {
                this.intervalTypes = value;
                this.RaisePropertyChangedEvent("IntervalTypes");
            }
        }

        /// <summary>
        /// Reads and moves the collection view's current item rather than keeping its own value, so
        /// it is null whenever the view has no current item, for example while no types are loaded.
        /// </summary>
        public OrganizationScheduleIntervalType CurrentIntervalType
        {
            get
            {
                return (OrganizationScheduleIntervalType)this.intervalTypesView.CurrentItem;
            }

            set
            {
                this.intervalTypesView.MoveCurrentTo(value);
            }
        }

        public ToolMode SelectedToolMode
        {
            get { return this.toolMode; }
            set { this.toolMode = value; this.RaisePropertyChangedEvent("SelectedToolMode"); }
        }

        public bool CanEditTime
        {
            get { return this.canEditTime; }
            set { this.canEditTime = value; this.RaisePropertyChangedEvent("CanEditTime"); }
        }
        #endregion

        #region Excetuable methods
        /// <summary>
        /// The overlap test is strict at both ends, so an interval from 08:00 to 12:00 is not
        /// returned for a range starting at 12:00. Intervals whose End is DateTime.MaxValue are
        /// skipped, and results are ordered by start, then type category, then type name. Filtering
        /// runs lazily over the list that Intervals holds when this method is called.
        /// </summary>
        public IEnumerable<OrganizationPlannedScheduleInterval> GetIntervalsForDate(DateTime start, DateTime end)
        {
            return from i in this.Intervals
                   where i.Start < end && i.End > start && i.End != DateTime.MaxValue
                   orderby i.Start, i.Type.Category, i.Type.Name
                   select i;
        }

        /// <summary>
        /// Uses the same strict overlap test as GetIntervalsForDate, without ordering.
        /// </summary>
        public IEnumerable<OrganizationPlannedScheduleSelection> GetSelectionForDate(DateTime start, DateTime end)
        {
            if (this.selection != null)
            {
                return from i in this.selection
                       where i.Start < end && i.End > start
                       select i;
            }

            return emptySelection;
        }
        #endregion

        #region Methods for handling state changed messages

        // This method is for handling a advices sent from the resource filter, it will notify about changes to the selected resource
        private void OnSelectedEmployeeChanged(object sender, ViewStateChangedEventArgs<SelectedEmployeeChangedMessage> args)
        {
            SelectedEmployeeChangedMessage message = args.NewValue;
            // Both identifiers are stored before refreshing because OnRefresh reads resourceId and
            // OnBeginSave later reads both.
            this.resourceId = message.ResourceMembershipId;
            this.employmentId = message.EmploymentId;
            this.OnRefresh();
        }

        // This method is for handling a advices sent from the period selector
        private void OnSalaryPeriodChanging(object sender, ViewStateChangingEventArgs<SalaryPeriodInterval> args)
        {
            // Vetoing keeps the period fixed while an edit is open, since a period change rebuilds
            // the days and OnRefresh would cancel the edit.
            if (this.IsEditing)
            {
                args.Cancel = true;
            }
        }

        // This method is for handling a advices sent from the period selector
        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
            // Store the new period, then rebuild the days, which also reloads intervals for the
            // new range.
            this.periodStart = args.NewValue.Start;
            this.periodEnd = args.NewValue.End;

            this.OnRefreshDays();
        }
        #endregion

        #region GUI update methods

        /// <summary>
        /// Builds one day model per day from ViewPeriodStart while the next day start is before
        /// ViewPeriodEnd: a period from the 1st 00:00 to the 3rd 00:00 gives days for the 1st and
        /// 2nd. The do-while always yields at least one day, even when both bounds are
        /// DateTime.MinValue.
        /// </summary>
        private void OnRefreshDays()
        {
            List<OrganizationScheduleDayModel> days = new List<OrganizationScheduleDayModel>();

            DateTime start = this.ViewPeriodStart;
            DateTime end;

            do
            {
                days.Add(new OrganizationScheduleDayModel(this, start));
                end = start.AddDays(1);
                start = end;
            } while (end < this.ViewPeriodEnd);

            // Assigning the property as well as the field raises the Days change notification.
            this.Days = this.days = days;

            // The view bounds are computed from the period and the extended flag, neither of which
            // raises a notification under these names.
            this.RaisePropertyChangedEvent("ViewPeriodStart", "ViewPeriodEnd");

            this.OnRefresh();
        }

        // This method is responsible for refreshing the schedule view to correspond to sent resource membership
        private void OnResourceChanged(ResourceMembership resource)
        {
            // All loaded data is reset first, so a null resource leaves an empty, read-only view.
            this.Intervals = new List<OrganizationPlannedScheduleInterval>();
            this.intervalTypes.Clear();
            this.editAttendance = false;

            if (resource != null)
            {
                this.UpdateResourcePeriod(resource.History);

                if (resource.PlannedSchedule != null)
                {
                    // Attendance and supplement come from the membership's own planned schedule,
                    // absence from the employment's; every interval and type is tagged with its
                    // usage so saving can split them again.
                    this.AddIntervals(resource.PlannedSchedule.Attendance, ScheduleUsage.Attendance);
                    this.AddIntervals(resource.PlannedSchedule.AttendanceSupplement, ScheduleUsage.Supplement);
                }

                if (resource.Employment != null && resource.Employment.PlannedSchedule != null)
                {
                    this.AddIntervals(resource.Employment.PlannedSchedule.Absence, ScheduleUsage.Absence);
                }

                // Workday intervals are added as read-only only when no hourly attendance schedule
                // was loaded; the AddIntervals calls above have set editAttendance by this point.
                if (!this.editAttendance)
                {
                    this.AddReadOnlyIntervals(resource.Workdays);
                }
            }

            // Makes the first loaded type the one used by Add drags and the All day command.
            this.intervalTypesView.MoveCurrentToFirst();
            this.days.ForEach(d => d.InvalidateIntervals());

            // IsReadOnly is reset to true here when no types load.
            if (this.intervalTypes.Count > 0)
            {
                // The editing tools need a type to add, so without any type the view stays
                // read-only.
                this.IsReadOnly = false; // Enabled the Add, Remove and MultiSelect tools
            }
            else
            {
                this.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Takes the time of the first create event as the start and of the first delete event as
        /// the end; either stays null when no such event exists. A missing history or item list
        /// gives ViewPeriod.Always.
        /// </summary>
        private void UpdateResourcePeriod(ResourceHistory resourceHistory)
        {
            if (resourceHistory == null || resourceHistory.Items == null)
            {
                this.resourcePeriod = ViewPeriod.Always;
                return;
            }

            this.resourcePeriod = new ViewPeriod()
            {
                NullableStart = resourceHistory.Items.OfType<HistoricCreateEvent>().Select(c => new DateTime?(c.Time)).FirstOrDefault(),
                NullableEnd = resourceHistory.Items.OfType<HistoricDeleteEvent>().Select(d => new DateTime?(d.Time)).FirstOrDefault()
            };
        }

        // Add intervals from a schedule collection
        private void AddIntervals(ScheduleCollection schedule, ScheduleUsage usage)
        {
            // Only hourly schedules are read; a null collection, another item type or null arrays
            // add nothing. Types are added even when there are no intervals, so the user can still
            // add to an empty schedule.
            if (schedule != null)
            {
                var hourlySchedule = schedule.Item as HourlySchedule;

                if (hourlySchedule != null)
                {
                    if (hourlySchedule.Intervals != null)
                    {
                        this.Intervals.AddRange(hourlySchedule.Intervals.Select(i => new OrganizationPlannedScheduleHourlyInterval(this, i, usage))); // Clear this when refreshing
                    }

                    if (hourlySchedule.IntervalTypes != null) // Only necessary when no shifts are on a day
                    {
                        foreach (var type in hourlySchedule.IntervalTypes.Select(i => new OrganizationScheduleIntervalType(this, i, usage)))
                        {
                            this.intervalTypes.Add(type);
                        }
                    }

                    // An hourly attendance schedule, even with no intervals, makes attendance
                    // editable and causes it to be sent on save.
                    if (usage == ScheduleUsage.Attendance)
                    {
                        this.editAttendance = true;
                    }
                }
            }
        }

        // Get read only intervals from a workdays
        private void AddReadOnlyIntervals(Workday[] workdays)
        {
            // Keeps only attendance and reported-attendance entries from each workday's schedule,
            // wrapped as read-only intervals.
            if (workdays != null)
            {
                this.Intervals.AddRange(from w in workdays
                                        from i in w.Schedule
                                        where i.StandardType == ScheduleStandardIntervalType.Attendence ||
                                              i.StandardType == ScheduleStandardIntervalType.ReportedAttendance
                                        select new OrganizationPlannedScheduleReadOnlyInterval(this, i)); // Clear this when refreshing
            }
        }

        #endregion

        #region Rehydrate / Release methods

        /// <summary>
        /// Any open edit is cancelled first, which drops unsaved changes. With a period and a
        /// resource, the membership is fetched for the whole visible period together with its
        /// planned schedules, their interval types and details, the employment's planned schedule
        /// and the workday intervals, and the first returned membership, or null, is passed to
        /// OnResourceChanged. Otherwise all loaded state is cleared and the view becomes read-only.
        /// </summary>
        private void OnRefresh()
        {
            if (this.IsEditing)
            {
                this.OnCancelEdit();
            }

            if (this.periodStart.HasValue && this.periodEnd.HasValue && resourceId.HasValue)
            {
                var identifier = this.resourceId.ToIdentifierArray();
                this.DoAsyncWork(
                    () => BocifModel.Current.GetResourceMembershipService().GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, identifier, new ViewPeriod(new DateTime?(ViewPeriodStart), new DateTime?(ViewPeriodEnd)), "plannedschedule/scheduleintervaltype|plannedschedule/plannedscheduledetails|employment/plannedschedule/scheduleintervaltype|employment/plannedschedule/plannedscheduledetails|workday/scheduleinterval"),
                    (r => OnResourceChanged(r.FirstOrDefault())));
            }
            else
            {
                this.Intervals = new List<OrganizationPlannedScheduleInterval>();
                this.intervalTypes.Clear();
                this.selectedIntervals.Clear();
                this.ClearDisplay();

                if (this.days != null)
                {
                    this.days.ForEach(d => d.InvalidateIntervals());
                }

                this.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Uses the Internal setters so clearing does not try to retime the selected interval.
        /// </summary>
        private void ClearDisplay()
        {
            this.SetDisplayStartInternal(null);
            this.SetDisplayEndInternal(null);
            this.SetDisplayLengthInternal(null);
            this.SetDisplayStartDateInternal(null);
            this.SetDisplayEndDateInternal(null);
        }
        #endregion

        #region Edit methods

        /// <summary>
        /// Builds a membership holding only editable hourly intervals, split by usage; read-only
        /// workday intervals are never included. Attendance is left null unless it was loaded as
        /// editable, while supplement and absence are always sent, possibly empty. The update range
        /// is resourcePeriod intersected with the visible period.
        /// </summary>
        protected override void OnBeginSave()
        {
            var resource = new ResourceMembership()
            {
                Id = resourceId.ToIdentifierArray(),
                PlannedSchedule = new ResourcePlannedSchedule()
                {
                    Attendance = this.editAttendance ? new ScheduleCollection() { Item = this.GetHourlyScheduleFromIntervals(ScheduleUsage.Attendance) } : null,
                    AttendanceSupplement = new ScheduleCollection() { Item = this.GetHourlyScheduleFromIntervals(ScheduleUsage.Supplement) }
                },
                Employment = new Employment()
                {
                    Id = this.employmentId.ToIdentifierArray(),
                    PlannedSchedule = new EmploymentPlannedSchedule()
                    {
                        Absence = new ScheduleCollection() { Item = this.GetHourlyScheduleFromIntervals(ScheduleUsage.Absence) }
                    }
                }
            };

            var updatePeriod = this.resourcePeriod.Intersect(this.ViewPeriodStart, this.ViewPeriodEnd);

            // OnEndSave is passed as the completion callback of the update call.
            this.DoAsyncWork(
                () => BocifModel.Current.GetResourceMembershipService().UpdateResourceMembership(OrganizationIdentifier.Default, resource, updatePeriod),
                () => this.OnEndSave());
        }

        /// <summary>
        /// Resets the tool, clears display and selection, tells other views to reload time
        /// corrections, then reloads this schedule so the view shows what was stored.
        /// </summary>
        protected override void OnEndSave()
        {
            this.SelectedToolMode = ToolMode.SingleSelect;
            base.OnEndSave();
            this.ClearDisplay();
            this.ClearSelection();

            ViewState.RaiseOnChanged(this, new TimeCorrectionUpdate(null)); // Reload reported time correction view

            this.OnRefresh();
        }

        // Exports the schedule as a HourlySchedule
        private HourlySchedule GetHourlyScheduleFromIntervals(ScheduleUsage usage)
        {
            // Only hourly intervals with the given usage are exported; read-only intervals are a
            // different type and drop out at OfType.
            HourlySchedule schedule = new HourlySchedule()
            {
                Intervals = (from i in this.Intervals.OfType<OrganizationPlannedScheduleHourlyInterval>().Where(i => i.Usage == usage)
                             select i.GetHourlyInterval()).ToArray()
            };

            return schedule;
        }

        /// <summary>
        /// Returns to single select and drops display, selection and drawing state; the day models
        /// are fully invalidated so they redraw.
        /// </summary>
        protected override void OnCancelEdit()
        {
            base.OnCancelEdit();

            this.SelectedToolMode = ToolMode.SingleSelect;
            this.ClearDisplay();
            this.ClearSelection();
            this.days.ForEach(d => d.InvalidateAll());
        }
        protected override void OnBeginEdit()
        {
            base.OnBeginEdit();

            // The new list holds the same interval objects, so adds and removals during editing go
            // to a fresh list instance, while time changes made through the display fields act on
            // the shared interval objects directly.
            this.Intervals = new List<OrganizationPlannedScheduleInterval>(this.Intervals);
        }
        #endregion

        #region Selection commands

        private void OnSetResolution(string resolution)
        {
            // The command parameter is minutes as text, so "15" gives a 15-minute snap;
            // Double.Parse uses the current culture and throws on text it cannot read.
            this.SelectionResolution = TimeSpan.FromMinutes(Double.Parse(resolution));
        }

        // This method is responsible for selecting a interval when single selecting a interval
        private void OnSelectInterval(OrganizationPlannedScheduleInterval selectedInterval)
        {
            // Replaces the selection with just this interval, then sets every interval's
            // IsSelected flag so any earlier selection is unmarked.
            this.selectedIntervals = new HashSet<OrganizationPlannedScheduleInterval>() { selectedInterval };

            foreach (OrganizationPlannedScheduleInterval interval in this.Intervals)
            {
                interval.IsSelected = this.selectedIntervals.Contains(interval);
            }

            this.UpdateViewFromSelection();
        }

        // This method is responsible for starting an interval selection
        private void OnSelectionStarted()
        {
            // Time editing is disabled during a drag, and holding Control when the drag starts
            // switches GetIntervalsForSelection to block mode for the whole drag.
            this.CanEditTime = false;
            this.blockSelect = !((Keyboard.Modifiers & ModifierKeys.Control) == 0);
        }

        // This method is responsible for updating an interval selection, usually by moving with the cursor down
        private void OnSelectionChanged()
        {
            // Recomputes the preview from the current SelectionStart and SelectionEnd on each
            // move; the add and remove flags let the preview show what the gesture will do.
            // Enumerating with ToList also refreshes the display fields to the snapped bounds.
            var isAdding = this.toolMode == ToolMode.Add;
            var isRemoving = this.toolMode == ToolMode.Remove;

            this.selection = (from TimeInterval i in this.GetIntervalsForSelection()
                              select new OrganizationPlannedScheduleSelection(i.Start, i.End, isAdding, isRemoving)).ToList();

            this.days.ForEach(d => d.InvalidateSelection());
        }

        // This method is responsible for removing a selection and selecting nothing
        private void OnSelectionCanceled()
        {
            this.selection = null;
            this.ClearDisplay();
            this.days.ForEach(d => d.InvalidateSelection());
        }

        // This method is responsible for ending a selection, either by adding a new interval or selecting any affected intervals when removing any or multi-selecting
        private void OnSelectionFinished()
        {
            if (this.toolMode == ToolMode.Add)
            {
                // One new interval per snapped piece, using the current type and its usage; pieces
                // that snap to zero length, such as a drag from 08:00 to 08:10 at a 30-minute
                // resolution where both ends round to 08:00, are dropped.
                var newIntervals = (from TimeInterval t in this.GetIntervalsForSelection()
                                     select new OrganizationPlannedScheduleHourlyInterval(this, new HourlyScheduleInterval() { Start = t.Start, End = t.End, Item = this.CurrentIntervalType.IntervalType }, this.CurrentIntervalType.Usage)).
                                     Where(i => i.Length != TimeSpan.Zero).ToList();

                if (newIntervals.Count > 0)
                {
                    this.Intervals.AddRange(newIntervals);
                    // Intervals are kept ordered by start; OnDisplayChanged and OnSelectAllDay
                    // sort the same way.
                    this.Intervals.Sort((a, b) => a.Start.CompareTo(b.Start));

                    // Only the first new interval is selected, so a block add over three days
                    // leaves the other two unselected.
                    this.OnSelectInterval(newIntervals.First());
                }
            }
            else if (this.toolMode == ToolMode.Remove)
            {
                // Every interval overlapping any piece is gathered, read-only or not; only
                // editable ones are removed, and read-only ones just lose their selected mark.
                this.UpdateSelectedIntervals();
                
                this.Intervals.RemoveAll(i => this.selectedIntervals.Contains(i) && !i.IsReadOnly);
                
                foreach (OrganizationPlannedScheduleInterval selectedInterval in this.selectedIntervals)
                {
                    selectedInterval.IsSelected = false;
                }

                this.selectedIntervals.Clear();
            }
            else if (this.toolMode == ToolMode.MultiSelect)
            {
                this.UpdateSelectedIntervals();

                foreach (OrganizationPlannedScheduleInterval interval in this.Intervals)
                {
                    interval.IsSelected = this.selectedIntervals.Contains(interval);
                }

                // UpdateViewFromSelection below recomputes CanEditTime and adds the read-only
                // check.
                this.CanEditTime = this.selectedIntervals.Count == 1;
            }

            // Runs for every tool; after Remove the set is empty, so the display is cleared.
            this.UpdateViewFromSelection();
            this.selection = null;
            this.days.ForEach(d => d.InvalidateAll());
        }

        // This method is responsible for removing intervals when pressing the delete key
        private void OnDeleteInterval()
        {
            // Read-only intervals in the selection stay in the list, but the selection is cleared
            // for all of them.
            this.Intervals.RemoveAll(i => this.selectedIntervals.Contains(i) && !i.IsReadOnly);
            this.ClearSelection();
            this.ClearDisplay();
            this.days.ForEach(d => d.InvalidateAll());
        }

        // This method is responsible for creating a new interval on the whole day at the sent date, using the CurrentIntervalType that is currently selected
        private void OnSelectAllDay(DateTime date)
        {
            // Works only in Add mode. The interval starts at midnight of the given date and ends
            // one day after the date as passed, so a midnight date gives a full day such as the
            // 5th 00:00 to the 6th 00:00.
            if (this.toolMode == ToolMode.Add)
            {
                var newInterval = new OrganizationPlannedScheduleHourlyInterval(this, new HourlyScheduleInterval() { Start = date.Date, End = date.Add(TimeSpan.FromDays(1)), Item = this.CurrentIntervalType.IntervalType }, this.CurrentIntervalType.Usage);
                this.Intervals.Add(newInterval);
                this.Intervals.Sort((a, b) => a.Start.CompareTo(b.Start));

                this.days.ForEach(d => d.InvalidateAll());

                this.OnSelectInterval(newInterval);
            }
        }
        #endregion

        #region Interval update methods

        // This method updates the selected intervals based on which ones are selected
        private void UpdateSelectedIntervals()
        {
            // Uses the same strict overlap test as GetIntervalsForDate, so an interval touching a
            // piece only at an edge is not selected. Enumerating the pieces also sets the display
            // fields to the snapped drag, which UpdateViewFromSelection later overwrites.
            var finalSelection = this.GetIntervalsForSelection().ToList();

            this.selectedIntervals = new HashSet<OrganizationPlannedScheduleInterval>(
                this.Intervals.Where(i => finalSelection.Any(s => i.Start < s.End && i.End > s.Start)));
        }

        private void ClearSelection()
        {
            // Clears IsSelected on each selected interval before emptying the set, keeping the
            // flags and the set in step.
            if (this.selectedIntervals != null)
            {
                foreach (OrganizationPlannedScheduleInterval interval in this.selectedIntervals)
                {
                    interval.IsSelected = false;
                }
            }

            this.selectedIntervals.Clear();
        }

        // This method is responsible for updating the GUI based on the number of selected intervals
        private void UpdateViewFromSelection()
        {
            // With exactly one selected interval the display shows its dates, times and length,
            // and time editing is allowed only if it is not read-only; with none or several, the
            // display is cleared.
            if (this.selectedIntervals.Count == 1)
            {
                OrganizationPlannedScheduleInterval selectedInterval = this.selectedIntervals.First();

                this.SetDisplayStartInternal(selectedInterval.Start.TimeOfDay);
                this.SetDisplayStartDateInternal(selectedInterval.Start.Date);
                this.SetDisplayEndInternal(selectedInterval.End.TimeOfDay);
                this.SetDisplayEndDateInternal(selectedInterval.End.Date);
                this.SetDisplayLengthInternal(selectedInterval.End - selectedInterval.Start);

                this.CanEditTime = !this.selectedIntervals.First().IsReadOnly;
            }
            else
            {
                this.CanEditTime = false;
                this.ClearDisplay();
            }
        }

        #endregion

        #region Interval selection methods

        // This method returns a list of intervals that are in the current selection
        private IEnumerable<TimeInterval> GetIntervalsForSelection()
        {
            // The two ends are ordered first, so dragging backwards behaves the same as dragging
            // forwards, and each end is then snapped.
            DateTime roundedSelectionStart = this.RoundDateTime(this.SelectionStart <= this.SelectionEnd ? this.SelectionStart : this.SelectionEnd);
            DateTime roundedSelectionEnd = this.RoundDateTime(this.SelectionStart <= this.SelectionEnd ? this.SelectionEnd : this.SelectionStart);

            // Block mode: a drag inside one day stays a single span; across days the start and end
            // times of day are repeated on each day.
            if (this.blockSelect)
            {
                if (roundedSelectionEnd.Date == roundedSelectionStart.Date)
                {
                    var interval = new TimeInterval() { Start = roundedSelectionStart, End = roundedSelectionEnd };
                    yield return interval;
                }
                else
                {
                    TimeSpan intervalStart = roundedSelectionStart.TimeOfDay;
                    TimeSpan intervalEnd = roundedSelectionEnd.TimeOfDay;

                    // End time before start time means each piece wraps past midnight: dragging
                    // from Monday 22:00 to Wednesday 06:00 makes the end 30 hours and yields
                    // Monday 22:00 to Tuesday 06:00 and Tuesday 22:00 to Wednesday 06:00.
                    if (intervalEnd < intervalStart)
                    {
                        intervalEnd += TimeSpan.FromDays(1);

                        for (int i = 0; roundedSelectionStart.Date.AddDays(i).Date < roundedSelectionEnd.Date; i++)
                        {
                            TimeInterval interval = new TimeInterval()
                            {
                                Start = roundedSelectionStart.Date.AddDays(i) + intervalStart,
                                End = roundedSelectionStart.Date.AddDays(i) + intervalEnd
                            };

                            yield return interval;
                        }
                    }
                    else
                    {
                        // Same-order times repeat on every day including the last: Monday 08:00 to
                        // Wednesday 16:00 yields 08:00 to 16:00 on Monday, Tuesday and Wednesday.
                        for (int i = 0; roundedSelectionStart.Date.AddDays(i).Date <= roundedSelectionEnd.Date; i++)
                        {
                            TimeInterval interval = new TimeInterval()
                            {
                                Start = roundedSelectionStart.Date.AddDays(i) + intervalStart,
                                End = roundedSelectionStart.Date.AddDays(i) + intervalEnd
                            };

                            yield return interval;
                        }
                    }
                }
            }
            else
            {
                // Without Control the drag is one continuous span, even across days.
                TimeInterval interval = new TimeInterval() { Start = roundedSelectionStart, End = roundedSelectionEnd };
                yield return interval;
            }

            // These statements follow the yields in an iterator, so they run only once the caller
            // has enumerated every piece; a caller that stops early leaves the display unchanged.
            this.SetDisplayStartInternal(roundedSelectionStart.TimeOfDay);
            this.SetDisplayEndInternal(roundedSelectionEnd.TimeOfDay);
            this.SetDisplayStartDateInternal(roundedSelectionStart.Date);
            this.SetDisplayEndDateInternal(roundedSelectionEnd.Date);
            this.SetDisplayLengthInternal(roundedSelectionEnd - roundedSelectionStart);

            yield break;
        }

        // This method snaps a sent DateTime to the selectionResolution
        private DateTime RoundDateTime(DateTime dateTime)
        {
            // Rounds to the nearest multiple, with halves going up: at 30 minutes, 08:14 has a
            // 14-minute remainder and becomes 08:00, while 08:15 reaches half the resolution and
            // becomes 08:30.
            long remainder = dateTime.Ticks % this.SelectionResolution.Ticks;

            if (remainder >= this.SelectionResolution.Ticks / 2)
            {
                return dateTime.AddTicks(this.SelectionResolution.Ticks - remainder);
            }

            return dateTime.AddTicks(-remainder);
        }
        #endregion

        #region Display methods

        // This method is responsible for changing the start or end times and dates of the selected interval, then updates the GUI
        // For now, this only works on the first selected interval
        private void OnDisplayChanged(string property)
        {
            // Ignored unless CanEditTime is set, and applied to the first selected interval. A
            // date and time pair replaces the start or end only when both parts are present;
            // otherwise the interval keeps its current value.
            if (this.CanEditTime)
            {
                OrganizationPlannedScheduleInterval selectedInterval = this.selectedIntervals.FirstOrDefault();

                if (selectedInterval != null)
                {
                    if (!selectedInterval.IsReadOnly)
                    {
                        DateTime newStart = selectedInterval.Start;

                        if (this.displayStart.HasValue && this.displayStartDate.HasValue)
                        {
                            DateTime newStartDate = this.displayStartDate.Value;
                            // The time of day is clamped so a value typed outside one day cannot
                            // push the start into another date.
                            newStart = newStartDate.Add(this.ClampTimeSpan(this.displayStart.Value));
                        }

                        DateTime newEnd = selectedInterval.End;

                        if (this.displayEnd.HasValue && this.displayEndDate.HasValue)
                        {
                            newEnd = this.displayEndDate.Value.Add(this.ClampTimeSpan(this.displayEnd.Value));
                        }

                        // An end at or before the start is moved to ten minutes after it, so a
                        // start of 10:00 with an end of 09:00 gives 10:00 to 10:10.
                        if (newEnd <= newStart)
                        {
                            newEnd = newStart.AddMinutes(10);
                        }

                        selectedInterval.Start = newStart;
                        selectedInterval.End = newEnd;
                        this.SetDisplayStartInternal(newStart.TimeOfDay);
                        this.SetDisplayStartDateInternal(newStart.Date);
                        this.SetDisplayEndInternal(newEnd.TimeOfDay);
                        this.SetDisplayEndDateInternal(newEnd.Date);
                        this.SetDisplayLengthInternal(newEnd - newStart);

                        // The start may have moved, so the list is sorted again to keep start
                        // order.
                        this.Intervals.Sort((a, b) => a.Start.CompareTo(b.Start));

                        this.days.ForEach(d => d.InvalidateAll());
                    }
                }
            }
        }

        // This is to avoid exceptions being thrown when page is reloaded, it prevents TimeSpanes being under 0 or over 24h
        private TimeSpan ClampTimeSpan(TimeSpan timeSpan)
        {
            // Limits a time of day to the range of one day: 25:00 becomes 23:59 and minus 30
            // minutes becomes 00:00.
            if (timeSpan < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }
            if (timeSpan >= TimeSpan.FromDays(1))
            {
                return TimeSpan.FromMinutes(24 * 60 - 1);
            }

            return timeSpan;
        }
        #endregion

        /// <summary>
        /// One snapped piece of a drag, produced by GetIntervalsForSelection.
        /// </summary>
        private struct TimeInterval
        {
            public DateTime Start;
            public DateTime End;
        }

        /// <summary>
        /// SingleSelect picks intervals by clicking; the other three act on drags in
        /// OnSelectionFinished, where MultiSelect selects overlapping intervals, Add creates new
        /// ones and Remove deletes the editable ones.
        /// </summary>
        public enum ToolMode
        {
            SingleSelect,
            MultiSelect,
            Add,
            Remove
        }
    }
}
