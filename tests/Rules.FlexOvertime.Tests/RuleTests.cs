using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Contracts;
using LanvoTo.Rule.Overtime.Base;
using LanvoTo.Rule.PartTimeOvertime;
using LanvoTo.Rule.PartTimeOvertime.Relative;
using PRITANEX.Shared.DateSet;
using Xunit;

namespace Rules.FlexOvertime.Tests
{
    // What the overtime rules work out from lists of intervals alone (no work day); exported ids n stand for local 100 + n.
    public class RuleTests
    {
        static readonly DateTime Monday = new DateTime(2026, 1, 5);
        static readonly TimeCollection Day = new TimeCollection(Monday, Monday.AddDays(1));

        static IRule Create(int part, object configuration, params RuleIntervalConfig[] intervals)
        {
            string uri = (string)Controls.Parts[part].Item1.GetField("URIComponentControl").GetValue(null);
            return Controls.All[part].CreateRule(Controls.Config(uri, configuration, intervals));
        }

        static DateTime T(double hours) { return Monday.AddHours(hours); }

        static EffectiveScheduleInterval Planned(int subType, double from, double to, int? membership = null)
        {
            return new EffectiveScheduleInterval { IntervalSubTypeId = subType, Start = T(from), End = T(to), ResourceMembershipId = membership };
        }

        static string S(TimeCollection entries) { return string.Join(" ", entries.List.Select(e => e.D0.ToString("HH:mm") + "-" + e.D1.ToString("HH:mm"))); }

        static string[] S(IEnumerable<ResultingInterval> intervals)
        {
            return intervals.Select(r => string.Format("{0:HH:mm}-{1:HH:mm} {2} {3}", r.Start, r.End, r.IntervalSubTypeId, r.ReasonId)).ToArray();
        }

        // 105: overtime windows before and after the merged plan (its excluded types), then the condition's unplanned time;
        // one resource membership only.
        [Fact]
        public void OvertimeScheduleHasRelativeWindowsAroundThePlanAndTheRestOfTheCondition()
        {
            var configuration = new OvertimeRuleConfiguration
            {
                Header = new OvertimeRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = 2 },
                IntervalsRelative = new[] { new OvertimeRelativeRuleInterval { condition = new WDay("mo,tu,we,th,fr"),
                    range = new RangeXmlCoded { d0 = "PT0S", d1 = "PT2H" }, IntervalSubTypeIdOvertime = 3 } },
                Intervals = new[] { new OvertimeRuleInterval { condition = new WDay("mo"), IntervalSubTypeIdPlannedAttendance = 5 } }
            };
            IRule rule = Create(3, configuration);
            var plan = new List<EffectiveScheduleInterval> { Planned(102, 8, 12, 1), Planned(102, 12, 16), Planned(109, 20, 21) };
            List<EffectiveScheduleInterval> effective = rule.GetEffectiveSchedule(plan, new List<EffectiveScheduleInterval>(), Monday, Monday.AddDays(1));
            Assert.Equal(new[] { "06-08 103 1", "16-18 103 1", "00-06 105 1", "18-00 105 1" },
                effective.Select(e => string.Format("{0:HH}-{1:HH} {2} {3}", e.Start, e.End, e.IntervalSubTypeId, e.ResourceMembershipId)));

            plan.Add(Planned(102, 17, 18, 2));
            Assert.Throws<NotImplementedException>(() => rule.GetEffectiveSchedule(plan, new List<EffectiveScheduleInterval>(), Monday, Monday.AddDays(1)));
        }

