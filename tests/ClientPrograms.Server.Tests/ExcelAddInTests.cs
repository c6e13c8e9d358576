using System;
using ExcelClient;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace ClientPrograms.Server.Tests
{
    // 124 in the Excel stand-in, called as a script calls its automation object, against the running server.
    [Collection("Client programs")]
    public class ExcelAddInTests
    {
        readonly Server server;
        public ExcelAddInTests(Server server) { this.server = server; }

        // Job 2: signed in, the unit's employees fill the sheet; a changed cell of the list is saved back; the
        // account, cost-centre and project lists write their period over their sheets.
        [Fact]
        public void Employee_list_is_saved_back_and_the_balance_lists_fill_their_sheets()
        {
            Application application = new ApplicationClass();
            var addin = new ThisAddIn(application);
            var automation = (IWebTimeAutomation)addin.RequestComAddInAutomationService();
            // SetCredentials first loads 118's WPF texts (Localization), which Mono cannot load; the sign-in it then does:
            addin.BocifModel = BocifModel.Create(new BocifModelSettings { IdentificationType = IdentificationType.ExternalIdentity, Username = Server.User, Password = Server.Password, Uri = new Uri(Server.Prefix) });
            DateTime from = new DateTime(2026, 12, 1), to = new DateTime(2027, 1, 1);

            automation.ShowEmployeeList(server.UnitId, true, from, to);
            var sheet = (Worksheet)application.ActiveSheet;
            Assert.Equal(new object[] { "Id", "Anstnr", "Förnamn", "Efternamn", "Avtal", "Enhet" }, new[] { sheet.GetValue(0, 1), sheet.GetValue(1, 1), sheet.GetValue(2, 1), sheet.GetValue(3, 1), sheet.GetValue(4, 1), sheet.GetValue(5, 1) });
            Assert.Equal(new object[] { server.EmployeeId, "701", "Anna", "Klient", null, server.UnitId }, new[] { sheet.GetValue(0, 2), sheet.GetValue(1, 2), sheet.GetValue(2, 2), sheet.GetValue(3, 2), sheet.GetValue(4, 2), sheet.GetValue(5, 2) });
            sheet.SetValue(2, 2, "Annika");
            addin.List.Save();
            Assert.Equal("Annika", new EmployeeClient(server.Client).Get(server.EmployeeId).Name.FirstName);

            foreach (Action show in new Action[] {
                () => automation.ShowAccountBalanceList(server.UnitId, true, true, from, to),
                () => automation.ShowCostCentreAccountBalanceList(server.UnitId, true, true, from, to),
                () => automation.ShowProjectAccountBalanceList(server.UnitId, true, true, from, to) })
            {
                application = new ApplicationClass();
                addin = new ThisAddIn(application);
                show();
                sheet = (Worksheet)application.ActiveSheet;
                Assert.Equal(new object[] { "Från:", "Till:" }, new[] { sheet.GetValue(0, 0), sheet.GetValue(2, 0) });
                Assert.Equal(new DateTime(2026, 12, 31), sheet.GetDateValue(3, 0));
            }
        }
    }
}
