/*
 * Starts a server with the rule components of this area and checks that they start and that the
 * contract manager lists them and offers them per contract type. The server loads the configured
 * components except licensing, those WithoutDatabase rejects and the rules themselves. It then
 * loads the extra entries in order: this test assembly with the parameter "standins", then each
 * rule with none. The expected URIs come from the static URIComponentControl field of each type in
 * Controls.Parts, and every comparison sorts both sides.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Components.Tests;
using LanvoTo.Component.Contracts;
using LanvoTo.Contracts;
using Xunit;

namespace Rules.AccountsAttendance.Tests
{
    public class ServerTests
    {
        static readonly string[] Rules = { "LanvoTo.Rule.Account.Limit.dll", "LanvoTo.Rule.Account.Rounding.dll", "LanvoTo.Rule.AccountCoding.dll",
            "LanvoTo.Rule.AccountToResultingInterval.dll", "LanvoTo.Rule.Attendance.Status.dll", "LanvoTo.Rule.Automatic.Attest.dll", "LanvoTo.Rule.Automatic.Registration.dll" };

        // The server loads the rule components the shipped configuration lists (after the stand-ins for what
        // they need beside them) and the contract manager lists them, per contract type only those offered for it.
        [Fact]
        public void ContractManagerListsTheRulesPerContractType()
        {
            // Each rule file must be listed in the shipped configuration, as an m_fileName element
            // anywhere in it.
            string[] shipped = XDocument.Load(Path.Combine(Server.Dir, "WebTimeServer.xml")).Descendants("m_fileName").Select(e => e.Value).ToArray();
            Assert.All(Rules, f => Assert.Contains(f, shipped));

            string[] extra = new[] { "Rules.AccountsAttendance.Tests.dll;standins" }.Concat(Rules.Select(f => f + ";")).ToArray();
            using (Server server = new Server(10188, f => f != "LanvoTo.Component.Licensing.dll" && Server.WithoutDatabase(f) && !Rules.Contains(f), extra))
            {
                Assert.True(server.WaitFor("failed to go"), server.Output);
                // A rule that did not start leaves a line holding its URI path and "failed to
                // start".
                Assert.DoesNotContain(server.Output.Split('\n'), l => l.Contains("/Rules/") && l.Contains("failed to start"));
                IContractManager contracts = server.Get<IContractManager>(ContractManager.URI);
                string[] all = contracts.GetRuleTypes().Select(r => r.Uri).ToArray();
                string[] uris = Controls.Parts.Select(p => (string)p.Item1.GetField("URIComponentControl").GetValue(null)).ToArray();
                Assert.Equal(uris.OrderBy(u => u), all.OrderBy(u => u));
                Assert.Contains(contracts.GetRuleTypes(), r => r.Name == "regel för Närvaro status");

                // 087 is offered for the identity contract only.
                string[] notIdentity = uris.Where(u => !u.Contains("AccountToResultingInterval")).OrderBy(u => u).ToArray();
                // These three types get every rule except the one whose URI contains
                // "AccountToResultingInterval"; the identity type gets all of them.
                foreach (string type in new[] { "Standard", "WorkTimeReduction", "Hourly" })
                    Assert.Equal(notIdentity, RulesOf(contracts, type));
                Assert.Equal(uris.OrderBy(u => u), RulesOf(contracts, "Identity"));
            }
        }

        /// <summary>
        /// Queries with only the URI set, in the form the contract types register under, and sorts
        /// the result the same way as the expectations.
        /// </summary>
        static string[] RulesOf(IContractManager contracts, string type)
        {
            var id = new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/" + type + "/Component" };
            return contracts.GetRuleTypes(id).Select(r => r.Uri).OrderBy(u => u).ToArray();
        }
    }
}
