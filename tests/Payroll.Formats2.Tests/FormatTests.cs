/*
 * Runs the export of each payroll service against the shared test data and checks the files it
 * writes. Opts builds the options a service expects. Export wraps those options and the account
 * codes in a PayrollSystem, constructs the service by reflection and calls PayrollAction for the
 * period, which returns either the success message or the error text. Each test creates a
 * Payroll.Tests.Run before exporting and reads the written files through it by suffix, so the Run
 * must exist first and be disposed after the checks. Records are compared whole or at fixed
 * offsets, with padding trimmed where a layout pads its lines.
 */
using System;
using System.Linq;
using System.Reflection;
using LanvoTo.Payroll;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;
using Xunit;
using static Payroll.Tests.Data;

namespace Payroll.Formats2.Tests
{
    // For 072-081: the run action of each payroll system, for January 2024 and the unit of Data.Unit()
    // (Anna: 8 h Monday, 6 h + 2 h absence + 1 h overtime Tuesday; Bo: 8 h + 1.5 h flex Monday), writes the
    // payroll file in the system's layout with the data stored.
    public class FormatTests
    {
        /// <summary>
        /// Used when a test passes no codes: one code each for attendance, overtime, absence and
        /// flex, all in decimal hours.
        /// </summary>
        static readonly PayrollAccountCode[] Codes =
        {
            Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour), Code("310", Overtime, PayrollAccountCodeUnit.DecimalHour),
            Code("400", Absence, PayrollAccountCodeUnit.DecimalHour), Code("500", Flex, PayrollAccountCodeUnit.DecimalHour),
        };

        // The system's own options (its Default), for the period of Data, as the editors store them.
        internal static object Opts(Type t)
        {
            // The base options type is built from the data period instead of a Default.
            if (t == typeof(PayrollBaseOptions)) return Options(Period.Start, Period.End);
            PropertyInfo p = t.GetProperty("Default", BindingFlags.Static | BindingFlags.Public);
            // Falls back to the parameterless constructor when the type has no public static
            // Default.
            object opt = p != null ? p.GetValue(null) : Activator.CreateInstance(t);
            FieldInfo us = t.GetField("UserSelection");
            // UserSelection and Config are created when the defaults leave them null, so the
            // settings below have an object to write to.
            if (us.GetValue(opt) == null) us.SetValue(opt, Activator.CreateInstance(us.FieldType));
            PayrollBaseSelection s = (PayrollBaseSelection)us.GetValue(opt);
            s.IntervalStart = Period.Start; s.IntervalEnd = Period.End;
            // Clears the attestation and payroll-flag options, so the selection is the whole
            // period's stored data and the run marks nothing.
            s.OnlyAttestedData = false; s.IfPayrollFlagSet = false; s.SetPayrollFlag = false;
            FieldInfo cf = t.GetField("Config");
            if (cf.GetValue(opt) == null) cf.SetValue(opt, PayrollBaseConfig.Default);
            ((PayrollBaseConfig)cf.GetValue(opt)).encode = null;
            return opt;
        }

        internal static string Export(Type service, object options, params PayrollAccountCode[] codes)
        {
            // An empty codes array means the four defaults. The tests find the output files by the
            // suffix "_Lon.txt", which matches the system name given here.
            PayrollSystem sys = Payroll.Tests.Data.System("Lon", options, codes.Length == 0 ? Codes : codes);
            // Only the first public constructor is used; when it takes three arguments, the third
            // is passed as null.
            ConstructorInfo ctor = service.GetConstructors()[0];
            Payroll.Tests.Memberships m = new Payroll.Tests.Memberships(Unit());
            object[] args = ctor.GetParameters().Length == 3 ? new object[] { sys, m, null } : new object[] { sys, m };
            // Returns the run's message text, not the file; the file is read through Run
            // afterwards.
            return ((IPayrollSystem)ctor.Invoke(args)).PayrollAction(Id(50), Period);
        }

        static PayrollAccountCode Typed(PayrollAccountCode c, StandardAccountType type) { c.Account.StandardType = type; return c; }

