using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Config.Tests;
using Database.Tests;
using LanvoTo.CasaWin.Import;
using Server.Jobs;
using TsMasterConfig;
using Zalnebex.LanvoTo.Component;
using Xunit;

namespace Import.Server.Tests
{
	/// <summary>055 and 122: Extract.Export reads a CasaWin database on the SQL Server stand-in and writes the gzipped
	/// Organization and Registrations files; 122's import panel brings them into webTime through the shipped server
	/// (its licence runtime licensed, as employee creation is guarded).</summary>
	public class CasaWinImportServerTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "casawin-" + Guid.NewGuid().ToString("N"));
		readonly StandIn casaWin = new StandIn(false);
		readonly JobServer server = new JobServer(11600, 11601, "Import.Server.Tests.dll", c =>
		{
			ServiceUser.Create(c, "webTime Service", "service", "secret");
			// The extract leaves the contracts out of the file: the employees' contract is the one the site already has.
			var contract = c.Contract.New();
			contract.Name = "Tjänsteman";
			contract.UriConfig = "LanvoTo.zalnebex.se/Contracts/Identity/Component";
			contract.IsHidden = false;
			contract.Save();
		}, licensed: true);

		// The tables and columns the C7* readers take, all text as CasaWin stores them.
		static readonly string[] Schema =
		{
			"create table c7pers (c7id varchar(10), c7anstnr varchar(10), c7namn varchar(40), c7kort varchar(20), c7kid varchar(10), c7delmark varchar(1), c7startdat varchar(8), c7todate varchar(8), c7termgrp varchar(4), c7tidplant varchar(4), c7ftg varchar(4), c7avtal varchar(4), c7attomr varchar(4), c7avd varchar(10), c7fom varchar(8), c7tom varchar(8))",
			"create table c7pers_behor (c7id varchar(10), c7ftg varchar(4), c7avtal varchar(4), c7attomr varchar(4), c7fom varchar(8), c7tom varchar(8))",
			"create table c7behor (c7id varchar(10), c7behorig varchar(40))",
			"create table c7rights (c7pid varchar(10), c7attest varchar(1), c7behor varchar(10), c7ftg varchar(4), c7avtal varchar(4), c7attomr varchar(4))",
			"create table c7jour (c7id varchar(10), c7date varchar(8), c7time varchar(6), c7typ varchar(2), c7calc varchar(1), c7term varchar(4), c7data varchar(20), c7host varchar(10))",
			"create table c7konto (" + string.Join(", ", "C7ARBDAG C7ATTEST C7AVDKONTO C7AVTAL C7EXACK C7F11 C7F12 C7F13 C7F14 C7F15 C7F16 C7F17 C7F18 C7F19 C7F20 C7F21 C7F22 C7F23 C7F24 C7F25 C7F26 C7FDKONTO C7FLEX C7FROMDAG C7FRVRAM C7FTG C7HKST C7KONTO C7KTAB C7LONART5 C7LONKONTO C7NAMN C7NUMKONTO C7PROC1 C7PROC2 C7PROC3 C7PROC4 C7PROC5 C7SJFR C7TEXTPOS C7TKOD C7TOPLAN C7TOTAL C7TRANSTYP C7TYP C7VXLPOS".Split(' ').Select(c => c + " varchar(20)")) + ")",
			"create table c7plantid (c7id varchar(10), c7datum varchar(8), c7start varchar(4), c7slut varchar(4), c7plantid varchar(10), c7action varchar(2), c7exporttyp varchar(2))",
			"create table c7termbyte (c7grp varchar(4), c7typ varchar(2), c7pos varchar(4), c7ftg varchar(4), c7avtal varchar(4), c7byte varchar(4), c7fron varchar(8), c7till varchar(8), c7text varchar(40), c7grptyp varchar(2))",
			"create table c7termreg (c7termnum varchar(4), c7ipadress varchar(20), c7kommentar varchar(40))",
		};

		public void Dispose()
		{
			File.WriteAllText(Path.Combine(JobServer.Dir, "casawin-11600.log"), server.Output);
			server.Dispose();
			casaWin.Dispose();
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}

		void Execute(params string[] statements)
		{
			using (var con = new SqlConnection(casaWin.ConnectionString("CasaWin")))
			{
				con.Open();
				foreach (var s in statements)
					using (var cmd = new SqlCommand(s, con)) cmd.ExecuteNonQuery();
			}
		}

		class Master : IMaster
		{
			public readonly System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();
			public void registerComponentManager(string computerId) { }
			public int registerComponent(object component, string computerId, string componentName) { return 0; }
			public void started(int id, uint heartBeat, uint shutdownTime, ComponentType componentType) { }
			public void started(int id, uint heartBeat, uint shutdownTime) { }
			public void heartBeat(int id) { }
			public void stopped(int id) { }
			public void log(int id, LogObject logObj) { Log.Add(logObj.ToString()); }
			public void log(LogObject log) { Log.Add(log.ToString()); }
			public string getBaseUri() { return null; }
			public string getDbConnectionString() { return null; }
			public bool getDbValidationOption() { return false; }
			public string getHttpPort() { return null; }
			public bool getIsDomainAuth() { return false; }
			public string getServiceUser() { return null; }
			public string getLogConfiguration() { return null; }
		}

		// 122's import panel as its buttons run it: the file is read on the loading worker and sent on the import worker
		// through the panel's REST client to the server, as the service user.
		void Import(string file)
		{
			Display.Ensure();
			var panel = new ImportConfigurationPanel();
			typeof(ImportConfigurationPanel).GetField("client", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, new BocifRestClient(new Uri(server.Prefix), "service", "secret"));
			typeof(ImportConfigurationPanel).GetField("importFile", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, file);
			foreach (string worker in new[] { "loadImportFileWorker_DoWork", "importWorker_DoWork" })
				typeof(ImportConfigurationPanel).GetMethod(worker, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { null, null });
		}

		// Rights code 2 at position 18 lets the group edit employees; changing names needs the flag at position 22.
		[Fact]
		public void EmployeeEditCodeGrantsEditRightButNotNameChange()
		{
			var table = new System.Data.DataTable();
			table.Columns.Add("c7id");
			table.Columns.Add("c7behorig");
			var code = new string('0', 126).ToCharArray();
			code[18] = '2';
			new C7BehorRow(table.Rows.Add("EDIT", new string(code)));
			var granted = RightsGroupCollection.GetCollection()["EDIT"].Granted;
			Assert.Contains(LanvoTo.WebTime.Bocif.RightsAttribute.Employee_UpdateDetails, granted);
			Assert.DoesNotContain(LanvoTo.WebTime.Bocif.RightsAttribute.Employee_UpdateName, granted);
		}

		// Employee 101 with two stamps today in CasaWin is exported and imported into webTime.
		[Fact]
		public void ExportedOrganizationAndRegistrationsAreImportedIntoWebTime()
		{
			Execute(Schema);
			string today = DateTime.Today.ToString("yyyyMMdd");
			Execute("insert into c7pers values ('1', '101', 'Ek Åke', '5551', '1', '0', '20200101', '99999999', '1', '1', '1', '1', '1', 'A', '20200101', '99999999')",
				"insert into c7pers_behor values ('1', '1', '1', '1', '20200101', '99999999')",
				"insert into c7jour values ('1', '" + today + "', '0800', '', '0', 'REG', '', 'h1')",
				"insert into c7jour values ('1', '" + today + "', '1600', '', '0', 'REG', '', 'h1')");
			Directory.CreateDirectory(dir);
			// The file names carry the short date, as the product's Swedish culture writes it (2026-03-02).
			var culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("sv-SE");
			try { Extract.Export(new Master(), Path.Combine(dir, "Organization"), Path.Combine(dir, "Registrations"), casaWin.ConnectionString("CasaWin")); }
			finally { Thread.CurrentThread.CurrentCulture = culture; }
			Assert.True(server.WaitFor("HTTP Server Items started", 120), server.Output);

			Import(Directory.GetFiles(dir, "Organization-*.xml.gz").Single());
			Import(Directory.GetFiles(dir, "Registrations-*.xml.gz").Single());
			int employee = server.Entities.EmployeeHistory.Load().Single(h => h.EmpNo == "101").Oid_EmpId;
			Assert.Equal(new[] { 8, 16 }, server.Entities.Registration.Load().Where(r => r.EmpId == employee).Select(r => r.Time.Hour).OrderBy(h => h));
		}
	}
}
