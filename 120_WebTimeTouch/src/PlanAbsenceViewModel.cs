/*
 * Backs a touch screen for planning an absence for one employment. The user picks a start, an end
 * or an open end, and an absence type. Planning and cancel requests go to commands taken from the
 * parent TouchViewModel. Absence types are read once in the constructor from the employment's
 * contract. Refresh fetches the employment again with its planned schedule and rebuilds the list
 * of absences that start today or later. Start and end change either through a calendar, which
 * only swaps the date, or through step commands that move the hour or minute and wrap within the
 * same day.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using M3.Presentation.ViewModel;
using System.Windows.Input;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;

namespace WebTimeTouch
{
    /// <summary>
    /// Holds the chosen range in startTime, endTime and isUntilNotice. GetCurrentInterval turns
    /// them into the interval that both the can-execute check and the planning request receive.
    /// </summary>
    public class PlanAbsenceViewModel : M3.Presentation.ViewModel.ViewModel
    {
        public ICommand PlanAbsenceCommand { get; private set; }

        public ICommand ShowStartTimeCalendarCommand { get; private set; }

        public ICommand ShowEndTimeCalendarCommand { get; private set; }

        /// <summary>
        /// Takes a string that names the field and the step, such as "addHourToStartTime", and is
        /// handled in OnAdjustTimeCommand.
        /// </summary>
        public ICommand AdjustTimeCommand { get; private set; }

        public ICommand IncreaseEndTimeCommand { get; private set; }

        public ICommand DecreaseStartTimeCommand { get; private set; }

        public ICommand DecreaseEndTimeCommand { get; private set; }

        public ICommand CancelPlanningCommand { get; private set; }

        /// <summary>
        /// The employment given to the constructor; Refresh uses its Id to fetch, and
        /// ParseIntervalTypes reads its contract.
        /// </summary>
        Employment employment = null;

        private DateTime startTime = DateTime.Today;
        /// <summary>
        /// Defaults to 23:59 today (midnight tomorrow minus one minute), so the default range
        /// covers today and passes the end-after-start check.
        /// </summary>
        private DateTime endTime = DateTime.Today.AddDays(1).Subtract(new TimeSpan(0,0,1,0));
        /// <summary>
        /// When true the end is open: GetCurrentInterval sends DateTime.MaxValue and the
        /// end-after-start check is skipped.
        /// </summary>
        private bool isUntilNotice = false;
        /// <summary>
        /// Stays null when the contract has no matching reason group; see ParseIntervalTypes.
        /// </summary>
        private List<TerminalIntervalType> intervalTypes;
        private TerminalIntervalType selectedIntervalType;
        private bool isStartTimeCalendarVisible = false;
        private bool isEndTimeCalendarVisible = false;
        /// <summary>
        /// OnEmploymentComplete rebuilds this list in place rather than replacing it, so
        /// PlannedAbsence always returns the same instance.
        /// </summary>
        private ObservableCollection<SimplePlannedAbsenceContainer> plannedAbsence = new ObservableCollection<SimplePlannedAbsenceContainer>();
        private ICommand internalPlanAbsence;
        private ICommand internalCancel;

        public PlanAbsenceViewModel(Employment employment, TouchViewModel parent)
        {
            this.employment = employment;
            // The parent's commands are kept and later asked CanExecute and Execute with the built
            // interval; this object plans and cancels nothing by itself.
            this.internalPlanAbsence = parent.PlanAbsence;
            this.internalCancel = parent.CancelAbsence;
            
            this.PlanAbsenceCommand = new DelegateCommand(OnPlanAbsence, OnCanPlanAbsence);
            this.CancelPlanningCommand = new DelegateCommand(OnCancel);
            this.ShowStartTimeCalendarCommand = new DelegateCommand(() => { this.IsStartTimeCalendarVisible = true; });
            this.ShowEndTimeCalendarCommand = new DelegateCommand(() => { this.IsEndTimeCalendarVisible = true; });
            this.AdjustTimeCommand = new DelegateCommand<string>(OnAdjustTimeCommand);

            // Interval types come only from the constructor's employment; a later Refresh does not
            // re-read them.
            ParseIntervalTypes();
            Refresh();
        }

        public void Refresh()
        {
            // Fetches the employment again by its internal id, with a view from now onward that
            // includes the plannedschedule/plannedscheduledetails path, and passes
            // OnEmploymentComplete and OnEmploymentError as callbacks.
            this.DoAsyncWork<Employment>(
                        () => { return BocifModel.Current.Employments.Get(employment.Id.ToInternalInt().Value.ToString(), ViewPeriod.NowUntilForever, "plannedschedule/plannedscheduledetails"); },
                        OnEmploymentComplete,
                        null,
                        OnEmploymentError);
        }

        private void OnEmploymentError(Exception obj)
        {
        }

        /// <summary>
        /// The parameter hides the employment field and is used only to rebuild the list; the field
        /// keeps the constructor's object.
        /// </summary>
        private void OnEmploymentComplete(Employment employment)
        {
            // Clearing first means a null employment or a missing schedule leaves an empty list
            // rather than stale entries.
            this.plannedAbsence.Clear();
            if(employment != null && employment.PlannedSchedule != null)
            {
                // A missing Absence or an Item that is not an HourlySchedule leaves planned null and
                // the list empty.
                var planned = employment.PlannedSchedule.Absence != null ? employment.PlannedSchedule.Absence.Item as HourlySchedule : null;
                if(planned != null && planned.Intervals.Any())
                {
                    var intervals = planned.Intervals.Cast<HourlyScheduleInterval>().ToList();
                    // Keeps intervals whose start date is today or later; one that started earlier
                    // is dropped even if it runs through today.
                    foreach(var interval in intervals.Where(o => o.Start.Date >= DateTime.Today))
                    {
                        // The interval's Item is cast to ScheduleIntervalType to read the name of
                        // the absence type.
                        this.plannedAbsence.Add(new SimplePlannedAbsenceContainer(interval.Start, interval.End, ((ScheduleIntervalType)interval.Item).Name));
                    }
                }
            }
            // PlannedAbsence is notified once, after the whole rebuild.
            this.RaisePropertyChangedEvent("PlannedAbsence");
        }

        /// <summary>
        /// Each step changes only the hour or only the minute and wraps within its range without
        /// touching the date. For example, 23:45 plus an hour gives 00:45 on the same day, and
        /// 10:59 plus a minute gives 10:00. Wrapped values get zero seconds. Each result goes
        /// through the StartTime or EndTime setter, which keeps the value whole because the date is
        /// unchanged and closes that calendar. An unknown parameter does nothing.
        /// </summary>
        private void OnAdjustTimeCommand(string parameter)
        {
            switch (parameter)
            {
                case "addHourToStartTime":
                    if (this.StartTime.Hour == 23){this.StartTime = new DateTime(this.StartTime.Year, this.StartTime.Month, this.StartTime.Day, 0, this.StartTime.Minute, 0);}
                    else {this.StartTime = this.StartTime.AddHours(1);}
                    break;
                case "addMinuteToStartTime":
                    if (this.StartTime.Minute == 59) { this.StartTime = new DateTime(this.StartTime.Year, this.StartTime.Month, this.StartTime.Day, this.StartTime.Hour, 0, 0); }
                    else { this.StartTime = this.StartTime.AddMinutes(1); }
                    break;
                case "subtractHourFromStartTime":
                    if (this.StartTime.Hour == 0) { this.StartTime = new DateTime(this.StartTime.Year, this.StartTime.Month, this.StartTime.Day, 23, this.StartTime.Minute, 0); }
                    else { this.StartTime = this.StartTime.Subtract(new TimeSpan(1, 0, 0)); }
                    break;
                case "subtractMinuteFromStartTime":
                    if (this.StartTime.Minute == 0) { this.StartTime = new DateTime(this.StartTime.Year, this.StartTime.Month, this.StartTime.Day, this.StartTime.Hour, 59, 0); }
                    else { this.StartTime = this.StartTime.Subtract(new TimeSpan(0, 1, 0)); }
                    break;
                case "addHourToEndTime":
                    if (this.EndTime.Hour == 23) { this.EndTime = new DateTime(this.EndTime.Year, this.EndTime.Month, this.EndTime.Day, 0, this.EndTime.Minute, 0); }
                    else { this.EndTime = this.EndTime.AddHours(1); }
                    break;
                case "addMinuteToEndTime":
                    if (this.EndTime.Minute == 59) { this.EndTime = new DateTime(this.EndTime.Year, this.EndTime.Month, this.EndTime.Day, this.EndTime.Hour, 0, 0); }
                    else { this.EndTime = this.EndTime.AddMinutes(1); }
                    break;
                case "subtractHourFromEndTime":
                    if (this.EndTime.Hour == 0) { this.EndTime = new DateTime(this.EndTime.Year, this.EndTime.Month, this.EndTime.Day, 23, this.EndTime.Minute, 0); }
                    else { this.EndTime = this.EndTime.Subtract(new TimeSpan(1, 0, 0)); }
                    break;
                case "subtractMinuteFromEndTime":
                    if (this.EndTime.Minute == 0) { this.EndTime = new DateTime(this.EndTime.Year, this.EndTime.Month, this.EndTime.Day, this.EndTime.Hour, 59, 0); }
                    else { this.EndTime = this.EndTime.Subtract(new TimeSpan(0, 1, 0)); }
                    break;
            }
        }

        private void ParseIntervalTypes()
        {
            if (this.employment != null && this.employment.Contract != null && this.employment.Contract.RegistrationReasons != null && this.employment.Contract.RegistrationReasons.Any())
            {
                // Only the first reason group whose function is SchedulePlanning is used.
                var group = this.employment.Contract.RegistrationReasons.Where(o => o.ReasonGroup != null && o.ReasonGroup.FunctionSpecified == true && o.ReasonGroup.Function == RegistrationReasonGroupFunction.SchedulePlanning).FirstOrDefault();
                if (group != null && group.ReasonGroup != null && group.ReasonGroup.Reason != null)
                {
                    // Keeps reasons that have a planning schedule and a usage of TerminalAndManual
                    // or TeamPlanning, and wraps each schedule with a Range prompt.
                    this.intervalTypes = group.ReasonGroup.Reason.Where(o => o.PlanningSchedule != null && o.UsageSpecified == true && (o.Usage == RegistrationUsage.TerminalAndManual || o.Usage == RegistrationUsage.TeamPlanning)).Select(
                       i =>
                       {
                           return new TerminalIntervalType(i.PlanningSchedule, RegistrationDatePrompt.Range);
                       }
                           ).ToList();
                    // Sorted by name; the first entry becomes the default selection, or null when
                    // nothing matched, which keeps PlanAbsenceCommand disabled.
                    this.intervalTypes.Sort(new Comparison<TerminalIntervalType>((TerminalIntervalType a, TerminalIntervalType b) => { return a.Name.CompareTo(b.Name); }));
                    this.selectedIntervalType = this.intervalTypes.FirstOrDefault();
                }
            }
        }

        private void OnPlanAbsence()
        {
            // Sends an interval built at the moment of the tap, so it holds the dates and type
            // current then.
            this.internalPlanAbsence.Execute(this.GetCurrentInterval());
        }

        private void OnCancel()
        {
            this.internalCancel.Execute(null);
        }

        private HourlyScheduleInterval GetCurrentInterval()
        {
            // Only the selected type's Id goes in, as a one-element array, and no Name is set;
            // with no selection Item is null.
            return new HourlyScheduleInterval()
            {
                Start = this.startTime,
                End = this.isUntilNotice ? DateTime.MaxValue : this.endTime,
                Item = selectedIntervalType != null ? new ScheduleIntervalType() { Id = new Identifier[] { selectedIntervalType.Id } } : null
            };
        }

        /// <summary>
        /// For example, a start and an end both at 09:00 on the same day fail unless IsUntilNotice
        /// is set. The parent's CanExecute has the last word and receives the same interval that
        /// OnPlanAbsence would send.
        /// </summary>
        private bool OnCanPlanAbsence()
        {
            return(endTime > startTime || isUntilNotice) 
                && selectedIntervalType != null
                && this.internalPlanAbsence.CanExecute(this.GetCurrentInterval());
        }

        /// <summary>
        /// ShowStartTimeCalendarCommand sets this to true, and every StartTime assignment sets it
        /// back to false.
        /// </summary>
        public bool IsStartTimeCalendarVisible
        {
            set
            { 
                this.isStartTimeCalendarVisible = value;
                this.RaisePropertyChangedEvent("IsStartTimeCalendarVisible");
            }
            get
            {
                return this.isStartTimeCalendarVisible;
            }
        }

        public bool IsEndTimeCalendarVisible
        {
            set
            {
                this.isEndTimeCalendarVisible = value;
                this.RaisePropertyChangedEvent("IsEndTimeCalendarVisible");
            }
            get
            {
                return this.isEndTimeCalendarVisible;
            }
        }


        public DateTime StartTime
        {
            set
            {
                // A change of calendar day keeps the chosen hour and minute and only swaps the
                // date; a same-day value, as the step buttons produce, is taken whole.
                if (this.startTime.Date != value.Date)
                {
                    // Example: with 08:30 stored and a calendar pick of another day at midnight,
                    // the result is that day at 08:30, and the seconds reset to zero.
                    this.startTime = new DateTime(value.Year, value.Month, value.Day, this.startTime.Hour, this.startTime.Minute, 0);
                }
                else
                {
                    this.startTime = value;
                }
                this.RaisePropertyChangedEvent("StartTime");
                this.IsStartTimeCalendarVisible = false;
            }
            get
            {
                return this.startTime;
            }
        }

        public DateTime EndTime
        {
            set
            {
                // Same rule as StartTime, but the two days are compared through their short date
                // text.
                if (this.endTime.ToShortDateString() != value.ToShortDateString())
                {
                    this.endTime = new DateTime(value.Year, value.Month, value.Day, this.endTime.Hour, this.endTime.Minute, 0);
                }
                else
                {
                    this.endTime = value;
                }
                this.RaisePropertyChangedEvent("EndTime");
                this.IsEndTimeCalendarVisible = false;
            }
            get
            {
                return this.endTime;
            }
        }

        public bool IsUntilNotice
        {
            set
            {
                this.isUntilNotice = value;
                // Both names are raised because IsNotUntilNotice is derived from the same field.
                this.RaisePropertyChangedEvent("IsUntilNotice", "IsNotUntilNotice");
            }
            get
            {
                return this.isUntilNotice;
            }
        }

        /// <summary>
        /// An inverse view of isUntilNotice; setting it writes the negated value to the same field,
        /// so the two never disagree.
        /// </summary>
        public bool IsNotUntilNotice
        {
            set
            {
                this.isUntilNotice = !value;
                this.RaisePropertyChangedEvent("IsUntilNotice", "IsNotUntilNotice");
            }
            get
            {
                return !this.isUntilNotice;
            }
        }


        /// <summary>
        /// Null until ParseIntervalTypes finds a matching reason group.
        /// </summary>
        public List<TerminalIntervalType> IntervalTypes
        {
            get
            {
                return this.intervalTypes;
            }
        }

        public TerminalIntervalType SelectedIntervalType
        {
            get
            {
                return this.selectedIntervalType;
            }
            set
            {
                this.selectedIntervalType = value;
                this.RaisePropertyChangedEvent("SelectedIntervalType");
            }
        }

        /// <summary>
        /// The same collection for the view model's lifetime; its contents change on each completed
        /// Refresh.
        /// </summary>
        public ObservableCollection<SimplePlannedAbsenceContainer> PlannedAbsence
        {
            get
            {
                return plannedAbsence;
            }
        }
    }

    /// <summary>
    /// Pairs a ScheduleIntervalType with the date prompt it uses. Id, Name and ToString read
    /// through to the wrapped type, so that type must not be null when they are called.
    /// </summary>
    public class TerminalIntervalType
    {
        private ScheduleIntervalType type;

        /// <summary>
        /// The None default is always replaced by the constructor argument.
        /// </summary>
        private RegistrationDatePrompt datePrompt = RegistrationDatePrompt.None;

        public TerminalIntervalType(ScheduleIntervalType type, RegistrationDatePrompt datePrompt)
        {
            this.type = type;
            this.datePrompt = datePrompt;
        }

        /// <summary>
        /// Null when the wrapped type has no Id array; otherwise the first identifier, or null for
        /// an empty array.
        /// </summary>
        public Identifier Id
        {
            get
            {
                if (this.type.Id == null)
                {
                    return null;
                }
                else
                {
                    return type.Id.FirstOrDefault();
                }
            }
        }

        public string Name
        {
            get
            {
                return this.type.Name;
            }
        }

        public bool HasFromDate
        {
            get
            {
                // True for any prompt other than None, so From and Range both ask for a start
                // date.
                return datePrompt != RegistrationDatePrompt.None;
            }
        }

        public bool HasToDate
        {
            get
            {
                // Only Range also asks for an end date.
                return datePrompt == RegistrationDatePrompt.Range;
            }
        }

        public RegistrationDatePrompt DatePrompt
        {
            get
            {
                return datePrompt;
            }
        }

        /// <summary>
        /// Lets controls that display items through ToString show the type name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
