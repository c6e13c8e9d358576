/*
 * Each test builds one payroll system over the January 2024 period with the memberships of
 * Data.Unit(), runs its payroll action and reads back the files the run wrote into the Run's
 * directory. Export makes a system named "Lon" with the default account codes unless others are
 * given. It checks that the returned message reports a completed run before the test looks at the
 * output. The expected lines reflect the stored data. Employee 1001 has 8 attendance hours on
 * Monday the 8th, and on Tuesday 6 attendance hours, 1 overtime hour and 2 absence hours. Employee
 * 1002 has 8 attendance hours and 1.5 flex hours on Monday.
 */
using System;
using System.Linq;
using System.Reflection;
using LanvoTo.Payroll;
using LanvoTo.WebTime.Bocif;
using Xunit;
using static Payroll.Tests.Data;

namespace Payroll.Tests
{
    // The run action of each payroll system, for January 2024 and the unit of Data.Unit(), writes
    // the payroll file in the system's layout with the data stored.
    public class FormatTests
    {
        /// <summary>
        /// Attendance, overtime, absence and flex under codes 110, 310, 400 and 500, all counted in
        /// decimal hours.
        /// </summary>
        static readonly PayrollAccountCode[] Codes =
        {
            Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour), Code("310", Overtime, PayrollAccountCodeUnit.DecimalHour),
            Code("400", Absence, PayrollAccountCodeUnit.DecimalHour), Code("500", Flex, PayrollAccountCodeUnit.DecimalHour),
        };

        /// <summary>
        /// The make function receives the system and the memberships, so one helper serves every
        /// payroll service constructor; an empty codes array falls back to Codes.
        /// </summary>
        static string Export(Run run, Func<PayrollSystem, Memberships, IPayrollSystem> make, params PayrollAccountCode[] codes)
        {
            Memberships m = new Memberships(Unit());
            // Every run gets the same Id(50) and Period, so all outputs cover the same days.
            string message = make(Data.System("Lon", Options(Period.Start, Period.End), codes.Length == 0 ? Codes : codes), m).PayrollAction(Id(50), Period);
            Assert.Contains("Lönekörningen har gått klart!", message);
            return message;
        }

        [Fact]
        public void HuldtLillevikWritesFixedWidthRecords()
        {
            using (Run run = new Run())
            {
                Export(run, (s, m) => new LanvoTo.Payroll.HuldtLillevik.HuldtLillevikPayrollService(s, m, null));
                string[] lines = run.Lines("_Lon.txt");
                // Six records: four for 1001 (attendance on two days, overtime and absence) and
                // two for 1002.
                Assert.Equal(6, lines.Length);
                // AnstNr 6, Löneart 5, Avd/Projekt/Element1-5 (7 x 12), Datum DDMMYY, Antal 10 (hours and hundredths)
                string first = lines[0];
                // Offsets follow the layout: 6 for the employee number, plus 5 for the code, plus
                // 7 × 12 for the dimension fields, gives 95, where the six-digit date starts; the
                // quantity then starts at 101.
                Assert.Equal("001001", first.Substring(0, 6));
                Assert.Equal("00110", first.Substring(6, 5));
                Assert.Equal("080124", first.Substring(95, 6));
                // 8 hours is written as 800 hundredths, zero-padded to ten digits; the last record
                // holds 1.50 hours of code 500.
                Assert.Equal("0000000800", first.Substring(101, 10));
                Assert.Equal("0000000150", lines[5].Substring(101, 10));
                Assert.Equal("00500", lines[5].Substring(6, 5));
            }
        }

        [Fact]
        public void LandeNiaWritesCommaSeparatedRecords()
        {
            using (Run run = new Run())
            {
                Export(run, (s, m) => new LanvoTo.Payroll.LandeNia.LandeNiaPayrollService(s, m, null));
                // One row per employee, day and code, with the hours to two decimals padded to
                // nine characters and the same date as start and end.
                Assert.Equal(new[]
                {
                    "1001,,110,000008.00,20240108,20240108,,,", "1001,,110,000006.00,20240109,20240109,,,", "1001,,310,000001.00,20240109,20240109,,,",
                    "1001,,400,000002.00,20240109,20240109,,,", "1002,,110,000008.00,20240108,20240108,,,", "1002,,500,000001.50,20240108,20240108,,,",
                }, run.Lines("_Lon.txt"));
            }
        }

