/*
 * Static builders for payroll test input. Small account numbers and their standard types feed
 * account codes and the payroll system; workdays carry schedules and transactions, and memberships
 * carry the workdays. Memberships serves those memberships as the service and records what the run
 * writes back. Run moves the process's current directory into a fresh temporary folder so that
 * output files land there. It must be created before the payroll run starts and disposed after the
 * files have been read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;


namespace Payroll.Tests
{
    // The data a payroll run reads, built as the Bocif structures the services hand over: a unit with
    // two employees, a schedule 08-16 on each weekday and calculated transactions per account.
    public static class Data
    {
        /// <summary>
        /// Account ids shared by transactions and account codes; StandardTypeOf maps each one to
        /// its standard type.
        /// </summary>
        public const int Attendance = 1, Overtime = 2, Absence = 3, Flex = 4;
        public static readonly DateTime Monday = new DateTime(2024, 1, 8);

        /// <summary>
        /// A single identifier holding the number's decimal text.
        /// </summary>
        public static Identifier[] Id(int n) { return new[] { new Identifier { Value = n.ToString() } }; }

        public static PayrollAccountCode Code(string code, int account, PayrollAccountCodeUnit unit, PayrollAccountCodeGrouping grouping = PayrollAccountCodeGrouping.Date,
            PayrollAccountCodeRoundOffRule round = PayrollAccountCodeRoundOffRule.Decimal2, PayrollAccountCodeCostCentreCodeMode cc = PayrollAccountCodeCostCentreCodeMode.NotUsed)
        {
            // The code's id is 100 plus the account, so a code for Overtime gets id 102; every
            // Specified flag is set so XmlSerializer writes the optional values.
            return new PayrollAccountCode { Id = Id(100 + account), Code = code, IsActive = true, IsActiveSpecified = true, Account = new TimeAccount { Id = Id(account), StandardType = StandardTypeOf(account), StandardTypeSpecified = true },
                Unit = unit, UnitSpecified = true, Grouping = grouping, GroupingSpecified = true, RoundOffRule = round, RoundOffRuleSpecified = true, CostCentreMode = cc, CostCentreModeSpecified = true };
        }

        public static StandardAccountType StandardTypeOf(int account)
        {
            // Any number other than Overtime, Absence or Flex, Attendance included, maps to
            // Attendence.
            return account == Overtime ? StandardAccountType.Overtime : account == Absence ? StandardAccountType.Absence : account == Flex ? StandardAccountType.Flextime : StandardAccountType.Attendence;
        }

        public static PayrollSystem System(string name, object options, params PayrollAccountCode[] codes)
        {
            // The system id is always 7, and Type equals Name.
            return new PayrollSystem { Id = Id(7), Name = name, Type = name, IsActive = true, IsActiveSpecified = true, Options = Xml(options), AccountCodes = codes };
        }

        public static string Xml(object o)
        {
            // Without options, the system's Options stay null.
            if (o == null) return null;
            StringWriter w = new StringWriter();
            new XmlSerializer(o.GetType()).Serialize(w, o);
            return w.ToString();
        }

        public static PayrollBaseOptions Options(DateTime from, DateTime to)
        {
            PayrollBaseOptions o = PayrollBaseOptions.Default;
            o.UserSelection.IntervalStart = from;
            o.UserSelection.IntervalEnd = to;
            o.UserSelection.OnlyAttestedData = false;
            o.UserSelection.IfPayrollFlagSet = false;
            o.UserSelection.SetPayrollFlag = false;
            o.Config.encode = null;
            return o;
        }

        // One transaction: account, start of day offset and amount.
        public struct T { public int Account; public TimeSpan From; public TimeSpan Amount; }
        /// <summary>
        /// Tr(Flex, 16, 1.5) starts at 16:00 and lasts 1 h 30 min.
        /// </summary>
        public static T Tr(int account, double fromHour, double hours) { return new T { Account = account, From = TimeSpan.FromHours(fromHour), Amount = TimeSpan.FromHours(hours) }; }

        public static Workday Day(DateTime date, bool scheduled, params T[] transactions)
        {
            // Each workday gets exactly one interval; each transaction time is date plus From, and
            // the amount is an XML duration, so 1.5 h becomes "PT1H30M".
            WorkdayInterval wi = new WorkdayInterval
            {
                Time = date, TimeSpecified = true,
                Administration = new WorkdayIntervalAdministration { Payroll = new WorkdayIntervalPayroll { IsProcessed = false, IsProcessedSpecified = true, CanChangeIsProcessed = true, CanChangeIsProcessedSpecified = true } },
                AccountTransactions = transactions.Select(t => (AccountTransaction)new TimeAccountTransaction { TransactionTime = date + t.From, Amount = XmlConvert.ToString(t.Amount),
                    Account = new TimeAccount { Id = Id(t.Account), StandardType = StandardTypeOf(t.Account), StandardTypeSpecified = true } }).ToArray(),
            };
            // The planned schedule as 038 hands it over with the workday: the plan's intervals of standard type Attendence.
            ScheduleInterval[] plan = scheduled ? new[] { new ScheduleInterval { Start = date.AddHours(8), End = date.AddHours(16), Length = XmlConvert.ToString(TimeSpan.FromHours(8)), StandardType = ScheduleStandardIntervalType.Attendence } } : null;
            // Schedule is null on an unscheduled day.
            return new Workday { Date = date, DateSpecified = true, Schedule = plan, WorkdayIntervals = new[] { wi } };
        }

        /// <summary>
        /// Membership, employment and employee share the same id. The identification ends with the
        /// number padded to four digits and cut to four, so "7" gives "0007" and "12345" gives
        /// "1234". Every member is in unit 50 with cost centre 60.
        /// </summary>
        public static ResourceMembership Member(int id, string number, string first, string last, bool home, params Workday[] days)
        {
            return new ResourceMembership
            {
                Id = Id(id), IsPrimary = home, IsPrimarySpecified = true,
                Employment = new Employment { Id = Id(id), EmploymentNumber = number, Employee = new Employee { Id = Id(id), EmployeeNumber = number, Identification = "19700101" + number.PadLeft(4, '0').Substring(0, 4), Name = new EmployeeName { FirstName = first, LastName = last } } },
                OrganizationalUnit = new OrganizationalUnit { Id = Id(50), Name = "Lager", CostCentre = new CostCentre { Id = Id(60), Name = "K60" } },
                Workdays = days,
            };
        }

        // Two employees of one unit: Anna works 8 h Monday and 6 h + 2 h absence Tuesday with 1 h overtime;
        // Bo has 8 h Monday and 1.5 h flex.
        public static ResourceMembership[] Unit()
        {
            // Anna has two scheduled days and Bo one, all on Monday and the day after, so Period
            // covers them.
            return new[]
            {
                Member(1, "1001", "Anna", "Ek", true,
                    Day(Monday, true, Tr(Attendance, 8, 8)),
                    Day(Monday.AddDays(1), true, Tr(Attendance, 8, 6), Tr(Absence, 14, 2), Tr(Overtime, 16, 1))),
                Member(2, "1002", "Bo", "Al", true,
                    Day(Monday, true, Tr(Attendance, 8, 8), Tr(Flex, 16, 1.5))),
            };
        }

        /// <summary>
        /// The month that contains Monday, built anew on each read.
        /// </summary>
        public static ViewPeriod Period { get { return new ViewPeriod(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)); } }
    }

    // The Bocif resource-membership service as the payroll run uses it: the unit's memberships, and the
    // processed flags it writes back.
    public class Memberships : MarshalByRefObject, IResourceMembershipService
    {
        /// <summary>
        /// Returned for any organization, ids and period; the arguments do not filter.
        /// </summary>
        public readonly ResourceMembership[] Members;
        /// <summary>
        /// Every update is kept in call order, duplicates included.
        /// </summary>
        public readonly List<ResourceMembership> Updated = new List<ResourceMembership>();
        public string Include;
        public Memberships(ResourceMembership[] members) { Members = members; }
        public void CreateResourceMembership(OrganizationIdentifier oid, ResourceMembership resourceMembership, ViewPeriod period) { throw new NotSupportedException(); }
        public ResourceMembership[] GetResourceMemberships(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period) { return Members; }
        /// <summary>
        /// Keeps only the last include string that was passed.
        /// </summary>
        public ResourceMembership[] GetResourceMembershipsWithInclude(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period, string include) { Include = include; return Members; }
        public void UpdateResourceMembership(OrganizationIdentifier oid, ResourceMembership resourceMembership, ViewPeriod period) { Updated.Add(resourceMembership); }
        public void DeleteResourceMembership(OrganizationIdentifier oid, Identifier id, ViewPeriod period) { throw new NotSupportedException(); }
    }

    // A run in its own working folder; the files it wrote are found under it (the code names them with '\').
    public sealed class Run : IDisposable
    {
        /// <summary>
        /// Captured at construction, before the constructor changes the current directory.
        /// </summary>
        readonly string m_old = Environment.CurrentDirectory;
        /// <summary>
        /// A fresh GUID folder per Run, so runs never share output.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "payroll-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Relative paths written by the run resolve under cwd, while File searches all of Dir.
        /// </summary>
        public Run() { Directory.CreateDirectory(Path.Combine(Dir, "cwd")); Environment.CurrentDirectory = Path.Combine(Dir, "cwd"); }
        public string File(string suffix)
        {
            // Single throws when no file or more than one file ends with the suffix; the test is
            // on the full path, so a name written with backslashes still matches on its end.
            string f = Directory.GetFiles(Dir, "*", SearchOption.AllDirectories).Single(n => n.EndsWith(suffix));
            return global::System.IO.File.ReadAllText(f, global::System.Text.Encoding.Default);
        }
        /// <summary>
        /// Splits on CRLF or LF and drops empty lines, so blank lines and a trailing newline are
        /// not counted.
        /// </summary>
        public string[] Lines(string suffix) { return File(suffix).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries); }
        /// <summary>
        /// The old directory is restored first, so the folder is no longer current when it is
        /// deleted; an IOException on delete is ignored, other exceptions propagate.
        /// </summary>
        public void Dispose() { Environment.CurrentDirectory = m_old; try { Directory.Delete(Dir, true); } catch (IOException) { } }
    }
}
