using System;
using System.Linq;
using System.Text.RegularExpressions;
using Components.Tests;
using LanvoTo.Component.Contracts;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;
using Xunit;
using Zalnebex.LanvoTo.Component;

namespace Contracts.Server.Tests
{
    using Server = Components.Tests.Server;

    // Stands in for the hourly contract control, which no part holds (005 has only ContractHourlyConfig) while the
    // rules offer themselves for it; registers only when the component parameters name "plugins".
    public class HourlyStandIn : MarshalByRefObject, IComponentControl, IContractControl
    {
        public static readonly ContractTypeIdentifier Id = new ContractTypeIdentifier { Name = "Hourly", Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" };
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            if (Array.IndexOf(parameters, "plugins") >= 0) master.registerComponent(this, Environment.MachineName, Id.Uri);
        }
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return Id.Uri; } }
        public ContractTypeIdentifier GetIdentifier() { return Id; }
        public IContract CreateContract(ContractConfig config) { throw new NotSupportedException(); }
        public override object InitializeLifetimeService() { return null; }
    }

    // Stands in for the Bocif named-period service (038, left out here: it needs the database) that every editor interface looks up at start.
    public class NamedPeriodStandIn : MarshalByRefObject, IComponentControl, INamedPeriodService
    {
        public NamedPeriod[] GetNamedPeriods(OrganizationIdentifier oid, ViewPeriod period) { return new NamedPeriod[0]; }
        public NamedPeriod GetNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod GetNamedPeriodByName(OrganizationIdentifier oid, string name, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod CreateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
        public void CreateNamedPeriods(OrganizationIdentifier oid, NamedPeriod[] namedPeriods, ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
        public void DeleteNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            if (Array.IndexOf(parameters, "plugins") >= 0) master.registerComponent(this, Environment.MachineName, "LanvoTo.zalnebex.se/Bocif/INamedPeriodService");
        }
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return "NamedPeriodStandIn"; } }
        public override object InitializeLifetimeService() { return null; }
    }

    // The shipped components without licensing, with the contract controls; the rule parts the shipped WebTimeServer.xml
    // lists disabled are loaded after the stand-ins.
    public class ContractServer : IDisposable
    {
        public static readonly string[] Rules = Regex.Matches(System.IO.File.ReadAllText(System.IO.Path.Combine(Server.Dir, "WebTimeServer.xml")),
            "<m_enabled>false</m_enabled><m_fileName>(LanvoTo\\.(?:Rule|Contract)\\.[^<]*)</m_fileName>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        public readonly Server Server = new Server(10260, f => f != "LanvoTo.Component.Licensing.dll" && f != "LanvoTo.Component.Organization.dll" && Array.IndexOf(Rules, f) < 0,
            new[] { "Contracts.Server.Tests.dll;plugins" }.Concat(Rules.Select(f => f + ";")).ToArray());
        public ContractServer() { Server.WaitFor("failed to go"); }
        public void Dispose() { Server.Dispose(); }
    }

    public class ContractServerTests : IClassFixture<ContractServer>
    {
        const string Contracts = "LanvoTo.zalnebex.se/Contracts/";
        readonly Server m_server;
        public ContractServerTests(ContractServer fixture) { m_server = fixture.Server; }

        // Job 1: the contract manager lists the contract types the controls supply, each with the rules offered for it.
        [Fact]
        public void ContractManagerListsTheContractTypesWithTheirRules()
        {
            Assert.DoesNotContain(m_server.Output.Split('\n'), l => l.Contains("failed to start") && l.Contains("/Contracts/"));
            IContractManager manager = m_server.Get<IContractManager>(ContractManager.URI);
            Assert.Equal(new[] { "Basavtal", "Hourly", "Kontrakt - Arbetstids förkortning", "Standardkontrakt" },
                manager.GetContractTypes().Select(t => t.Name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(ContractServer.Rules.Count(f => f.StartsWith("LanvoTo.Rule.")), manager.GetRuleTypes().Length);
            Func<string, string[]> offered = type => manager.GetRuleTypes(new ContractTypeIdentifier { Uri = Contracts + type + "/Component" }).Select(r => r.Uri).ToArray();
            Assert.Equal(new[] { 29, 30, 28, 19 }, new[] { "Standard", "Identity", "Hourly", "WorkTimeReduction" }.Select(t => offered(t).Length));
            Assert.Contains("LanvoTo.zalnebex.se/Rules/WorkTimeReduction/Component", offered("WorkTimeReduction"));
            Assert.DoesNotContain("LanvoTo.zalnebex.se/Rules/Overtime/Component", offered("WorkTimeReduction"));
        }
    }
}