        [Fact]
        public void IScalaWritesLinesEndingInPlus()
        {
            using (Run run = new Run())
            {
                Export(run, (s, m) => new LanvoTo.Payroll.iScala.iScalaPayrollService(s, m, null));
                string[] lines = run.Lines("_Lon.txt");
                Assert.Equal(6, lines.Length);
                // Lines are trimmed first, so trailing padding cannot hide the final plus sign.
                Assert.All(lines, l => Assert.EndsWith("+", l.TrimEnd()));
                Assert.StartsWith("00100100 0310 ", lines[2]);
                Assert.Contains("0000001.00", lines[2]);
                Assert.Contains("0000001.50", lines[5]);
            }
        }

        [Fact]
        public void KontekWritesRowsetTransactionsAndSchedule()
        {
            using (Run run = new Run())
            {
                Export(run, (s, m) => new LanvoTo.Payroll.Kontek.KontekPayrollService(s, m, null));
                // Transtyp 1 rows carry a transaction with its date range, while the Transtyp 10
                // rows in the schedule file carry one day's scheduled hours.
                Assert.Contains("<z:Tidtransar Transtyp='1' AnstId='1001' Kod='400' DatumFrom='20240109' DatumTom='20240109' Antal='2.00' Kostnadsstalle='' />", run.File("_Lon.txt"));
                Assert.Contains("<z:Tidtransar Transtyp='1' AnstId='1002' Kod='500' DatumFrom='20240108' DatumTom='20240108' Antal='1.50' Kostnadsstalle='' />", run.File("_Lon.txt"));
                Assert.Contains("<z:Tidtransar Transtyp='10' AnstId='1001' Datum='20240109' Timmar='8.00'/>", run.File("_Schema.txt"));
            }
        }

        [Fact]
        public void AgdaWritesOneScheduleRowPerDay()
        {
            using (Run run = new Run())
            {
                Export(run, (s, m) => new LanvoTo.Payroll.AGDA.AGDAPayrollService(s, m, null));
                string[] rows = run.Lines("_Schema.txt");
                // 8 + 9 days of the period up to each employee's last workday; schedule minutes on worked days
                Assert.Equal(17, rows.Length);
                Assert.StartsWith("00000000100120240108480", rows[7]);
                Assert.StartsWith("00000000100120240107000", rows[6]);
            }
        }

        [Fact]
        public void AgdaGivesUnscheduledDaysBeforeAnAbsenceItsPercentage()
        {
            PayrollAccountCode code = Code("400", Absence, PayrollAccountCodeUnit.Percent);
            // Builds one day of absence: a day with hours gets an 8-hour schedule and the share
            // hours / 8 marked valid, while a day without hours has no schedule and no share.
            Func<int, double, LanvoTo.Payroll.Base.PayrollAccountGroupingSums> day = (d, hours) => new LanvoTo.Payroll.Base.PayrollAccountGroupingSums
            {
                AccountCode = code, AccountValue = new LanvoTo.Payroll.Base.PayrollAccountValue(TimeSpan.FromHours(hours), hours > 0 ? 1 : 0),
                SchemaWorkTime = TimeSpan.FromHours(hours > 0 ? 8 : 0), AccountStartDate = Monday.AddDays(d), percent = hours > 0 ? hours / 8 : (double?)null, percentValid = hours > 0,
            };
            // Monday and Tuesday without schedule or time, then 2 of Wednesday's 8 hours
            var days = new System.Collections.Generic.List<LanvoTo.Payroll.Base.PayrollAccountGroupingSums> { day(0, 0), day(1, 0), day(2, 2) };
            // The instance is not kept; building it over the list is what rewrites the entries.
            new LanvoTo.Payroll.AGDA.AbsenceX(days);
            // Wednesday's 2 of 8 hours, 0.25, is given to Monday and Tuesday as well, and all
            // three are then marked valid.
            Assert.Equal(new double?[] { 0.25, 0.25, 0.25 }, days.Select(d => d.percent));
            Assert.All(days, d => Assert.True(d.percentValid));
        }

