using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Rule.Border;
using LanvoTo.Rule.Break.Multiple;
using LanvoTo.Rule.CalledIn;
using LanvoTo.Rule.Flex.Base;
using LanvoTo.Rule.Flex.Conditional;
using LanvoTo.Rule.Flex.Scheduled;
using LanvoTo.Rule.Overtime.Base;
using LanvoTo.Rule.UnsocialWorkingHours;
using LanvoTo.Rule.WorkTimeReduction;
using PRITANEX.Shared.DateSet;
using Xunit;
using Attest = LanvoTo.Rule.Automatic.Attest;
using Registration = LanvoTo.Rule.Automatic.Registration;
using PartTimeOvertime = LanvoTo.Rule.PartTimeOvertime;
using PartTimeRelative = LanvoTo.Rule.PartTimeOvertime.Relative;
using Relative = LanvoTo.Rule.Overtime.Relative;

namespace Contracts.Server.Tests
{
    // Each remaining rule, configured on an Identity contract (044) beside the identity rule (103), changes the
    // day the shipped server's calc queue calculates from the stamps; one family per rule, its edge cases in the same day.
    public class RuleEffectTests : IClassFixture<ContractServer>
    {
        readonly ShippedServer m_server;
        public RuleEffectTests(ContractServer fixture) { m_server = fixture.Server; }

        static readonly DateSet Weekdays = new WDay("mo,tu,we,th,fr");
        static DateSet Hours(string from, string to) { return new DateSetAnd(new DateSetDuringExclusive(new DateSetAnd(new DHour(from), new HMin("0")), new DateSetAnd(new DHour(to), new HMin("0"))), Weekdays); }

        // A family's day: the stamps (hours from the day's start), the days calculated from it, what is read back from the calculated day and what is expected.
        class Case { public double[] Stamps; public Func<DateTime, IEnumerable<string>> Read; public string[] Expected; public int Days = 1; }
        static Case Day(double[] stamps, Func<DateTime, IEnumerable<string>> read, params string[] expected) { return new Case { Stamps = stamps, Read = read, Expected = expected }; }
        static readonly double[] Long = { 7.5, 18.5 }, Early = { 7.5, 17 };

