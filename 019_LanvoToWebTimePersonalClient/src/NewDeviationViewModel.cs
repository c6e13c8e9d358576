/*
 * Builds and submits a new time deviation for one employee, as a clock-in, a clock-out, a part-day
 * registration pair or a full-day absence. The constructor resolves the employee, employment and
 * resource ids and loads the reason and interval-type lists. It then sets default 08:00–17:00
 * times on today and picks an initial type from the parent's Show* flags. The bound Start/End date
 * and time properties all edit the two fields start and end, and OnCanSubmit gates the command on
 * them. OnSubmit sends the work for the current Type through DoAsyncWork, and each path ends in
 * OnSubmitComplete, which raises ResultChange on ViewState.
 */
using System;
using System.Linq;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class NewDeviationViewModel : ViewModel
    {
        /// <summary>
        /// Ids sent to the services; each is the first id whose Source is null or empty.
        /// </summary>
        private Identifier employeeId;
        private Identifier employmentId;
        private Identifier employmentResourceId;

        private DateTime start;
        private DateTime end;
        /// <summary>
        /// When true, a full-day absence has an open end of DateTime.MaxValue instead of the day
        /// after EndDate.
        /// </summary>
        private bool isUntilNotice;
        private bool showDeviationEntry;
        private bool showDeviationExit;
        private bool showDeviationFullDayAbsence;

        private DeviationType type;
        private RegistrationReasonSelectorModelItem registrationReason;
        private ScheduleIntervalTypeSelectorModelItem scheduleIntervalType;

        private ScheduleIntervalTypeSelectorModel scheduleIntervalTypes;
        private RegistrationReasonSelectorModel registrationReasons;

        public ICommand SubmitDeviationCommand { get; private set; }

        public NewDeviationViewModel(PersonalClientViewModel parent, bool inheritWorker, Employee employee)
            : base(parent, inheritWorker)
        {
            employeeId = employee.Id.FirstOrDefault(i => string.IsNullOrEmpty(i.Source));
            // Only the first employment is considered, and employmentId is null when the employee
            // has none.
            employmentId = employee.Employments != null && employee.Employments.Any() ? employee.Employments.First().Id.FirstOrDefault(i => string.IsNullOrEmpty(i.Source)) : null;
            // Each employment is mapped to the id of its first resource membership only, which can
            // be null even when a later membership has an id. The first non-null result across
            // employments wins, else null.
            employmentResourceId = employee.Employments.EmptyIfNull()
                .Select(e => e.ResourceMemberships.EmptyIfNull()
                    .Select(r => r.Id.EmptyIfNull().FirstOrDefault(id => string.IsNullOrEmpty(id.Source)))
                    .FirstOrDefault())
                .FirstOrDefault(id => id != null);

            scheduleIntervalTypes = new ScheduleIntervalTypeSelectorModel(this);
            scheduleIntervalTypes.UseWorkerFrom(parent);

            registrationReasons = new RegistrationReasonSelectorModel(this, RegistrationSourceType.Terminal);
            registrationReasons.UseWorkerFrom(parent);
            registrationReasons.Refresh();

            // Both defaults fall on today, for example 08:00 and 17:00, so a part-day deviation
            // starts out valid (end > start).
            start = DateTime.Today.AddHours(8);
            end = start.Date.AddHours(17);

            showDeviationEntry = parent.ShowDeviationEntry;
            showDeviationExit = parent.ShowDeviationExit;
            showDeviationFullDayAbsence = parent.ShowDeviationFullDayAbsence;

            // Runs only here, so later changes to the Show* properties don't change the selected
            // type.
            SetSelectedType();
    

            SubmitDeviationCommand = new DelegateCommand(OnSubmit, OnCanSubmit);
        }

        /// <summary>
        /// Priority is Entry, then Exit, then FullDay; if no flag is set, type keeps its default
        /// enum value. PartDay is never chosen here and can only come from the Type setter.
        /// </summary>
        private void SetSelectedType()
        {
            if (showDeviationEntry)
            {
                type = DeviationType.Entry;
            }
            else if (showDeviationExit)
            {
                type = DeviationType.Exit;
            }
            else if (showDeviationFullDayAbsence)
            {
                type = DeviationType.FullDay;
            }       
        }

        public string Title { get { return SR.GetString("Text-NewDeviation"); } }

        private void OnSubmit()
        {            
            switch (type)
            {
                case DeviationType.Entry:
                    OnSubmitRegistration(start, RegistrationType.Entry);
                    break;
                case DeviationType.Exit:
                    // An exit uses the start date with the end time of day. For example, start
                    // 08:00 on a given day and end time 17:30 give an exit at 17:30 on that same
                    // day, whatever EndDate holds.
                    OnSubmitRegistration(start.Date + end.TimeOfDay, RegistrationType.Exit);
                    break;
                case DeviationType.PartDay:
                    OnSubmitPartDay(start, end);
                    break;
                case DeviationType.FullDay:
                    // The end is exclusive midnight after EndDate. For example, start and end
                    // dates on the same day give that day 00:00 to the next day 00:00.
                    OnSubmitAbsence(start.Date, isUntilNotice ? DateTime.MaxValue : end.Date.AddDays(1));
                    break;
            }               
        }

        /// <summary>
        /// Sends one registration stamped to the minute. The reason list is filtered by Terminal
        /// source, but the registration itself is marked Manual.
        /// </summary>
        private void OnSubmitRegistration(DateTime time, RegistrationType type)
        {
            var registration = new Registration
            {
                Employee = new Employee { Id = new[] { employeeId } },
                Reason = registrationReason != null ? registrationReason.GetRegistrationReason() : null,
                Source = new RegistrationSource { Type = RegistrationSourceType.Manual },
                Time = time.RoundToMinute(),
                TimeSpecified = true,               
                Type = type,
                TypeSpecified = true,
            };

            DoAsyncWork(
                () =>
                {
                    BocifModel.Current.GetRegistrationService().CreateRegistration(OrganizationIdentifier.Default, null, registration, ViewPeriod.Now);                    
                },
                OnSubmitComplete);
        }

        /// <summary>
        /// Sends the two times as a pair of registrations on an employee update; only the first
        /// carries the selected reason.
        /// </summary>
        private void OnSubmitPartDay(DateTime from, DateTime to)
        {
            var emp = new Employee
            {
                Id = new[] { employeeId },
                Registrations = new[]
                {
                    new Registration
                    {
                        Reason = registrationReason != null ? registrationReason.GetRegistrationReason() : null,
                        Source = new RegistrationSource { Type = RegistrationSourceType.Manual },
                        Time = from.RoundToMinute(),
                        TimeSpecified = true
                    }, 
                    new Registration
                    {
                        Source = new RegistrationSource { Type = RegistrationSourceType.Manual },
                        Time = to.RoundToMinute(),
                        TimeSpecified = true
                    }
                }
            };

            DoAsyncWork(
                () =>
                {
                    BocifModel.Current.GetEmployeeService().UpdateEmployee(OrganizationIdentifier.Default, emp, ViewPeriod.Now);
                },
                OnSubmitComplete);
        }

        private void OnSubmitAbsence(DateTime from, DateTime to)
        {
            // Both ends pass through RoundToMinute, which leaves a MaxValue end from "until
            // notice" unchanged.
            var viewPeriod = new ViewPeriod(from.RoundToMinute(), to.RoundToMinute());
            
            // Loads the resource membership with the related data named in the '|'-separated
            // paths. The result is passed to OnRetrieveSchedule, which builds and sends the
            // absence.
            DoAsyncWork(
                () => BocifModel.Current.ResourceMemberships.Get(employmentResourceId.ToString(), viewPeriod, "employment/plannedschedule/plannedscheduledetails|workday/workdayinterval/accounttransaction/account|workday/scheduleinterval"),
                OnRetrieveSchedule);
        }

        /// <summary>
        /// Collapses all Home schedule intervals on workdays that have workday intervals into one
        /// absence interval from the earliest start to the latest end. For example, Home 08–17 on
        /// two consecutive days gives one interval from 08:00 on the first day to 17:00 on the
        /// second.
        /// </summary>
        private void OnRetrieveSchedule(ResourceMembership resource)
        {            
            // Local start and end hide the fields. If no Home interval is found, they stay
            // MaxValue and MinValue, and RoundToMinute passes both through unchanged.
            var start = DateTime.MaxValue;
            var end = DateTime.MinValue;

            var scheduleIntervals = resource.Workdays.Where(a => a.WorkdayIntervals != null && a.WorkdayIntervals.Count() > 0)
                .SelectMany(
                    e => e.Schedule.EmptyIfNull().Where(s => s.StandardType == ScheduleStandardIntervalType.Home)).ToList();

            foreach (var scheduleInterval in scheduleIntervals)
            {
                if (scheduleInterval.Start < start)
                {
                    start = scheduleInterval.Start;
                }
                if (scheduleInterval.End > end)
                {
                    end = scheduleInterval.End;
                }
            }

            var employment = new Employment
            {
                Id = new[] { employmentId },
                PlannedSchedule = new EmploymentPlannedSchedule
                                      {
                                          Absence = new ScheduleCollection
                                                 {
                                                     Item = new HourlySchedule
                                                                {
                                                                    Intervals = new[]
                                                                                    {
                                                                                        new HourlyScheduleInterval
                                                                                            {
                                                                                                Start = start.RoundToMinute(),
                                                                                                End = end.RoundToMinute(),
                                                                                                Item = scheduleIntervalType.GetIntervalType()
                                                                                            }
                                                                                    }
                                                                }
                                                 }
                                      }                
            };
            
            DoAsyncWork(
                () => BocifModel.Current.GetEmploymentService().UpdateEmployment(OrganizationIdentifier.Default, employment, ViewPeriod.Now),
               OnSubmitComplete);            
        }

        private void OnSubmitComplete()
        {
            ViewService.GetService<INotificationService>().DisplayNotification(SR.GetString("Text-DeviationSaved"));
            // Subscribers to ResultChange on ViewState are notified; OverviewViewModel registers
            // for this change type.
            ViewState.RaiseOnChanged(this, new ResultChange());
        }

        /// <summary>
        /// Entry and Exit need only a reason. FullDay needs an interval type and EndDate not before
        /// StartDate, unless until notice is set. PartDay needs a reason and an end strictly after
        /// the start.
        /// </summary>
        private bool OnCanSubmit()
        {
            switch (type)
            {
                case DeviationType.Entry:
                case DeviationType.Exit:
                    return registrationReason != null;
                case DeviationType.FullDay:
                    return scheduleIntervalType != null && (start.Date <= end.Date || isUntilNotice);
                case DeviationType.PartDay:
                    return registrationReason != null && end > start;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// These setters don't raise change notifications.
        /// </summary>
        public bool ShowDeviationEntry 
        {
            get 
            { 
                return showDeviationEntry; 
            }
            set 
            {
                showDeviationEntry = value;
            }
        }

        public bool ShowDeviationExit
        {
            get
            {
                return showDeviationExit;
            }
            set
            {
                showDeviationExit = value;
            }
        }

        public bool ShowDeviationFullDayAbsence
        {
            get
            {
                return showDeviationFullDayAbsence;
            }
            set
            {
                showDeviationFullDayAbsence = value;
            }
        }

        public bool IsUntilNotice
        {
            get
            {
                return isUntilNotice;
            }
            set
            {
                isUntilNotice = value;
                RaisePropertyChangedEvent("IsUntilNotice");                                            
            }
        }

        public DateTime StartDate
        {
            get 
            {
                return start.Date;
            }
            set
            {
                // Replaces only the date and keeps the time of day; both StartDate and StartTime
                // are raised because they read the same field.
                start = value.Date + start.TimeOfDay;
                RaisePropertyChangedEvent("StartDate", "StartTime");
            }
        }

        public DateTime EndDate
        {
            get
            {
                return end.Date;
            }
            set
            {
                // Keeps the time of day. EndDate is used only by the FullDay path, and the Exit
                // path takes just EndTime.
                end = value.Date + end.TimeOfDay;
                RaisePropertyChangedEvent("EndDate", "EndTime");      
            }
        }

        public TimeSpan StartTime
        {
            get
            {
                return start.TimeOfDay;
            }
            set
            {
                // Replaces only the time of day and keeps the date.
                start = start.Date + value;
                RaisePropertyChangedEvent("StartDate", "StartTime");
            }
        }

        public TimeSpan EndTime
        {
            get
            {                
                return end.TimeOfDay;
            }
            set
            {
                end = end.Date + value;
                RaisePropertyChangedEvent("EndDate", "EndTime");
            }
        }

        public DeviationType Type
        {
            get
            {
                return type;
            }
            set
            {
                // Changing the type switches which OnSubmit path and which OnCanSubmit rule apply.
                type = value;
                RaisePropertyChangedEvent("Type");
            }
        }

        public RegistrationReasonSelectorModel RegistrationReasons
        {
            get
            {
                return registrationReasons;
            }
        }

        public RegistrationReasonSelectorModelItem RegistrationReason
        {
            get
            {
                return registrationReason;
            }
            set
            {
                // A null value is ignored, so the previous selection stays, but the change is
                // still raised so bindings re-read the kept value.
                if (value != null)
                {                    
                    registrationReason = value;
                }
                
                RaisePropertyChangedEvent("RegistrationReason");
            }
        }

        public ScheduleIntervalTypeSelectorModel ScheduleIntervalTypes
        {
            get
            {
                return scheduleIntervalTypes;
            }
        }

        public ScheduleIntervalTypeSelectorModelItem ScheduleIntervalType
        {
            get
            {                
                return scheduleIntervalType;
            }
            set
            {
                // As with RegistrationReason, null keeps the current selection.
                if (value != null)
                    scheduleIntervalType = value;
                
                RaisePropertyChangedEvent("ScheduleIntervalType");
            }
        }
    }

    public static class DateTimeExtensions
    {
        /// <summary>
        /// Truncates rather than rounds: seconds and smaller units are dropped, so 08:14:59 becomes
        /// 08:14:00. The result is built with the plain constructor, so its Kind is Unspecified.
        /// </summary>
        public static DateTime RoundToMinute(this DateTime time)
        {
            // The sentinels are returned as is, so later comparisons against DateTime.MaxValue or
            // MinValue still match exactly.
            if (time == DateTime.MaxValue)
            {
                return time;
            }
            if (time == DateTime.MinValue)
            {
                return time;
            }

            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
        }     
    }    
}
