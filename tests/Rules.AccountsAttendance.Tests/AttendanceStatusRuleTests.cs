using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using Moq;
using PRITANEX.Shared.DateSet;
using Xunit;

namespace Rules.AccountsAttendance.Tests
{
    // 088: current availability and next expected change from the planned intervals (local subtype 102),
    // a bounded absence (103, unavailable; reason 7 is its absence reason) and the day's registrations.
    public class AttendanceStatusRuleTests
    {
        static readonly DateTime Day = new DateTime(2024, 3, 4);
        static readonly TimeCollection Period = new TimeCollection(Day, Day.AddDays(1));

        static IRule Create()
        {
            var absenceRule = new Mock<IRule>();
            absenceRule.Setup(r => r.GetIntervals()).Returns(new[] { new RuleIntervalConfig { IntervalSubTypeId = 103, ReasonId = 7 } });
            var contract = new Mock<IContract>();
            contract.Setup(c => c.GetRule(IntervalGroup.Absence)).Returns(new[] { absenceRule.Object });
            contract.Setup(c => c.GetIntervalsForGroup(IntervalGroup.Absence)).Returns(new[] { new ScheduleIntervalType { IntervalSubTypeId = 103 } });
            string uri = Controls.All[4].GetIdentifier().Uri;
            return Controls.All[4].CreateRule(Controls.Config(uri, "<AttendanceStatusRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>2</IntervalSubTypeIdPlannedAttendance></Header>" +
                "<intervalsubtype2AttendanceStatus><IntervalSubType2AttendanceStatus><IntervalSubTypeId>3</IntervalSubTypeId><Status>Unavailable</Status></IntervalSubType2AttendanceStatus></intervalsubtype2AttendanceStatus>" +
                "</AttendanceStatusRuleConfiguration>", contract.Object));
        }

        static EffectiveScheduleInterval Interval(int subType, int fromHour, int toHour)
        {
            return new EffectiveScheduleInterval { IntervalSubTypeId = subType, Start = Day.AddHours(fromHour), End = Day.AddHours(toHour) };
        }

        static Registration At(int hour, int? reason = null)
        {
            return new Registration { Time = Day.AddHours(hour), ReasonId = reason };
        }

        static string Status(IRule rule, DateTime now, List<EffectiveScheduleInterval> schedule, params Registration[] registrations)
        {
            AttendanceStatus status = null;
            rule.PreProcessRegistrations(new List<Registration>(registrations), schedule, Period, now, ref status);
            return Text(status.Availability, status.IntervalSubtypeId, status.ExpectedChange, status.ExpectedAvailability, status.ExpectedIntervalSubTypeId);
        }

        // Availability has several names per value, so both sides are written by the same format.
        static string Text(Availability now, int? subType, DateTime? change, Availability expected, int? expectedSubType)
        {
            return string.Format("{0} {1} | {2:HH:mm} {3} {4}", (int)now, subType, change, (int)expected, expectedSubType);
        }

        static string Expect(Availability now, int? subType, int? changeHour, Availability expected, int? expectedSubType)
        {
            return Text(now, subType, changeHour.HasValue ? Day.AddHours(changeHour.Value) : (DateTime?)null, expected, expectedSubType);
        }

        [Fact]
        public void GivesAvailabilityAndNextChangeFromPlanAbsenceAndRegistrations()
        {
            IRule rule = Create();
            var planned = new List<EffectiveScheduleInterval> { Interval(102, 8, 12), Interval(102, 13, 17) };
            // Before the day: the first planned interval is the next change.
            Assert.Equal(Expect(Availability.Unknown, null, 8, Availability.Available, 102), Status(rule, Day.AddHours(-4), planned));
            // Clocked in during planned time: available until its end, then the next planned interval.
            Assert.Equal(Expect(Availability.Available, 102, 12, Availability.UnAvailableEndsToday, 102), Status(rule, Day.AddHours(9), planned, At(8)));
            // Clocked in outside planned time: available, no known change.
            Assert.Equal(Expect(Availability.Available, null, null, Availability.Unavailable, null), Status(rule, Day.AddHours(19), planned, At(18)));
            // Clocked out: unavailable until the next planned interval; out with the absence reason gives the absence's status.
            Assert.Equal(Expect(Availability.UnAvailableEndsToday, null, 13, Availability.Available, 102), Status(rule, Day.AddHours(12), planned, At(8), At(11)));
            Assert.Equal(Expect(Availability.Unavailable, 103, null, Availability.Unknown, null), Status(rule, Day.AddHours(12), planned, At(8), At(11, 7)));
            // No registrations: expected to come now; inside a bounded absence: its mapped status until it ends.
            Assert.Equal(Expect(Availability.UnAvailableEndsToday, null, 10, Availability.Available, 102), Status(rule, Day.AddHours(10), planned));
            Assert.Equal(Expect(Availability.Unavailable, 103, 12, Availability.Unavailable, null), Status(rule, Day.AddHours(10), new List<EffectiveScheduleInterval> { Interval(102, 8, 12), Interval(103, 9, 12) }));
        }

        [Fact]
        public void KeepsANewerStatusAndRefusesASplitPeriod()
        {
            IRule rule = Create();
            var newer = new AttendanceStatus { LastRegistrationDate = Day.AddDays(2), Availability = Availability.AvailableOffsite };
            rule.PreProcessRegistrations(new List<Registration> { At(8) }, new List<EffectiveScheduleInterval> { Interval(102, 8, 12) }, Period, Day.AddHours(9), ref newer);
            Assert.Equal(Availability.AvailableOffsite, newer.Availability);

            AttendanceStatus status = null;
            var split = new TimeCollection(new TimeEntry(Day, Day.AddHours(12)), new TimeEntry(Day.AddHours(13), Day.AddDays(1)));
            Assert.Throws<ArgumentException>(() => rule.PreProcessRegistrations(new List<Registration>(), new List<EffectiveScheduleInterval>(), split, Day.AddHours(9), ref status));
        }
    }
}
