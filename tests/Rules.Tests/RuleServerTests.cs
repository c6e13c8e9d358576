using System;
using System.Linq;
using Components.Tests;
using LanvoTo.Component.Contracts;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Rule.Absence;
using LanvoTo.Rule.Absence.Sick;
using PRITANEX.Shared.Items;
using Xunit;
using Zalnebex.LanvoTo.Component;


namespace Rules.Tests
{
    // Stands in for a contract control (043-046, 005, not yet in the server) under its real component uri;
    // registers only when the component parameters name "plugins".
    public abstract class ContractStandIn : MarshalByRefObject, IComponentControl, IContractControl
    {
        readonly ContractTypeIdentifier m_id;
        protected ContractStandIn(string name) { m_id = new ContractTypeIdentifier { Name = name, Uri = "LanvoTo.zalnebex.se/Contracts/" + name + "/Component" }; }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            if (Array.IndexOf(parameters, "plugins") >= 0) master.registerComponent(this, Environment.MachineName, m_id.Uri);
        }
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return m_id.Uri; } }
        public ContractTypeIdentifier GetIdentifier() { return m_id; }
        public IContract CreateContract(ContractConfig config) { throw new NotSupportedException(); }
        public override object InitializeLifetimeService() { return null; }
    }
    public class StandardStandIn : ContractStandIn { public StandardStandIn() : base("Standard") { } }
    public class IdentityStandIn : ContractStandIn { public IdentityStandIn() : base("Identity") { } }
    public class HourlyStandIn : ContractStandIn { public HourlyStandIn() : base("Hourly") { } }
    public class PieceWorkStandIn : ContractStandIn { public PieceWorkStandIn() : base("PieceWork") { } }

    // Stands in for the Bocif named-period service (038) that every editor interface looks up at start.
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

    // Stands in for the organization items (039), which register the enum texts the rule editors list.
    public class OrganizationEnumsStandIn : MarshalByRefObject, IComponentControl
    {
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            if (Array.IndexOf(parameters, "plugins") >= 0)
                LocalizedEnum.RegisterType(Enum.GetValues(typeof(ScheduleStandardIntervalType)).Cast<ScheduleStandardIntervalType>().Distinct().ToDictionary(v => v, v => v.ToString()));
        }
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return "OrganizationEnumsStandIn"; } }
    }

    // The shipped components without licensing; the rule parts the shipped WebTimeServer.xml lists (not yet enabled
    // there) are loaded after the stand-ins.
    public class RuleServer : IDisposable
    {
        public static readonly string[] Files = { "LanvoTo.Rule.Absence.Sick.dll", "LanvoTo.Rule.Absence.dll" };
        public readonly Server Server = new Server(10175, f => f != "LanvoTo.Component.Licensing.dll" && Array.IndexOf(Files, f) < 0 && Server.WithoutDatabase(f),
            "Rules.Tests.dll;plugins", Files[0] + ";", Files[1] + ";");
        public RuleServer() { Server.WaitFor("failed to go"); }
        public void Dispose() { Server.Dispose(); }
    }

    public class RuleServerTests : IClassFixture<RuleServer>
    {
        static readonly string[] Absence = { AbsenceRuleControl.URIComponentControl, AbsenceSickRuleControl.URIComponentControl };
        static string[] Sorted(System.Collections.Generic.IEnumerable<string> uris) { return uris.OrderBy(u => u, StringComparer.Ordinal).ToArray(); }
        readonly Server m_server;
        public RuleServerTests(RuleServer fixture) { m_server = fixture.Server; }

        [Fact]
        public void ContractManagerListsTheRulesOfferedForEachContractType()
        {
            string shipped = System.IO.File.ReadAllText(System.IO.Path.Combine(Server.Dir, "WebTimeServer.xml"));
            Assert.All(RuleServer.Files, f => Assert.Contains("<m_fileName>" + f + "</m_fileName>", shipped));
            Assert.DoesNotContain(m_server.Output.Split('\n'), l => l.Contains("failed to start") && l.Contains("Rules/Absence"));
            IContractManager contracts = m_server.Get<IContractManager>(ContractManager.URI);
            Assert.Equal(Sorted(Absence), Sorted(contracts.GetRuleTypes().Select(t => t.Uri).Where(Absence.Contains)));
            Assert.Contains("regel för sjukfrånvaro", contracts.GetRuleTypes().Select(t => t.Name));
            foreach (string type in new[] { "Standard", "Identity", "WorkTimeReduction", "Hourly" })
                Assert.Equal(Sorted(Absence), Sorted(contracts.GetRuleTypes(new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/" + type + "/Component" }).Select(t => t.Uri)));
            Assert.Empty(contracts.GetRuleTypes(new PieceWorkStandIn().GetIdentifier()));
        }

        [Theory]
        [InlineData(0, "Header.Description", "Header.IntervalSubTypeIdImproperAbsence", "Header.attendanceOverridesPlannedAbsence")]
        [InlineData(1, "Header.Description", "Header.IntervalSubTypeIdAbsenceSick", "Header.DaysBeforeWarning")]
        public void RuleControlServesItsConfigurationEditor(int rule, params string[] fields)
        {
            ItemDescription description = m_server.Get<IItemDescription>(Absence[rule] + "/Editor/Configuration").GetItemDescription();
            var keys = description.GroupList.SelectMany(g => g.DescrList).Select(d => d.Key).ToList();
            Assert.All(fields, f => Assert.Contains(f, keys));
        }

        [Fact]
        public void RuleTypeEditorHoldsTheContractRuleFields()
        {
            ItemDescription description = m_server.Get<IItemDescription>(AbsenceRuleControl.URIComponentControl + "/Editor").GetItemDescription();
            var keys = description.GroupList.SelectMany(g => g.DescrList).Select(d => d.Key).ToList();
            Assert.Equal(new[] { "Id", "IsActive", "Name", "Options", "RuleInterval", "Type" }, keys.OrderBy(k => k, StringComparer.Ordinal));
        }
    }
}