        [Fact]
        public void NorskHogiaWrites214005RecordsAndClosingLine()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                // The success text is checked first, because a failed run returns its error
                // instead and the file checks would be meaningless.
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollService), Opts(typeof(LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions))));
                string[] lines = run.Lines("_Lon.txt");
                Assert.Equal(7, lines.Length);
                // Index 2 holds code 310 for employee 1001 and index 5 holds code 500 for employee
                // 1002, so each employee's records are written together.
                Assert.StartsWith("2140051001        310 ", lines[2]);
                Assert.Contains("0000001000000000000000000000000000000901202409012024", lines[2]);
                Assert.StartsWith("2140051002        500 ", lines[5]);
                Assert.Contains("0000001500000000000000000000000000000801202408012024", lines[5]);
                // The closing line is padded, hence the Trim.
                Assert.Equal("999999", lines[6].Trim());
            }
        }

        [Fact]
        public void PaxmlWritesTimeAndScheduleTransactions()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.PAXML.PAXMLPayrollService), Opts(typeof(PayrollBaseOptions))));
                // Carriage returns are dropped so the expected fragments can use \n, whatever line
                // ending the writer uses.
                string x = run.File("_Lon.txt").Replace("\r", "");
                // Hours are written with two decimals and a point, one transaction per code and
                // day.
                Assert.Contains("<tidtrans anstid='1001'>\n      <tidkod>400</tidkod>\n      <datum>2024-01-09</datum>\n      <timmar>2.00</timmar>", x);
                Assert.Contains("<tidtrans anstid='1002'>\n      <tidkod>500</tidkod>\n      <datum>2024-01-08</datum>\n      <timmar>1.50</timmar>", x);
                // The schedule lists each day the employee worked, with 8 scheduled hours on each.
                Assert.Contains("<schema anstid='1001'>\n      <dag datum='2024-01-08' timmar='8'/>\n      <dag datum='2024-01-09' timmar='8'/>\n    </schema>", x);
            }
        }

        [Fact]
        public void PersonecLWritesLon02RecordsAndAScheduleFile()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.PersonecL.PersonecLPayrollService), Opts(typeof(LanvoTo.Payroll.PersonecL.PersonecLPayrollOptions))));
                string[] lines = run.Lines("_Lon.txt");
                Assert.Equal(6, lines.Length);
                // Every line, header included, carries the same record prefix.
                Assert.All(lines, l => Assert.StartsWith("LON02", l));
                Assert.StartsWith("LON02     1001        400  2024-01-092024-01-09", lines[3]);
                Assert.Contains("000000200000000000", lines[3]);
                // The schedule goes to its own file ending in "_Schema.txt", and its fields are
                // padded, hence the Trim.
                Assert.Contains(run.Lines("_Schema.txt"), l => l.Trim() == "1001        2024-01-090800");
                Assert.Contains(run.Lines("_Schema.txt"), l => l.Trim() == "1002        2024-01-080800");
            }
        }

        [Fact]
        public void PiHrPlusWritesScheduleThenDayPlacedPayLines()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollService), Opts(typeof(LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollOptions))));
                string[] lines = run.Lines("_Lon.txt");
                // The first line is the B record for employee 1001, ahead of that employee's pay
                // lines.
                Assert.StartsWith("B0000001001      000", lines[0]);
                // The pay code sits at offset 17 and is three characters long; Single fails unless
                // exactly one absence line exists for the employee.
                string absence = lines.Single(l => l.StartsWith("A0000001001") && l.Substring(17, 3) == "400");
                Assert.Contains("00000000000000000200", absence);
            }
        }

        [Fact]
        public void Pol160WritesType160Records()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.POL160.POL160PayrollService), Opts(typeof(LanvoTo.Payroll.POL160.POL160PayrollOptions))));
                string[] lines = run.Lines("_Lon.txt");
                Assert.Equal(6, lines.Length);
                // Whole records are compared after TrimEnd: absence 400 at index 3 and flex 500 at
                // index 5.
                Assert.Equal("16000000       00000010010000        400000000000020000000             000000000", lines[3].TrimEnd());
                Assert.Equal("16000000       00000010020000        500000000000015000000             000000000", lines[5].TrimEnd());
            }
        }

        [Fact]
        public void PolLogicaWritesHeadAndDayLines()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                // Codes carry the N or L prefix this format requires; RuleTests shows a code
                // without one being refused.
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollService), Opts(typeof(LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollOptions)),
                    Code("L110", Attendance, PayrollAccountCodeUnit.DecimalHour), Code("N400", Absence, PayrollAccountCodeUnit.DecimalHour)));
                // 128: the employee's worked days (hours, day, sign); 131: each pay type's hours per day
                Assert.Equal(new[]
                {
                    "12800000       0000001001        800081+800091+", "13100000       0000001001        200091+", "13100000       0000001001        800110083+600110093+",
                    "12800000       0000001002        800081+", "13100000       0000001002        800110083+",
                }, run.Lines("_Lon.txt").Select(l => l.TrimEnd()));
            }
        }

        [Fact]
        public void PolLogicaWritesAShortWageCodeRightAligned()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollService), Opts(typeof(LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollOptions)),
                    Code("L11", Attendance, PayrollAccountCodeUnit.DecimalHour)));
                // The code field is three characters wide: "L110" gave "110" and "L11" gives "
                // 11", so the letter is dropped and the digits are right-aligned.
                Assert.Contains("13100000       0000001001        800 11083+600 11093+", run.Lines("_Lon.txt").Select(l => l.TrimEnd()));
            }
        }

        [Fact]
        public void SoftOneWritesDayTypesScheduleAndPay()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                // Grouping per day is set on both codes; RuleTests shows other groupings being
                // refused.
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.SoftOne.SoftOnePayrollService), Opts(typeof(PayrollBaseOptions)),
                    Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeGrouping.PerDay), Code("400", Absence, PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeGrouping.PerDay)));
                string[] lines = run.Lines("_Lon.txt");
                Assert.Equal("@,0,0.00,0.00,0.00", lines[0]);
                Assert.Equal("@,1,8.00,16.00,8.00", lines[1]);
                Assert.Contains("1001,1,@,2024-01-09", lines);
                Assert.Contains("1002,1,@,2024-01-08", lines);
                // Only the codes passed are exported, so the flex hours have no line. Pay lines
                // run by employee, then day, then code, one line per day.
                Assert.Equal(new[] { "1001,,110,8.00,20240108,20240108,,,,,,", "1001,,110,6.00,20240109,20240109,,,,,,", "1001,,400,2.00,20240109,20240109,,,,,,", "1002,,110,8.00,20240108,20240108,,,,,," },
                    lines.Skip(lines.Length - 4));
            }
        }

        [Fact]
        public void SpcsWritesTaggedEmployeeBlocks()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.SPCS.SPCSPayrollService), Opts(typeof(PayrollBaseOptions))));
                // Lines are trimmed because the tagged lines may carry indentation.
                string[] lines = run.Lines("_Lon.txt").Select(l => l.Trim()).ToArray();
                Assert.Equal(new[] { "#FLAGGA 0", "#PROGRAM webTime" }, lines.Take(2));
                Assert.Equal("#PERIODFROM 20240101", lines[3]);
                // The employee block is found by its #ANST tag, so the check does not depend on
                // how many lines come before it.
                int bo = Array.IndexOf(lines, "#ANST 1002");
                // Each #LART line is followed by an empty "[", "]" pair. The hours use a decimal
                // comma while the following field keeps a point.
                Assert.Equal(new[] { "{", "#LART 110 8,00 0.00", "[", "]", "#LART 500 1,50 0.00", "[", "]", "}" }, lines.Skip(bo + 1).Take(8));
                Assert.Contains("#LART 400 2,00 0.00", lines);
            }
        }

        [Fact]
        public void SvLonWritesAbsence45PayAnd52ScheduleDay43()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                // Only overtime and a two-digit absence code are passed; plain attendance would be
                // refused, as RuleTests shows.
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.SvLon.SvLonPayrollService), Opts(typeof(LanvoTo.Payroll.SvLon.SvLonPayrollOptions)),
                    Code("310", Overtime, PayrollAccountCodeUnit.DecimalHour), Code("40", Absence, PayrollAccountCodeUnit.DecimalHour)));
                string[] lines = run.Lines("_Lon.txt");
                // The full prefix of employee 1001's record of type 43.
                Assert.Contains(lines, l => l.StartsWith("1001430000000000100120240101    20240109000000000000000000000000000008000800"));
                // The record type is read from two characters at offset 4.
                Assert.Contains(lines, l => l.StartsWith("1001") && l.Substring(4, 2) == "45");
                Assert.Contains(lines, l => l.StartsWith("1001") && l.Substring(4, 2) == "52");
            }
        }

        [Fact]
        public void VismaWritesSalaryDataWithTimesAndWorkingHours()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.VISMA.VISMAPayrollService), Opts(typeof(LanvoTo.Payroll.VISMA.VISMAPayrollOptions))));
                string x = run.File("_Lon.txt");
                // Attribute values are quoted with apostrophes, which is why the expected
                // fragments use them.
                Assert.Contains("<SalaryData ProgramName='WebTime'", x);
                // Absence is given AbsenceType 0 and overtime 1; RuleTests covers the remaining
                // case.
                Assert.Contains("<TimeCode Code='400' TimeCodeName='' AbsenceType='0'", x);
                Assert.Contains("<TimeCode Code='310' TimeCodeName='' AbsenceType='1'", x);
                // One normal-working-hours entry per reported day.
                Assert.Contains("<NormalWorkingTime DateOfReport='2024-01-09' NormalWorkingHours='8.00'", x);
                Assert.Contains("<Time DateOfReport='2024-01-08' TimeCode='500' SumOfHours='1.50'", x);
            }
        }

        [Fact]
        public void VismaWritesCompanyAndPayTypeNamesWithAnAmpersandAsWellFormedXml()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                // Opts returns object, so the cast is needed to set the company name.
                var o = (LanvoTo.Payroll.VISMA.VISMAPayrollOptions)Opts(typeof(LanvoTo.Payroll.VISMA.VISMAPayrollOptions));
                o.UserSelection.foretag = "Berg & Son";
                PayrollAccountCode absence = Code("400", Absence, PayrollAccountCodeUnit.DecimalHour);
                absence.Description = "Sjuk & VAB";
                Assert.Contains("Lönekörningen har gått klart!", Export(typeof(LanvoTo.Payroll.VISMA.VISMAPayrollService), o, absence));
                // Parse throws on a bare &, so a successful parse shows that both names were
                // escaped; Attribute.Value then returns them unescaped.
                System.Xml.Linq.XDocument x = System.Xml.Linq.XDocument.Parse(run.File("_Lon.txt"));
                Assert.Equal("Berg & Son", x.Root.Attribute("CompanyName").Value);
                Assert.Equal("Sjuk & VAB", x.Descendants("TimeCode").Single().Attribute("TimeCodeName").Value);
            }
        }
    }
}
