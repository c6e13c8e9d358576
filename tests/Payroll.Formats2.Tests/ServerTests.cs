/*
 * Starts one server for the whole test class and checks that every payroll part loads into it.
 * PayrollServer2 builds the Server with a file filter and extra files, waits for a log message
 * before any test runs, and disposes the server afterwards. xUnit's IClassFixture hands that same
 * instance to every ServerTests test. The tests reach services by URI through Server.Get and
 * compare what the payroll manager, item descriptions and menu report against Parts.
 */
using System;
using System.Linq;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll;
using PRITANEX.Shared.Items;
using Xunit;
using Server = Components.Tests.Server;

namespace Payroll.Formats2.Tests
{
    // The shipped components (with the menu of 039) without licensing and workpass, with the Bocif stand-ins of
    // Payroll.Tests and the payroll parts 072-081 the shipped WebTimeServer.xml lists (the Bocif server 038 left out).
    public class PayrollServer2 : IDisposable
    {
        /// <summary>
        /// Part names as they appear at the end of each payroll type's URI; Files derives each DLL
        /// name from them.
        /// </summary>
        public static readonly string[] Parts = { "NorskHogia", "PAXML", "PersonecL", "PI_HR_PLUS", "POL160", "POL_Logica", "SoftOne", "SPCS", "SvLon", "VISMA" };
        public static readonly string[] Files = Parts.Select(p => "LanvoTo.Payroll." + p + ".dll").ToArray();
        /// <summary>
        /// The filter keeps out the two named component DLLs and whatever WithoutDatabase rejects.
        /// The extra entries add the test DLL with "plugins" after the separator and each payroll
        /// DLL with nothing after it.
        /// </summary>
        public readonly Server Server = new Server(10192, f => f != "LanvoTo.Component.Licensing.dll" && f != "LanvoTo.Component.Workpass.dll" && Server.WithoutDatabase(f),
            new[] { "Payroll.Tests.dll;plugins" }.Concat(Files.Select(f => f + ";")).ToArray());
        // the stand-in's stored system is of a type not loaded here, which the manager reports after all parts started
        public PayrollServer2() { Server.WaitFor("Payroll system Monthly not found."); }
        /// <summary>
        /// Stops the shared server once every test in the class has run.
        /// </summary>
        public void Dispose() { Server.Dispose(); }
    }

    public class ServerTests : IClassFixture<PayrollServer2>
    {
        readonly Server m_server;
        public ServerTests(PayrollServer2 fixture) { m_server = fixture.Server; }

        [Fact]
        public void PayrollManagerListsEveryType()
        {
            // Reads the shipped configuration from Server.Dir, so a part missing from it fails
            // here before the running manager is asked.
            string shipped = System.IO.File.ReadAllText(System.IO.Path.Combine(Server.Dir, "WebTimeServer.xml"));
            Assert.All(PayrollServer2.Files, f => Assert.Contains("<m_fileName>" + f + "</m_fileName>", shipped));
            IPayrollManager manager = m_server.Get<IPayrollManager>("LanvoTo.zalnebex.se/PayrollManager");
            // The common URI prefix is stripped and both sides are sorted case-insensitively, so
            // load order does not matter; an extra or missing type still fails.
            Assert.Equal(PayrollServer2.Parts.OrderBy(p => p, StringComparer.OrdinalIgnoreCase),
                manager.GetTypes().Select(t => t.Uri.Substring("LanvoTo.zalnebex.se/Payroll/".Length)).OrderBy(u => u, StringComparer.OrdinalIgnoreCase));
        }

        [Theory]
        [InlineData("NorskHogia"), InlineData("PAXML"), InlineData("PersonecL"), InlineData("PI_HR_PLUS"), InlineData("POL160"), InlineData("POL_Logica"),
         InlineData("SoftOne"), InlineData("SPCS"), InlineData("SvLon"), InlineData("VISMA")]
        public void EachPayrollPartServesItsEditorUnderItsUriWithItsMenuEntry(string part)
        {
            string uri = "LanvoTo.zalnebex.se/Payroll/" + part + "/Editor";
            ItemDescription description = m_server.Get<IItemDescription>(uri).GetItemDescription();
            // "Name" must appear among the description keys across all groups.
            Assert.Contains("Name", description.GroupList.SelectMany(g => g.DescrList).Select(d => d.Key));
            // The menu must hold an entry with exactly this URI and the text id built from the
            // part name.
            Assert.Contains(m_server.Get<IMenu>("LanvoTo.zalnebex.se/Menu").GetMenu(), e => e.Uri == uri && e.TextId == "Text_Editor_Helper_Menu_" + part);
        }
    }
}
