using System;
using System.IO;
using System.Linq;
using Components.Tests;
using LanvoTo.Component.Contracts;
using LanvoTo.Contracts;
using Xunit;

namespace Rules.FlexOvertime.Tests
{
    public class ServerTests
    {
        static readonly string[] Rules = { "LanvoTo.Rule.Flex.dll", "LanvoTo.Rule.Flex.Conditional.dll", "LanvoTo.Rule.Flex.Scheduled.dll",
            "LanvoTo.Rule.Overtime.dll", "LanvoTo.Rule.Overtime.Relative.dll", "LanvoTo.Rule.PartTimeOvertime.dll", "LanvoTo.Rule.PartTimeOvertime.Relative.dll" };

        // The server loads the contract manager, this assembly's stand-ins and the seven rule components the
        // shipped configuration lists; the contract manager lists each rule for the contract types it names.
        [Fact]
        public void ContractManagerListsTheRulesForTheirContractTypes()
        {
            string shipped = File.ReadAllText(Path.Combine(Server.Dir, "WebTimeServer.xml"));
            Assert.All(Rules, f => Assert.Contains("<m_fileName>" + f + "</m_fileName>", shipped));

            // Each entry is "file;parameters". Only this assembly gets "standins", which is the
            // parameter the StandIn components check before registering, and the rule files get
            // none.
            string[] extra = new[] { "Rules.FlexOvertime.Tests.dll;standins" }.Concat(Rules.Select(f => f + ";")).ToArray();
            // Of the shipped components, only the contract manager assembly passes the filter.
            using (Server server = new Server(10171, f => f == "LanvoTo.Component.Contracts.dll", extra))
            {
                // The server output is the failure message, so a start that fails shows its log.
                Assert.True(server.WaitFor("Rule stand-ins started"), server.Output);
                Assert.DoesNotContain("failed to start", server.Output);
                IContractManager contracts = server.Get<IContractManager>(ContractManager.URI);
                // Ordinal order puts "regel för Övertid" last, because Ö has a higher code than
                // every ASCII letter, and puts lowercase "datumstyrd" after the uppercase names.
                Assert.Equal(new[] { "regel för Flex", "regel för Relativövertid", "regel för Schemalagdflex", "regel för datumstyrd Flex", "regel för mertid",
                    "regel för relativmertid", "regel för Övertid" }, contracts.GetRuleTypes().Select(r => r.Name).OrderBy(n => n, StringComparer.Ordinal));

                // Ordinal order puts "Flex.Scheduled" before "FlexConditional" because '.' sorts
                // below 'C'.
                string[] flex = { "Flex", "Flex.Scheduled", "FlexConditional" };
                string[] all = flex.Concat(new[] { "Overtime", "OvertimeRelative", "PartTimeOvertime", "PartTimeOvertimeRelative" }).ToArray();
                // The three full contract types offer all seven rules, and WorkTimeReduction
                // offers only the three flex rules.
                foreach (string type in new[] { "Standard", "Identity", "Hourly" })
                    Assert.Equal(all, RulesOf(contracts, type));
                Assert.Equal(flex, RulesOf(contracts, "WorkTimeReduction"));
            }
        }

        static string[] RulesOf(IContractManager contracts, string type)
        {
            // Only the Uri is set, in the same pattern ContractStandIn uses for its component
            // name.
            var id = new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/" + type + "/Component" };
            // Keeps the part between the rules prefix and "/Component"; for example
            // ".../Rules/Flex.Scheduled/Component" becomes "Flex.Scheduled".
            return contracts.GetRuleTypes(id).Select(r => r.Uri.Substring("LanvoTo.zalnebex.se/Rules/".Length).Replace("/Component", ""))
                .OrderBy(u => u, StringComparer.Ordinal).ToArray();
        }
    }
}
