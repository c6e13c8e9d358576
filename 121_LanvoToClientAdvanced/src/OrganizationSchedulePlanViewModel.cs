/*
 * Builds the schedule plan for an organization. The plan holds one day model for each day of the
 * current period, and each day asks the plan for the intervals that overlap it. Each interval
 * model carries its population, its employees and a display height. A salary period change stores
 * the bounds and rebuilds the day list. A resources change keeps only primary memberships and
 * calls Reload. All day queries and all height scaling read the shared allIntervals list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Specialized Implementation
    /// </summary>
    public partial class OrganizationSchedulePlanViewModel : ViewModel
    {
            /// <summary>
            /// Upper bound for scaled interval heights. It also sets the threshold of 90 that picks
            /// which scaling formula AdjustIntervalHeight uses.
            /// </summary>
            private const Int32 MAXINTERVALHEIGHT = 100;
            private DateTime? periodStart;
            private DateTime? periodEnd;
            private ObservableCollection<OrganizationSchedulePlanDayModel> days;
            /// <summary>
            /// Shared source for GetIntervalsForDate, HighestViewPeriodPopulation and
            /// AdjustIntervalHeight. Only GetIntervalsForDate checks it for null.
            /// </summary>
            private List<OrganizationSchedulePlanInterval> allIntervals;

            /// <summary>
            /// Primary memberships taken from the latest organizational unit resources change.
            /// </summary>
            private List<ResourceMembership> currentResources;


            public ICommand RefreshCommand { get; private set; }
            public ICommand ToggleExtendedPeriodCommand { get; private set; }
            public ICommand SelectIntervalCommand { get; private set; }
            public ICommand SelectionStartedCommand { get; private set; }
            public ICommand SelectionChangedCommand { get; private set; }
            public ICommand SelectionFinishedCommand { get; private set; }
            public ICommand SelectionCanceledCommand { get; private set; }
            public ICommand SelectAllDayComand { get; private set; }
            public ICommand SetResolutionCommand { get; private set; }

            public DateTime SelectionStart
            {
                get;
                set;
            }

            public DateTime SelectionEnd
            {
                get;
                set;
            }


            private TimeSpan selectionResolution;

            /// <summary>
            /// Starts with a 30 minute selection resolution and subscribes to view state changes,
            /// so the day list and resources follow whatever the shared view state publishes.
            /// </summary>
            public OrganizationSchedulePlanViewModel(ViewModel parent)
                : base(parent)
            {

                SelectionResolution = TimeSpan.FromMinutes(30);
                SetResolutionCommand = new DelegateCommand<String>(OnSetResolution);

                ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
                ViewState.RegisterOnChanged<OrganizationalunitResourcesChanged>(OnOrganizationalunitResourcesChanged);

            }

            /// <summary>
            /// Non-primary memberships are dropped before Reload runs.
            /// </summary>
            private void OnOrganizationalunitResourcesChanged(Object sender, ViewStateChangedEventArgs<OrganizationalunitResourcesChanged> viewStateChangedEventArgs)
            {
                currentResources = viewStateChangedEventArgs.NewValue.Resources
                    .Where(r => r.IsPrimary)
                    .ToList();
                Reload();
            }

            /// <summary>
            /// Scales every interval's height from its population. Above 90, the highest population
            /// maps to 100: with a highest of 200 the divisor is 2.0, so population 37 becomes
            /// ceil(18.5) = 19. Otherwise the highest maps to 50: with a highest of 20 the factor
            /// is 2.5, so population 7 becomes ceil(17.5) = 18. At zero, existing heights stay as
            /// they are.
            /// </summary>
            private void AdjustIntervalHeight()
            {
                if (HighestViewPeriodPopulation <= 0)
                    return;

                if (HighestViewPeriodPopulation > MAXINTERVALHEIGHT - 10)
                {
                    var populationValue = HighestViewPeriodPopulation/(Double) MAXINTERVALHEIGHT;
                    foreach (var interval in allIntervals)
                    {
                        interval.IntervalHeight = (Int32) Math.Ceiling(interval.Population/populationValue);
                    }
                }
                else
                {
                    var div = (MAXINTERVALHEIGHT/2.0)/HighestViewPeriodPopulation;
                    foreach (var interval in allIntervals)
                        interval.IntervalHeight = (Int32) Math.Ceiling(interval.Population*div);
                }
            }

            public Int32 HighestViewPeriodPopulation
            {
                // Returns 0 for an empty list, so AdjustIntervalHeight returns early and
                // TopStatsIndicator yields 0.
                get { return allIntervals.Count > 0 ? allIntervals.Max(o => o.Population) : 0; }
            }

            public Int32 TopStatsIndicator
            {
                // Rounds the highest population up to a multiple of ten: 37 gives 40, 40 stays 40.
                get { return (Int32) Math.Ceiling(HighestViewPeriodPopulation/10.0)*10; }
            }

            public IEnumerable<OrganizationSchedulePlanInterval> GetIntervalsForDate(DateTime start, DateTime end)
            {
                if (allIntervals == null)
                    return new List<OrganizationSchedulePlanInterval>();

                // Uses strict overlap, so an interval ending exactly at start or beginning exactly
                // at end is left out. Intervals whose End is DateTime.MaxValue are always
                // excluded. The query is deferred and reruns on every enumeration.
                return allIntervals
                                .Where(i => i.Start < end && i.End > start && i.End != DateTime.MaxValue)
                                .OrderBy(i => i.Start);
            }

            public DateTime ViewPeriodStart
            {
                get
                {
                    // Without a period the start reads as DateTime.MinValue.
                    if (!periodStart.HasValue)
                        return DateTime.MinValue;
                    return periodStart.Value;
                }
            }

            public DateTime ViewPeriodEnd
            {
                get
                {
                    // Also DateTime.MinValue when no period is set, which makes OnRefreshDays
                    // build a single day.
                    if (!periodEnd.HasValue)
                        return DateTime.MinValue;
                    return periodEnd.Value;
                }
            }

            public TimeSpan SelectionResolution
            {
                get { return selectionResolution; }
                set
                {
                    selectionResolution = value;
                    RaisePropertyChangedEvent("SelectionResolution");
                }
            }

            public ObservableCollection<OrganizationSchedulePlanDayModel> Days
            {
                get { return days; }
                set
                {
                    days = value;
                    RaisePropertyChangedEvent("Days");
                }
            }

            private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
            {
                periodStart = args.NewValue.Start;
                periodEnd = args.NewValue.End;

                OnRefreshDays();
            }

            /// <summary>
            /// The end bound is exclusive, and the do-while always adds at least one day. From the
            /// 1st 00:00 to the 3rd 00:00 it yields the 1st and 2nd. An end of the 3rd 12:00 also
            /// adds the 3rd.
            /// </summary>
            private void OnRefreshDays()
            {
                //generate days per period
                var newdays = new ObservableCollection<OrganizationSchedulePlanDayModel>();

                var d = ViewPeriodStart;
                do
                {
                    newdays.Add(new OrganizationSchedulePlanDayModel(this, d));
                    d = d.AddDays(1);
                } while (d < ViewPeriodEnd);

                // The Days setter raises its own notification, and the following call raises it
                // again together with both period bounds.
                days = newdays;

                Days = newdays;
                RaisePropertyChangedEvent("ViewPeriodStart", "ViewPeriodEnd", "Days");
            }

            private void OnSetResolution(String resolution)
            {
                // The parameter is read as minutes, so "15" sets a 15 minute resolution.
                // Double.Parse uses the current culture and throws FormatException on non-numeric
                // text.
                SelectionResolution = TimeSpan.FromMinutes(Double.Parse(resolution));
            }

            /// <summary>
            /// Pairs a schedule interval with an employee id.
            /// </summary>
            private class DiagramResourceUnit
            {
                public ScheduleInterval Interval { get; set; }
                public Int32 EmployeeId { get; set; }
            }

    }

    /// <summary>
    /// Specialized Implementation
    /// </summary>
    public class OrganizationSchedulePlanDayModel : ViewModel
    {
        private DateTime date;
        private OrganizationSchedulePlanViewModel schedule;

        /// <summary>
        /// Keeps the parent plan so DayIntervals can query the shared interval list.
        /// </summary>
        public OrganizationSchedulePlanDayModel(OrganizationSchedulePlanViewModel parent, DateTime date)
            : base(parent)
        {
            schedule = parent;
            this.date = date;
        }

        public DateTime DayStart
        {
            get
            {
                return date;
            }
        }

        public DateTime DayEnd
        {
            get
            {
                // The day covers one day from date, with the end exclusive to match the overlap
                // test.
                return date.AddDays(1);
            }
        }

        public ObservableCollection<OrganizationSchedulePlanInterval> DayIntervals
        {
            get
            {
                // Each read builds a fresh collection from the plan's current intervals. No change
                // notification is raised here, so bindings must re-read the property to see new
                // data.
                return new ObservableCollection<OrganizationSchedulePlanInterval>(
                    schedule.GetIntervalsForDate(DayStart, DayEnd));
            }
        }

    }

    /// <summary>
    /// Specialized Implementation
    /// </summary>
    public class OrganizationSchedulePlanInterval : ViewModel
    {
            private Boolean isSelected;

            public OrganizationSchedulePlanInterval(ViewModel parent)
            {
                // The parent is assigned to ParentModel here and is not passed to the base
                // constructor. Employees starts empty, so Workers never sees a null list.
                ParentModel = parent;
                IntervalHeight = 0;
                Employees = new List<LanvoTo.WebTime.Bocif.Employee>();
            }

            public DateTime Start { get; set; }

            public DateTime End { get; set; }

            /// <summary>
            /// Stored as given and not computed from Start and End.
            /// </summary>
            public TimeSpan Length { get; set; }

            /// <summary>
            /// Drives HighestViewPeriodPopulation and the scaled IntervalHeight.
            /// </summary>
            public Int32 Population { get; set; }

            public List<Employee> Employees { get; set; }


            public String Workers
            {
                get
                {
                    var builder = new StringBuilder();
                    // One line per employee in the form "(number) name", sorted by formatted name.
                    // The trailing line break is trimmed, and no employees gives an empty string.
                    foreach (var emp in Employees.OrderBy(o => o.Name.Format()))
                        builder.AppendLine("(" + emp.EmployeeNumber + ") " + emp.Name.Format());

                    return builder.ToString().TrimEnd('\r', '\n');
                }
            }

            /// <summary>
            /// Stays 0 until AdjustIntervalHeight sets it.
            /// </summary>
            public Int32 IntervalHeight { get; set; }

            public ViewModel Parent
            {
                get { return ParentModel; }
            }

            public Boolean IsSelected
            {
                get { return isSelected; }
                set
                {
                    // Notifies only on an actual change, so setting the same value raises nothing.
                    if (isSelected != value)
                    {
                        isSelected = value;
                        RaisePropertyChangedEvent("IsSelected");
                    }
                }
            }

            public Boolean IsReadOnly
            {
                // Always true for every interval.
                get { return true; }
            }
        }
}
