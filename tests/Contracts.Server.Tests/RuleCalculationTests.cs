using System;
using System.Linq;
using LanvoTo.Rule.Break;
using LanvoTo.Rule.Flex.Base;
using LanvoTo.Rule.Overtime.Base;
using PRITANEX.Shared.DateSet;
using Xunit;

namespace Contracts.Server.Tests
{
    // The contract's rules on real workdays, calculated by the shipped server's calc queue (038 EagerCalculationService
    // → WorkpassCalculator → 044 Identity contract → rules).
    public class RuleCalculationTests : IClassFixture<ContractServer>
    {
        readonly ShippedServer m_server;
        public RuleCalculationTests(ContractServer fixture) { m_server = fixture.Server; }

        static readonly DateSet Weekdays = new WDay("mo,tu,we,th,fr");

        // A day stamped 07:30-18:30 against the plan 08:00-17:00 gives attendance (103), a lunch break planned after
        // four hours (093) and overtime in the overtime window beyond the schedule (105).
        [Fact]
        public void StampedDayGivesAttendanceBreakAndOvertime()
        {
            var w = new Workday(m_server);
            int attendance, according;
            w.Identity(out attendance, out according);
            int lunch = w.SubType("Rast"), pause = w.SubType("Paus"), filler = w.SubType("Rastutfyllnad"), overtime = w.SubType("Övertid");
            w.Rule("Break", Workday.Xml(new BreakRuleConfiguration { Header = new BreakRuleConfigurationHeader {
                IntervalSubTypeIdPlannedAttendance = w.Planned, IntervalSubTypeIdBreak = lunch, IntervalSubTypeIdFirstPause = pause, IntervalSubTypeIdSecondPause = pause, IntervalSubTypeIdBreakFiller = filler,
                planBreakIfNotPlanned = true, breakAfter = "PT4H", breakLength = "PT1H", minimumBreakLength = "PT30M",
                firstPauseAfter = "PT0S", firstPauseLength = "PT0S", secondPauseAfter = "PT0S", secondPauseLength = "PT0S" }, Intervals = new BreakRuleInterval[0] }), w.Planned, lunch, pause, filler);
            w.Rule("Overtime", Workday.Xml(new OvertimeRuleConfiguration {
                Header = new OvertimeRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned, IntervalSubTypeIdAttendance = attendance },
                Intervals = new[] { new OvertimeRuleInterval { condition = Weekdays, IntervalSubTypeIdPlannedAttendance = overtime } },
                ExcludeIntervalSubtypes = new[] { new OvertimeRuleIntervalSubtypeToExclude { IntervalSubTypeId = lunch } } }), w.Planned, attendance, overtime, lunch);
            var day = new DateTime(2024, 3, 11);
            w.Hire(day.AddHours(7.5), day.AddHours(18.5)).Calculate(day);

            // The plan split by the lunch break 12:00-13:00; the stamped attendance without the break; overtime before and after the plan.
            Assert.Equal(new[] { w.Planned + " 08:00-12:00 4", w.Planned + " 13:00-17:00 4", attendance + " 07:30-12:00 4.5", attendance + " 13:00-18:30 5.5",
                according + " 08:00-12:00 4", according + " 13:00-17:00 4", lunch + " 12:00-13:00 1", overtime + " 07:30-08:00 0.5", overtime + " 17:00-18:30 1.5" }.OrderBy(t => t, StringComparer.Ordinal),
                w.Results(day));
        }

        // Under a flex rule (097) with a flex window of an hour either side of the planned start, a day stamped
        // 07:30-17:00 gives plus flex 07:30-08:00.
        [Fact]
        public void EarlyStartInTheFlexWindowGivesPlusFlex()
        {
            int plus, minus;
            var w = Flex(out plus, out minus);
            var day = new DateTime(2024, 3, 13);
            w.Hire(day.AddHours(7.5), day.AddHours(17)).Calculate(day);
            Assert.Equal(new[] { plus + " 07:30-08:00 0.5" }, w.Results(day, plus, minus));
        }