        // Each family adds its rule to the contract (the workday, attendance, attendance according to plan) and gives its day.
        static readonly Dictionary<string, Func<Workday, int, int, Case>> Families = new Dictionary<string, Func<Workday, int, int, Case>>
        {
            // 115: worked time in an unsocial period gives its subtype, planned or not (allAttendance); a period not worked gives nothing.
            ["115 unsocial hours"] = (w, attendance, according) =>
            {
                int evening = w.SubType("OB kväll"), morning = w.SubType("OB morgon");
                w.Rule("UnsocialWorkingHours", Workday.Xml(new UnsocialWorkingHoursRuleConfiguration {
                    Header = new UnsocialWorkingHoursRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned, IntervalSubTypeIdAttendance = attendance, allAttendance = true },
                    Intervals = new[] { new UnsocialWorkingHoursRuleInterval { condition = Hours("17", "20"), IntervalSubTypeIdPlannedAttendance = evening },
                        new UnsocialWorkingHoursRuleInterval { condition = Hours("5", "7"), IntervalSubTypeIdPlannedAttendance = morning } },
                    QuilifyingIntervals = new[] { new QualifyingInterval { IntervalSubTypeId = attendance } } }), w.Planned, attendance, evening, morning);
                return Day(Long, d => w.Results(d, evening, morning), evening + " 17:00-18:30 1.5");
            },
            // 107: attendance outside the plan on the condition's days gives relative overtime, before and after the plan.
            ["107 relative overtime"] = (w, attendance, according) =>
            {
                int overtime = w.SubType("Övertid");
                w.Rule("OvertimeRelative", Workday.Xml(new Relative.OvertimeRelativeRuleConfiguration {
                    Header = new OvertimeRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned, IntervalSubTypeIdAttendance = attendance },
                    Intervals = new[] { new Relative.OvertimeRelativeRuleInterval { condition = Weekdays, range = new Relative.RangeXmlCoded { d0 = "PT0S", d1 = "PT1H" }, IntervalSubTypeIdPlannedAttendance = overtime } } }),
                    w.Planned, attendance, overtime);
                return Day(Long, d => w.Results(d, overtime), overtime + " 07:30-08:00 0.5", overtime + " 17:00-18:00 1");
            },
            // 099: the flex window of an interval whose condition holds gives plus flex; one whose condition fails (weekends) gives none.
            ["099 conditional flex"] = (w, attendance, according) =>
            {
                int window = w.SubType("Flexfönster"), plus = w.SubType("Plusflex"), minus = w.SubType("Minusflex"), weekend = w.SubType("Helgflex");
                Func<DateSet, int, int, FlexRuleConditionalInterval> flex = (condition, sub, plusSub) => new FlexRuleConditionalInterval { condition = condition, intervalOrder = IntervalSubTypeOrder.All,
                    IntervalSubTypeIdParent = w.Planned, IntervalSubTypeIdFlex = sub, IntervalSubTypeIdPlusFlex = plusSub, IntervalSubTypeIdMinusFlex = minus,
                    StartInterval = new FlexRuleRangeXmlCoded { plusFlex = "PT1H", minusFlex = "PT1H" }, EndInterval = new FlexRuleRangeXmlCoded { plusFlex = "PT0S", minusFlex = "PT0S" } };
                w.Rule("FlexConditional", Workday.Xml(new FlexRuleConditionalConfiguration {
                    Header = new FlexRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned, IntervalSubTypeIdAttendance = attendance, IntervalSubTypeIdAttendanceAccordingToPlan = according,
                        MaxMinFlexTime = new FlexRuleRangeXmlCoded { plusFlex = "PT10H", minusFlex = "PT10H" } },
                    flexIntervals = new[] { flex(Weekdays, window, plus), flex(new WDay("sa,su"), window, weekend) } }), w.Planned, attendance, according, window, plus, minus, weekend);
                return Day(Early, d => w.Results(d, plus, minus, weekend), plus + " 07:30-08:00 0.5");
            },
            // 089: a day that has the required subtype and none of the forbidden ones needs no attest.
            ["089 automatic attest"] = (w, attendance, according) =>
            {
                int overtime = w.SubType("Övertid");
                w.Rule("Automatic.Attest", Workday.Xml(new Attest.RuleConfiguration { Header = new Attest.ConfigurationHeader(), IntervalRules = new[] {
                    new Attest.IntervalRule { intervalSubtypeId = according, intervalAttestRule = Attest.IntervalAttestRule.HasToExist },
                    new Attest.IntervalRule { intervalSubtypeId = overtime, intervalAttestRule = Attest.IntervalAttestRule.MustNotExist } } }), according, overtime);
                return Day(Early, d => w.c.Workpass.Load(o => o.ResourceMembershipId == w.Membership & o.AccountDate >= d & o.AccountDate < d.AddDays(1)).ToArray().Select(p => p.Status + " " + p.ErrorText),
                    LanvoTo.Entities.WorkpassStatus.Ok + " Dagen behöver ej attesteras.");
            },
            // 094: a plan without breaks gets each configured break after its time from the previous one; the stamps keep both.
            ["094 multiple breaks"] = (w, attendance, according) =>
            {
                int pause = w.SubType("Paus"), lunch = w.SubType("Rast"), filler = w.SubType("Rastutfyllnad");
                Func<int, int, string, string, BreakMultipleSetting> setting = (index, sub, after, length) => new BreakMultipleSetting { index = index, registrateMode = RegistrateMode.Optional,
                    IntervalSubTypeIdBreak = sub, IntervalSubTypeIdBreakFiller = filler, planBreakIfNotPlanned = true, breakAfter = after, breakLength = length, minimumBreakLength = "PT0S" };
                w.Rule("Break.Multiple", Workday.Xml(new BreakMultipleRuleConfiguration { Header = new BreakMultipleRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned },
                    BreakSettings = new[] { setting(0, pause, "PT3H", "PT15M"), setting(1, lunch, "PT1H45M", "PT45M") }, Intervals = new BreakMultipleRuleInterval[0] }), w.Planned, pause, lunch, filler);
                return Day(Early, d => w.Results(d, pause, lunch, filler, w.Planned), pause + " 11:00-11:15 0.25", lunch + " 13:00-13:45 0.75",
                    w.Planned + " 08:00-11:00 3", w.Planned + " 11:15-13:00 1.75", w.Planned + " 13:45-17:00 3.25");
            },
            // 109: a plan shorter than full time gets part-time overtime windows before and after it; attendance in them counts
            // up to full time only.
            ["109 relative part-time overtime"] = (w, attendance, according) =>
            {
                int partTime = w.SubType("Mertid");
                w.Rule("PartTimeOvertimeRelative", Workday.Xml(new PartTimeRelative.PartTimeOvertimeRelativeRuleConfiguration { Header = new PartTimeRelative.PartTimeOvertimeRelativeRuleConfigurationHeader {
                    xmlCodedFullTimeWorkingHours = "PT10H", IntervalSubTypeIdAttendance = attendance, IntervalSubTypeIdPlannedAttendance = w.Planned, IntervalSubTypeIdPartTimeOvertime = partTime,
                    IntervalSubTypeIdFullTime = according } }), w.Planned, attendance, according, partTime);
                return Day(Long, d => w.Results(d, partTime), partTime + " 07:30-08:00 0.5", partTime + " 17:00-17:30 0.5");
            },
            // 116: each qualifying hour up to the reference hours gives its whole minutes of reduction at the end of the day
            // (1 hour in 8: 7.5 minutes an hour, the fractional rest carried to the next day: 67 minutes, then 68).
            ["116 working-time reduction"] = (w, attendance, according) =>
            {
                int reduction = w.SubType("ATF");
                w.Rule("WorkTimeReduction", Workday.Xml(new WorkTimeReductionRuleConfiguration { Header = new WorkTimeReductionRuleConfigurationHeader { timeReductionXMLCoded = "PT1H", periodLengthXMLCoded = "PT8H",
                    IntervalSubTypeIdReferenceHours = w.Planned, IntervalSubTypeIdQualifyingHours = according, IntervalSubTypeIdReusltingHours = reduction } }), w.Planned, according, reduction);
                var c = Day(new[] { 8.0, 17, 32, 41 }, d => w.Results(d, reduction).Concat(w.Results(d.AddDays(1), reduction)),
                    reduction + " 15:53-17:00 1.11666666666667", reduction + " 15:52-17:00 1.13333333333333");
                c.Days = 2;
                return c;
            },
            // 095 beside overtime (105): overtime without a called-in reason code gets no compensation and stays as it is.
            ["095 called-in"] = (w, attendance, according) =>
            {
                int overtime = w.SubType("Övertid"), extra = w.SubType("Utryckning");
                w.Rule("Overtime", Workday.Xml(new OvertimeRuleConfiguration { Header = new OvertimeRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned, IntervalSubTypeIdAttendance = attendance },
                    Intervals = new[] { new OvertimeRuleInterval { condition = Weekdays, IntervalSubTypeIdPlannedAttendance = overtime } } }), w.Planned, attendance, overtime);
                w.Rule("CalledIn", Workday.Xml(new CalledInRuleConfiguration { Header = new CalledInRuleConfigurationHeader { minimumCompensationXmlCoded = "PT3H", minimumDistanceToPlannedAttendanceXmlCoded = "PT0S",
                    IntervalSubTypeIdPlannedAttendance = w.Planned }, intervalMap = new[] { new CalledInRuleMap { intervalSubTypeIdOvertime = overtime, intervalSubtypeIdExtra = extra } } }), w.Planned, overtime, extra);
                return Day(Long, d => w.Results(d, overtime, extra), overtime + " 07:30-08:00 0.5", overtime + " 17:00-18:30 1.5");
            },
            // 090: a day with one stamp before the plan's midpoint gets the missing one at the plan's end (none: both at its start and end).
            ["090 automatic registration"] = (w, attendance, according) =>
            {
                w.Rule("Automatic.Registration", Workday.Xml(new Registration.RuleConfiguration { Header = new Registration.RuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned } }), w.Planned);
                return Day(new[] { 7.5 }, d => w.Results(d, attendance), attendance + " 07:30-17:00 9.5");
            },
            // 108: attendance outside the plan counts as part-time overtime inside the schedule's part-time windows only.
            ["108 part-time overtime"] = (w, attendance, according) =>
            {
                int partTime = w.SubType("Mertid");
                w.Plan(partTime, Hours("7", "8")).Plan(partTime, Hours("17", "18"));
                w.Rule("PartTimeOvertime", Workday.Xml(new PartTimeOvertime.PartTimeOvertimeRuleConfiguration { Header = new PartTimeOvertime.PartTimeOvertimeRuleConfigurationHeader {
                    IntervalSubTypeIdAttendance = attendance, IntervalSubTypeIdPlannedAttendance = w.Planned, IntervalSubTypeIdPartTimeOvertime = partTime } }), w.Planned, attendance, partTime);
                return Day(Long, d => w.Results(d, partTime), partTime + " 07:30-08:00 0.5", partTime + " 17:00-18:00 1");
            },
            // 100: attendance in the schedule's flex window before the plan gives plus flex.
            ["100 scheduled flex"] = (w, attendance, according) =>
            {
                int window = w.SubType("Flexfönster"), plus = w.SubType("Plusflex"), minus = w.SubType("Minusflex");
                w.Plan(window, Hours("7", "8"));
                w.Rule("Flex.Scheduled", Workday.Xml(new FlexScheduledRuleConfiguration { Header = new FlexScheduledRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned,
                    IntervalSubTypeIdAttendance = attendance, IntervalSubTypeIdAttendanceAccordingToPlan = according, IntervalSubTypeIdFlexPlanned = window, IntervalSubTypeIdPlusFlex = plus,
                    IntervalSubTypeIdMinusFlex = minus, MaxMinFlexTime = new FlexRuleRangeXmlCoded { plusFlex = "PT10H", minusFlex = "PT10H" } } }), w.Planned, attendance, according, window, plus, minus);
                return Day(Early, d => w.Results(d, plus, minus), plus + " 07:30-08:00 0.5");
            },
            // 092: a border day without plan (Saturday) gets the border interval at its end and a workpass of its own; the day
            // after, without a border, stays an empty workday.
            ["092 border"] = (w, attendance, according) =>
            {
                int border = w.SubType("Periodgräns");
                w.StandardOf[border] = "AccountingPeriodBorder";
                w.Rule("Border", Workday.Xml(new BorderRuleConfiguration { Header = new BorderRuleConfigurationHeader { IntervalSubTypeIdBorder = border, borderRule = new WDay("sa") } }), border);
                var c = Day(Long, d => w.c.Workpass.Load(o => o.ResourceMembershipId == w.Membership & o.AccountDate >= d.AddDays(5) & o.AccountDate < d.AddDays(7)).ToArray().Select(p => p.AccountDate.Value.DayOfWeek + " " + p.Type)
                    .Concat(w.c.PlannedIntervals.Load(o => o.IntervalSubTypeId == border & o.From >= d & o.From < d.AddDays(7)).ToArray().Select(p => p.From.DayOfWeek + " " + p.From.ToString("HH:mm:ss"))),
                    "Saturday 23:59:59", "Saturday Ordinary", "Sunday EmptyWorkday");
                c.Days = 7;
                return c;
            },
        };

        public static IEnumerable<object[]> Names() { return Families.Keys.Select(name => new object[] { name }); }

        [Theory]
        [MemberData(nameof(Names))]
        public void RuleChangesTheCalculatedDay(string family)
        {
            var w = new Workday(m_server);
            int attendance, according;
            w.Identity(out attendance, out according);
            Case c = Families[family](w, attendance, according);
            var day = new DateTime(2024, 4, 1).AddDays(7 * Families.Keys.ToList().IndexOf(family));
            w.Hire(c.Stamps.Select(h => day.AddHours(h)).ToArray());
            // The employment's first calculation (on storing it) first, then the day once more.
            m_server.WaitFor("Done for employment " + w.EmploymentOid + " period[2024-01-01");
            w.Calculate(day, c.Days);
            Assert.Equal(c.Expected.OrderBy(s => s, StringComparer.Ordinal), c.Read(day).OrderBy(s => s, StringComparer.Ordinal));
        }
    }
}