        [Fact]
        public void AgressoWritesTimeScheduleAndAbsenceFiles()
        {
            using (Run run = new Run())
            {
                Export(run, (s, m) => new LanvoTo.Payroll.Agresso.AgressoPayrollService(s, m, null));
                // The three files are checked in turn: a transaction row, the 0800-1600 schedule
                // of 1001's Monday, and one absence row whose times 1400 to 1600 give 2.00 hours
                // and 25.00 percent of the 8-hour day.
                Assert.Contains(";1001;;110;;;;;;;;6.00;;20240109;20240109;;", run.Lines("_Lon.txt"));
                Assert.Contains(";1001;;0800-1600;;20240108", run.Lines("_Schema.txt"));
                Assert.Equal(new[] { ";1001;;400;;;;;;;;2.00;;20240109;20240109;1400;1600;;;2.00;25.00" }, run.Lines("_Absence.txt"));
            }
        }

        [Fact]
        public void FlexWritesHeaderAndTabSeparatedTransactions()
        {
            using (Run run = new Run())
            {
                Export(run, (s, m) => new LanvoTo.Payroll.Flex_v13.Flex_v13PayrollService(s, m, null));
                string[] lines = run.Lines("_Lon.txt");
                // The header line comes first, and the transactions checked here start at index 4.
                Assert.Equal("Version: 1.3 | Skapad av webTime", lines[0]);
                // a full scheduled day counts as one day, a part of the day as hours
                Assert.Equal("1001\t110\t\t\t\t\t\t\t\t\t\t\t1\tdgr\t\t\t20240108\t20240108", lines[4].TrimEnd('\t'));
                Assert.Equal("1001\t110\t\t\t\t\t\t\t\t\t\t\t6.00\ttim\t\t\t20240109\t20240109", lines[5].TrimEnd('\t'));
                Assert.Contains("1001;8,00;20240109;08:00;20240109;16:00;00;", run.Lines("_Schema.txt"));
            }
        }