        // Under the same flex rule a day stamped 09:00-17:00 gives minus flex 08:00-09:00, stored as a negative length
        // and booked as -1 hour on the flex account.
        [Fact]
        public void LateStartInTheFlexWindowGivesMinusFlex()
        {
            int plus, minus;
            var w = Flex(out plus, out minus);
            var day = new DateTime(2024, 3, 14);
            w.Hire(day.AddHours(9), day.AddHours(17)).Calculate(day);
            Assert.Equal(new[] { minus + " 08:00-09:00 -1" }, w.Results(day, plus, minus));
            Assert.Equal(-1, w.Booked(day, w.BookedOn[minus]));
        }

        // Under the absence rule (082) a day without stamps planned as vacation gives vacation over the plan; under the
        // sick rule (083) the first planned sick day is the waiting day (the employment's weekly hours / 5, 8 hours, the
        // rest of the day sick pay) and the next day, the sickness carried over, is sick pay.
        [Fact]
        public void PlannedAbsenceAndSickDaysWithoutStamps()
        {
            var w = new Workday(m_server);
            int attendance, according;
            w.Identity(out attendance, out according);
            int vacation = w.SubType("Semester"), sick = w.SubType("Sjuk"), improper = w.SubType("Otillåten frånvaro"), waiting = w.SubType("Karens"), sickPay = w.SubType("Sjuklön");
            w.Rule("Absence", "<AbsenceRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>" + w.Planned + "</IntervalSubTypeIdPlannedAttendance><IntervalSubTypeIdAttendanceAccordingToPlan>" + according +
                "</IntervalSubTypeIdAttendanceAccordingToPlan><IntervalSubTypeIdAttendance>" + attendance + "</IntervalSubTypeIdAttendance><IntervalSubTypeIdImproperAbsence>" + improper +
                "</IntervalSubTypeIdImproperAbsence></Header></AbsenceRuleConfiguration>", w.Planned, attendance, according, vacation, sick, improper);
            w.Rule("Absence.Sick", "<AbsenceSickRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>" + w.Planned + "</IntervalSubTypeIdPlannedAttendance><IntervalSubTypeIdAbsenceSick>" + sick +
                "</IntervalSubTypeIdAbsenceSick><IntervalSubTypeIdImproperAbsence>" + improper + "</IntervalSubTypeIdImproperAbsence><NewSicknessAfter>5</NewSicknessAfter><NumberOfRollingMonths>12</NumberOfRollingMonths>" +
                "<MaxNumberOfDayOfQualifyingPeriod>10</MaxNumberOfDayOfQualifyingPeriod><DaysWithoutMedicalCertificate>7</DaysWithoutMedicalCertificate><DaysBeforeWarning>7</DaysBeforeWarning></Header><absenceSickIntervals>" +
                "<AbsenceSickRuleInterval><Rule>DayOfQualifyingPeriod</Rule><startDay>0</startDay><endDay>1</endDay><IntervalSubTypeIdInterval>" + waiting + "</IntervalSubTypeIdInterval></AbsenceSickRuleInterval>" +
                "<AbsenceSickRuleInterval><Rule>SickPeriod</Rule><startDay>1</startDay><endDay>14</endDay><IntervalSubTypeIdInterval>" + sickPay + "</IntervalSubTypeIdInterval></AbsenceSickRuleInterval>" +
                "</absenceSickIntervals><unsocialHoursIntervals /></AbsenceSickRuleConfiguration>", w.Planned, sick, improper, waiting, sickPay);
            DateTime monday = new DateTime(2024, 3, 18), tuesday = monday.AddDays(1), wednesday = monday.AddDays(2);
            w.Absent(vacation, monday).Absent(sick, tuesday, wednesday).Hire().Calculate(monday, 3);

            int[] absence = { vacation, sick, improper, waiting, sickPay };
            Assert.Equal(new[] { vacation + " 08:00-17:00 9" }, w.Results(monday, absence));
            Assert.Equal(new[] { waiting + " 08:00-16:00 8", sickPay + " 16:00-17:00 1" }.OrderBy(t => t, StringComparer.Ordinal), w.Results(tuesday, absence));
            Assert.Equal(new[] { sickPay + " 08:00-17:00 9" }, w.Results(wednesday, absence));
        }

