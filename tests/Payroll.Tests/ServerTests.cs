/*
 * Starts a component server with the payroll parts and checks what it publishes through remoting.
 * When setup gets a "plugins" parameter, StandIn registers components under Bocif service URIs.
 * PayrollServiceStandIn returns one LandeNia system named Monthly, and ServicesStandIn answers the
 * four other services with empty arrays. PayrollServer is an xUnit class fixture, built once for
 * ServerTests and disposed after its tests. It loads this test assembly with "plugins" and then
 * the nine payroll parts, and its constructor blocks until the Monthly instance appears in the
 * server output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;
using Xunit;
using Zalnebex.LanvoTo.Component;
using Server = Components.Tests.Server;

namespace Payroll.Tests
{
    // Stand-ins for what the payroll parts look up in the running server and is not yet shipped: the Bocif
    // services (038). The menu and the enum texts come from the organization items (039), shipped.
    public abstract class StandIn : MarshalByRefObject, IComponentControl
    {
        /// <summary>
        /// The URI this component registers under; ServicesStandIn passes null and registers in its
        /// own override instead.
        /// </summary>
        readonly string m_uri;
        protected StandIn(string uri) { m_uri = uri; }
        /// <summary>
        /// This overload does nothing, so only the setup that takes parameters can register.
        /// </summary>
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        public virtual void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            // Only an entry listed with "plugins" registers, so loading the assembly without that
            // parameter leaves the services unregistered.
            if (Array.IndexOf(parameters, "plugins") >= 0) master.registerComponent(this, Environment.MachineName, m_uri);
        }
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return GetType().Name; } }
        /// <summary>
        /// Returning null gives the remoting object an unlimited lease, so it lives for the whole
        /// server run.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }

    public class PayrollServiceStandIn : StandIn, IPayrollService
    {
        public PayrollServiceStandIn() : base("LanvoTo.zalnebex.se/Bocif/IPayrollService") { }
        public PayrollSystem[] GetPayrollSystems(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period)
        {
            // Every lookup gets this single system, of type "LandeNia Lön", named Monthly and with
            // no account codes; the fixture waits for the server output that names this instance.
            return new[] { new PayrollSystem { Id = Data.Id(7), Name = "Monthly", Type = "LandeNia Lön", AccountCodes = new PayrollAccountCode[0] } };
        }
        public PayrollSystem CreatePayrollSystem(OrganizationIdentifier oid, PayrollSystem payrollSystem, ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdatePayrollSystem(OrganizationIdentifier oid, PayrollSystem payrollSystem, ViewPeriod period) { throw new NotSupportedException(); }
        public void DeletePayrollSystem(OrganizationIdentifier oid, PayrollSystem payrollSystem, ViewPeriod period) { throw new NotSupportedException(); }
    }

    public class ServicesStandIn : StandIn, IResourceMembershipService, IAccountGroupService, IPayrollTransactionService, INamedPeriodService
    {
        public ServicesStandIn() : base(null) { }
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            if (Array.IndexOf(parameters, "plugins") < 0) return;
            // One object registers under all four service URIs, so each of the four interfaces
            // reaches the same methods.
            foreach (string s in new[] { "IResourceMembershipService", "IAccountGroupService", "IPayrollTransactionService", "INamedPeriodService" })
                master.registerComponent(this, Environment.MachineName, "LanvoTo.zalnebex.se/Bocif/" + s);
        }
        public void CreateResourceMembership(OrganizationIdentifier oid, ResourceMembership r, ViewPeriod period) { throw new NotSupportedException(); }
        /// <summary>
        /// Reads return empty arrays and UpdateResourceMembership does nothing, so a run sees no
        /// data rather than an exception.
        /// </summary>
        public ResourceMembership[] GetResourceMemberships(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period) { return new ResourceMembership[0]; }
        public ResourceMembership[] GetResourceMembershipsWithInclude(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period, string include) { return new ResourceMembership[0]; }
        public void UpdateResourceMembership(OrganizationIdentifier oid, ResourceMembership r, ViewPeriod period) { }
        public void DeleteResourceMembership(OrganizationIdentifier oid, Identifier id, ViewPeriod period) { throw new NotSupportedException(); }
        public AccountGroup CreateAccountGroup(OrganizationIdentifier oid, AccountGroup g, ViewPeriod period) { throw new NotSupportedException(); }
        public AccountGroup[] GetAccountGroups(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period) { return new AccountGroup[0]; }
        public void UpdateAccountGroup(OrganizationIdentifier oid, AccountGroup g, ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdateAccountGroupByName(OrganizationIdentifier oid, string name, AccountGroup g, ViewPeriod period) { throw new NotSupportedException(); }
        public void DeleteAccountGroup(OrganizationIdentifier oid, Identifier id, ViewPeriod period) { throw new NotSupportedException(); }
        /// <summary>
        /// Hands back the transaction it was given, without keeping it.
        /// </summary>
        public PayrollTransaction CreatePayrollTransaction(OrganizationIdentifier oid, PayrollTransaction t, ViewPeriod period) { return t; }
        public PayrollTransaction[] GetPayrollTransactions(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period) { return new PayrollTransaction[0]; }
        public void UpdatePayrollTransaction(OrganizationIdentifier oid, PayrollTransaction t, ViewPeriod period) { throw new NotSupportedException(); }
        public void DeletePayrollTransaction(OrganizationIdentifier oid, PayrollTransaction t, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod[] GetNamedPeriods(OrganizationIdentifier oid, ViewPeriod period) { return new NamedPeriod[0]; }
        public NamedPeriod GetNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod GetNamedPeriodByName(OrganizationIdentifier oid, string name, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod CreateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
        public void CreateNamedPeriods(OrganizationIdentifier oid, NamedPeriod[] namedPeriods, ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
        public void DeleteNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
    }

    // The shipped components without licensing, workpass and the Bocif server (038); the payroll parts the shipped
    // WebTimeServer.xml lists are loaded after the stand-ins.
    public class PayrollServer : IDisposable
    {
        /// <summary>
        /// The nine payroll part assemblies, each listed after the test assembly with nothing after
        /// its ';'.
        /// </summary>
        public static readonly string[] Files = { "LanvoTo.Payroll.AGDA.dll", "LanvoTo.Payroll.Agresso.dll", "LanvoTo.Payroll.LandeNia.dll", "LanvoTo.Payroll.Flex_v13.dll",
            "LanvoTo.Payroll.Heroma.dll", "LanvoTo.Payroll.Hogia.dll", "LanvoTo.Payroll.HuldtLillevik.dll", "LanvoTo.Payroll.iScala.dll", "LanvoTo.Payroll.Kontek.dll" };
        /// <summary>
        /// Uses port 10190, and the filter drops licensing and workpass and keeps only files that
        /// Server.WithoutDatabase accepts. The test assembly comes first in the list, ahead of the
        /// payroll parts.
        /// </summary>
        public readonly Server Server = new Server(10190, f => f != "LanvoTo.Component.Licensing.dll" && f != "LanvoTo.Component.Workpass.dll" && Server.WithoutDatabase(f),
            new[] { "Payroll.Tests.dll;plugins" }.Concat(Files.Select(f => f + ";")).ToArray());
        /// <summary>
        /// Blocks until the server output names the Monthly instance, so no test starts before the
        /// parts are running.
        /// </summary>
        public PayrollServer() { Server.WaitFor("Payroll instance Monthly"); }
        public void Dispose() { Server.Dispose(); }
    }

    public class ServerTests : IClassFixture<PayrollServer>
    {
        readonly Server m_server;
        /// <summary>
        /// xUnit passes the same fixture to every test of the class, so all of them share one
        /// running server.
        /// </summary>
        public ServerTests(PayrollServer fixture) { m_server = fixture.Server; }

        [Fact]
        public void PayrollManagerListsEveryTypeAndCreatesTheStoredSystem()
        {
            string shipped = System.IO.File.ReadAllText(System.IO.Path.Combine(Server.Dir, "WebTimeServer.xml"));
            // Every assembly loaded here must also be listed in the shipped WebTimeServer.xml.
            Assert.All(PayrollServer.Files, f => Assert.Contains("<m_fileName>" + f + "</m_fileName>", shipped));
            IPayrollManager manager = m_server.Get<IPayrollManager>("LanvoTo.zalnebex.se/PayrollManager");
            // The type URIs lose their common prefix and are sorted ignoring case, which puts
            // iScala between HuldtLillevik and Kontek.
            Assert.Equal(new[] { "AGDA", "Agresso", "Flex_v13", "Heroma", "Hogia", "HuldtLillevik", "iScala", "Kontek", "LandeNia" },
                manager.GetTypes().Select(t => t.Uri.Substring("LanvoTo.zalnebex.se/Payroll/".Length)).OrderBy(u => u, StringComparer.OrdinalIgnoreCase).ToArray());
            Assert.Contains("Payroll instance Monthly of type LandeNia Lön started.", m_server.Output);
        }

        [Theory]
        [InlineData("AGDA"), InlineData("Agresso"), InlineData("LandeNia"), InlineData("Flex_v13"), InlineData("Heroma"), InlineData("Hogia"), InlineData("HuldtLillevik"), InlineData("iScala"), InlineData("Kontek")]
        public void EachPayrollPartServesItsEditorUnderItsUriWithItsMenuEntry(string part)
        {
            // Each part's editor is reached at the part's URI followed by /Editor.
            string uri = "LanvoTo.zalnebex.se/Payroll/" + part + "/Editor";
            ItemDescription description = m_server.Get<IItemDescription>(uri).GetItemDescription();
            Assert.Contains("Name", description.GroupList.SelectMany(g => g.DescrList).Select(d => d.Key));
            // The menu entry's text id uses the part name, except that AGDA is written Agda.
            Assert.Contains(m_server.Get<IMenu>("LanvoTo.zalnebex.se/Menu").GetMenu(), e => e.Uri == uri && e.TextId == "Text_Editor_Helper_Menu_" + (part == "AGDA" ? "Agda" : part));
        }
    }
}