        [Fact]
        public void FlexWritesTenCostCentreColumnsWithOrWithoutACostCentre()
        {
            using (Run run = new Run())
            {
                // Only the first member's unit loses its cost centre, so the two employees' rows
                // can be compared.
                ResourceMembership[] unit = Unit();
                unit[0].OrganizationalUnit.CostCentre = null;
                IPayrollSystem sys = new LanvoTo.Payroll.Flex_v13.Flex_v13PayrollService(Data.System("Lon", Options(Period.Start, Period.End),
                    Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour, cc: PayrollAccountCodeCostCentreCodeMode.UseOnlyOverriding)), new Memberships(unit), null);
                Assert.Contains("Lönekörningen har gått klart!", sys.PayrollAction(Id(50), Period));
                // the cost centre, or XXXXXXXXXX for a unit without one, in the second of the ten columns; the quantity follows them
                string[] anna = run.Lines("_Lon.txt").First(l => l.StartsWith("1001\t")).Split('\t');
                string[] bo = run.Lines("_Lon.txt").First(l => l.StartsWith("1002\t")).Split('\t');
                // Index 3 is the second of the ten cost centre columns, and index 12 holds the
                // quantity, one day for each employee.
                Assert.Equal(new[] { "XXXXXXXXXX", "1" }, new[] { anna[3], anna[12] });
                Assert.Equal(new[] { "K60", "1" }, new[] { bo[3], bo[12] });
            }
        }
        [Fact]
        public void HeromaWritesAttendanceWithClosingRecordAndAbsenceHeader()
        {
            using (Run run = new Run())
            {
                // Options start from HeromaOptions.Default and are set for the period, id number,
                // company and corporation. Encode is cleared, and the schedule file goes to an
                // "out" folder that is created before the run.
                var o = LanvoTo.Payroll.Heroma.HeromaOptions.Default;
                o.UserSelection.IntervalStart = Period.Start;
                o.UserSelection.IntervalEnd = Period.End;
                o.UserSelection.IdNumber = "12";
                o.UserSelection.Company = "C1";
                o.UserSelection.Corporation = "K1";
                o.Config.encode = null;
                o.Config.PublishPathSchedule = global::System.IO.Path.Combine(run.Dir, "out");
                o.Config.PublishFileNameSchedule = "franvaro.txt";
                global::System.IO.Directory.CreateDirectory(o.Config.PublishPathSchedule);
                // The service type is looked up by name in the options' assembly and built through
                // Activator with the same three arguments the other services take.
                Type service = typeof(LanvoTo.Payroll.Heroma.HeromaOptions).Assembly.GetType("LanvoTo.Payroll.Heroma.HeromaPayrollService");
                IPayrollSystem sys = (IPayrollSystem)Activator.CreateInstance(service, new object[] { Data.System("Lon", o, Codes), new Memberships(Unit()), null });
                Assert.Contains("Lönekörningen har gått klart!", sys.PayrollAction(Id(50), Period));
                string[] lines = run.Lines("_Lon.txt");
                // overtime and absence (Leave_of_Absence) are "Närvaro" in Heroma's table; plain attendance is not in it
                Assert.Equal(3, lines.Length);
                // The id number "12" is written as 0012, and the employee number is zero-padded to
                // twelve digits.
                Assert.StartsWith("000000001001;0012;;0310;1.00;0;0;2024-01-09;2024-01-09;", lines[0]);
                Assert.Contains(";webTime;;C1;K1;", lines[0]);
                Assert.Equal("999999999999;9999;SLUTPOST;SLUT;2;", lines[2]);
                // The absence file named in the publish settings begins with its header row.
                Assert.StartsWith("Personnr;Namn;Löneart;Benämning;From;Tom;", run.File("franvaro.txt"));
            }
        }
        [Fact]
        public void HogiaWritesFramedRecordsWithPersonSchedules()
        {
            using (Run run = new Run())
            {
                // The options carry the period and transaction type 214006, which starts each
                // transaction record.
                var o = LanvoTo.Payroll.Hogia.HogiaPayrollOptions.Default;
                o.UserSelection.IntervalStart = Period.Start;
                o.UserSelection.IntervalEnd = Period.End;
                o.Config.encode = null;
                o.TransactionType.TransactionType = "214006";
                // One Employments object serves as both the employment service and the contract
                // service.
                Employments e = new Employments(Unit());
                IPayrollSystem sys = new LanvoTo.Payroll.Hogia.HogiaPayrollService(Data.System("Lon", o, Code("L110", Attendance, PayrollAccountCodeUnit.DecimalHour),
                    Code("A400", Absence, PayrollAccountCodeUnit.DecimalHour)), new Memberships(Unit()), e, e);
                Assert.Contains("Lönekörningen har gått klart!", sys.PayrollAction(Id(50), Period));
                string[] lines = run.Lines("_Lon.txt");
                // The file is framed by 000000 and 999999 lines, and a tab-indented line names
                // each employment number.
                Assert.Equal("000000", lines.First());
                Assert.Equal("999999", lines.Last());
                Assert.Contains("\t\tAnställningsnummer=1002", lines);
                // KO_LÖNE_203: type, employee, code, amount, dates and times, and the share of the day's schedule
                string absence = lines.Single(l => l.StartsWith("21400600000001001A400"));
                // The record of 1001's A400 absence must start with its fixed-width fields in the
                // order the comment gives, covering the 9th from 08:00 to 16:00.
                Assert.StartsWith("21400600000001001A400 0000002000000000000000000000000000002024010908:002024010916:002024010920240109", absence);
                // The last six characters give the share of the day's schedule, 2 of 8 hours, as
                // 025.00.
                Assert.Equal("025.00", absence.Trim().Substring(absence.Trim().Length - 6));
                Assert.StartsWith("Filhuvud", run.File("_Schema.txt").TrimStart());
            }
        }
    }
}