        // The time bank rule (112) turns the day's attendance, at a factor of a half, into time-bank intervals booked on
        // the time-bank account; the account limit rule (084) holds that account at 4 hours and moves the rest to another; the
        // balances come out in the employee's AccountBalance resource.
        [Fact]
        public void TimeBankBooksAttendanceAtItsFactorUpToTheAccountLimit()
        {
            var w = new Workday(m_server);
            int attendance, according;
            w.Identity(out attendance, out according);
            int bank = w.SubType("Tidbank");
            w.BookedOn[bank] = w.NewAccount("Tidbank");
            w.Rule("TimeBank", "<TimeBankRuleConfiguration><Header><IntervalSubTypeIdResult>" + bank + "</IntervalSubTypeIdResult><calcOrder>1</calcOrder></Header><terms><TimeBankRuleTerm>" +
                "<IntervalSubTypeId>" + attendance + "</IntervalSubTypeId><factor>0.5</factor></TimeBankRuleTerm></terms></TimeBankRuleConfiguration>", attendance, bank);
            int overflow = w.NewAccount("Tidbank över gräns");
            w.Refer(w.Rule("Account.Limit", "<AccountLimitRuleConfiguration><Header><accountToLimit>" + w.BookedOn[bank] + "</accountToLimit><transferAccount>" + overflow +
                "</transferAccount><maxLimit>true</maxLimit><limitXmlCoded>PT4H</limitXmlCoded><calcOrder>1</calcOrder></Header></AccountLimitRuleConfiguration>"), w.BookedOn[bank], overflow);
            var day = new DateTime(2024, 3, 22);
            w.Hire(day.AddHours(8), day.AddHours(17)).Calculate(day);
            Assert.Equal(new[] { bank + " 08:00-17:00 4.5" }, w.Results(day, bank));
            Assert.Equal(new[] { 4, 0.5 }, new[] { w.Booked(day, w.BookedOn[bank]), w.Booked(day, overflow) });
            // The day's balances in the employee's AccountBalance resource (the test process's tssystem as an employee login with
            // the administrators' rights group, 122).
            if (w.c.Employee2OURoleAssignment.Load().ToArray().Length == 0)
                TsMasterConfig.ServiceUser.Create(w.c, "System", "tssystem", "tssystem");
            var employee = m_server.Get<LanvoTo.WebTime.Bocif.IBocifService<LanvoTo.WebTime.Bocif.Employee>>("LanvoTo.zalnebex.se/Bocif/Services/IEmployeeService")
                .Get(LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default, w.Employee.ToString(), new LanvoTo.WebTime.Bocif.ViewPeriod(day, day.AddDays(1)), "employment/resourcemembership/accountbalance");
            Assert.Equal(new[] { "Tidbank PT0S PT4H", "Tidbank över gräns PT0S PT30M" }, employee.Employments[0].ResourceMemberships[0].AccountBalance.OfType<LanvoTo.WebTime.Bocif.TimeAccountBalance>()
                .Where(b => b.Account.Name.StartsWith("Tidbank")).Select(b => b.Account.Name + " " + b.BalanceForward + " " + b.Balance).OrderBy(t => t, StringComparer.Ordinal));
        }

        Workday Flex(out int plus, out int minus)
        {
            var w = new Workday(m_server);
            int attendance, according;
            w.Identity(out attendance, out according);
            int window = w.SubType("Flexfönster");
            plus = w.SubType("Plusflex");
            minus = w.SubType("Minusflex");
            w.BookedOn[minus] = w.NewAccount("Flex");
            w.Rule("Flex", Workday.Xml(new FlexRuleConfiguration {
                Header = new FlexRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned, IntervalSubTypeIdAttendance = attendance, IntervalSubTypeIdAttendanceAccordingToPlan = according,
                    MaxMinFlexTime = new FlexRuleRangeXmlCoded { plusFlex = "PT10H", minusFlex = "PT10H" } },
                flexIntervals = new[] { new FlexRuleInterval { intervalOrder = IntervalSubTypeOrder.All, IntervalSubTypeIdParent = w.Planned, IntervalSubTypeIdFlex = window,
                    StartInterval = new FlexRuleRangeXmlCoded { plusFlex = "PT1H", minusFlex = "PT1H" }, EndInterval = new FlexRuleRangeXmlCoded { plusFlex = "PT0S", minusFlex = "PT0S" },
                    IntervalSubTypeIdPlusFlex = plus, IntervalSubTypeIdMinusFlex = minus } } }), w.Planned, attendance, according, window, plus, minus);
            return w;
        }
    }
}