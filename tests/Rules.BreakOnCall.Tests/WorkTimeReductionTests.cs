using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Contracts;
using LanvoTo.Rule.Helpers;
using LanvoTo.Rule.WorkTimeReduction;
using PRITANEX.Shared.DateSet;
using Xunit;

namespace Rules.BreakOnCall.Tests
{
    public class WorkTimeReductionTests
    {
        // 2 minutes per qualifying hour plus 0.35 carried as a fraction: the whole minutes of the fraction go into the
        // day's reduction, the rest passes to the next day in the status; the qualifying hours count up to the reference.
        [Fact]
        public void StatusCarriesTheFractionalRemainderFromDayToDay()
        {
            WorkTimeReductionRuleConfiguration config = (WorkTimeReductionRuleConfiguration)new WorkTimeReductionRuleEditor().Create("e").NewDefaultValues(null);
            config.Header.IntervalSubTypeIdReferenceHours = 2;
            config.Header.IntervalSubTypeIdQualifyingHours = 3;
            config.Header.IntervalSubTypeIdReusltingHours = 5;
            IRule rule = RuleTests.Create(new WorkTimeReductionRuleControl(), config);
            WorkTimeReductionStatus status = new WorkTimeReductionStatus { MinutesPerHour = 2, MinutesPerHourRest = 0.35 };

            DateTime monday = new DateTime(2026, 1, 5), tuesday = monday.AddDays(1), wednesday = monday.AddDays(2);
            ResultingInterval reduction1 = Day(rule, status, monday, 8).Single(r => r.IntervalSubTypeId == 105);
            Assert.Equal(0.8, status.CurrentAcumulatedRest, 6);
            ResultingInterval reduction2 = Day(rule, status, tuesday, 6).Single(r => r.IntervalSubTypeId == 105);
            Assert.Equal(0.9, status.CurrentAcumulatedRest, 6);
            // 16 + 2 minutes, then 12 + 2 (0.8 + 6 x 0.35 = 2.9), each ending with the day's last qualifying interval.
            Assert.Equal(new[] { 18.0, 14.0 }, new[] { reduction1, reduction2 }.Select(r => r.Length.Value.TotalMinutes));
            Assert.Equal(new[] { monday.AddHours(17), tuesday.AddHours(17) }, new[] { reduction1.End, reduction2.End });
            Assert.Equal(reduction1.End.AddMinutes(-18), reduction1.Start);

            // A day without reference hours adds nothing and leaves the remainder.
            Assert.Equal(2, Day(rule, status, wednesday, 0).Count);
            Assert.Equal(0.9, status.CurrentAcumulatedRest, 6);
        }

        // Qualifying 08-12 and 13-17 (type 103), reference hours from 08:00 (type 102).
        static List<ResultingInterval> Day(IRule rule, WorkTimeReductionStatus status, DateTime day, int referenceHours)
        {
            List<ResultingInterval> intervals = new List<ResultingInterval> {
                new ResultingInterval { IntervalSubTypeId = 103, Start = day.AddHours(8), End = day.AddHours(12) },
                new ResultingInterval { IntervalSubTypeId = 103, Start = day.AddHours(13), End = day.AddHours(17) } };
            if (referenceHours > 0)
                intervals.Add(new ResultingInterval { IntervalSubTypeId = 102, Start = day.AddHours(8), End = day.AddHours(8 + referenceHours) });
            return rule.Evaluate(status, intervals, new List<Registration>(), new List<EffectiveScheduleInterval>(), new TimeCollection(day, day.AddDays(1)));
        }
    }
}
