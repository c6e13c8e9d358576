using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using LanvoTo.Entities;
using LanvoTo.Payroll.Base;
using Server.Jobs;
using Xunit;
using Bocif = LanvoTo.WebTime.Bocif;

namespace Payroll.Server.Tests
{
    // The shipped server (licensed test runtime: the calculation is licence-guarded) with unit "Lager" of two employees
    // on the Identity contract, a plan of 08:00-17:00 and stamps on Monday 2024-03-04 (Anna's also on Tuesday) that the calc
    // queue calculates, and a LandeNia payroll system for the unit and that day with account code 110 on the attendance account.
    public class PayrollRunServer : IDisposable
    {
        public static readonly DateTime Day = new DateTime(2024, 3, 4);
        public readonly JobServer Server;
        public int System, Present, Absences, TwoDays, Edited;
        public readonly Dictionary<string, int> Systems = new Dictionary<string, int>();
        public Staff.Employee Anna, Bo;
        public Staff Staff;

        public PayrollRunServer()
        {
            Server = new JobServer(10445, 10446, "Payroll.Server.Tests.dll", c =>
            {
                TsMasterConfig.ServiceUser.Create(c, "webTime Service", "service", "secret");
                var staff = Staff = new Staff(c) { Hired = Day.AddDays(-7), EmployedUntil = Day.AddDays(6) };
                staff.AbsenceAndFlex();
                Anna = staff.Add("1001", "Anna", "Berg", weekly: true);
                Bo = staff.Add("1002", "Bo", "Ek", weekly: true);
                staff.Stamp(Anna, Day, 7.5, 18.5);
                staff.Stamp(Bo, Day, 8, 17);
                staff.Stamp(Anna, Day.AddDays(1), 8, 17);
                staff.Absent(Bo, staff.Vacation, Day.AddDays(1));

                Present = staff.Present;
                // An attest unit: Hogia exports only the memberships of attest units.
                OUHistory unit = c.OUHistory.Load(o => o.Oid_OUId == staff.Unit).Single();
                unit.IsAttest = true;
                unit.Save();
                foreach (string part in PayrollJobServer.Parts)
                    Systems[part] = Store(c, part == "LandeNia" ? "Lon" : part, part, staff, 1, PayrollAccountCodeGrouping.WageType, staff.Present);
                System = Systems["LandeNia"];
                // Monday and Tuesday with codes 110, 120 and 130 on attendance, flex and absence; the same days with 110 grouped as
                // the code editor's default (EachTransaction); one with no codes yet.
                Absences = Store(c, "Franvaro", "LandeNia", staff, 2, PayrollAccountCodeGrouping.WageType, staff.Present, staff.Flex, staff.Away);
                TwoDays = Store(c, "TvaDagar", "LandeNia", staff, 2, PayrollAccountCodeGrouping.EachTransaction, staff.Present);
                Edited = Store(c, "Redigerad", "LandeNia", staff, 1, PayrollAccountCodeGrouping.WageType);
            }, licensed: true);
        }

