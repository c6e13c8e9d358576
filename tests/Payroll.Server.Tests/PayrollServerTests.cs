using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LanvoTo.Entities;
using LanvoTo.Payroll;
using LanvoTo.Payroll.Base;
using PRITANEX.Shared.Items;
using Server.Jobs;
using Xunit;

namespace Payroll.Server.Tests
{
    // The shipped server with the Bocif server (038) on the database stand-in; two payroll systems stored: one of
    // an installed type, one of a type no longer installed.
    public class PayrollJobServer : IDisposable
    {
        public static readonly string[] Parts = { "AGDA", "Agresso", "Flex_v13", "Heroma", "Hogia", "HuldtLillevik", "iScala", "Kontek", "LandeNia", "NorskHogia",
            "PAXML", "PersonecL", "PI_HR_PLUS", "POL160", "POL_Logica", "SoftOne", "SPCS", "SvLon", "VISMA" };
        public int Monthly;
        public readonly JobServer Server;

        public PayrollJobServer()
        {
            Server = new JobServer(10390, 10391, "Payroll.Server.Tests.dll", c =>
            {
                TsMasterConfig.ServiceUser.Create(c, "webTime Service", "service", "secret");
                Monthly = Store(c, "Månadslön", "LanvoTo.zalnebex.se/Payroll/LandeNia", Options());
                Store(c, "Gammal", "LanvoTo.zalnebex.se/Payroll/Retired", Options());
            });
            Server.WaitFor("Payroll system Gammal not found.");
        }

        static int Store(LanvoToDataContext c, string name, string uri, string config)
        {
            PayrollSystem system = c.PayrollSystem.New();
            system.Name = name;
            system.Uri = uri;
            system.Config = config;
            system.Active = true;
            system.Save();
            return system.Id.Value;
        }

        // The options as the payroll system editor stores them: the defaults, serialised.
        static string Options()
        {
            var w = new StringWriter();
            new XmlSerializer(typeof(PayrollBaseOptions)).Serialize(w, PayrollBaseOptions.Default);
            return w.ToString();
        }

        public void Dispose() { Server.Dispose(); }
    }

    public class PayrollServerTests : IClassFixture<PayrollJobServer>
    {
        readonly PayrollJobServer m_fixture;
        readonly JobServer m_server;
        public PayrollServerTests(PayrollJobServer fixture) { m_fixture = fixture; m_server = fixture.Server; }

        // Every shipped payroll part is a type of the manager; the stored system of an installed type is created.
        [Fact]
        public void PayrollManagerListsEveryTypeAndCreatesTheStoredSystem()
        {
            IPayrollManager manager = m_server.Get<IPayrollManager>("LanvoTo.zalnebex.se/PayrollManager");
            Assert.Equal(PayrollJobServer.Parts.OrderBy(p => p, StringComparer.OrdinalIgnoreCase),
                manager.GetTypes().Select(t => t.Uri.Substring("LanvoTo.zalnebex.se/Payroll/".Length)).OrderBy(u => u, StringComparer.OrdinalIgnoreCase));
            Assert.Contains("Payroll instance Månadslön of type LandeNia Lön started.", m_server.Output);
            Assert.DoesNotContain(" failed to ", m_server.Output);
        }

        // The stored system's type comes from 038's payroll-type cache; one no part serves is left out.
        [Fact]
        public void StoredSystemOfAnUninstalledTypeIsNotCreated()
        {
            Assert.Contains("Payroll system Gammal not found.", m_server.Output);
            Assert.DoesNotContain("Payroll instance Gammal", m_server.Output);
        }

        // Both stored systems asked for by their ids from 038's payroll service (as the payroll editor asks for one) come
        // back, each once.
        [Fact]
        public void PayrollSystemsAskedForByTheirIdsAreEachGiven()
        {
            m_server.SignIn("service", "secret");
            var ids = m_server.Entities.PayrollSystem.Load().Select(p => new LanvoTo.WebTime.Bocif.Identifier { Value = p.Id.Value.ToString() }).ToArray();
            var systems = m_server.Get<LanvoTo.WebTime.Bocif.IPayrollService>("LanvoTo.zalnebex.se/Bocif/IPayrollService").GetPayrollSystems(LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default, ids, LanvoTo.WebTime.Bocif.ViewPeriod.Now);
            Assert.Equal(new[] { "Gammal", "Månadslön" }, systems.Select(p => p.Name).OrderBy(n => n));
        }

        // Each payroll part's editor is served under its URI with its menu entry.
        [Fact]
        public void EachPayrollPartServesItsEditorWithItsMenuEntry()
        {
            var menu = m_server.Get<IMenu>("LanvoTo.zalnebex.se/Menu").GetMenu();
            Assert.All(PayrollJobServer.Parts, part =>
            {
                string uri = "LanvoTo.zalnebex.se/Payroll/" + part + "/Editor";
                Assert.Contains("Name", m_server.Get<IItemDescription>(uri).GetItemDescription().GroupList.SelectMany(g => g.DescrList).Select(d => d.Key));
                Assert.Contains(menu, e => e.Uri == uri && e.TextId == "Text_Editor_Helper_Menu_" + (part == "AGDA" ? "Agda" : part));
            });
        }

        // The error path through 038: the run action on the stored system, which has no account codes, is
        // refused as the code reports it.
        [Fact]
        public void RunActionOnASystemWithoutAccountCodesIsRefused()
        {
            m_server.SignIn("service", "secret");
            string message = m_server.Get<PayrollBaseControl>("LanvoTo.zalnebex.se/Payroll/LandeNia")
                .PayrollAction("Körning", new LanvoTo.WebTime.Bocif.PayrollSystem { Id = new[] { new LanvoTo.WebTime.Bocif.Identifier { Value = m_fixture.Monthly.ToString() } } });
            Assert.True(m_server.WaitFor("Lönearter saknas. Löneöverföringen avbryts."), message + "\n" + m_server.Output);
            Assert.True(m_server.WaitFor("Avslutar lönekörning för Månadslön"), m_server.Output);
            Assert.DoesNotContain("lönekörning för Gammal", m_server.Output);
        }
    }
}
