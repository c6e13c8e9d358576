/*
 * Seeds a rights group, a time account and a payroll system on the licensed server. It pulls the
 * whole organization with one include path, clears its identifiers the way the export panel does,
 * and writes it gzip-compressed into the empty fixture's folder. It then reads the file back,
 * creates it on the second server and checks that each seeded item arrived there. The two servers
 * are separate fixtures: server is shared by the collection, and empty is this class's
 * ShippedServer, whose database must start with no payroll systems.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using TsMasterConfig;
using Xunit;

namespace Bocif.Resources.Tests
{
	/// <summary>
	/// 122's export and import panels' work through 122's Bocif REST client: the licensed server's settings, schedules,
	/// accounts, contracts, rights groups and payroll systems to a webTime_Export_*.xml.gz, imported into the other server's
	/// empty database and read back.
	/// </summary>
	[Collection("server")]
	public class ExportImportTests : IClassFixture<ShippedServer>
	{
		readonly Server server;
		readonly ShippedServer empty;
		public ExportImportTests(Server server, ShippedServer empty) { this.server = server; this.empty = empty; }

		[Fact]
		public void Exported_configuration_is_imported_into_an_empty_database()
		{
			HttpClient http = server.Client();
			new Rest<RightsGroup>(http, "rightsgroup").Create(new RightsGroup { Name = "Exportgrupp", Granted = new[] { RightsAttribute.Employee_Read, RightsAttribute.Contract_Read } });
			new AccountClient(http).Create(new TimeAccount { Name = "Restid", Group = "Resor", Domain = AccountDomain.ReservedTimeAccountDomain, Resolution = TimeAccountResolution.Hour, ResolutionSpecified = true });
			// The account code names its account only by name and group, so the import has to
			// resolve it against the account created on the line above; the check on code 340
			// below depends on that link.
			new Rest<PayrollSystem>(http, "payrollsystem").Create(new PayrollSystem { Name = "Lön Export", Type = "PAXML Lön", IsActive = true, IsActiveSpecified = true, AccountCodes = new[] { new PayrollAccountCode { Code = "340", Unit = PayrollAccountCodeUnit.Hour, UnitSpecified = true,
				Period = PayrollAccountCodePeriod.All, PeriodSpecified = true, Account = new Account { Name = "Restid", Group = "Resor" } } } });

			// The export panel's work (its "Schedules", "Accounts", "Rights Groups" and "Payroll Systems" entries).
			Organization organization = new BocifRestClient(new Uri(Server.Prefix), Server.User, Server.Password).GetOrganizationService()
				.GetOrganizationWithInclude(OrganizationIdentifier.Default, ViewPeriod.Always, "setting|namedperiod|scheduleintervaltype|plannedschedule/plannedscheduledetails|accountgroup/account|accountdomain|contract|rightsgroup|payrollsystem/payrollaccountcode/account");
			organization.Name = null;
			var panel = FormatterServices.GetUninitializedObject(typeof(ExportConfigurationPanel));
			// GetUninitializedObject skips the panel's constructor, and the non-public
			// ClearIdentifiers is reached by reflection. If that method is renamed or its
			// parameters change, GetMethod gives null or Invoke throws, at run time rather than at
			// compile time.
			typeof(ExportConfigurationPanel).GetMethod("ClearIdentifiers", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { organization });
			ResourceSerializer.PrecompileSerializers();
			string file = Path.Combine(empty.Folder, string.Format("webTime_Export_{0:yyyyMMdd-HHmmss}.xml.gz", DateTime.Now));
			using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.Read))
				new ResourceSerializer().Serialize<Organization>(organization, fs, Encoding.UTF8, "gzip");

			// The import panel's work: the file read back and created on the other server.
			Organization imported;
			// The file was serialized with the gzip option, so it is decompressed before it is
			// deserialized.
			using (Stream input = new GZipStream(File.OpenRead(file), CompressionMode.Decompress))
				imported = (Organization)new ResourceSerializer().Deserialize(typeof(Organization), input, null, false);
			var target = new HttpClient(new Uri(ShippedServer.Prefix), Server.User, Server.Password);
			// Guards the premise: the target must be empty, or the Single() lookups below could
			// match a leftover record.
			Assert.Empty(new Rest<PayrollSystem>(target, "payrollsystem").GetAll());
			new BocifRestClient(new Uri(ShippedServer.Prefix), Server.User, Server.Password).GetOrganizationService().CreateOrganization(imported, ViewPeriod.NowUntilForever);

			RightsGroup group = new Rest<RightsGroup>(target, "rightsgroup").GetAll().Single(g => g.Name == "Exportgrupp");
			// Granted comes back in no fixed order, so it is sorted by name before the compare.
			Assert.Equal(new[] { RightsAttribute.Contract_Read, RightsAttribute.Employee_Read }, group.Granted.OrderBy(r => r.ToString()).ToArray());
			PayrollSystem payroll = new Rest<PayrollSystem>(target, "payrollsystem").GetAll("payrollaccountcode/account").Single(p => p.Name == "Lön Export");
			Assert.Equal("PAXML Lön", payroll.Type);
			Assert.Equal("Restid", payroll.AccountCodes.Single(c => c.Code == "340").Account.Name);
			Assert.Equal("Resor", new AccountClient(target).GetAll().Single(a => a.Name == "Restid").Group);
			// This test creates no contract, so Single() proves that exactly one contract from the
			// source database came across.
			Assert.Equal("Basavtal", new Rest<Contract>(target, "contract").GetAll().Single().Type);
		}
	}
}
