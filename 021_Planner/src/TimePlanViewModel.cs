/*
 * Holds one editable time plan for the planner UI: a list of employments, a set of hourly schedule
 * intervals and a name, plus an IsDirty flag for unsaved edits. It can start blank, from a saved
 * TimePlan (update mode, with employments taken from every employee) or from a TimePlanFavorite
 * (intervals only). Commands and AddEmployment change the collections, set IsDirty and raise
 * change events so the totals and the timeline refresh. ToTimePlan and GetHourlySchedule turn the
 * current state into data models. Adding intervals and removing employments call back into the
 * parent MainWindowViewModel, for interval types and for employee stats.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace Planner
{
    public class TimePlanViewModel : ViewModel
    {
        private int _id;
        /// <summary>
        /// Set only by the TimePlan constructor or the IsUpdate setter; it decides whether
        /// ToTimePlan sends the Id and whether NotificationIdString uses the Id.
        /// </summary>
        private bool _isUpdate;
        private string _name;

        private ObservableCollection<EmploymentViewModel> _employments;
        private ObservableCollection<HourlyScheduleIntervalViewModel> _intervals;

        private int _minNumberOfWorkers;
        private int _maxNumberOfWorkers;

        private MainWindowViewModel _mainWindowViewModel;

        private bool _isDirty;
        private bool _isFavorite;

        /// <summary>
        /// Employments removed through the command are kept here so a caller can act on them later;
        /// AddEmployment takes an employment back out of this list if it is added again.
        /// </summary>
        private List<EmploymentViewModel> _removedEmployments;

        public ICommand AddIntervalCommand { get; private set; }
        public ICommand RemoveIntervalCommand { get; private set; }
        public ICommand RemoveEmploymentCommand { get; private set; }

        public TimePlanViewModel(ViewModel parent) : base(parent)
        {
            _employments = new ObservableCollection<EmploymentViewModel>();
            _removedEmployments = new List<EmploymentViewModel>();
            Intervals = new ObservableCollection<HourlyScheduleIntervalViewModel>();
            PlaceholderInterval = new HourlyScheduleIntervalViewModel(this) { StartDate = PlaceholderStart };

            AddIntervalCommand = new DelegateCommand(OnAddIntervalCommand);
            RemoveIntervalCommand = new DelegateCommand<HourlyScheduleIntervalViewModel>(OnRemoveIntervalCommand);
            RemoveEmploymentCommand = new DelegateCommand<EmploymentViewModel>(OnRemoveEmploymentCommand);

            _mainWindowViewModel = parent as MainWindowViewModel;

        }

        public TimePlanViewModel(ViewModel parent, TimePlan timeplan) : base(parent)
        {
            _id = timeplan.Id.ToInternalInt().Value;
            _isUpdate = true;
            _removedEmployments = new List<EmploymentViewModel>();

            // Flattens the employments of every employee; each view model gets the id of the
            // employment's primary resource membership, and First throws if no membership is
            // primary.
            IEnumerable<Employment> empl = timeplan.Employees.SelectMany(o => o.Employments);
            Employments = new ObservableCollection<EmploymentViewModel>(
                empl.Select(o =>
                    new EmploymentViewModel(this, o, o.ResourceMemberships.First(r => r.IsPrimary).Id.ToInternalInt().Value)));
            Intervals = new ObservableCollection<HourlyScheduleIntervalViewModel>(
                timeplan.Intervals.Select(o => new HourlyScheduleIntervalViewModel(this, new HourlyScheduleInterval(o.Start, o.End, null, o.Type))));
            
            
            // The Name setter marks the plan dirty, so IsDirty is reset afterwards to load the
            // saved plan as unchanged.
            Name = timeplan.Name;
            CreatedBy = timeplan.CreatedBy.Name.Format();
            IsDirty = false;

            AddIntervalCommand = new DelegateCommand(OnAddIntervalCommand);
            RemoveIntervalCommand = new DelegateCommand<HourlyScheduleIntervalViewModel>(OnRemoveIntervalCommand);
            RemoveEmploymentCommand = new DelegateCommand<EmploymentViewModel>(OnRemoveEmploymentCommand);

            _mainWindowViewModel = parent as MainWindowViewModel;

        }

        public TimePlanViewModel(ViewModel parent, TimePlanFavorite timeplan) : base(parent)
        {
            _removedEmployments = new List<EmploymentViewModel>();
            // Only Id is set here and _isUpdate stays false, so ToTimePlan sends no Id and the
            // plan is saved as a new one. Name is assigned with no later reset, so a favorite with
            // a non-null name loads with IsDirty true.
            Id = timeplan.Id.ToInternalInt().Value;

            Employments = new ObservableCollection<EmploymentViewModel>();
            Intervals = new ObservableCollection<HourlyScheduleIntervalViewModel>(
                timeplan.Intervals.Select(o => new HourlyScheduleIntervalViewModel(this, new HourlyScheduleInterval(o.Start, o.End, null, o.Type))));

            Name = timeplan.Name;
            CreatedBy = timeplan.Owner.Name.Format();

            AddIntervalCommand = new DelegateCommand(OnAddIntervalCommand);
            RemoveIntervalCommand = new DelegateCommand<HourlyScheduleIntervalViewModel>(OnRemoveIntervalCommand);
            RemoveEmploymentCommand = new DelegateCommand<EmploymentViewModel>(OnRemoveEmploymentCommand);

            _mainWindowViewModel = parent as MainWindowViewModel;

            _isFavorite = true;
        }



        /// <summary>
        /// Duplicates are ignored through Contains. The IsDirty setter raises the employee-list and
        /// total properties, so the view refreshes without an extra event.
        /// </summary>
        public void AddEmployment(EmploymentViewModel emt)
        {
            if (!Employments.Contains(emt))
            {
                Employments.Add(emt);
                IsDirty = true;
               
                if (_removedEmployments.Contains(emt)) { _removedEmployments.Remove(emt); }
            }
        }

        /// <summary>
        /// After the removal, the main window reloads the stats for this employment id so its
        /// figures reflect the change.
        /// </summary>
        private void OnRemoveEmploymentCommand(EmploymentViewModel emt)
        {
            Employments.Remove(emt);
            _removedEmployments.Add(emt);
            IsDirty = true;
            RaisePropertyChangedEvent("EmployeesInTimePlan", "NrOfEmployeesInTimePlan");

            _mainWindowViewModel.ReLoadEmployeeStats(emt.EmploymentId);
        }

        /// <summary>
        /// With intervals present, the new one starts on the date and time at which the
        /// latest-ending interval ends and lasts four hours. For example, a latest interval ending
        /// at 14:00 gives 14:00–18:00. The type is the first FlextimeWithdrawal type from the main
        /// window, and First throws if there is none.
        /// </summary>
        private void OnAddIntervalCommand()
        {
            if (_intervals.Any())
            {
                HourlyScheduleIntervalViewModel tempInterval = _intervals.OrderByDescending(o => o.End).First();
                _intervals.Add(new HourlyScheduleIntervalViewModel(this) { StartDate = tempInterval.End.Date, StartTime = tempInterval.EndTime, EndTime = tempInterval.EndTime.Add(TimeSpan.FromHours(4)), Type = _mainWindowViewModel.ScheduleIntervalTypes.First(o => o.StandardType == ScheduleStandardIntervalType.FlextimeWithdrawal) });

            }
            else
            {
                // With no intervals, the placeholder start date and times are used instead.
                _intervals.Add(new HourlyScheduleIntervalViewModel(this)
                    {
                        StartDate = PlaceholderStart.Date,
                        StartTime = PlaceholderStart.TimeOfDay,
                        EndTime = PlaceholderEnd.TimeOfDay,
                        Type = _mainWindowViewModel.ScheduleIntervalTypes.First(o => o.StandardType == ScheduleStandardIntervalType.FlextimeWithdrawal)
                    });
            }

           
            IsDirty = true;
            // Start and End are derived from the intervals, so they are raised together with
            // Intervals.
            RaisePropertyChangedEvent("Intervals","Start","End");
        }

        /// <summary>
        /// Built through the blank constructor, so the copy has IsUpdate false and Id zero and is
        /// saved as a new plan. Intervals are cloned one by one, but the employment view models are
        /// the same instances placed in a new collection.
        /// </summary>
        public TimePlanViewModel Clone()
        {

            return new TimePlanViewModel(ParentModel)
                {
                    PlaceholderStart = this.PlaceholderStart,
                    PlaceholderEnd = this.PlaceholderEnd,
                    IsDirty = true,
                    Name = this.Name,
                    Intervals = new ObservableCollection<HourlyScheduleIntervalViewModel>(this.Intervals.Select(o => o.Clone())),
                    Employments = new ObservableCollection<EmploymentViewModel>(this.Employments)
                };
        }

        /// <summary>
        /// The event is raised only when every interval has Start before End (an empty list
        /// passes), so the timeline is not redrawn while an interval is inverted.
        /// </summary>
        public void TriggerTimelineReLoad()
        {
            if (_intervals != null)
            {
                if (_intervals.All(o => o.Start < o.End))
                {
                    RaisePropertyChangedEvent("Intervals", "Start", "End");
                }
            }
        }
        public void OnRemoveIntervalCommand(HourlyScheduleIntervalViewModel interval)
        {
            _intervals.Remove(interval);
            IsDirty = true;
            RaisePropertyChangedEvent("Intervals", "Start", "End");
        }

        /// <summary>
        /// The Specified flags mark the value-type fields as present for serialization. Employees
        /// are sent by employee id alone, one entry per employment, and interval types by id alone.
        /// </summary>
        public TimePlan ToTimePlan()
        {
            TimePlan plan = new TimePlan();
            
            if(IsUpdate)
            {
                plan.Id = Id.ToIdentifierArray();
            }
            
            plan.Name = Name;
            plan.Start = Start;
            plan.StartSpecified = true;
            plan.End = End;
            plan.EndSpecified = true;
            plan.Employees = Employments.Select(o => new Employee { Id = o.Employee.Id.ToIdentifierArray() }).ToArray();
            plan.Intervals = Intervals.Select(o => new TimePlanInterval { Start = o.Start, StartSpecified = true, End = o.End, EndSpecified = true, Type = new ScheduleIntervalType { Id = o.Type.Id.ToIdentifierArray() } }).ToArray();
            return plan;
        }

        /// <summary>
        /// The view period runs from the earliest start to the latest end; Min throws on an empty
        /// list. The Select is lazy, so ToHourlyScheduleInterval runs once each for Min, Max and
        /// ToArray.
        /// </summary>
        public HourlySchedule GetHourlySchedule()
        {
            var hourlyScheduleIntervals = Intervals.Select(o => o.ToHourlyScheduleInterval());
            return new HourlySchedule(new ViewPeriod(hourlyScheduleIntervals.Min(o => o.Start),
                                                     hourlyScheduleIntervals.Max(o => o.End)),
                                                     hourlyScheduleIntervals.ToArray());

        }
        public bool IsUpdate
        {
            get { return _isUpdate; }
            set
            {
                _isUpdate = value;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("Name");
                }
            }
        }
        public DateTime PlaceholderStart { get; set; }
        public DateTime PlaceholderEnd { get; set; }

        /// <summary>
        /// With no intervals, Start and End fall back to the placeholder values.
        /// </summary>
        public DateTime Start { get { return _intervals.Any() ? _intervals.Min(o => o.Start) : PlaceholderStart; } }
        public DateTime End { get { return _intervals.Any() ? _intervals.Max(o => o.End) : PlaceholderEnd; } }
        public int MinNumberOfWorkers
        {
            get { return _minNumberOfWorkers; }
            set
            {
                _minNumberOfWorkers = value;
            }
        }
        public int MaxNumberOfWorkers
        {
            get { return _maxNumberOfWorkers; }
            set
            {
                _maxNumberOfWorkers = value;
            }
        }

        public ObservableCollection<HourlyScheduleIntervalViewModel> Intervals
        {
            get { return _intervals; }
            set
            {
                _intervals = value;
                RaisePropertyChangedEvent("Intervals", "TotalPlannedAttendance", "TotalPlannedBreaks", "TotalWorkHours");
            }
        }
        public ObservableCollection<EmploymentViewModel> Employments
        {
            get { return _employments; }
            set
            {
                _employments = value;
                RaisePropertyChangedEvent("Employments", "TotalPlannedAttendance", "TotalPlannedBreaks", "TotalWorkHours");
            }
        }

        public List<EmploymentViewModel> RemovedEmployments
        {
            get { return _removedEmployments; }
        }

        public HourlyScheduleIntervalViewModel PlaceholderInterval { get; set; }
        public string CreatedBy { get; set; }

        /// <summary>
        /// A new plan has no id yet, so a key is built from its content. For example, name "A" with
        /// 2 employments and 3 intervals gives "A", then the start and end ticks, then "23". A
        /// saved plan uses its id.
        /// </summary>
        public string NotificationIdString
        {
            get
            {
                if (!IsUpdate)
                {
                    return Name + Start.Ticks + End.Ticks + Employments.Count() + Intervals.Count();
                }
                else return _id.ToString();
            }

        }

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                
            }
        }

        /// <summary>
        /// Dirty changes also raise the derived totals and employee list, so every edit that sets
        /// this flag refreshes them.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                RaisePropertyChangedEvent("IsDirty", "EmployeesInTimePlan", "NrOfEmployeesInTimePlan", "TotalPlannedAttendance", "TotalPlannedBreaks", "TotalWorkHours");
            }
        }
        public bool IsSelected { get; set; }

        public string EmployeesInTimePlan
        {
            // Lists the employees one per line.
            get { return string.Join(Environment.NewLine, _employments.Select(o=>o.Employee.ToString())); }
        }
        public int NrOfEmployeesInTimePlan
        {
            get { return _employments.Count(); }
        }
        public string Period { get { return Start.ToString() + " > " + End.ToString(); } }

        /// <summary>
        /// Sums the minutes of FlextimeWithdrawal intervals and formats them as whole hours, a
        /// colon and unpadded minutes. For example, 90 + 35 minutes gives 125, shown as "2:5".
        /// </summary>
        public string TotalPlannedAttendance
        {
            get
            {
                var time = TimeSpan.FromMinutes(_intervals.Where(o=>o.Type.StandardType==ScheduleStandardIntervalType.FlextimeWithdrawal).Sum(o => o.Lenght.TotalMinutes));
                return (int)time.TotalHours+":"+time.Minutes;
            }
        }
        /// <summary>
        /// Same calculation and format as attendance, but over Break intervals.
        /// </summary>
        public string TotalPlannedBreaks
        {
            get
            {
                var time = TimeSpan.FromMinutes(_intervals.Where(o => o.Type.StandardType == ScheduleStandardIntervalType.Break).Sum(o => o.Lenght.TotalMinutes));
                return (int)time.TotalHours + ":" + time.Minutes;
            }
        }

        /// <summary>
        /// Attendance minutes multiplied by the number of employments. For example, 450 minutes
        /// with 3 employments gives 1350 minutes, shown as "22:30".
        /// </summary>
        public string TotalWorkHours
        {
            get
            {
                var time = TimeSpan.FromMinutes(_intervals.Where(o => o.Type.StandardType == ScheduleStandardIntervalType.FlextimeWithdrawal).Sum(o => o.Lenght.TotalMinutes) * _employments.Count);
                return (int)time.TotalHours + ":" + time.Minutes;
            }
        }
    }
}
