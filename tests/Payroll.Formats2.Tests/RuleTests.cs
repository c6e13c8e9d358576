/*
 * Checks what the export services refuse and how each one reports it. Every test builds options
 * and codes through FormatTests.Opts and FormatTests.Export, inspects the returned message and,
 * where it matters, looks at which files the run left behind. Wrote decides whether a file was
 * produced.
 */
using System;
using System.IO;
using System.Linq;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;
using Xunit;
using static Payroll.Tests.Data;

namespace Payroll.Formats2.Tests
{
    // The rules and error paths the formats of 072-081 rest on: what each system refuses, and how it says so.
    public class RuleTests
    {
        static bool Wrote(Payroll.Tests.Run run, string suffix)
        {
            // Searches subfolders too, and counts only non-empty files, so a file that was created
            // but left empty reads as not written.
            return Directory.GetFiles(run.Dir, "*", SearchOption.AllDirectories).Any(f => f.EndsWith(suffix) && new FileInfo(f).Length > 0);
        }

        [Fact]
        public void NorskHogiaRefusesATransactionTypeWithoutLayoutBeforeWritingAnything()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                var o = (LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions)FormatTests.Opts(typeof(LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions));
                // A transaction type the service has no layout for.
                o.TransactionType.TransactionType = "214006";
                Assert.Equal("Felaktig transaktionkod '214006', support saknas!", FormatTests.Export(typeof(LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollService), o));
                // The refusal comes before any output, so no non-empty file exists.
                Assert.False(Wrote(run, "_Lon.txt"));
            }
        }

        [Fact]
        public void PolLogicaRefusesPayTypesNotStartingWithNOrL()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                string message = FormatTests.Export(typeof(LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollService), FormatTests.Opts(typeof(LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollOptions)),
                    Code("L110", Attendance, PayrollAccountCodeUnit.DecimalHour), Code("400", Absence, PayrollAccountCodeUnit.DecimalHour));
                // L110 passes and 400 is named. The message starts with "*", unlike the success
                // text.
                Assert.StartsWith("*Account code (400) must begin with 'N' or 'L'!", message);
                // the file is opened before the check, and no record is written into it
                Assert.All(run.Lines("_Lon.txt"), l => Assert.Equal("", l.Trim()));
            }
        }

        [Fact]
        public void SoftOneAcceptsOnlyPerDayOrPerPeriodGrouping()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                // 400 has Continuous grouping, and the message names that code.
                string message = FormatTests.Export(typeof(LanvoTo.Payroll.SoftOne.SoftOnePayrollService), FormatTests.Opts(typeof(PayrollBaseOptions)),
                    Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeGrouping.PerPeriod), Code("400", Absence, PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeGrouping.Continuous));
                Assert.Contains("Välj gruppering per dag för löneart: 400", message);
                // The missing success text shows the run stopped.
                Assert.DoesNotContain("Lönekörningen har gått klart!", message);
            }
        }

        [Fact]
        public void SvLonReportsAPayTypeWhoseAccountTypeHasNoRecordType()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                // plain attendance is neither absence (45) nor one of the pay types (52)
                string message = FormatTests.Export(typeof(LanvoTo.Payroll.SvLon.SvLonPayrollService), FormatTests.Opts(typeof(LanvoTo.Payroll.SvLon.SvLonPayrollOptions)),
                    Code("110", Attendance, PayrollAccountCodeUnit.DecimalHour));
                // The message names the employee number and name together with the code that has
                // no record type.
                Assert.StartsWith("*Lönekörningen innehåller fel. Kontrollera: Anst.nr: 1001 (Anna Ek) Löneart: 110", message);
            }
        }

        [Fact]
        public void VismaMarksOnlyAbsenceAsAbsenceTypeZero()
        {
            using (Payroll.Tests.Run run = new Payroll.Tests.Run())
            {
                var o = FormatTests.Opts(typeof(LanvoTo.Payroll.VISMA.VISMAPayrollOptions));
                // The returned message is ignored here; only the file is checked.
                FormatTests.Export(typeof(LanvoTo.Payroll.VISMA.VISMAPayrollService), o,
                    Code("400", Absence, PayrollAccountCodeUnit.DecimalHour), Code("310", Overtime, PayrollAccountCodeUnit.DecimalHour), Code("500", Flex, PayrollAccountCodeUnit.DecimalHour));
                string x = run.File("_Lon.txt");
                Assert.Contains("<TimeCode Code='400' TimeCodeName='' AbsenceType='0'", x);
                Assert.Contains("<TimeCode Code='310' TimeCodeName='' AbsenceType='1'", x);
                // Flex gets the literal text 'Unknown transaction' as its AbsenceType instead of a
                // number.
                Assert.Contains("<TimeCode Code='500' TimeCodeName='' AbsenceType='Unknown transaction'", x);
            }
        }
    }
}
