/*
 * Checks that the absence rule reports each of its configured interval types for the Absence
 * group, keeping a standard type where one is set.
 */
using System;
using System.Linq;
using LanvoTo.Contracts;
using LanvoTo.Rule.Absence;
using Xunit;

namespace Rules.Tests
{
    // 082: the absence rule lists the contract's absence intervals for its group.
    public class AbsenceRuleTests
    {
        [Fact]
        public void AbsenceIntervalsAreListedWithoutAnImproperAbsenceType()
        {
            RuleConfig config = RuleConfigTests.Config("<AbsenceRuleConfiguration><Header /></AbsenceRuleConfiguration>");
            // These replace the empty interval list from Config, and the ids are given as local
            // ids.
            config.RuleIntervalConfigs = new[] { new RuleIntervalConfig { IntervalSubTypeId = 107, IntervalStandardTypeId = 3 }, new RuleIntervalConfig { IntervalSubTypeId = 108 } };
            IRule rule = new AbsenceRuleControl().CreateRule(config);

            ScheduleIntervalType[] types = rule.GetIntervalsForGroup(IntervalGroup.Absence);
            // The 108 interval has no standard type and comes back as -1, while 107 keeps its 3;
            // the subtype ids come back unchanged.
            Assert.Equal(new[] { "107 3", "108 -1" }, types.Select(t => t.IntervalSubTypeId + " " + t.IntervalStandardTypeId));
        }
    }
}