        // 105: on a contract's work days, each day's relative windows before and after its plan keep to the condition.
        [Fact]
        public void OvertimeScheduleOfWorkDaysKeepsBothRelativeWindowsToTheCondition()
        {
            IRule rule = Create(3, new OvertimeRuleConfiguration
            {
                Header = new OvertimeRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = 2 },
                IntervalsRelative = new[] { new OvertimeRelativeRuleInterval { condition = new WDay("mo"),
                    range = new RangeXmlCoded { d0 = "PT0S", d1 = "PT2H" }, IntervalSubTypeIdOvertime = 3 } }
            });
            var days = new LanvoTo.Contract.Base.CreateWorkDayCollection(new WorkDayOptions { MaxFreePeriodDuringWorkDay = TimeSpan.FromHours(8),
                MaxWorkDayLength = TimeSpan.FromHours(16) }, new List<IWorkPass> { Planned(102, 8, 16), Planned(102, 32, 40) }, Monday, Monday.AddDays(2));
            List<EffectiveScheduleInterval> effective = rule.GetEffectiveSchedule(days, new List<EffectiveScheduleInterval>(), Monday, Monday.AddDays(2));
            Assert.Equal(new[] { "05 06-08 103", "05 16-18 103" }, effective.Select(e => string.Format("{0:dd HH}-{1:HH} {2}", e.Start, e.End, e.IntervalSubTypeId)));
        }

        // 105: a rule with relative intervals only (no plain ones) evaluates a day without booking any overtime.
        [Fact]
        public void OvertimeRuleWithOnlyRelativeIntervalsEvaluatesTheDay()
        {
            IRule rule = Create(3, new OvertimeRuleConfiguration
            {
                Header = new OvertimeRuleConfigurationHeader { IntervalSubTypeIdAttendance = 1, IntervalSubTypeIdPlannedAttendance = 2 },
                IntervalsRelative = new[] { new OvertimeRelativeRuleInterval { condition = new WDay("mo,tu,we,th,fr"),
                    range = new RangeXmlCoded { d0 = "PT0S", d1 = "PT2H" }, IntervalSubTypeIdOvertime = 3 } }
            });
            var resulting = new List<ResultingInterval> { new ResultingInterval { IntervalSubTypeId = 101, Start = T(8), End = T(18) },
                new ResultingInterval { IntervalSubTypeId = 102, Start = T(8), End = T(16) } };
            List<ResultingInterval> result = rule.Evaluate(resulting, new List<Registration>(), new List<EffectiveScheduleInterval> { Planned(103, 16, 18) }, Day);
            Assert.Equal(new[] { "08:00-18:00 101 ", "08:00-16:00 102 " }, S(result));
        }

        // 107: relative overtime is the condition's time outside the plan that lies in the range's windows before and after it.
        [Fact]
        public void RelativeOvertimeScheduleKeepsToTheRangeWindowsAroundThePlan()
        {
            IRule rule = Create(4, new LanvoTo.Rule.Overtime.Relative.OvertimeRelativeRuleConfiguration
            {
                Header = new OvertimeRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = 2 },
                Intervals = new[] { new LanvoTo.Rule.Overtime.Relative.OvertimeRelativeRuleInterval { condition = new WDay("mo,tu,we,th,fr"),
                    range = new LanvoTo.Rule.Overtime.Relative.RangeXmlCoded { d0 = "PT0S", d1 = "PT2H" }, IntervalSubTypeIdPlannedAttendance = 3 } }
            });
            List<EffectiveScheduleInterval> effective = rule.GetEffectiveSchedule(new List<EffectiveScheduleInterval> { Planned(102, 8, 16, 1) }, new List<EffectiveScheduleInterval>(), Monday, Monday.AddDays(1));
            Assert.Equal(new[] { "06-08 103 1", "16-18 103 1" },
                effective.Select(e => string.Format("{0:HH}-{1:HH} {2} {3}", e.Start, e.End, e.IntervalSubTypeId, e.ResourceMembershipId)));
        }

        // 108: extra attendance inside the part-time windows becomes part-time overtime, with the reason of the nearest
        // registration carrying one of the rule's reasons; that time leaves the extra attendance.
        [Fact]
        public void PartTimeOvertimeTakesExtraAttendanceInsideItsWindows()
        {
            IRule rule = Create(5, new PartTimeOvertimeRuleConfiguration { Header = new PartTimeOvertimeRuleConfigurationHeader { IntervalSubTypeIdPartTimeOvertime = 3 } },
                new RuleIntervalConfig { IntervalSubTypeId = 103, ReasonId = 7 }, new RuleIntervalConfig { IntervalSubTypeId = 103, ReasonId = 9 });
            var windows = new List<EffectiveScheduleInterval> { Planned(103, 16, 17), Planned(110, 17, 18), Planned(103, 18, 19) };
            var registrations = new List<Registration> { new Registration { Time = T(15), ReasonId = 7 }, new Registration { Time = T(16.5), ReasonId = 8 },
                new Registration { Time = T(18.75), ReasonId = 9 } };
            TimeCollection extra = new TimeCollection(T(16), T(18.5));
            List<ResultingInterval> result = rule.EvaluateExtraAttendance(ref extra, new List<ResultingInterval>(), registrations, windows, Day);
            Assert.Equal(new[] { "16:00-17:00 103 7", "18:00-18:30 103 9" }, S(result));
            Assert.Equal("17:00-18:00", S(extra));

            IRule unset = Create(5, new PartTimeOvertimeRuleConfiguration { Header = new PartTimeOvertimeRuleConfigurationHeader() });
            Assert.Throws<InvalidOperationException>(() => unset.EvaluateExtraAttendance(ref extra, new List<ResultingInterval>(), registrations, windows, Day));
        }

        // 108: Evaluate books the attendance beyond the plan that lies inside the part-time windows.
        [Fact]
        public void PartTimeOvertimeEvaluateBooksAttendanceBeyondThePlan()
        {
            IRule rule = Create(5, new PartTimeOvertimeRuleConfiguration { Header = new PartTimeOvertimeRuleConfigurationHeader {
                IntervalSubTypeIdAttendance = 1, IntervalSubTypeIdPlannedAttendance = 2, IntervalSubTypeIdPartTimeOvertime = 3 } },
                new RuleIntervalConfig { IntervalSubTypeId = 103, ReasonId = 7 });
            var resulting = new List<ResultingInterval> { new ResultingInterval { IntervalSubTypeId = 101, Start = T(8), End = T(18) },
                new ResultingInterval { IntervalSubTypeId = 102, Start = T(8), End = T(16) } };
            var registrations = new List<Registration> { new Registration { Time = T(8), ReasonId = 7 } };
            List<ResultingInterval> result = rule.Evaluate(resulting, registrations, new List<EffectiveScheduleInterval> { Planned(103, 16, 17) }, Day);
            Assert.Equal(new[] { "16:00-17:00 103 7" }, S(result.Skip(2)));
        }

        // 109: extra attendance in the part-time windows is paid up to full time (the full-time intervals count first); with
        // emitOvertimeIntervalsIfReasonMatched nothing is paid without a registration carrying one of the rule's reasons.
        [Fact]
        public void RelativePartTimeOvertimeIsPaidUpToFullTime()
        {
            var header = new PartTimeOvertimeRelativeRuleConfigurationHeader { xmlCodedFullTimeWorkingHours = "PT8H", IntervalSubTypeIdPartTimeOvertime = 3, IntervalSubTypeIdFullTime = 4 };
            var ours = new RuleIntervalConfig { IntervalSubTypeId = 103, ReasonId = 7 };
            var fullTime = new List<ResultingInterval> { new ResultingInterval { IntervalSubTypeId = 104, Start = T(8), End = T(14) } };
            var windows = new List<EffectiveScheduleInterval> { Planned(103, 6, 8), Planned(103, 16, 18) };
            var registrations = new List<Registration> { new Registration { Time = T(5), ReasonId = 7 } };

            IRule rule = Create(6, new PartTimeOvertimeRelativeRuleConfiguration { Header = header }, ours);
            TimeCollection extra = new TimeCollection(new TimeEntry(T(6.5), T(8)), new TimeEntry(T(16), T(18.5)));
            Assert.Equal(new[] { "06:30-08:00 103 7", "16:00-16:30 103 7" }, S(rule.EvaluateExtraAttendance(ref extra, fullTime, registrations, windows, Day)));
            Assert.Equal("16:30-18:30", S(extra));

            header.emitOvertimeIntervalsIfReasonMatched = true;
            rule = Create(6, new PartTimeOvertimeRelativeRuleConfiguration { Header = header }, ours);
            extra = new TimeCollection(T(16), T(18.5));
            registrations[0].ReasonId = 8;
            Assert.Empty(rule.EvaluateExtraAttendance(ref extra, fullTime, registrations, windows, Day));
            Assert.Equal("16:00-18:30", S(extra));
        }
    }
}
