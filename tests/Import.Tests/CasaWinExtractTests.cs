using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using LanvoTo.CasaWin.Import;
using Zalnebex.LanvoTo.Component;
using Xunit;

namespace Import.Tests
{
	/// <summary>055: Extract.Export reads a CasaWin database on the SQL Server stand-in and writes the gzipped
	/// Organization and Registrations files.</summary>
	public class CasaWinExtractTests : IDisposable
	{
		readonly string db = Path.Combine(Path.GetTempPath(), "casawin-" + Guid.NewGuid().ToString("N") + ".db");
		readonly string dir = Path.Combine(Path.GetTempPath(), "casawin-" + Guid.NewGuid().ToString("N"));
		readonly Process process;
		readonly int port;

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

		public CasaWinExtractTests()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} -file \"{2}\" -schema none", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServer.exe"), port, db))
				{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			for (int i = 0; i < 300; i++)
			{
				try { using (new TcpClient("127.0.0.1", port)) break; }
				catch (SocketException) { Thread.Sleep(100); }
			}
		}

		string ConnectionString { get { return "Data Source=localhost," + port + ";Initial Catalog=CasaWin;User ID=webtime;Password=webtime"; } }

		public void Dispose()
		{
			SqlConnection.ClearAllPools();
			if (!process.HasExited) process.Kill();
			process.WaitForExit();
			foreach (var f in new[] { db, db + "-wal", db + "-shm" }) if (File.Exists(f)) File.Delete(f);
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}

		void Execute(params string[] statements)
		{
			using (var con = new SqlConnection(ConnectionString))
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

		static XDocument Unzip(string file)
		{
			using (var gz = new GZipStream(File.OpenRead(file), CompressionMode.Decompress)) return XDocument.Load(gz);
		}

		[Fact]
		public void ExportWritesOrganizationAndRegistrations()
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
			try { Extract.Export(new Master(), Path.Combine(dir, "Organization"), Path.Combine(dir, "Registrations"), ConnectionString); }
			finally { Thread.CurrentThread.CurrentCulture = culture; }
			var organization = Unzip(Directory.GetFiles(dir, "Organization-*.xml.gz").Single());
			var registrations = Unzip(Directory.GetFiles(dir, "Registrations-*.xml.gz").Single());
			Assert.Equal("http://www.lanvoto.se/2008/webTime", organization.Root.Name.NamespaceName);
			Assert.Contains(organization.Descendants(), e => e.Name.LocalName == "EmployeeNumber" && e.Value == "101");
			Assert.Equal(2, registrations.Root.Elements().Count());
		}
	}
}