        // A payroll system of the part for the unit and the day, with the options its editor stores (the part's own
        // options type where it has one), for the days from Day, with account codes 110, 120, ... in minutes on the accounts.
        static int Store(LanvoToDataContext c, string name, string part, Staff staff, int days, PayrollAccountCodeGrouping grouping, params int[] accounts)
        {
            Type type = Assembly.Load("LanvoTo.Payroll." + part).GetTypes().FirstOrDefault(t => t.Name.EndsWith("Options") && t.GetField("UserSelection") != null) ?? typeof(PayrollBaseOptions);
            PropertyInfo standard = type.GetProperty("Default", BindingFlags.Static | BindingFlags.Public);
            object options = standard != null ? standard.GetValue(null) : Activator.CreateInstance(type);
            FieldInfo selection = type.GetField("UserSelection"), config = type.GetField("Config");
            if (selection.GetValue(options) == null) selection.SetValue(options, new PayrollBaseSelection());
            if (config.GetValue(options) == null) config.SetValue(options, PayrollBaseConfig.Default);
            PayrollBaseSelection s = (PayrollBaseSelection)selection.GetValue(options);
            s.IntervalStart = Day;
            s.IntervalEnd = Day.AddDays(days);
            s.OnlyAttestedData = s.IfPayrollFlagSet = s.SetPayrollFlag = false;
            s.OrganizationalUnit = new Bocif.OrganizationalUnit { Id = new[] { new Bocif.Identifier { Value = staff.Unit.ToString() } } };
            ((PayrollBaseConfig)config.GetValue(options)).encode = null;
            var w = new StringWriter();
            new XmlSerializer(type).Serialize(w, options);
            PayrollSystem system = c.PayrollSystem.New();
            system.Name = name;
            system.Uri = "LanvoTo.zalnebex.se/Payroll/" + part;
            system.Config = w.ToString();
            system.Active = true;
            system.Save();
            for (int i = 0; i < accounts.Length; i++)
            {
                PayrollAccountCode code = c.PayrollAccountCode.New();
                code.AccountId = accounts[i];
                code.PayrollSystemId = system.Id.Value;
                code.Code = (part == "Hogia" || part == "POL_Logica" ? "L" : "") + (110 + 10 * i);
                code.Description = "Närvaro";
                code.Active = true;
                code.Unit = PayrollAccountCodeUnit.Minute;
                code.RoundOffRule = PayrollAccountCodeRoundOffRule.Round;
                code.Grouping = grouping;
                code.Period = PayrollAccountCodePeriod.All;
                code.CostCentreMode = PayrollAccountCodeCostCentreCodeMode.Skip;
                code.Save();
            }
            return system.Id.Value;
        }

        public void Dispose()
        {
            File.WriteAllText(Path.Combine(JobServer.Dir, "payrollrun-10445.log"), Server.Output);
            Server.Dispose();
        }
    }

    public class PayrollRunServerTests : IClassFixture<PayrollRunServer>
    {
        readonly PayrollRunServer m_fixture;
        readonly JobServer m_server;
        public PayrollRunServerTests(PayrollRunServer fixture) { m_fixture = fixture; m_server = fixture.Server; }

        // The run action of the part on the stored system.
        string Run(string part, int system)
        {
            return Signed(() => m_server.Get<PayrollBaseControl>("LanvoTo.zalnebex.se/Payroll/" + part)
                .PayrollAction("Körning", new Bocif.PayrollSystem { Id = Id(system) }));
        }

        // A call once the day is calculated, signed in as the service user; sign-in reaches 038's authentication only once the
        // server's start has ended (the payroll manager creates every stored system first).
        T Signed<T>(Func<T> call)
        {
            Assert.True(m_server.WaitFor("Done for employment " + m_fixture.Anna.Employment + " period[", 120), m_server.Output);
            Assert.True(m_server.WaitFor("Done for employment " + m_fixture.Bo.Employment + " period[", 60), m_server.Output);
            for (int i = 0; ; i++)
            {
                m_server.SignIn("service", "secret");
                try { return call(); }
                catch (System.Security.Authentication.InvalidCredentialException) when (i < 60) { System.Threading.Thread.Sleep(1000); }
            }
        }

        static Bocif.Identifier[] Id(int id) { return new[] { new Bocif.Identifier { Value = id.ToString() } }; }

        // The seconds the calculation booked on the account for the employee's day, waited for (the days are calculated one by one).
        int Booked(Staff.Employee e, int account, DateTime day)
        {
            for (int i = 0; ; i++)
            {
                var rows = m_server.Entities.AccountLedger.Load(o => o.ResourceMembershipId == e.Membership & o.AccountId == account & o.WorkPassId.IsNotNull() & o.TransactionTime >= day & o.TransactionTime < day.AddDays(1)).ToArray();
                if (rows.Length > 0 || i == 120)
                    return rows.Sum(t => t.Amount);
                System.Threading.Thread.Sleep(1000);
            }
        }

        // The file the run of the system of the part (LandeNia unless named) wrote (the newest, should an earlier test's run
        // of the system have ended within the second before).
        string Written(int system, string name, string part = "LandeNia")
        {
            DateTime start = DateTime.Now.AddSeconds(-1);
            string message = Run(part, system);
            string written = Directory.GetFiles(Path.Combine(JobServer.Dir, "Payroll", system + "-" + name), "*_Lon.txt", SearchOption.AllDirectories).Where(f => File.GetLastWriteTime(f) >= start).OrderBy(File.GetLastWriteTime).LastOrDefault();
            Assert.True(written != null, message + "\n" + m_server.Output.Substring(Math.Max(0, m_server.Output.Length - 8000)));
            return File.ReadAllText(written);
        }

