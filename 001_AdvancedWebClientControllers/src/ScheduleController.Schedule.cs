using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedWebClient.Framework;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace AdvancedWebClient.Controllers
{
    public partial class ScheduleController
    {
        /// <summary>
        /// The shown days, each with the intervals drawn on it (an interval across midnight is drawn on each of its days);
        /// caches the employment's planned absence intervals and the absence types they and the shown days use.
        /// </summary>
        private IEnumerable<object> GenerateShedule(List<MyHoursDay> days)
        {
            ServerCache cache = ServerCache.GetCache(Convert.ToInt32(Session["employeeId"]));
            Employment employment = cache.CurrentEmployee.Employments.First();
            var absence = employment.PlannedSchedule == null || employment.PlannedSchedule.Absence == null ? null : employment.PlannedSchedule.Absence.Item as HourlySchedule;
            cache.CurrentAbsenceIntervals = absence == null || absence.Intervals == null ? new List<ScheduleInterval>()
                : absence.Intervals.Select(i => new ScheduleInterval { Start = i.Start, End = i.End, Length = i.Length, Type = i.Item as ScheduleIntervalType }).ToList();

            var absenceKinds = new[] { ScheduleStandardIntervalType.Absence, ScheduleStandardIntervalType.MaternityOrPaternityLeave, ScheduleStandardIntervalType.ParentalLeave, ScheduleStandardIntervalType.Restitution, ScheduleStandardIntervalType.Vacation };
            cache.CurrentAbsenceTypes = cache.CurrentAbsenceIntervals.Select(i => i.Type)
                .Concat(days.Where(d => d.Workday != null && d.Workday.Schedule != null).SelectMany(d => d.Workday.Schedule).Where(i => absenceKinds.Contains(i.StandardType)).Select(i => i.Type))
                .Where(t => t != null && t.Id != null)
                .GroupBy(t => t.Id.ToInternalIdentifier().Value).Select(g => g.First()).ToList();

            return days.Select(d => (object)new
            {
                date = d.Date.ToString("yyyy-MM-dd"),
                intervals = d.Workday == null || d.Workday.Schedule == null ? new string[0]
                    : GenerateScheduleIntervalGraphics(SplitNightlyIntervals(d.Workday.Schedule).Where(i => i.Interval.Start.Date == d.Date.Date)).ToArray()
            }).ToList();
        }
    }
}
