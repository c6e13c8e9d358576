/*
 * Reports total planned attendance and total planned break time across all time plans of the main
 * window view model. Each getter recomputes its total on every read by summing matching interval
 * lengths in minutes and formatting the result as hours:minutes.
 */
using System;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace Planner
{
    public class PeriodStatisticsViewModel : M3.Presentation.ViewModel.ViewModel
    {
        private MainWindowViewModel _mainWindowViewModel;

        public PeriodStatisticsViewModel(MainWindowViewModel parent)
            : base(parent)
        {
            _mainWindowViewModel = parent;
        }

        public string TotalPlannedAttendance
        {
            get
            {
                var span = TimeSpan.FromMinutes(
                    _mainWindowViewModel.TimePlans.SelectMany(o => o.Intervals)
                    .Where(o => o.Type.StandardType == ScheduleStandardIntervalType.Attendence)
                    .Sum(o => o.Lenght.TotalMinutes));
                // TotalHours is used instead of Hours so whole days are not dropped: 1530 minutes
                // gives 25.5 hours, cut to 25, plus 30 minutes, shown as "25:30".
                return (int)span.TotalHours + ":" + span.Minutes.ToString("00");
            }
        }

        public string TotalPlannedBreaks
        {
            get
            {
                var span = TimeSpan.FromMinutes(
                    _mainWindowViewModel.TimePlans.SelectMany(o => o.Intervals)
                    .Where(o => o.Type.StandardType == ScheduleStandardIntervalType.Break)
                    .Sum(o => o.Lenght.TotalMinutes));
                // The same format is used for breaks; for example, 45 minutes shows as "0:45".
                return (int)span.TotalHours + ":" + span.Minutes.ToString("00");
            }
        }
    }
}
