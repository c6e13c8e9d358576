/*
 * Each test runs a LandeNia payroll over the January 2024 period and reads the comma-separated
 * rows back, so grouping, flags and refusals all show in that one format. Export takes either a
 * ready Memberships or builds one from the given members. This lets a test keep the Memberships
 * and inspect what the run wrote back.
 */
using System;
using System.Linq;
using LanvoTo.Payroll;
using LanvoTo.WebTime.Bocif;
using Xunit;
using static Payroll.Tests.Data;

namespace Payroll.Tests
{
    // The rules of 064's run the formats rest on: grouping over days, the share of the schedule, the
    // processed flags written back, and the runs the code refuses.
    public class RunTests
    {
        /// <summary>
        /// When m is null, a Memberships is built from unit; the returned text is the run's
        /// message, whether success or refusal.
        /// </summary>
        static string Export(Run run, ResourceMembership[] unit, Memberships m, params PayrollAccountCode[] codes)
        {
            IPayrollSystem sys = new LanvoTo.Payroll.LandeNia.LandeNiaPayrollService(Data.System("Lon", Options(Period.Start, Period.End), codes), m ?? new Memberships(unit), null);
            return sys.PayrollAction(Id(50), Period);
        }

        [Fact]
        public void ContinuousGroupingJoinsConsecutiveDays()
        {
            using (Run run = new Run())
            {
                // DateInterval_Interval joins 1001's Monday 8 hours and Tuesday 6 hours into one
                // 14-hour row covering the 8th to the 9th.
                Export(run, Unit(), null, Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeGrouping.DateInterval_Interval));
                Assert.Equal(new[] { "1001,,110,000014.00,20240108,20240109,,,", "1002,,110,000008.00,20240108,20240108,,," }, run.Lines("_Lon.txt"));
            }
        }

        // A grouping the run has no case of its own for (WageType) writes each day, as Date does; Tuesday is not dropped.
        [Fact]
        public void GroupingWithoutACaseOfItsOwnWritesEveryDay()
        {
            using (Run run = new Run())
            {
                Export(run, Unit(), null, Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeGrouping.WageType));
                Assert.Equal(new[] { "1001,,110,000008.00,20240108,20240108,,,", "1001,,110,000006.00,20240109,20240109,,,", "1002,,110,000008.00,20240108,20240108,,," }, run.Lines("_Lon.txt"));
            }
        }

        [Fact]
        public void FullDayGroupingKeepsDaysWithTheSameShareTogether()
        {
            ResourceMembership[] unit =
            {
                Member(1, "1001", "Anna", "Ek", true, Day(Monday, true, Tr(Absence, 8, 4)), Day(Monday.AddDays(1), true, Tr(Absence, 8, 4)),
                    Day(Monday.AddDays(2), true, Tr(Absence, 8, 8))),
            };
            using (Run run = new Run())
            {
                // Monday and Tuesday give the same share and are joined into one 8-hour row for
                // the 8th to the 9th, while Wednesday's full 8 hours form a row of their own.
                Export(run, unit, null, Code("400", Absence, PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeGrouping.DateInterval_and_Day));
                Assert.Equal(new[] { "1001,,400,000008.00,20240108,20240109,,,", "1001,,400,000008.00,20240110,20240110,,," }, run.Lines("_Lon.txt"));
            }
        }

        [Fact]
        public void ProcessedFlagsAreWrittenBackWhenAsked()
        {
            using (Run run = new Run())
            {
                Memberships m = new Memberships(Unit());
                var o = Options(Period.Start, Period.End);
                // With SetPayrollFlag, the run writes the processed flag back through the
                // Memberships.
                o.UserSelection.SetPayrollFlag = true;
                IPayrollSystem sys = new LanvoTo.Payroll.LandeNia.LandeNiaPayrollService(Data.System("Lon", o, Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour)), m, null);
                Assert.Contains("klart", sys.PayrollAction(Id(50), Period));
                // Both members are updated, and every interval of every workday is then marked
                // processed.
                Assert.Equal(2, m.Updated.Count);
                Assert.All(m.Updated.SelectMany(r => r.Workdays).SelectMany(d => d.WorkdayIntervals), wi => Assert.True(wi.Administration.Payroll.IsProcessed));
            }
        }


        [Fact]
        public void RunsWithoutAccountCodesOrTransactionsAreRefused()
        {
            using (Run run = new Run())
            {
                // The only code is made inactive, so the run has no wage types and writes nothing.
                string message = Export(run, Unit(), null, Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour).With(c => c.IsActive = false));
                Assert.Contains("Lönearter saknas. Löneöverföringen avbryts.", message);
                Assert.Empty(run.Lines("_Lon.txt"));
            }
            using (Run run = new Run())
            {
                ResourceMembership[] idle = { Member(1, "1001", "Anna", "Ek", true, Day(Monday, true)) };
                // The member's single interval is already processed, so no transactions remain and
                // the run does not complete.
                idle[0].Workdays[0].WorkdayIntervals[0].Administration.Payroll.IsProcessed = true;
                string message = Export(run, idle, null, Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour));
                Assert.DoesNotContain("klart", message);
                Assert.Empty(run.Lines("_Lon.txt"));
            }
        }
    }

    static class With_
    {
        /// <summary>
        /// Applies the action to o and returns o, so an object can be adjusted inside an argument
        /// list.
        /// </summary>
        public static T With<T>(this T o, Action<T> a) { a(o); return o; }
    }
}
