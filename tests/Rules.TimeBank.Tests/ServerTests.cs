/*
 * Checks that the shipped server configuration lists the ten rule assemblies. It also starts a
 * server with those assemblies plus this test assembly and asks the contract manager for the
 * loaded rules. The rules are checked by name and by the contract types they are listed under.
 * RulesOf turns each listed rule's URI into a short name and sorts it, so the expected arrays can
 * be compared in a fixed order.
 */
using System;
using System.IO;
using System.Linq;
using Components.Tests;
using LanvoTo.Component.Contracts;
using LanvoTo.Contracts;
using Rules.FlexOvertime.Tests;
using Xunit;

namespace Rules.TimeBank.Tests
{
    public class ServerTests
    {
        static readonly string[] Rules = { "LanvoTo.Rule.CalledIn.dll", "LanvoTo.Rule.CalledIn.PieceWork.dll", "LanvoTo.Rule.Force.ReasonCode.dll",
            "LanvoTo.Rule.Identity.dll", "LanvoTo.Rule.Regular.dll", "LanvoTo.Rule.Supplemental.dll", "LanvoTo.Rule.TimeBank.dll",
            "LanvoTo.Rule.TimeBank.Account.dll", "LanvoTo.Rule.TimeGenerating.dll", "LanvoTo.Rule.UnsocialWorkingHours.dll" };

        // The server loads the contract manager, this assembly's stand-ins and the ten rule components the shipped
        // configuration lists; the contract manager lists each rule for the contract types it names.
        [Fact]
        public void ContractManagerListsTheRulesForTheirContractTypes()
        {
            // Reads the configuration file from the server directory and checks each rule file
            // name as a literal m_fileName element.
            string shipped = File.ReadAllText(Path.Combine(Server.Dir, "WebTimeServer.xml"));
            Assert.All(Rules, f => Assert.Contains("<m_fileName>" + f + "</m_fileName>", shipped));

            // Each extra entry is "file;option". The test assembly carries "standins" and every
            // rule assembly an empty option.
            string[] extra = new[] { "Rules.TimeBank.Tests.dll;standins" }.Concat(Rules.Select(f => f + ";")).ToArray();
            using (Server server = new Server(10191, f => f == "LanvoTo.Component.Contracts.dll", extra))
            {
                // On a timeout, the captured server output becomes the failure message.
                Assert.True(server.WaitFor("Rule stand-ins started"), server.Output);
                Assert.DoesNotContain("failed to start", server.Output);
                IContractManager contracts = server.Get<IContractManager>(ContractManager.URI);
                // Ordinal sorting keeps the order independent of culture: uppercase sorts before
                // lowercase. That is why "regel för generering av tid" comes after "regel för
                // Tvingad orsakskod".
                Assert.Equal(new[] { "Närvaroregel", "regel för Närvaro", "regel för Obekväm arbetstid", "regel för Tidbank", "regel för Tidbank från konto",
                    "regel för Tillägg", "regel för Tvingad orsakskod", "regel för generering av tid", "regel för inställelse", "regel för inställelse (ersättning per gång)" },
                    contracts.GetRuleTypes().Select(r => r.Name).OrderBy(n => n, StringComparer.Ordinal));

                Assert.Equal(new[] { "CalledIn", "CalledIn.PieceWork", "Force.ReasonCode", "Regular", "Supplemental", "TimeBank", "TimeBank.Account", "TimeGeneratingRule", "UnsocialWorkingHours" }, RulesOf(contracts, "Standard"));
                Assert.Equal(new[] { "CalledIn", "CalledIn.PieceWork", "Force.ReasonCode", "Regular", "TimeBank", "TimeBank.Account", "TimeGeneratingRule", "UnsocialWorkingHours" }, RulesOf(contracts, "Hourly"));
                Assert.Equal(new[] { "CalledIn", "CalledIn.PieceWork", "Force.ReasonCode", "Identity", "Supplemental", "TimeBank", "TimeBank.Account", "TimeGeneratingRule", "UnsocialWorkingHours" }, RulesOf(contracts, "Identity"));
                Assert.Equal(new[] { "CalledIn", "CalledIn.PieceWork", "Force.ReasonCode", "TimeBank", "TimeBank.Account", "TimeGeneratingRule" }, RulesOf(contracts, "WorkTimeReduction"));
            }
        }

        static string[] RulesOf(IContractManager contracts, string type)
        {
            // The contract type identifier is built from the type name between the fixed contracts
            // prefix and "/Component".
            var id = new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/" + type + "/Component" };
            // Removes the rules URI prefix and every "/Component", leaving the short names used in
            // the expected arrays above.
            return contracts.GetRuleTypes(id).Select(r => r.Uri.Substring("LanvoTo.zalnebex.se/Rules/".Length).Replace("/Component", ""))
                .OrderBy(u => u, StringComparer.Ordinal).ToArray();
        }
    }
}
