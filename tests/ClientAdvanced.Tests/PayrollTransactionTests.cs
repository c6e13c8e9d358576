using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using Xunit;
using ReportHelper = LanvoTo.Client.Advanced.ReportHelper;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The employee view's payroll transactions and their report, against the licensed server.
    /// </summary>
    [Collection("Signed in")]
    public class PayrollTransactionTests : IClassFixture<LicensedServer>
    {
        public PayrollTransactionTests(LicensedServer server)
        {
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = "service", Password = server.Password });
        }

        // A payroll run in May is listed as the employee view's refresh (OrganizationResourceViewModel holds WPF types) asks
        // for the month, and the report its button asks for comes back as a PDF.
        [Fact]
        public void PayrollRun_IsListedForThePeriod_AndItsReportRenders()
        {
            var created = new DateTime(2026, 5, 28, 10, 0, 0);
            BocifModel.Current.PayrollTransaction.Create(new PayrollTransaction { PayrollCreated = created, From = new DateTime(2026, 5, 1), To = new DateTime(2026, 5, 31), Details = new PayrollTransactionDetails[0] });
            var list = new PayrollTransactionList(null);
            typeof(PayrollTransactionList).GetMethod("Refresh", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new ViewPeriod(new DateTime(2026, 5, 1), new DateTime(2026, 6, 1)) });
            LicensedServerTests.Wait(list);
            object row = list.PayrollTransactions.Single();
            Assert.Equal(created, row.GetType().GetProperty("PayrollCreated").GetValue(row, null));

            string id = (string)row.GetType().GetProperty("Id").GetValue(row, null);
            Report report = BocifModel.Current.GetReportService().GetReport(OrganizationIdentifier.Default, "payrolltransaction", id, ViewPeriod.Now);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(ReportHelper.SaveReport(report)), 0, 4));
        }
    }
}
