/*
 * Starts one shared server for the whole class, with this assembly's plug-ins loaded, and checks
 * what its component managers report through typed proxies. The first test builds its own server
 * without the plug-ins and checks only the shipped components. Every other test reads from the
 * same fixture server, so a registration one test makes is made on the server the others use. The
 * fixture server's port must match the address asserted in the remoting test.
 */
using System;
using System.Linq;
using LanvoTo.Bocif;
using LanvoTo.Component.CalcEngines;
using LanvoTo.Component.Contracts;
using LanvoTo.Contracts;
using LanvoTo.Payroll;
using Xunit;
using Zalnebex.LanvoTo.Component;

namespace Components.Tests
{
    // The shipped components except licensing (no licence here) plus this assembly's plug-ins.
    public class PluginServer : IDisposable
    {
        /// <summary>
        /// The filter drops the two named DLLs and then applies Server.WithoutDatabase. Port 10110
        /// differs from the 10111 used in the first test, so the private server there can run
        /// beside this one.
        /// </summary>
        public readonly Server Server = new Server(10110, f => f != "LanvoTo.Component.Licensing.dll" && f != "LanvoTo.Component.Workpass.dll" && Server.WithoutDatabase(f), "Components.Tests.dll;plugins");
        /// <summary>
        /// Waits for this output line before any test runs; UnknownTypesAreRefused later asserts
        /// the same line is in Server.Output.
        /// </summary>
        public PluginServer() { Server.WaitFor("Payroll system Legacy not found."); }
        public void Dispose() { Server.Dispose(); }
    }

    /// <summary>
    /// xUnit builds one PluginServer for this class, passes it to every test's constructor, and
    /// disposes it after the last test.
    /// </summary>
    public class ServerJobTests : IClassFixture<PluginServer>
    {
        /// <summary>
        /// Component URIs of the resolver and the payroll manager, for the cases where no URI
        /// constant is at hand.
        /// </summary>
        const string Resolver = "LanvoTo.zalnebex.se/ComponentUriResolver", Payroll = "LanvoTo.zalnebex.se/PayrollManager";
        readonly Server m_server;
        public ServerJobTests(PluginServer fixture) { m_server = fixture.Server; }

        [Fact]
        public void ShippedComponentsStartAndAreFoundByUri()
        {
            // Unlike the fixture, no third argument is given, so only the shipped components are
            // loaded.
            using (Server server = new Server(10111, f => f != "LanvoTo.Component.Licensing.dll" && f != "LanvoTo.Component.Workpass.dll" && Server.WithoutDatabase(f)))
            {
                // Server.Output is passed as the message, so a failed wait shows everything the
                // server printed.
                Assert.True(server.WaitFor("failed to go"), server.Output);
                IComponentManager cm = server.Get<IComponentManager>("TsComponentManager");
                // Single() fails when the URI maps to no component or to more than one, so each
                // line checks exactly one registration.
                Assert.IsAssignableFrom<IComponentUriResolver>(cm.getComponents(Resolver).Single());
                Assert.IsAssignableFrom<IContractManager>(cm.getComponents(ContractManager.URI).Single());
                Assert.IsAssignableFrom<ICalcEngineManager>(cm.getComponents(CalcEngineManager.URI).Single());
                Assert.IsAssignableFrom<IPayrollManager>(cm.getComponents(Payroll).Single());
                // The payroll manager is still registered even though it failed to go, because the
                // Bocif payroll service it needs is missing.
                Assert.Contains("Component LanvoTo.zalnebex.se/PayrollManager failed to go: Local component LanvoTo.zalnebex.se/Bocif/IPayrollService not found.", server.Output);
                // The registers (039) ask the licence runtime, left out here; the Basic calc engine's editors look up
                // the Bocif named-period service, not yet shipped.
                Assert.Equal(new[] { "LanvoTo.zalnebex.se/RubberBand/SimpleClientComponent", "LanvoTo.zalnebex.se/CalcEngines/Basic/Component" }, System.Text.RegularExpressions.Regex.Matches(server.Output, @"Component (\S+) failed to start").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));
            }
        }

