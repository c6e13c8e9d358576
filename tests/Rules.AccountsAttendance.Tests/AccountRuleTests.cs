/*
 * Drives the account limit and account rounding rules through VerifyAccountLimitAndTransfer, using
 * mocked providers and work days, and compares the returned postings as account:amount strings.
 * Create builds a rule from the shared Controls, Provider mocks the stored balance and the day's
 * schedule, and Booked supplies what is already booked on the account that day. Postings also
 * checks that every posting carries the given time and membership id. The limit rule lists the
 * limited account after the transfer and diff accounts, while the rounding rule lists it first, so
 * the order in each assertion matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Contracts;
using Moq;
using Xunit;

namespace Rules.AccountsAttendance.Tests
{
    // 084 (account limit) and 085 (account rounding): the postings VerifyAccountLimitAndTransfer returns.
    // Exported account ids 1, 2, 3 are the local accounts 101, 102, 103; subtype 2 is 102.
    public class AccountRuleTests
    {
        /// <summary>
        /// The single day every provider and posting refers to; the provider's window runs from it
        /// to the next midnight.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 3, 4);

        /// <summary>
        /// part indexes Controls.All in the order of Controls.Parts: 0 is the limit control, and 1
        /// is the rounding control. header becomes the inner XML of the Header element, so it must
        /// be well-formed elements.
        /// </summary>
        static IRule Create(int part, string header)
        {
            string root = part == 0 ? "AccountLimitRuleConfiguration" : "AccountRoundingRuleConfiguration";
            string uri = Controls.All[part].GetIdentifier().Uri;
            return Controls.All[part].CreateRule(Controls.Config(uri, "<" + root + "><Header>" + header + "</Header></" + root + ">"));
        }

        /// <summary>
        /// GetAccumulatedAmount is set up only for local account 101 and gives the balance stored
        /// before today. Each scheduled subtype becomes a one-hour interval from the start of the
        /// day. Subtypes are local ids, so 102 matches a configured subtype 2, while 3 and 101 do
        /// not.
        /// </summary>
        static Mock<IContractWorkpassProvider> Provider(TimeSpan accumulated, params int[] scheduledSubTypes)
        {
            var provider = new Mock<IContractWorkpassProvider>();
            provider.Setup(p => p.From).Returns(Day);
            provider.Setup(p => p.End).Returns(Day.AddDays(1));
            provider.Setup(p => p.GetAccumulatedAmount(101)).Returns(accumulated);
            provider.Setup(p => p.GetScheduleIntervals(Day, Day.AddDays(1))).Returns(
                scheduledSubTypes.Select(s => new EffectiveScheduleInterval { IntervalSubTypeId = s, Start = Day, End = Day.AddHours(1) }).ToArray());
            return provider;
        }

        /// <summary>
        /// null leaves the dictionary empty, meaning nothing was booked on the account today; any
        /// value, even zero, adds a time transaction on local account 101.
        /// </summary>
        static Dictionary<int, AccountTransactionWithOptIntervals> Booked(TimeSpan? onAccount101)
        {
            var booked = new Dictionary<int, AccountTransactionWithOptIntervals>();
            if (onAccount101.HasValue)
                booked.Add(101, AccountTransactionWithOptIntervals.CreateTimeAccount(101, null, Day, onAccount101));
            return booked;
        }

        /// <summary>
        /// A TimeSpan formats as hh:mm:ss with a leading minus when negative, so -2 hours on
        /// account 101 reads 101:-02:00:00.
        /// </summary>
        static string[] Postings(List<AccountTransactionWithOptIntervals> result)
        {
            Assert.All(result, t => { Assert.Equal(Day.AddHours(23), t.Time); Assert.Equal(9, t.ResourceMembershipId); });
            return result.Select(t => t.AccountId + ":" + t.TimeAmount).ToArray();
        }

        /// <summary>
        /// Limits exported account 1 to 8 hours, written as an ISO 8601 duration. Any excess or
        /// shortfall is moved through transfer account 2 and diff account 3, and a warning is
        /// raised on each breach.
        /// </summary>
        const string Transfers = "<accountToLimit>1</accountToLimit><transferAccount>2</transferAccount><diffAccount>3</diffAccount><limitXmlCoded>PT8H</limitXmlCoded><generateWarning>true</generateWarning>";

        [Fact]
        public void AccountLimit_TransfersTheExcessOrShortfallAndWarns()
        {
            // Max 8h: 7h stored plus 3h booked today is 2h over.
            IRule max = Create(0, Transfers + "<maxLimit>true</maxLimit><Description>Max 8h</Description>");
            var day = new Mock<IWorkDay>();
            // The -2h posting on 101 brings the 10h balance back down to exactly 8h.
            var result = max.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromHours(7)).Object, day.Object, Booked(TimeSpan.FromHours(3)), 9, Day.AddHours(23));
            Assert.Equal(new[] { "102:02:00:00", "103:02:00:00", "101:-02:00:00" }, Postings(result));
            // The warning text ends with the rule's Description.
            day.Verify(d => d.SetStatus(WorkpassStatus.ViolationRule, ViolationLevel.Warning, "Ett konto har ett värde som överstiger tillåtet värde. Regel: Max 8h"));

            // Min 8h: 6h is 2h short; the absolute account gets +2h, the signed one -2h.
            IRule min = Create(0, Transfers);
            day = new Mock<IWorkDay>();
            // Without maxLimit the limit acts as a minimum: 5h stored plus 1h booked is 6h, and
            // +2h on 101 lifts it to 8h.
            result = min.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromHours(5)).Object, day.Object, Booked(TimeSpan.FromHours(1)), 9, Day.AddHours(23));
            Assert.Equal(new[] { "102:02:00:00", "103:-02:00:00", "101:02:00:00" }, Postings(result));
            // With no Description configured, a fixed placeholder text takes its place in the
            // warning.
            day.Verify(d => d.SetStatus(WorkpassStatus.ViolationRule, ViolationLevel.Warning, "Ett konto har ett värde som understiger tillåtet värde. Regel: <Fältet beskrivning i regeln konto-begränsning är ej ifylld>"));
        }

        [Fact]
        public void AccountLimit_ChecksOnlyWhenCrossedAndBookedOrOnItsBorderDay()
        {
            IRule max = Create(0, Transfers + "<maxLimit>true</maxLimit>");
            // A strict mock throws on any call, so these two cases also prove that no warning is
            // set. In the first, 5h plus 3h equals the 8h limit exactly, which is no breach.
            var day = new Mock<IWorkDay>(MockBehavior.Strict);
            // Exactly at the limit, or over it with nothing booked on the account today: nothing.
            Assert.Empty(max.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromHours(5)).Object, day.Object, Booked(TimeSpan.FromHours(3)), 9, Day));
            // 20h stored is over the limit, but with nothing booked on the account today the
            // balance is not checked at all.
            Assert.Empty(max.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromHours(20)).Object, day.Object, Booked(null), 9, Day));

            // With a border subtype the stored amount alone counts, but only on a border day scheduling that subtype.
            IRule border = Create(0, Transfers + "<maxLimit>true</maxLimit><IntervalSubTypeIdBorder>2</IntervalSubTypeIdBorder>");
            day = new Mock<IWorkDay>();
            // HasBorderIntervalWorkPass defaults to false on this loose mock, so even with 102
            // scheduled this is not a border day and nothing is posted.
            Assert.Empty(border.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromHours(9), 102).Object, day.Object, Booked(null), 9, Day));
            day.Setup(d => d.HasBorderIntervalWorkPass).Returns(true);
            // Now it is a border day, but only subtype 3 is scheduled, which is not local 102, so
            // again nothing is posted.
            Assert.Empty(border.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromHours(9), 3).Object, day.Object, Booked(null), 9, Day));
            // On a border day scheduling 102, 9h stored is 1h over 8h and is posted as +1h
            // transfer, +1h diff and -1h on 101, with no booking needed.
            Assert.Equal(new[] { "102:01:00:00", "103:01:00:00", "101:-01:00:00" },
                Postings(border.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromHours(9), 102).Object, day.Object, Booked(null), 9, Day.AddHours(23))));

            // Without transfer accounts only the warning is given.
            IRule warnOnly = Create(0, "<accountToLimit>1</accountToLimit><limitXmlCoded>PT8H</limitXmlCoded><maxLimit>true</maxLimit><generateWarning>true</generateWarning>");
            day = new Mock<IWorkDay>();
            // A zero booking is still an entry on 101, unlike Booked(null), and 9h exceeds 8h. The
            // warning is therefore set exactly once, while no posting is returned.
            Assert.Empty(warnOnly.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromHours(9)).Object, day.Object, Booked(TimeSpan.Zero), 9, Day));
            day.Verify(d => d.SetStatus(WorkpassStatus.ViolationRule, ViolationLevel.Warning, It.IsAny<string>()), Times.Once());
        }

        // The minutes part of the balance (stored plus booked) is rounded to a multiple of 15 minutes; the change is
        // booked on the rounded account, its absolute value on the transfer account and its negation on the diff account.
        [Theory]
        [InlineData("RoundMinutesNearast", 60, 7, 8)]
        [InlineData("RoundMinutesNearast", 60, 6, -6)]
        [InlineData("RoundMinutesUp", 60, 1, 14)]
        [InlineData("RoundMinutesDown", 120, 7, -7)]
        [InlineData("RoundMinutesDown", 60, 0, null)]
        [InlineData("RoundMinutesUp", -60, -7, null)]
        public void AccountRounding_RoundsTheMinutesOfTheBalance(string operation, int storedMinutes, int bookedMinutes, int? change)
        {
            // Every case rounds to 15 minutes with transfer account 2 and diff account 3; the work
            // day is passed as null, which these cases do not need.
            IRule rule = Create(1, "<accountToRoundOff>1</accountToRoundOff><operation>" + operation + "</operation><minutesToRoundTo>15</minutesToRoundTo><transferAccount>2</transferAccount><diffAccount>3</diffAccount>");
            var result = rule.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromMinutes(storedMinutes)).Object, null, Booked(TimeSpan.FromMinutes(bookedMinutes)), 9, Day.AddHours(23));
            // Rounding to nearest turns 60 + 7 = 67 minutes into 75, a change of +8, and 66 into
            // 60, a change of -6. Rounding up turns 61 into 75, +14, and rounding down turns 127
            // into 120, -7. A whole 60 minutes changes nothing, and rounding up the negative
            // balance of -67 minutes posts nothing either.
            if (change == null)
                Assert.Empty(result);
            else
                Assert.Equal(new[] { "101:" + TimeSpan.FromMinutes(change.Value), "102:" + TimeSpan.FromMinutes(Math.Abs(change.Value)), "103:" + TimeSpan.FromMinutes(-change.Value) }, Postings(result));
        }

        [Fact]
        public void AccountRounding_PostsNothingWhenOffOrNotScheduled()
        {
            // A step of 0 or 1 minute rounds nothing; without transfer accounts nothing is posted.
            Assert.Empty(Create(1, "<accountToRoundOff>1</accountToRoundOff><minutesToRoundTo>1</minutesToRoundTo><transferAccount>2</transferAccount>")
                .VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromMinutes(67)).Object, null, Booked(null), 9, Day));
            // A 15-minute step would change 67 minutes, so this empty result comes from the
            // missing accounts alone.
            Assert.Empty(Create(1, "<accountToRoundOff>1</accountToRoundOff><minutesToRoundTo>15</minutesToRoundTo>")
                .VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromMinutes(67)).Object, null, Booked(null), 9, Day));

            // Limited to days scheduling subtype 2 (local 102).
            IRule scheduled = Create(1, "<accountToRoundOff>1</accountToRoundOff><minutesToRoundTo>15</minutesToRoundTo><diffAccount>3</diffAccount><IntervalSubTypeIdBorder>2</IntervalSubTypeIdBorder>");
            // Only local subtype 101 is scheduled, which does not match the configured exported
            // subtype 2, so nothing is rounded.
            Assert.Empty(scheduled.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromMinutes(67), 101).Object, null, Booked(null), 9, Day));
            // With 102 scheduled, 67 minutes is rounded by +8 to 75; with no transfer account,
            // only the rounded posting and the diff posting appear.
            Assert.Equal(new[] { "101:00:08:00", "103:-00:08:00" },
                Postings(scheduled.VerifyAccountLimitAndTransfer(Provider(TimeSpan.FromMinutes(67), 102).Object, null, Booked(null), 9, Day.AddHours(23))));
        }
    }
}