        // Absence and flex: Anna's plus flex (stamped in at 07:30 against the plan's 08:00) on Monday and Bo's planned vacation
        // on Tuesday, as the calculation booked them on the flex (code 120) and absence (130) accounts, reach the LandeNia file in minutes.
        [Fact]
        public void AbsenceAndFlexDaysReachThePayrollFile()
        {
            int flex = Booked(m_fixture.Anna, m_fixture.Staff.Flex, PayrollRunServer.Day), vacation = Booked(m_fixture.Bo, m_fixture.Staff.Away, PayrollRunServer.Day.AddDays(1));
            string text = Written(m_fixture.Absences, "Franvaro");
            Assert.True(flex > 0 && vacation > 0, flex + " " + vacation + "\n" + text);
            Assert.Contains("1001,,120," + (flex / 60).ToString("000000000") + ",20240304,20240304,", text);
            Assert.Contains("1002,,130," + (vacation / 60).ToString("000000000") + ",20240305,20240305,", text);
        }

        // An account code stored as the account code editor stores it (038's IPayrollService.UpdatePayrollSystem), with the
        // unit, grouping, round-off and period names the editor offers (Minutes is 038's Minute; EachTransaction the editor's default
        // grouping, while 052 formats no value with its default round-off NearestQuarter), reads back with them and writes the
        // day's attendance in minutes.
        [Fact]
        public void AccountCodeWithTheEditorsUnitIsStoredAndRun()
        {
            var service = m_server.Get<Bocif.IPayrollService>("LanvoTo.zalnebex.se/Bocif/IPayrollService");
            Func<int, Bocif.PayrollSystem> get = id => Signed(() => service.GetPayrollSystems(Bocif.OrganizationIdentifier.Default, Id(id), Bocif.ViewPeriod.Now)).Single();
            Bocif.PayrollSystem edited = get(m_fixture.Edited);
            Bocif.PayrollAccountCode code = get(m_fixture.System).AccountCodes.Single();
            code.Id = null;
            code.Unit = Bocif.PayrollAccountCodeUnit.Minutes;
            code.Grouping = Bocif.PayrollAccountCodeGrouping.EachTransaction;
            code.RoundOffRule = Bocif.PayrollAccountCodeRoundOffRule.Truncate;
            code.Period = Bocif.PayrollAccountCodePeriod.PeriodBalance;
            edited.AccountCodes = new[] { code };
            service.UpdatePayrollSystem(Bocif.OrganizationIdentifier.Default, edited, Bocif.ViewPeriod.Now);
            Bocif.PayrollAccountCode stored = get(m_fixture.Edited).AccountCodes.Single();
            Assert.Equal(new object[] { code.Unit, code.Grouping, code.RoundOffRule, code.Period }, new object[] { stored.Unit, stored.Grouping, stored.RoundOffRule, stored.Period });
            Assert.Contains("1001,,110," + (Booked(m_fixture.Anna, m_fixture.Present, PayrollRunServer.Day) / 60).ToString("000000000") + ",20240304,20240304,", Written(m_fixture.Edited, "Redigerad"));
        }

        // The days the server calculated go through 038 into the LandeNia file of the run action; with the
        // code editor's default grouping (EachTransaction) every transaction on the attendance account (code 110, in minutes)
        // is a record of its own, Anna's Tuesday after her Monday as well.
        [Fact]
        public void RunActionWritesEachTransactionOfTheCalculatedDays()
        {
            Booked(m_fixture.Anna, m_fixture.Present, PayrollRunServer.Day.AddDays(1));
            var rows = m_server.Entities.AccountLedger.Load(o => o.AccountId == m_fixture.Present & o.WorkPassId.IsNotNull() & o.TransactionTime >= PayrollRunServer.Day & o.TransactionTime < PayrollRunServer.Day.AddDays(2)).Where(t => t.Amount != 0).ToArray();
            string text = Written(m_fixture.TwoDays, "TvaDagar");
            Assert.Equal(2, rows.Where(t => t.ResourceMembershipId == m_fixture.Anna.Membership).Select(t => t.TransactionTime.Date).Distinct().Count());
            foreach (var t in rows)
                Assert.Contains((t.ResourceMembershipId == m_fixture.Anna.Membership ? "1001" : "1002") + ",,110," + (t.Amount / 60).ToString("000000000") + "," + t.TransactionTime.ToString("yyyyMMdd") + "," + t.TransactionTime.ToString("yyyyMMdd") + ",", text);
        }

