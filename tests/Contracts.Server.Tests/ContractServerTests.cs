using System;
using System.Linq;
using System.Text.RegularExpressions;
using LanvoTo.Component.Contracts;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;
using Xunit;
using Zalnebex.LanvoTo.Component;

namespace Contracts.Server.Tests
{
    // The shipped server (every contract control and rule enabled) on the database stand-in.
    public class ContractServer : IDisposable
    {
        public static readonly string[] Rules = Regex.Matches(System.IO.File.ReadAllText(System.IO.Path.Combine(ShippedServer.Dir, "WebTimeServer.xml")),
            "<m_enabled>true</m_enabled><m_fileName>(LanvoTo\\.Rule\\.[^<]*)</m_fileName>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        public readonly ShippedServer Server = new ShippedServer();
        public void Dispose() { Server.Dispose(); }
    }

    public class ContractServerTests : IClassFixture<ContractServer>
    {
        const string Contracts = "LanvoTo.zalnebex.se/Contracts/";
        readonly ShippedServer m_server;
        public ContractServerTests(ContractServer fixture) { m_server = fixture.Server; }

        // The contract manager lists the contract types the controls supply, each with the rules offered for it.
        [Fact]
        public void ContractManagerListsTheContractTypesWithTheirRules()
        {
            Assert.DoesNotContain(m_server.Output.Split('\n'), l => l.Contains("failed to") && (l.Contains("/Contracts/") || l.Contains("/Rules/") || l.Contains("/CalcEngines/")));
            IContractManager manager = m_server.Get<IContractManager>(ContractManager.URI);
            Assert.Equal(new[] { "Basavtal", "Kontrakt - Arbetstids förkortning", "Standardkontrakt" },
                manager.GetContractTypes().Select(t => t.Name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(ContractServer.Rules.Count(f => f.StartsWith("LanvoTo.Rule.")), manager.GetRuleTypes().Length);
            Func<string, string[]> offered = type => manager.GetRuleTypes(new ContractTypeIdentifier { Uri = Contracts + type + "/Component" }).Select(r => r.Uri).ToArray();
            Assert.Equal(new[] { 29, 30, 19 }, new[] { "Standard", "Identity", "WorkTimeReduction" }.Select(t => offered(t).Length));
            Assert.Contains("LanvoTo.zalnebex.se/Rules/WorkTimeReduction/Component", offered("WorkTimeReduction"));
            Assert.DoesNotContain("LanvoTo.zalnebex.se/Rules/Overtime/Component", offered("WorkTimeReduction"));
        }

        // The calc-engine manager (033) lists the Basic calc engine (031).
        [Fact]
        public void CalcEngineManagerListsTheBasicCalcEngine()
        {
            ICalcEngineManager engines = m_server.Get<ICalcEngineManager>(LanvoTo.Component.CalcEngines.CalcEngineManager.URI);
            Assert.Equal(new[] { "LanvoTo.zalnebex.se/CalcEngines/Basic/Component" }, engines.GetCalcEngineTypes().Select(t => t.Uri));
            Assert.Equal("Grundläggande projektberäkningsmodell", engines.GetCalcEngineTypes().Single().Name);
        }

        // 101 (here, as its rejection fails the calculation, which the other classes' days must not see): a stamp
        // made now without a reason code, in fixed time or extra time alike, rejects the day's calculation.
        [Fact]
        public void StampWithoutReasonCodeIsRejected()
        {
            var w = new Workday(m_server) { From = DateTime.Today, To = DateTime.Today.AddDays(1) };
            int attendance, according;
            w.Identity(out attendance, out according);
            w.Rule("Force.ReasonCode", Workday.Xml(new LanvoTo.Rule.Force.ReasonCode.RuleConfiguration { Header = new LanvoTo.Rule.Force.ReasonCode.RuleConfigurationHeader {
                IntervalSubTypeIdPlannedAttendance = w.Planned, checkAbsence = true, checkExtraTime = true, preLength = "PT10M", postLength = "PT10M" } }), w.Planned);
            w.Hire(DateTime.Now.AddSeconds(-10)).Queue(DateTime.Today);
            Assert.True(m_server.WaitFor("Registration rejected."), m_server.Output);
        }

        // 088: an employee stamped in now under the attendance status rule is reported available in the
        // AttendanceStatus resource (the attendance board's employment/attendancestatus) from the server's calculation.
        [Fact]
        public void StampedInEmployeeIsReportedAvailable()
        {
            var w = new Workday(m_server) { From = DateTime.Today, To = DateTime.Today.AddDays(1) };
            int attendance, according;
            w.Identity(out attendance, out according);
            w.Rule("Attendance.Status", "<AttendanceStatusRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>" + w.Planned +
                "</IntervalSubTypeIdPlannedAttendance></Header></AttendanceStatusRuleConfiguration>", w.Planned);
            w.Hire(DateTime.Now.AddSeconds(-10));
            Assert.True(m_server.WaitFor("Done for employment " + w.EmploymentOid + " period["), m_server.Output);
            if (w.c.Employee2OURoleAssignment.Load().ToArray().Length == 0)
                TsMasterConfig.ServiceUser.Create(w.c, "System", "tssystem", "tssystem");
            var employee = m_server.Get<IBocifService<LanvoTo.WebTime.Bocif.Employee>>("LanvoTo.zalnebex.se/Bocif/Services/IEmployeeService")
                .Get(OrganizationIdentifier.Default, w.Employee.ToString(), new LanvoTo.WebTime.Bocif.ViewPeriod(DateTime.Today, DateTime.Today.AddDays(1)), "employment/attendancestatus");
            Assert.Equal(LanvoTo.WebTime.Bocif.Availability.Available, employee.Employments[0].Attendance.Availability);
        }
    }
}