        [Fact]
        public void ClientResolvesComponentUrisOverRemoting()
        {
            string uri = m_server.Get<IComponentUriResolver>(Resolver).GetUri(ContractManager.URI);
            Assert.Equal("tcp://localhost:10110/" + ContractManager.URI, uri);
            // Activator.GetObject builds a remoting proxy from the resolved URL alone, so a
            // non-empty answer proves the URL really reaches the contract manager.
            Assert.NotEmpty(((IContractManager)Activator.GetObject(typeof(IContractManager), uri)).GetContractTypes());
        }

        [Fact]
        public void ManagersListTypesAndCreateInstances()
        {
            IContractManager contracts = m_server.Get<IContractManager>(ContractManager.URI);
            Assert.Contains(HourlyContractControl.Id.Uri, contracts.GetContractTypes().Select(t => t.Uri));
            Assert.Contains(SalariedContractControl.Id.Uri, contracts.GetContractTypes().Select(t => t.Uri));
            Assert.Contains(OvertimeRuleControl.Id.Uri, contracts.GetRuleTypes().Select(t => t.Uri));
            // The configuration string given to GetContract comes back as the contract's id.
            Assert.Equal("40h", contracts.GetContract(new ContractConfig(HourlyContractControl.Id.Uri, "40h")).GetId());

            ICalcEngineManager engines = m_server.Get<ICalcEngineManager>(CalcEngineManager.URI);
            Assert.Contains(BasicCalcEngineControl.Id.Uri, engines.GetCalcEngineTypes().Select(t => t.Uri));
            // The cast succeeds only if the Basic engine URI is served by a TestCalcEngine, and
            // its Config shows the configuration string was passed through unchanged.
            Assert.Equal("fast", ((TestCalcEngine)engines.GetCalcEngine(new CalcEngineConfig { Uri = BasicCalcEngineControl.Id.Uri, Config = "fast" })).Config);

            // Exactly one payroll type is offered, the file payroll, and a Monthly instance of it
            // is started at server start.
            Assert.Equal(new[] { FilePayrollControl.Id.Uri }, m_server.Get<IPayrollManager>(Payroll).GetTypes().Select(t => t.Uri));
            Assert.Contains("Payroll instance Monthly of type File started.", m_server.Output);
        }

        [Fact]
        public void RulesAreOfferedOnlyToTheirContractTypes()
        {
            IContractManager contracts = m_server.Get<IContractManager>(ContractManager.URI);
            // Hourly contracts are offered just the overtime rule, salaried contracts none, and an
            // unknown contract type throws rather than returning an empty list.
            Assert.Equal(new[] { OvertimeRuleControl.Id.Uri }, contracts.GetRuleTypes(HourlyContractControl.Id).Select(t => t.Uri));
            Assert.Empty(contracts.GetRuleTypes(SalariedContractControl.Id));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => contracts.GetRuleTypes(new ContractTypeIdentifier { Uri = "test/none" }));

            // Registers a new contract type and links the existing overtime rule to it, then
            // checks that both the type list and the rule lookup reflect the change.
            ContractTypeIdentifier shift = new ContractTypeIdentifier { Name = "Shift", Uri = "test/Contracts/Shift" };
            contracts.RegisterContract(shift);
            contracts.RegisterRule(shift, OvertimeRuleControl.Id);
            Assert.Contains(shift.Uri, contracts.GetContractTypes().Select(t => t.Uri));
            Assert.Equal(new[] { OvertimeRuleControl.Id.Uri }, contracts.GetRuleTypes(shift).Select(t => t.Uri));
        }

        [Fact]
        public void UnknownTypesAreRefused()
        {
            // The exact message is asserted, so any change to the resolver's wording breaks this
            // test.
            ArgumentException exc = Assert.Throws<ArgumentException>(() => m_server.Get<IContractManager>(ContractManager.URI).GetContract(new ContractConfig("test/none", "")));
            Assert.Equal("Local component test/none not found.", exc.Message);
            ICalcEngineManager engines = m_server.Get<ICalcEngineManager>(CalcEngineManager.URI);
            Assert.Throws<ArgumentException>(() => engines.GetCalcEngine(new CalcEngineConfig { Uri = "test/none" }));
            // Calc engine types cannot be registered at run time; the manager throws
            // NotSupportedException instead of ignoring the call.
            Assert.Throws<NotSupportedException>(() => engines.RegisterCalcEngine(BasicCalcEngineControl.Id));
            Assert.Contains("Payroll system Legacy not found.", m_server.Output);
        }
    }
}