        // Anna's planned 08:00-17:00 on Monday, as 038 hands the day's schedule over, is the nine hours of the PAXML
        // file's schedule part.
        [Fact]
        public void ScheduleGivesThePlannedHours()
        {
            Assert.Matches("<schema anstid='1001'>\\s*<dag datum='2024-03-04' timmar='9'/>", Written(m_fixture.Systems["PAXML"], "PAXML", "PAXML"));
        }

        // Each format: the run action of every other payroll part writes the same calculated days (code 110 in
        // minutes, {1}; Hogia and POL Logica as L110) of each employee ({0}) in its layout, or refuses as its rules say:
        // Heroma and SvLön take no plain attendance, SoftOne only codes grouped per day.
        static readonly Dictionary<string, string> Layouts = new Dictionary<string, string>
        {
            { "AGDA", "^00000000000000{0}C110 {11}0*{1} 00000000 00000000 " }, { "Agresso", "^;{0};;110;;;;;;;;{1};;20240304;20240304;;" },
            { "Flex_v13", "^{0}\t110\t{11}{1}\t" }, { "Heroma", "\\A(?![\\s\\S]*{0})" }, { "Hogia", "^2140060+{0}L110 0*{1}0+20240304" },
            { "HuldtLillevik", "^00{0}00110[0 ]{84}0403240*{1}00" }, { "iScala", "^00{0}00 0110 0{8} +0*{1}0{10} +\\+" },
            { "Kontek", "<z:Tidtransar Transtyp='1' AnstId='{0}' Kod='110' DatumFrom='20240304' DatumTom='20240304' Antal='{1}' Kostnadsstalle='' />" },
            { "NorskHogia", "^214005{0} +110 +0*{1}0+403202404032024" },
            { "PAXML", "<tidtrans anstid='{0}'>\\s*<tidkod>110</tidkod>\\s*<datum>2024-03-04</datum>\\s*<timmar>{1}</timmar>" },
            { "PersonecL", "^LON02 +{0} +110 +2024-03-042024-03-040+{1}0{9} " }, { "PI_HR_PLUS", "^A0+{0} +110 +01240304010+{1}0" },
            { "POL160", "^16000000 +0+{0}0000 +1100+{1}0+ " }, { "POL_Logica", "^13100000 +0+{0} +{1}110043\\+" },
            { "SoftOne", "Välj gruppering per dag för löneart: 110" }, { "SPCS", "#ANST {0}\\s*\\{\\s*#LART 110 {1} 0\\.00" },
            { "SvLon", "Invalid time transaction, not 45 or 52" }, { "VISMA", "EmploymentNo='{0}'[\\s\\S]*?TimeCode='110' SumOfHours='{1}'" },
        };

        [Fact]
        public void EachFormatWritesTheCalculatedDays()
        {
            foreach (string part in PayrollJobServer.Parts.Where(p => p != "LandeNia"))
            {
                DateTime start = DateTime.Now.AddSeconds(-1);
                string message = Run(part, m_fixture.Systems[part]);
                string text = string.Concat(Directory.GetFiles(Path.Combine(JobServer.Dir, "Payroll", m_fixture.Systems[part] + "-" + part), "*_Lon.txt", SearchOption.AllDirectories)
                    .Where(f => File.GetLastWriteTime(f) >= start).Select(File.ReadAllText));
                foreach (Staff.Employee e in new[] { m_fixture.Anna, m_fixture.Bo })
                {
                    int seconds = m_server.Entities.AccountLedger.Load(o => o.ResourceMembershipId == e.Membership & o.AccountId == m_fixture.Present & o.WorkPassId.IsNotNull() & o.TransactionTime >= PayrollRunServer.Day & o.TransactionTime < PayrollRunServer.Day.AddDays(1)).Sum(t => t.Amount);
                    string layout = Layouts[part].Replace("{0}", e == m_fixture.Anna ? "1001" : "1002").Replace("{1}", (seconds / 60).ToString());
                    Assert.True(Regex.IsMatch(message.StartsWith("*") ? message : text, layout, RegexOptions.Multiline), part + ": " + layout + "\n" + message + "\n" + text);
                }
            }
        }
    }
}
