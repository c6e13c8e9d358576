/*
 * Checks that the automatic attest rule, Controls.All[5], created with an empty Header and no
 * interval rules, sets a day holding a subtype 102 interval to Approved, at information level,
 * with any message.
 */
using System.Collections.Generic;
using LanvoTo.Contracts;
using Moq;
using Xunit;

namespace Rules.AccountsAttendance.Tests
{
    // 089: a day without forbidden interval types, holding every required one, needs no attest.
    public class AutomaticAttestRuleTests
    {
        [Fact]
        public void RuleSavedWithoutIntervalRulesApprovesEveryDay()
        {
            string uri = Controls.All[5].GetIdentifier().Uri;
            IRule rule = Controls.All[5].CreateRule(Controls.Config(uri, "<RuleConfiguration><Header /></RuleConfiguration>"));
            var day = new Mock<IWorkDay>();
            rule.Validate(day.Object, new List<ResultingInterval> { new ResultingInterval { IntervalSubTypeId = 102 } });
            day.Verify(d => d.SetStatus(WorkpassStatus.Approved, ViolationLevel.Violation_Information, It.IsAny<string>()));
        }
    }
}
