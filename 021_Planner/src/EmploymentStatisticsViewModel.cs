/*
 * Sums the lengths of the intervals in a list of time plans by standard kind and formats each
 * total as hours:minutes text. It also lists each plan's start date on its own line. Every
 * property recomputes from the stored list reference on each read, so changes made to that list
 * show up on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Planner
{
    public class EmploymentStatisticsViewModel
    {
        List<TimePlanViewModel> _myTimePlans;

        public EmploymentStatisticsViewModel(List<TimePlanViewModel> myTimePlans)
        {
            this._myTimePlans = myTimePlans;
        }

        public string TotalPlannedAttendance
        {
            get
            {
                var total = TimeSpan.FromMinutes(_myTimePlans.SelectMany(o => o.Intervals).Where(o => o.Type.StandardType == LanvoTo.WebTime.Bocif.ScheduleStandardIntervalType.Attendence).Sum(o => o.Lenght.TotalMinutes));
                // Hours are truncated rather than rounded and minutes are padded to two digits, so
                // 150 minutes gives "2:30" and 1500 minutes gives "25:00" instead of wrapping at a
                // day.
                return (int)total.TotalHours + ":" + total.Minutes.ToString("00");
            }
        }

        public string TotalPlannedBreaks
        {
            get
            {
                var total = TimeSpan.FromMinutes(_myTimePlans.SelectMany(o => o.Intervals).Where(o => o.Type.StandardType == LanvoTo.WebTime.Bocif.ScheduleStandardIntervalType.Break).Sum(o => o.Lenght.TotalMinutes));
                return (int)total.TotalHours + ":" + total.Minutes.ToString("00");
            }
        }

        public string MyPlannedDates
        {
            get
            {
                var sbTimePlans = new StringBuilder();
                _myTimePlans.ForEach(o => sbTimePlans.AppendLine(o.Start.ToShortDateString()));
                return sbTimePlans.ToString();
            }
        }

        public List<TimePlanViewModel> MyTimePlans
        {
            get { return _myTimePlans; }
        } 
    }
}
