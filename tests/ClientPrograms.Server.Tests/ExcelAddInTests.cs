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

        // Signed in, the unit's employees fill the sheet and a change is saved back; the
        // account, cost-centre and project lists write their period over their sheets.
        [Fact]
        public void Employee_list_is_filled_and_saved_back_and_balance_lists_fill_their_sheets()
        {
            Application application = new ApplicationClass();
            var addin = new ThisAddIn(application);
            var automation = (IWebTimeAutomation)addin.RequestComAddInAutomationService();
            // SetCredentials first sets up 118's Localization (Swedish culture, the original culture ExcelColumn's list separator
            // reads, 118's WPF text dictionaries); the class has a WPF-typed static field, so Mono cannot load it. The sign-in it then does:
            addin.BocifModel = BocifModel.Create(new BocifModelSettings { IdentificationType = IdentificationType.ExternalIdentity, Username = Server.User, Password = Server.Password, Uri = new Uri(Server.Prefix) });
            DateTime from = new DateTime(2026, 12, 1), to = new DateTime(2027, 1, 1);

            automation.ShowEmployeeList(server.UnitId, true, from, to);
            var sheet = (Worksheet)application.ActiveSheet;
            Assert.Equal(new object[] { "Id", "Anstnr", "Förnamn", "Efternamn", "Avtal", "Enhet" }, new[] { sheet.GetValue(0, 1), sheet.GetValue(1, 1), sheet.GetValue(2, 1), sheet.GetValue(3, 1), sheet.GetValue(4, 1), sheet.GetValue(5, 1) });
            Assert.Equal(new object[] { server.EmployeeId, "701", "Anna", "Klient", "Bas", server.UnitId }, new[] { sheet.GetValue(0, 2), sheet.GetValue(1, 2), sheet.GetValue(2, 2), sheet.GetValue(3, 2), sheet.GetValue(4, 2), sheet.GetValue(5, 2) });
            sheet.SetValue(2, 2, "Annie");
            // A changed first name is saved back from the date in the sheet's first row.
            addin.List.Save();
            Assert.Null(sheet.GetCell(0, 2).Comment);
            Assert.Equal("Annie", new EmployeeClient(server.Client).Get("@701").Name.FirstName);

            // The account and cost-centre lists write the period across the first row, the project list down the first column.
            Show(() => automation.ShowAccountBalanceList(server.UnitId, true, true, from, to), false);
            Show(() => automation.ShowCostCentreAccountBalanceList(server.UnitId, true, true, from, to), false);
            Show(() => automation.ShowProjectAccountBalanceList(server.UnitId, true, true, from, to), true);
        }

        static void Show(Action show, bool down)
        {
            Application application = new ApplicationClass();
            new ThisAddIn(application);
            show();
            var sheet = (Worksheet)application.ActiveSheet;
            Func<int, object> cell = i => down ? sheet.GetValue(0, i) : sheet.GetValue(i, 0);
            Assert.Equal(new object[] { "Från:", "Till:" }, new[] { cell(0), cell(2) });
            Assert.Equal(new DateTime(2026, 12, 31), down ? sheet.GetDateValue(0, 3) : sheet.GetDateValue(3, 0));
        }
    }
}
