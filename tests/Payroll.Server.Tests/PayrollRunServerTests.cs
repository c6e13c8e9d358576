using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LanvoTo.Entities;
using LanvoTo.Payroll.Base;
using Server.Jobs;
using Xunit;
using Bocif = LanvoTo.WebTime.Bocif;

namespace Payroll.Server.Tests
{
    // The shipped server (licensed test runtime: the calculation is licence-guarded) with unit "Lager" of two employees
    // on the Identity contract, a plan of 08:00-17:00 and stamps on Monday 2024-03-04 that the calc queue calculates, and a
    // LandeNia payroll system for the unit and that day with account code 110 on the attendance account.
    public class PayrollRunServer : IDisposable
    {
        public static readonly DateTime Day = new DateTime(2024, 3, 4);
        public readonly JobServer Server;
        public int System, Present;
        public Staff.Employee Anna, Bo;

        public PayrollRunServer()
        {
            Server = new JobServer(10445, 10446, "Payroll.Server.Tests.dll", c =>
            {
                TsMasterConfig.ServiceUser.Create(c, "webTime Service", "service", "secret");
                var staff = new Staff(c);
                Anna = staff.Add("1001", "Anna", "Berg", weekly: true);
                Bo = staff.Add("1002", "Bo", "Ek", weekly: true);
                staff.Stamp(Anna, Day, 7.5, 18.5);
                staff.Stamp(Bo, Day, 8, 17);

                PayrollBaseOptions options = PayrollBaseOptions.Default;
                options.UserSelection.IntervalStart = Day;
                options.UserSelection.IntervalEnd = Day.AddDays(1);
                options.UserSelection.OnlyAttestedData = false;
                options.UserSelection.IfPayrollFlagSet = false;
                options.UserSelection.SetPayrollFlag = false;
                options.UserSelection.OrganizationalUnit = new Bocif.OrganizationalUnit { Id = new[] { new Bocif.Identifier { Value = staff.Unit.ToString() } } };
                options.Config.encode = null;
                var w = new StringWriter();
                new XmlSerializer(typeof(PayrollBaseOptions)).Serialize(w, options);
                PayrollSystem system = c.PayrollSystem.New();
                system.Name = "Lon";
                system.Uri = "LanvoTo.zalnebex.se/Payroll/LandeNia";
                system.Config = w.ToString();
                system.Active = true;
                system.Save();
                System = system.Id.Value;
                Present = staff.Present;
                PayrollAccountCode code = c.PayrollAccountCode.New();
                code.AccountId = staff.Present;
                code.PayrollSystemId = System;
                code.Code = "110";
                code.Description = "Närvaro";
                code.Active = true;
                code.Unit = PayrollAccountCodeUnit.Minute;
                code.RoundOffRule = PayrollAccountCodeRoundOffRule.Round;
                code.Grouping = PayrollAccountCodeGrouping.WageType;
                code.Period = PayrollAccountCodePeriod.All;
                code.CostCentreMode = PayrollAccountCodeCostCentreCodeMode.Skip;
                code.Save();
            }, licensed: true);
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

        // #17 job 2: the days the server calculated go through 038 into the LandeNia file of the run action.
        [Fact]
        public void RunActionWritesTheCalculatedDaysInTheFormat()
        {
            Assert.True(m_server.WaitFor("Done for employment " + m_fixture.Anna.Employment + " period[2024-03-0", 120), m_server.Output);
            Assert.True(m_server.WaitFor("Done for employment " + m_fixture.Bo.Employment + " period[2024-03-0", 60), m_server.Output);
            // Sign-in reaches 038's authentication only once the start has run through the payroll manager.
            Assert.True(m_server.WaitFor("Payroll instance Lon of type", 60), m_server.Output);
            DateTime start = DateTime.Now.AddSeconds(-1);
            m_server.SignIn("service", "secret");
            string message = m_server.Get<PayrollBaseControl>("LanvoTo.zalnebex.se/Payroll/LandeNia")
                .PayrollAction("Körning", new Bocif.PayrollSystem { Id = new[] { new Bocif.Identifier { Value = m_fixture.System.ToString() } } });
            string written = Directory.GetFiles(JobServer.Dir, "*_Lon.txt", SearchOption.AllDirectories).SingleOrDefault(f => File.GetLastWriteTime(f) >= start);
            Assert.True(written != null, message + "\n" + m_server.Output.Substring(Math.Max(0, m_server.Output.Length - 8000)));
            string text = File.ReadAllText(written);
            foreach (Staff.Employee e in new[] { m_fixture.Anna, m_fixture.Bo })
            {
                // The day's calculated transactions (seconds) on the account with code 110, in minutes as the code's unit says.
                int seconds = m_server.Entities.AccountLedger.Load(o => o.ResourceMembershipId == e.Membership & o.AccountId == m_fixture.Present & o.WorkPassId.IsNotNull()).Sum(t => t.Amount);
                Assert.Contains((e == m_fixture.Anna ? "1001" : "1002") + ",,110," + (seconds / 60).ToString("000000000") + ",20240304,20240304,", text);
            }
        }
    }
}
