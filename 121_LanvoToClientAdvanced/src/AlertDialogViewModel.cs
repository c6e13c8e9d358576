/*
 * Keeps a grouped list of workday interval violation alerts for the current view period, and
 * derives a total count and a severity color from it. The constructor subscribes to view state: a
 * new salary period replaces the view period, and a time correction update only reloads. OnRefresh
 * fetches the alerts asynchronously, and IndexByType turns them into one AlertTypeViewModel per
 * violation term, each holding per-employee rows. Setting AlertsByType stores the list and raises
 * change events for all three bound properties, since TotalCount and AlertColor are computed from
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Localization;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using System.Collections;

namespace LanvoTo.Client.Advanced
{
    public class AlertDialogViewModel : ViewModel
    {
        private List<AlertTypeViewModel> types;
        private ViewPeriod viewPeriod;
        
        public AlertDialogViewModel(ViewPeriod viewPeriod)
        {
            this.viewPeriod = viewPeriod;

            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnViewStateChanged);
            ViewState.RegisterOnChanged<TimeCorrectionUpdate>((s, e) => OnRefresh());
        }

        private void OnViewStateChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> salaryPeriod)
        {
            // The period is rebuilt from the new interval's start and end, so later refreshes
            // query the newly selected salary period.
            this.viewPeriod = new ViewPeriod(salaryPeriod.NewValue.Start, salaryPeriod.NewValue.End);
            OnRefresh();
        }

        /// <summary>
        /// These flags coalesce refresh requests: while a load runs, further calls only mark a
        /// refresh as pending, and at most one more load follows.
        /// </summary>
        private bool isRefreshing = false;
        private bool refreshPending = false;
        
        private void OnRefresh()
        {
            if( !isRefreshing )
            {
                isRefreshing = true;
                DoAsyncWork(
                    () =>
                    {
                        return BocifModel.Current.Alerts.GetAll(viewPeriod, "allalerts", new Dictionary<string, string>() { { "include", "attest" } });
                    },
                    (WorkdayIntervalViolationAlert[] a) =>
                    {
                        // If a request came in during this load, this result is dropped and a new
                        // load starts, so the list matches the latest view period.
                        isRefreshing = false;
                        if( refreshPending )
                        {
                            refreshPending = false;
                            OnRefresh();
                        }
                        else
                        {
                            IndexByType(a);
                        }
                    }
                );
            }
            else
            {
                refreshPending = true;
            }
        }

        private void IndexByType(IEnumerable<Alert> alerts)
        {
            // Remembers which groups were open, keyed by their untrimmed description, so a reload
            // does not collapse them.
            var expanded = AlertsByType.Where(a => a.IsExpanded).Select(a => a.Key).ToList();

            // Alerts without a resource, employment or employee are skipped; each remaining alert
            // is listed once per term in its description, so it can appear in several groups, and
            // within a group rows are merged per employee by EmployeeComparer.
            var byType =
                from alert in alerts.OfType<WorkdayIntervalViolationAlert>()
                where alert.Resource != null && alert.Resource.Employment != null && alert.Resource.Employment.Employee != null
                from v in GetViolationGroupTerms(alert.WorkdayInterval.ViolationDescription).Select( v => new { Description = v, Alert = alert } )
                group v by v.Description into g
                select new
                {
                    Description = g.Key,
                    Employees = g.GroupBy( e => e.Alert.Resource.Employment.Employee, new EmployeeComparer() )
                };

            this.AlertsByType = byType.OrderBy( g => g.Description ).Select( g => new AlertTypeViewModel(g.Description, 
                g.Employees.Select( e => new AlertEmployeeViewModel( e.Key, e.Select( a => a.Alert ), g.Description ) ))
            { IsExpanded = expanded.Contains( g.Description ) }).ToList();
        }

        /// <summary>
        /// Characters stripped from the end of each line: digits, colon, hyphen, space and the
        /// capital letters A, P and M.
        /// </summary>
        private static string trimChars = "0123456789:APM- ";

        /// <summary>
        /// Yields one term per non-empty line with trailing trimChars removed; for example 'Short
        /// rest 22:00 - 06:00' becomes 'Short rest', and a capital A, P or M ending the term itself
        /// is stripped too.
        /// </summary>
        private static IEnumerable<string> GetViolationGroupTerms(string viloation)
        {
            string[] lines = viloation.Split( new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries );

            foreach (string line in lines)
            {
                string trimmed = line.TrimEnd(trimChars.ToCharArray());
                yield return trimmed;
            }
        }

        public int TotalCount
        {
            get
            {
                // Reading the count before any load finishes starts a refresh and reports zero;
                // the AlertsByType setter later raises the change event for this property.
                if(types == null)
                {
                    OnRefresh();
                    return 0;
                }

                return types.EmptyIfNull().Sum( t => t.Count );
            }
        }

        public string AlertColor
        {
            get
            {
                if(types == null)
                {
                    return "#FFF0F0F0";
                }

                // Takes the highest level across groups, read from the first employee row of each
                // group in that group's sorted order.
                int highestLevel = 0;
                foreach(var type in types)
                {
                    int level = (int)type.Employees.FirstOrDefault().HighestViolationLevel;
                    
                    if(level > highestLevel)
                    {
                        highestLevel = level;
                    }
                }

                // A level matching none of these three cases falls through to the orange default
                // below.
                switch((WorkdayViolationLevel)highestLevel)
                {
                    case WorkdayViolationLevel.Low:
                        return "#F7F7F7";

                    case WorkdayViolationLevel.Medium:
                        return "#F7931E";

                    case WorkdayViolationLevel.High:
                        return "#F73E1E";
                }

                return "#F7931E";
            }
        }

        public IEnumerable<AlertTypeViewModel> AlertsByType
        {
            get
            {
                return types.EmptyIfNull();
            }
            set
            {
                // The value must be a List<AlertTypeViewModel>, as IndexByType supplies, or the
                // cast throws.
                this.types = (List<AlertTypeViewModel>)value;

                RaisePropertyChangedEvent( "AlertsByType", "TotalCount", "AlertColor" );
            }
        }
    }
}
