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
        /// caches the employment's planned absence intervals and the absence types its contract offers.
        /// </summary>
        private IEnumerable<object> GenerateShedule(List<MyHoursDay> days)
        {
            ServerCache cache = ServerCache.GetCache(Convert.ToInt32(Session["employeeId"]));
            Employment employment = cache.CurrentEmployee.Employments.First();
            var absence = employment.PlannedSchedule == null || employment.PlannedSchedule.Absence == null ? null : employment.PlannedSchedule.Absence.Item as HourlySchedule;
            // The intervals come with the schedule's details, over the employment's whole time: saving or deleting one sends
            // all the others again.
            Employment detailed = BocifModel.Current.Employments.Get(employment.Id.ToInternalIdentifier().Value, new ViewPeriod(null, null), "plannedschedule/plannedscheduledetails");
            var planned = detailed.PlannedSchedule == null || detailed.PlannedSchedule.Absence == null ? null : detailed.PlannedSchedule.Absence.Item as HourlySchedule;
            cache.CurrentAbsenceIntervals = planned == null || planned.Intervals == null ? new List<ScheduleInterval>()
                : planned.Intervals.Select(i => new ScheduleInterval { Start = i.Start, End = i.End, Length = i.Length, Type = i.Item as ScheduleIntervalType }).ToList();

            // The absence types are those the employment's contract offers for its planned absence schedule.
            cache.CurrentAbsenceTypes = absence == null || absence.IntervalTypes == null ? new List<ScheduleIntervalType>() : absence.IntervalTypes.ToList();

            return days.Select(d => (object)new
            {
                date = d.Date.ToString("yyyy-MM-dd"),
                intervals = d.Workday == null || d.Workday.Schedule == null ? new string[0]
                    : GenerateScheduleIntervalGraphics(SplitNightlyIntervals(d.Workday.Schedule).Where(i => i.Interval.Start.Date == d.Date.Date)).ToArray()
            }).ToList();
        }
    }
}
