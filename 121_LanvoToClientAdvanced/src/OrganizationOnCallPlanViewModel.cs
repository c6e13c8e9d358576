/*
 * Builds the on-call staffing chart for an organizational unit over the current salary period. A
 * resource change stores the memberships and calls Reload. Reload sweeps the on-call schedule
 * intervals of all members into back-to-back spans of constant head count, rescales their drawing
 * heights and rebuilds the day models. A salary period change stores the period bounds and
 * rebuilds only the day models. Each day model then pulls its spans through GetIntervalsForDate,
 * so allIntervals is the state shared between this class and the days.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using M3.Presentation.ViewModel;
using PRITANEX.Localization;

using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels.Project;

using LanvoTo.WebTime.ViewModels;


namespace LanvoTo.Client.Advanced
{
    public class OrganizationOnCallPlanViewModel : ViewModel
    {
        #region Constructors

        /// <summary>
        /// Sets the selection step to 30 minutes by default. The two view state registrations drive
        /// all loading; until a resource change arrives, allIntervals stays null and
        /// GetIntervalsForDate returns an empty list.
        /// </summary>
        public OrganizationOnCallPlanViewModel(ViewModel parent)
            : base(parent)
        {
            SelectionResolution = TimeSpan.FromMinutes(30);
            SetResolutionCommand = new DelegateCommand<string>(OnSetResolution);
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<OrganizationalunitResourcesChanged>(OnOrganizationalunitResourcesChanged);
        }

        #endregion

        #region Commands

        public ICommand RefreshCommand { get; private set; }
        public ICommand ToggleExtendedPeriodCommand { get; private set; }

        public ICommand SelectIntervalCommand { get; private set; }

        public ICommand SelectionStartedCommand { get; private set; }
        public ICommand SelectionChangedCommand { get; private set; }
        public ICommand SelectionFinishedCommand { get; private set; }
        public ICommand SelectionCanceledCommand { get; private set; }
        public ICommand SelectAllDayComand { get; private set; }
        public ICommand SetResolutionCommand { get; private set; }

        public DateTime SelectionStart { get; set; }
        public DateTime SelectionEnd { get; set; }

        #endregion

        /// <summary>
        /// Pairs one on-call schedule interval with the id of the employee it belongs to, as input
        /// to the sweep in Reload.
        /// </summary>
        class DiagramResourceUnit
        {
            public ScheduleInterval Interval { get; set; }
            public int EmployeeId { get; set; }
        }
    
        #region Methods

        /// <summary>
        /// Recomputes allIntervals from currentResources, which must already be set. It does
        /// nothing unless the parent, which must be an OrganizationViewModel, reports the on-call
        /// plan view as selected.
        /// </summary>
        public void Reload()
        {
            if (!((OrganizationViewModel)ParentModel).IsOnCallPlanViewSelected)
            {
                return;
            }

            List<OrganizationOnCallPlanInterval> initialIntervals = new List<OrganizationOnCallPlanInterval>();
            
            // Keeps only the intervals of standard type OnCall, taken from every workday of every
            // member. Workdays without a schedule contribute nothing.
            IEnumerable<DiagramResourceUnit> units = from resource in currentResources
                                                     from interval in from i in resource.Workdays.SelectMany(wd => wd.Schedule.EmptyIfNull())
                                                                      where i.StandardType == ScheduleStandardIntervalType.OnCall
                                                                      select i
                                                     select new DiagramResourceUnit
                                                                {
                                                                    Interval = interval,
                                                                    EmployeeId = resource.Employment.Employee.Id.ToInternalInt().Value
                                                                };


            // Turns each interval into two events for its employee: +1 at its start and -1 at its
            // end.
            IEnumerable<Tuple<int, DateTime, int>> incidents = from unit in units
                                                               from i in new Tuple<int, DateTime, int>[]
                                                                       {
                                                                           new Tuple<int, DateTime, int>(unit.EmployeeId, unit.Interval.Start, 1),
                                                                           new Tuple<int, DateTime, int>(unit.EmployeeId, unit.Interval.End, -1)
                                                                       }
                                                               select i;

            // Groups events by instant so that starts and ends at the same moment form one step,
            // sorted by time. Item1 holds the employee ids involved, Item2 the instant and Item3
            // the net change in head count. Example: employee 1 on call 08:00-16:00 and employee 2
            // on call 12:00-20:00 give 08:00 [1] +1, 12:00 [2] +1, 16:00 [1] -1 and 20:00 [2] -1.
            List<Tuple<IEnumerable<int>, DateTime, int>> groupedEmpIncidents = (from incident in incidents
                                                                                group incident by incident.Item2 into incidentGroups
                                                                                let accDelta = incidentGroups.Sum(i => i.Item3)
                                                                                let empIds = from o in incidentGroups select o.Item1
                                                                                orderby incidentGroups.Key
                                                                                select new Tuple<IEnumerable<int>, DateTime, int>(empIds, incidentGroups.Key, accDelta)).ToList();


            // With fewer than two instants no span can be formed, so allIntervals ends up empty.
            if (groupedEmpIncidents.Count > 1)
            {
                List<Employee> employees = new List<Employee>();

                int currentIndex = 1;
                int totalChanges = 0;
                int currentTotal;
                // Each pass applies the step at currentIndex - 1 and, if anyone is on call, emits
                // the span up to the next instant. The last instant only closes the final span and
                // is never applied. In the example the spans are 08-12 with employee 1, 12-16 with
                // both, and 16-20 with employee 2.
                while (currentIndex < groupedEmpIncidents.Count)
                {
                    // Running head count after this step, for example 1, 2 and 1 for the three
                    // spans of the example.
                    currentTotal = totalChanges += groupedEmpIncidents[currentIndex - 1].Item3;

                    if (currentTotal > 0)
                    {
                        if (groupedEmpIncidents[currentIndex - 1].Item3 <= 0)
                        {
                            // Add employees from collection list not in employees
                            if (groupedEmpIncidents[currentIndex - 1].Item3 < groupedEmpIncidents[currentIndex - 1].Item1.Count())
                            {
                                // Toggles membership per id: an id already in the list is an end
                                // and is removed, and any other id is a start and is collected
                                // here. An id listed twice at one instant, such as a shift ending
                                // exactly where the next begins, is removed and then added back,
                                // so that employee stays on call.
                                List<Int32> newEmpIds = new List<int>();
                                
                                foreach (int empId in groupedEmpIncidents[currentIndex - 1].Item1)
                                {
                                    if (employees.Any(o => o.Id.ToInternalInt().Value == empId))
                                        employees.Remove(employees.First(o => o.Id.ToInternalInt().Value == empId));
                                    else
                                    {
                                        newEmpIds.Add(empId);
                                    }
                                }
                            
                                // Resolves the collected ids to Employee objects through
                                // currentResources, skipping employees already in the list.
                                foreach (ResourceMembership member in currentResources)
                                {
                                    if (newEmpIds.Contains(member.Employment.Employee.Id.ToInternalInt().Value) && !employees.Contains(member.Employment.Employee))
                                    {
                                        employees.Add(member.Employment.Employee);
                                    }
                                }
                            }
                            else
                            {
                                foreach (int incidentEmpId in groupedEmpIncidents[currentIndex - 1].Item1)
                                {
                                    if (employees.Any(o => o.Id.ToInternalInt().Value == incidentEmpId))
                                        employees.Remove(employees.First(o => o.Id.ToInternalInt().Value == incidentEmpId));
                                }
                            }
                        }
                        else
                        {
                            // A positive step whose net change is smaller than its id count also
                            // contains ends, so it takes the same toggle path.
                            if (groupedEmpIncidents[currentIndex - 1].Item3 < groupedEmpIncidents[currentIndex - 1].Item1.Count())
                            {
                                List<Int32> newEmpIds = new List<int>();
                                
                                foreach (Int32 id in groupedEmpIncidents[currentIndex - 1].Item1)
                                {
                                    if (employees.Any(o => o.Id.ToInternalInt().Value == id))
                                        employees.Remove(employees.First(o => o.Id.ToInternalInt().Value == id));
                                    else
                                    {
                                        newEmpIds.Add(id);
                                    }
                                }
                                
                                foreach (ResourceMembership member in currentResources)
                                {
                                    if (newEmpIds.Contains(member.Employment.Employee.Id.ToInternalInt().Value) && !employees.Contains(member.Employment.Employee))
                                    {
                                        employees.Add(member.Employment.Employee);
                                    }
                                }
                            }
                            else
                            {
                                //Add employees when items accDelta is equal to items count
                                foreach (ResourceMembership member in currentResources)
                                {
                                    // A net change equal to the id count means every id in the
                                    // step is a start, so each matching employee is added.
                                    if (groupedEmpIncidents[currentIndex - 1].Item1.Contains(member.Employment.Employee.Id.ToInternalInt().Value) && !employees.Contains(member.Employment.Employee))
                                    {
                                        employees.Add(member.Employment.Employee);
                                    }
                                }
                            }
                        }

                        // Employees is copied because later steps keep changing the shared list,
                        // and the copy keeps spans already emitted unchanged. IntervalHeight
                        // starts as the head count and is rescaled after the sweep.
                        initialIntervals.Add(
                                        new OrganizationOnCallPlanInterval(this)
                                        {
                                            Start = groupedEmpIncidents[currentIndex - 1].Item2,
                                            End = groupedEmpIncidents[currentIndex].Item2,
                                            Population = currentTotal,
                                            IntervalHeight = currentTotal,
                                            Employees = new List<Employee>(employees)
                                        });
                    }
                    else
                    {
                        // When nobody is left on call no span is emitted, but the ids of this step
                        // still leave the list so the next span starts from an empty set.
                        foreach (int incidentEmpId in groupedEmpIncidents[currentIndex - 1].Item1)
                        {
                            if (employees.Any(o => o.Id.ToInternalInt().Value == incidentEmpId))
                                employees.Remove(employees.First(o => o.Id.ToInternalInt().Value == incidentEmpId));
                        }
                    }
                    currentIndex++;
                }
            }

            // The order matters: heights are scaled against the new spans before the day models
            // are rebuilt and read them.
            allIntervals = initialIntervals;
            AdjustIntervalHeight();
            OnRefreshDays();
            
        }

        /// <summary>
        /// Stores the published memberships before calling Reload, which reads them.
        /// </summary>
        void OnOrganizationalunitResourcesChanged(object sender, ViewStateChangedEventArgs<OrganizationalunitResourcesChanged> viewStateChangedEventArgs)
        {
            currentResources = viewStateChangedEventArgs.NewValue.Resources;
            
            Reload();
        }

        /// <summary>
        /// Scales drawing heights to the largest population in allIntervals. When that maximum is 0
        /// or below, the heights stay at the raw head counts.
        /// </summary>
        private void AdjustIntervalHeight()
        {
            if (HighestViewPeriodPopulation <= 0)
                return;

            // Above 90, the maximum maps to MAXINTERVALHEIGHT. A maximum of 200 gives modifier 2,
            // so a population of 45 gets a height of ceil(22.5) = 23.
            if (HighestViewPeriodPopulation > 90)
            {
                double modifier = HighestViewPeriodPopulation / (double)MAXINTERVALHEIGHT;

                foreach (OrganizationOnCallPlanInterval interval in allIntervals)
                {
                    interval.IntervalHeight = (int)Math.Ceiling(interval.Population / modifier);
                }
            }
            else
            {
                // Otherwise the maximum maps to 50. A maximum of 10 gives modifier 5, so a
                // population of 3 gets a height of 15.
                double modifier = 50 / (double)HighestViewPeriodPopulation;

                foreach (OrganizationOnCallPlanInterval interval in allIntervals)
                {
                    interval.IntervalHeight = (int)Math.Ceiling(interval.Population * modifier);
                }
            }
        }

        /// <summary>
        /// Requires allIntervals to be set, as it is after Reload.
        /// </summary>
        public int HighestViewPeriodPopulation
        {
            get
            {
                if (allIntervals.Count > 0)
                {
                    return allIntervals.Max(o => o.Population);
                }
                return 0;
            }
        }

        public int TopStatsIndicator
        {
            get
            {
                // Rounds the maximum up to a multiple of 10 for the chart's top mark: 23 gives 30,
                // 30 stays 30 and 0 stays 0.
                return (int)(Math.Ceiling(HighestViewPeriodPopulation / 10d) * 10);
            }
        }
        
        /// <summary>
        /// Returns the spans that overlap the half-open range [start, end), ordered by start, so a
        /// span from 22:00 to 02:00 belongs to both days. Spans ending at DateTime.MaxValue are
        /// left out. The query is lazy and runs against allIntervals only when it is enumerated.
        /// </summary>
        public IEnumerable<OrganizationOnCallPlanInterval> GetIntervalsForDate(DateTime start, DateTime end)
        {
            if (allIntervals == null)
                return new List<OrganizationOnCallPlanInterval>();

            var result = from i in allIntervals
                         where i.Start < end && i.End > start && i.End != DateTime.MaxValue
                         orderby i.Start
                         select i;

            return result;
        }

        /// <summary>
        /// Reads as DateTime.MinValue until a salary period change has been received, and
        /// ViewPeriodEnd behaves the same way.
        /// </summary>
        public DateTime ViewPeriodStart
        {
            get
            {
                if (!periodStart.HasValue)
                    return DateTime.MinValue;

                return periodStart.Value;

            }
        }

        public DateTime ViewPeriodEnd
        {
            get
            {
                if (!periodEnd.HasValue)
                    return DateTime.MinValue;

                return periodEnd.Value;
            }
        }

        /// <summary>
        /// The setter notifies on every write, even when the value is unchanged.
        /// </summary>
        public TimeSpan SelectionResolution
        {
            get
            {
                return selectionResolution;
            }
            set
            {
                selectionResolution = value;
                RaisePropertyChangedEvent("SelectionResolution");
            }
        }

        #endregion

        #region Properties

        public ObservableCollection<OrganizationOnCallPlanDayModel> Days
        {
            get
            {
                return days;
            }
            set
            {
                days = value;
                RaisePropertyChangedEvent("Days");
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Stores the new period bounds and rebuilds the day models. Spans are not recomputed,
        /// because Reload does not use the period.
        /// </summary>
        void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
            periodStart = args.NewValue.Start;
            periodEnd = args.NewValue.End;

            OnRefreshDays();
        }

        /// <summary>
        /// Creates one day model per day, starting at ViewPeriodStart. The do-while always yields
        /// at least one day. From Monday 00:00 to Wednesday 00:00 it makes Monday and Tuesday, and
        /// to Wednesday 12:00 it also makes Wednesday. With no period set it makes a single day at
        /// DateTime.MinValue.
        /// </summary>
        private void OnRefreshDays()
        {
            ObservableCollection<OrganizationOnCallPlanDayModel> days = new ObservableCollection<OrganizationOnCallPlanDayModel>();

            // Add all days in view period to collection
            var viewTime = ViewPeriodStart;
            do
            {
                days.Add(new OrganizationOnCallPlanDayModel(this, viewTime));
                var nextDay = viewTime.AddDays(1);
                viewTime = nextDay;
            } while (viewTime < ViewPeriodEnd);

            // Set collection
            this.days = days;

            Days = days;

            // Notifies the period bounds together with Days, so bindings to them refresh at the
            // same time.
            RaisePropertyChangedEvent("ViewPeriodStart", "ViewPeriodEnd", "Days");
        }

        /// <summary>
        /// The command parameter is a number of minutes as text, parsed with the current culture.
        /// "15" sets a 15-minute step, and text that is not a number makes Double.Parse throw.
        /// </summary>
        private void OnSetResolution(string resolution)
        {
            SelectionResolution = TimeSpan.FromMinutes(Double.Parse(resolution));
        }
        #endregion

        #region Fields

        /// <summary>
        /// Height given to the largest population once that population exceeds 90.
        /// </summary>
        private const int MAXINTERVALHEIGHT = 100;

        private DateTime? periodStart = null;
        private DateTime? periodEnd = null;
        private ObservableCollection<OrganizationOnCallPlanDayModel> days = null;
        private List<OrganizationOnCallPlanInterval> allIntervals = null;
        /// <summary>
        /// Set only by resource change events and read by Reload.
        /// </summary>
        private List<ResourceMembership> currentResources = null;
        
        TimeSpan selectionResolution;
        #endregion
    }
}
