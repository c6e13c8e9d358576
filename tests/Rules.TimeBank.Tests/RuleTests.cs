/*
 * Tests how the account time-bank, interval time-bank and forced reason-code rules evaluate. Each
 * rule is built through Controls.Create from a configuration object. Ids in a configuration are
 * therefore exported ids, while ids in inputs and results are the local ids 100 higher. The
 * account tests pass booked transactions in and read back one result transaction. The interval
 * tests pass resulting and schedule intervals in and read the weighted intervals the rule adds.
 * The reason-code tests place registrations and schedule intervals relative to the current clock
 * and expect a RejectedRegistrationException or no exception at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Contracts;
using PRITANEX.Shared.DateSet;
using Xunit;
using ForceControl = LanvoTo.Rule.Force.ReasonCode.RuleControl;
using Force = LanvoTo.Rule.Force.ReasonCode;
using Bank = LanvoTo.Rule.TimeBank;
using BankAccount = LanvoTo.Rule.TimeBank.Account;

namespace Rules.TimeBank.Tests
{
    // The rule phases that need no workday: exported ids n stand for local ids n + 100 (Controls.Config).
    public class TimeBankAccountRuleTests
    {
        static readonly DateTime Day = new DateTime(2026, 3, 2);

        /// <summary>
        /// Books on result account 101 with calculation order 4. The weighted terms are 102 times
        /// 1.5, 103 times -1 and 105 times 2.
        /// </summary>
        static BankAccount.TimeBankRuleConfiguration Configuration(params BankAccount.TimeBankRuleUnitTerm[] unitTerms)
        {
            return new BankAccount.TimeBankRuleConfiguration
            {
                Header = new BankAccount.TimeBankRuleConfigurationHeader { resultAccountId = 1, calcOrder = 4 },
                terms = new[] { new BankAccount.TimeBankRuleTerm { accountId = 2, factor = 1.5m }, new BankAccount.TimeBankRuleTerm { accountId = 3, factor = -1m },
                    new BankAccount.TimeBankRuleTerm { accountId = 5, factor = 2m } },
                unitTerms = unitTerms,
            };
        }

        /// <summary>
        /// Books 2 hours on time account 102, 30 minutes on time account 103 and 3 units on unit
        /// account 104. Nothing is booked on 105.
        /// </summary>
        static Dictionary<int, AccountTransactionWithOptIntervals> Booked()
        {
            var units = AccountTransactionWithOptIntervals.CreateUnitAccount(104, null, Day);
            units.UnitAmount = 3;
            return new Dictionary<int, AccountTransactionWithOptIntervals>
            {
                { 102, AccountTransactionWithOptIntervals.CreateTimeAccount(102, null, Day, TimeSpan.FromHours(2)) },
                { 103, AccountTransactionWithOptIntervals.CreateTimeAccount(103, null, Day, TimeSpan.FromMinutes(30)) },
                { 104, units },
            };
        }

        [Fact]
        public void BooksTheFactorWeightedSumOfOtherAccountsPlusUnitAndFixedAmountsOnItsResultAccount()
        {
            IRule rule = Controls.Create(typeof(BankAccount.TimeBankRuleControl), Configuration(
                new BankAccount.TimeBankRuleUnitTerm { accountId = 4, factor = "PT30M" }, new BankAccount.TimeBankRuleUnitTerm { factor = "PT15M" }));
            // The 9 passed in comes back as the result's membership id, and the result lands on
            // local account 101.
            AccountTransactionWithOptIntervals result = rule.Evaluate(Booked(), 9, Day.AddHours(23));
            Assert.Equal(101, result.AccountId);
            Assert.Equal(9, result.ResourceMembershipId);
            // 2 h x 1.5 - 30 min + 3 units x 30 min + 15 min; account 5 (105) has nothing booked.
            Assert.Equal(TimeSpan.FromMinutes(180 - 30 + 90 + 15), result.TimeAmount);
            Assert.Equal(4, rule.GetOrder());
        }

        [Fact]
        public void UnitTermsCountOnlyUnitAccountsAndNonEmptyFactors()
        {
            // A unit term on a time account (102) and one without a factor add nothing; no unit terms at all is none.
            IRule rule = Controls.Create(typeof(BankAccount.TimeBankRuleControl), Configuration(
                new BankAccount.TimeBankRuleUnitTerm { accountId = 2, factor = "PT1H" }, new BankAccount.TimeBankRuleUnitTerm { accountId = 4, factor = "" }));
            // Only the weighted terms count here: 2 h x 1.5 = 180 minutes, minus 30 minutes from
            // 103, gives 150. Neither unit term adds anything.
            Assert.Equal(TimeSpan.FromMinutes(150), rule.Evaluate(Booked(), null, Day).TimeAmount);
            // A null unitTerms array behaves like an empty one, giving the same 150 minutes.
            Assert.Equal(TimeSpan.FromMinutes(150), Controls.Create(typeof(BankAccount.TimeBankRuleControl), Configuration(null)).Evaluate(Booked(), null, Day).TimeAmount);
            // A bad duration stops the evaluation.
            IRule bad = Controls.Create(typeof(BankAccount.TimeBankRuleControl), Configuration(new BankAccount.TimeBankRuleUnitTerm { factor = "30 min" }));
            // "30 min" is not an ISO 8601 duration such as PT30M. Creating the rule accepts it, so
            // the error only surfaces when Evaluate parses the factor.
            Assert.Throws<FormatException>(() => bad.Evaluate(Booked(), null, Day));
        }
    }

    public class TimeBankRuleTests
    {
        static readonly DateTime Day = new DateTime(2026, 3, 2);

        /// <summary>
        /// Results get subtype 103 and calculation order 7. Terms weight subtype 101 by 1.5 and
        /// subtype 102 by 0.5. The flags choose the interval group, and fromSchedule switches the
        /// source to the effective schedule.
        /// </summary>
        static Bank.TimeBankRuleConfiguration Configuration(bool overtimeBorder, bool partTimeBorder, bool fromSchedule = false)
        {
            return new Bank.TimeBankRuleConfiguration
            {
                Header = new Bank.TimeBankRuleConfigurationHeader { IntervalSubTypeIdResult = 3, calcOrder = 7, isSchemIntervalOvertimeBorder = overtimeBorder,
                    isSchemIntervalPartTimeOvertimeBorder = partTimeBorder, intervalsFromEffectiveSchema = fromSchedule },
                terms = new[] { new Bank.TimeBankRuleTerm { IntervalSubTypeId = 1, factor = 1.5m }, new Bank.TimeBankRuleTerm { IntervalSubTypeId = 2, factor = 0.5m } },
            };
        }

        [Fact]
        public void IntervalGroupAndOrderComeFromTheConfiguration()
        {
            IRule rule = Controls.Create(typeof(Bank.TimeBankRuleControl), Configuration(false, false));
            Assert.Equal(IntervalGroup.TimeBank, rule.GetIntervalGroup());
            Assert.Equal(7, rule.GetOrder());
            Assert.Equal(IntervalGroup.SchemIntervalOvertimeBorder, Controls.Create(typeof(Bank.TimeBankRuleControl), Configuration(true, false)).GetIntervalGroup());
            // Both flags: the part-time border wins.
            Assert.Equal(IntervalGroup.SchemIntervalPartTimeOvertimeBorder, Controls.Create(typeof(Bank.TimeBankRuleControl), Configuration(true, true)).GetIntervalGroup());
        }

        /// <summary>
        /// Length is optional. When it is null, the rule weighs the span from Start to End.
        /// </summary>
        static ResultingInterval Interval(int subType, double from, double to, TimeSpan? length = null)
        {
            return new ResultingInterval { IntervalSubTypeId = subType, Start = Day.AddHours(from), End = Day.AddHours(to), Length = length };
        }

        /// <summary>
        /// Keeps only result intervals of subtype 103 and formats each as "HH-HH minutes".
        /// Length.Value throws if a weighted interval carries no Length.
        /// </summary>
        static string[] Weighted(List<ResultingInterval> intervals)
        {
            return intervals.Where(i => i.IntervalSubTypeId == 103).Select(i => string.Format("{0:HH}-{1:HH} {2}", i.Start, i.End, i.Length.Value.TotalMinutes)).ToArray();
        }

        [Fact]
        public void AddsOneWeightedIntervalPerMatchingResultingOrScheduleInterval()
        {
            // Worked numbers: 101 from 8 to 10 is 120 minutes x 1.5 = 180. 102 has a given Length
            // of 1 h, so 60 x 0.5 = 30, even though its span is 2 h. Subtype 104 has no term. The
            // result holds the 3 sources plus 2 weighted intervals, and the schedule interval is
            // ignored without the flag.
            var resulting = new List<ResultingInterval> { Interval(101, 8, 10), Interval(102, 10, 12, TimeSpan.FromHours(1)), Interval(104, 12, 13) };
            var schedule = new List<EffectiveScheduleInterval> { new EffectiveScheduleInterval { IntervalSubTypeId = 101, Start = Day.AddHours(7), End = Day.AddHours(8) } };
            List<ResultingInterval> result = Controls.Create(typeof(Bank.TimeBankRuleControl), Configuration(false, false))
                .Evaluate(resulting, new List<Registration>(), schedule, new TimeCollection(Day, Day.AddDays(1)));
            // The sources stay; a given Length wins over the span.
            Assert.Equal(5, result.Count);
            Assert.Equal(new[] { "08-10 180", "10-12 30" }, Weighted(result));

            resulting = new List<ResultingInterval> { Interval(101, 8, 10) };
            // With intervalsFromEffectiveSchema set, only the schedule is weighed: 101 from 7 to 8
            // is 60 x 1.5 = 90. The resulting 8-10 interval adds nothing.
            result = Controls.Create(typeof(Bank.TimeBankRuleControl), Configuration(false, false, true))
                .Evaluate(resulting, new List<Registration>(), schedule, new TimeCollection(Day, Day.AddDays(1)));
            Assert.Equal(new[] { "07-08 90" }, Weighted(result));
        }
    }

    public class ForceReasonCodeRuleTests
    {
        /// <summary>
        /// Planned attendance is local subtype 101 and flex is 102. pre and post are ISO 8601
        /// durations, left unset when null.
        /// </summary>
        static IRule Rule(bool checkAbsence, bool checkExtraTime, string pre = null, string post = null)
        {
            return Controls.Create(typeof(ForceControl), new Force.RuleConfiguration { Header = new Force.RuleConfigurationHeader {
                IntervalSubTypeIdPlannedAttendance = 1, IntervalSubTypeIdFlex = 2, checkAbsence = checkAbsence, checkExtraTime = checkExtraTime, preLength = pre, postLength = post } });
        }

        /// <summary>
        /// Times are offsets in hours from the current clock, because the rule judges registrations
        /// by how near they are to now.
        /// </summary>
        static EffectiveScheduleInterval Planned(int subType, double from, double to)
        {
            DateTime now = DateTime.Now;
            return new EffectiveScheduleInterval { IntervalSubTypeId = subType, Start = now.AddHours(from), End = now.AddHours(to) };
        }

        static void Check(IRule rule, Registration registration, params EffectiveScheduleInterval[] schedule)
        {
            DateTime now = DateTime.Now;
            // Runs the check over a window of 12 hours either side of now. It passes when no
            // exception is thrown.
            rule.PreProcessRegistrations(new List<Registration> { registration }, schedule.ToList(), new TimeCollection(now.AddHours(-12), now.AddHours(12)));
        }

        static Registration At(double minutes, int? reason = null) { return new Registration { Time = DateTime.Now.AddMinutes(minutes), ReasonId = reason }; }

        [Fact]
        public void RegistrationNearNowWithoutReasonCodeInFixedTimeIsRejected()
        {
            // A registration made now, with no reason code and inside planned attendance from 2
            // hours ago to 2 hours ahead, is rejected when absence is checked.
            var e = Assert.Throws<RejectedRegistrationException>(() => Check(Rule(true, false), At(0), Planned(101, -2, 2)));
            Assert.Equal("Registrering i fasttidsintervall", e.Message);
        }

        [Fact]
        public void ReasonCodeFlexAndTimeFarFromNowPass()
        {
            IRule rule = Rule(true, false);
            // Reason code 5 lets the same registration through.
            Check(rule, At(0, 5), Planned(101, -2, 2));
            // A flex interval covering now lets it through without a reason code.
            Check(rule, At(0), Planned(101, -2, 2), Planned(102, -0.5, 0.5));
            // One minute each way unless both lengths are configured.
            Check(rule, At(-5), Planned(101, -2, 2));
            Check(Rule(true, false, "PT10M"), At(-5), Planned(101, -2, 2));
            // With both lengths at 10 minutes, a registration 5 minutes ago falls inside the
            // window and is rejected.
            Assert.Throws<RejectedRegistrationException>(() => Check(Rule(true, false, "PT10M", "PT10M"), At(-5), Planned(101, -2, 2)));
        }

        [Fact]
        public void ExtraTimeIsCheckedOnlyWhenConfigured()
        {
            // Now lies before planned attendance, which starts in 1 hour. With only absence
            // checked this passes, and with extra time checked it is rejected.
            Check(Rule(true, false), At(0), Planned(101, 1, 3));
            var e = Assert.Throws<RejectedRegistrationException>(() => Check(Rule(false, true), At(0), Planned(101, 1, 3)));
            Assert.Equal("Registrering i övertidsintervall utan orsakskod.", e.Message);
            // Inside flex is not extra time.
            Check(Rule(false, true), At(0), Planned(101, 1, 3), Planned(102, -1, 1));
        }
    }
}
