using System;
using LanvoTo.Rule.Absence.Sick;
using LanvoTo.Rule.Helpers;
using PRITANEX.Shared.DateSet;
using Xunit;

namespace Rules.Tests
{
    // 102: the AbsenceStatus that 083 creates carries the counted sick days from one workday to the next.
    public class AbsenceStatusTests
    {
        static void Day(AbsenceSickRule rule, AbsenceStatus status, DateTime day)
        {
            rule.Evaluate(status, null, null, day, null, null, new TimeCollection(day, day.AddDays(1)));
        }

        [Fact]
        public void SickDaysAreCountedOncePerCalendarDayAcrossDays()
        {
            AbsenceSickRule rule = RuleConfigTests.SickRule();
            var status = (AbsenceStatus)rule.CreateRuleHelper();
            DateTime d1 = new DateTime(2024, 3, 4), d2 = d1.AddDays(1), d3 = d1.AddDays(2);
            status.SickDayDate.Add(d1);
            status.SickDayDate.Add(d2);

            Day(rule, status, d1);
            Assert.Equal(0, status.SickDay); // not sick yet: nothing counted
            status.IsSick = true;
            Day(rule, status, d1);
            Day(rule, status, d1);
            Day(rule, status, d2);
            Day(rule, status, d3); // no sick registration that day
            Assert.Equal(2, status.SickDay);
            Assert.Equal(new[] { d1, d2 }, status.CalendarSickDays);
            // The warning after two days (DaysBeforeWarning) is kept for the day the count was reached.
            Assert.Equal(2, status.EmptyDaysSickDay[d2.Ticks]);
            Assert.Equal(2, status.EmptyDaysSickDay[d3.Ticks]);

            status.Clear();
            Assert.Equal(0, status.SickDay);
            Assert.Empty(status.CalendarSickDays);
            Assert.Empty(status.SickDayDate);
            Assert.True(status.IsSick);
        }
    }
}
