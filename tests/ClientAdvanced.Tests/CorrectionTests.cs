/*
 * Builds AttendanceSchedulePeriodCollection over a one-month view from a membership history: a
 * creation, one planned schedule change and an optional delete. It checks how the collection cuts
 * painted intervals: at the schedule change, at the membership end, and not at all when the
 * schedule is weekly. It also checks that, with a history, edits are written into the change
 * event's old and new schedules while GetCurrentSchedule returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The attendance schedule periods the correction view paints and saves through.
    /// </summary>
    public class CorrectionTests
    {
        static readonly DateTime Jan1 = new DateTime(2026, 1, 1);
        static readonly DateTime Jan10 = new DateTime(2026, 1, 10);

        static HourlySchedule Hourly(string id, params HourlyScheduleInterval[] intervals)
        {
            // Each schedule gets one identifier and the given intervals; with none, the schedule
            // exists but holds nothing.
            return new HourlySchedule { Id = new[] { new Identifier { Value = id } }, Intervals = intervals };
        }

        static HourlyScheduleInterval Interval(DateTime start, DateTime end)
        {
            return new HourlyScheduleInterval { Start = start, End = end, Item = ScheduleStandardIntervalType.Attendence };
        }

        // Membership created Jan 1; on Jan 10 its hourly schedule A gave way to hourly schedule B; optionally ended.
        static AttendanceSchedulePeriodCollection Periods(HourlySchedule a, HourlySchedule b, DateTime? deleted)
        {
            // Events and their type names are parallel lists, kept in the same order so each event
            // lines up with its name.
            var items = new List<HistoricEvent> { new HistoricCreateEvent { Time = Jan1 }, new HistoricPlannedScheduleChangeEvent { Time = Jan10, OldSchedule = new ScheduleCollection(a), NewSchedule = new ScheduleCollection(b) } };
            var names = new List<ResourceMembershipHistoryType> { ResourceMembershipHistoryType.Create, ResourceMembershipHistoryType.AttendenceScheduleChange };
            if (deleted.HasValue)
            {
                items.Add(new HistoricDeleteEvent { Time = deleted.Value });
                names.Add(ResourceMembershipHistoryType.Delete);
            }
            // b is passed as the current schedule, the one in force after the change.
            return new AttendanceSchedulePeriodCollection(new ViewPeriod(Jan1, Jan1.AddMonths(1)), new ResourceHistory(items.ToArray(), names.ToArray()), b);
        }

        [Fact]
        public void PaintedAttendance_IsCutAtTheScheduleChange()
        {
            var periods = Periods(Hourly("1", Interval(Jan1.AddDays(4).AddHours(8), Jan1.AddDays(4).AddHours(16))), Hourly("2", Interval(Jan10.AddDays(2).AddHours(8), Jan10.AddDays(2).AddHours(16))), null);
            // There is one period before the change and one after it.
            Assert.Equal(2, periods.GetIntervals().Count());
            // The interval runs from four hours before the change to four hours after, so it comes
            // back as two four-hour pieces that meet at Jan10.
            var pieces = periods.ClampToHourlySchedule(Interval(Jan10.AddHours(-4), Jan10.AddHours(4))).ToList();
            Assert.Equal(new[] { Jan10.AddHours(-4), Jan10 }, pieces.Select(p => p.Start));
            Assert.Equal(new[] { Jan10, Jan10.AddHours(4) }, pieces.Select(p => p.End));
        }

        [Fact]
        public void WithAHistory_TheEditGoesIntoEachPeriodsScheduleAndNotIntoACurrentSchedule()
        {
            var a = Hourly("1", Interval(Jan1.AddDays(4).AddHours(8), Jan1.AddDays(4).AddHours(16)));
            var b = Hourly("2", Interval(Jan10.AddDays(2).AddHours(8), Jan10.AddDays(2).AddHours(16)));
            var periods = Periods(a, b, null);
            // With a history there is no single current schedule to edit.
            Assert.Null(periods.GetCurrentSchedule(new List<CorrectionPlannedHourlyScheduleIntervalModel>()));
            var history = periods.GetHistory(new List<CorrectionPlannedHourlyScheduleIntervalModel>());
            // Index 1 is the change event, which follows the create event at index 0.
            var change = (HistoricPlannedScheduleChangeEvent)history.Items[1];
            // With no edited intervals both schedules come back empty, although each was built
            // with one interval.
            Assert.Empty(((HourlySchedule)change.OldSchedule.Item).Intervals);
            Assert.Empty(((HourlySchedule)change.NewSchedule.Item).Intervals);
        }

        [Fact]
        public void Painting_StopsAtTheMembershipEndAndOutsideHourlySchedules()
        {
            // Both hourly schedules are empty, and the membership ends five days after the change.
            var periods = Periods(Hourly("1"), Hourly("2"), Jan10.AddDays(5));
            var pieces = periods.ClampToHourlySchedule(Interval(Jan10.AddDays(5).AddHours(-2), Jan10.AddDays(5).AddHours(2))).ToList();
            // The piece runs two hours either side of the end, so only its first half is kept,
            // ending at the delete time.
            Assert.Equal(Jan10.AddDays(5), Assert.Single(pieces).End);

            var weekly = new AttendanceSchedulePeriodCollection(new ViewPeriod(Jan1, Jan1.AddMonths(1)),
                new ResourceHistory(new HistoricEvent[] { new HistoricCreateEvent { Time = Jan1 } }, new[] { ResourceMembershipHistoryType.Create }),
                new WeeklySchedule { Id = new[] { new Identifier { Value = "9" } } });
            // A weekly schedule yields no pieces and no current schedule.
            Assert.Empty(weekly.ClampToHourlySchedule(Interval(Jan10, Jan10.AddHours(8))));
            Assert.Null(weekly.GetCurrentSchedule(new List<CorrectionPlannedHourlyScheduleIntervalModel>()));
        }
    }
}
