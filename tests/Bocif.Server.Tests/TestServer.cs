using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using LanvoTo.Entities;
using Employment = LanvoTo.WebTime.Bocif.Employment;
using Employee = LanvoTo.WebTime.Bocif.Employee;
using ResourceMembership = LanvoTo.WebTime.Bocif.ResourceMembership;
using Settings = LanvoTo.Entities.Settings;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using master;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Remoting.Helpers;
using Zalnebex.LanvoTo.Component;

namespace Bocif.Server.Tests
{
	/// <summary>
	/// The server host from the shipped configuration (the licence component left out) with the Bocif server (038)
	/// enabled on the database stand-in, as BocifServerTests starts it, and the service user made as 122's Tools page
	/// makes it. licence: null for no licence runtime, else the parameters of LicenceStandIn ("limit;object;...").
	/// </summary>
	public sealed class TestServer : IDisposable, IIdentityProvider
	{
		static readonly byte[] Key = AuthenticationIdentity.GenerateRandomHash();
		static bool s_channel;

		// Fixtures start servers side by side and wait on them; Mono's web requests need pool threads the waits hold.
		static TestServer() { int w, io; ThreadPool.GetMinThreads(out w, out io); ThreadPool.SetMinThreads(Math.Max(w, 64), Math.Max(io, 64)); }
		public const string User = "service";
		public const string Password = "abc-de-f";
		public readonly StandIn Database;
		public readonly string Prefix;
		public readonly int TcpPort;
		readonly Process m_process;
		readonly StringBuilder m_output = new StringBuilder();

		public TestServer(int tcpPort, int httpPort, string licence)
		{
			Database = new StandIn();
			TcpPort = tcpPort;
			Prefix = "http://localhost:" + httpPort + "/webtime/rest/";
			TsMasterConfig.ServiceUser.Create(Entities(), "webTime Service", User, Password);
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			var serializer = new XmlSerializer(typeof(Hosts));
			Hosts hosts;
			using (FileStream s = File.OpenRead(Path.Combine(dir, "WebTimeServer.xml")))
				hosts = (Hosts)serializer.Deserialize(s);
			hosts.m_databaseConnectionString = Database.ConnectionString();
			hosts.m_tcpPort = tcpPort;
			hosts.m_tcpPortSpecified = true;
			hosts.m_httpPort = Prefix;
			var components = hosts.m_hostComponents[0].m_component;
			components.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll");
			components.Find(x => x.m_fileName == "LanvoTo.Component.Organization.dll").m_enabled = true;
			if (licence != null)
				components.Insert(0, new XMLComponent { m_enabled = true, m_fileName = Path.GetFileName(typeof(LicenceStandIn).Assembly.Location), m_logLevel = LogObject.Level.Info, m_parameters = licence });
			string file = Path.Combine(dir, "bocif-" + tcpPort + ".xml");
			using (FileStream s = File.Create(file))
				serializer.Serialize(s, hosts);
			m_process = new Process { StartInfo = new ProcessStartInfo("mono", "WebTimeServer.exe -k" + Convert.ToBase64String(Key) + " " + file) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
			DataReceivedEventHandler collect = (s, e) => { lock (m_output) m_output.AppendLine(e.Data); };
			m_process.OutputDataReceived += collect;
			m_process.ErrorDataReceived += collect;
			m_process.Start();
			m_process.BeginOutputReadLine();
			m_process.BeginErrorReadLine();
			for (int i = 0; i < 600 && !(Output.Contains("HTTP Server REST started") && Output.Contains("HTTP Server CM started")) && !m_process.HasExited; i++)
				Thread.Sleep(100);
			if (!Output.Contains("HTTP Server CM started"))
			{
				Dispose();
				throw new InvalidOperationException("The server did not start:\n" + Output);
			}
		}

		public string Output { get { lock (m_output) return m_output.ToString(); } }

		/// <summary>A REST client of this server signing in as the given user, as the 028 clients do.</summary>
		public HttpClient Client(string user, string password, IdentificationType type = IdentificationType.Login)
		{
			return new HttpClient(new Uri(Prefix), user, password) { IdentificationType = type };
		}

		public HttpClient Service { get { return Client(User, Password); } }

		public static readonly ViewPeriod Since2026 = new ViewPeriod(new DateTime(2026, 1, 1), null);

		/// <summary>A unit (under parent, else at the top) of the one subsidiary, made over REST as the service user.</summary>
		public OrganizationalUnit CreateUnit(string name, OrganizationalUnit parent = null)
		{
			var subsidiaries = new SubsidiaryClient(Service);
			Subsidiary[] all = null;
			// The first request after the start was once answered 400 under CI's load: it is asked again for up to 30 s.
			for (int i = 0; all == null; i++)
				try { all = subsidiaries.GetAll(); }
				catch (WebException e) when (i < 60 && (e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.BadRequest) { Thread.Sleep(500); }
			if (all.Length == 0)
				subsidiaries.Create(new Subsidiary { Name = "AB" });
			var units = new OrganizationalUnitClient(Service);
			units.Create(new OrganizationalUnit
			{
				Name = name,
				Subsidiary = new Subsidiary { Id = subsidiaries.GetAll()[0].Id },
				ParentUnit = new OrganizationalUnitOrRoot { Item = parent == null ? new object() : new OrganizationalUnit { Id = parent.Id } }
			}, Since2026);
			return units.GetAll(ViewPeriod.Now, null).Single(u => u.Name == name);
		}

		/// <summary>An employee with an employment (its number) in the unit since 2026, made over REST as the service user.</summary>
		public Employment CreateEmployee(string name, string number, OrganizationalUnit unit, string login = null, string password = null, string identification = null, string signature = null)
		{
			var employments = new EmploymentClient(Service);
			employments.Create(new Employment
			{
				EmploymentNumber = number,
				Employee = new Employee
				{
					Name = new EmployeeName { FirstName = name, LastName = "Test" },
					EmployeeNumber = number,
					Identification = identification,
					Signature = signature,
					Login = login == null ? null : new EmployeeLogin { LoginName = login, LoginPassword = password }
				},
				ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = unit.Id }, IsPrimary = true, IsPrimarySpecified = true } }
			}, Since2026);
			return employments.GetAll(ViewPeriod.Now, "employee+resourcemembership").Single(e => e.EmploymentNumber == number);
		}

		/// <summary>Gives the login a rights group holding the rights on the unit (null: on all units), as the rights
		/// group administration stores it.</summary>
		public void Grant(string login, OrganizationalUnit unit, string group, params RightsAttribute[] rights)
		{
			var c = Entities();
			using (c.Database.BeginTransaction())
			{
				Role role = c.Role.New();
				role.Name = group;
				role.Usage = RoleUsage.Timescort;
				role.Save();
				foreach (RightsAttribute right in rights)
				{
					RoleGrantedAttribute granted = c.RoleGrantedAttribute.New();
					granted.RoleId = role.Id.Value;
					granted.AttributeId = c.RoleAttribute.LoadSingleOrNull(a => a.Name == right.ToString()).Id.Value;
					granted.Denied = false;
					granted.Save();
				}
				Employee2OURoleAssignment assignment = c.Employee2OURoleAssignment.New();
				assignment.Oid_EmpId = c.EmployeeOID.LoadSingleOrNull(e => e.LoginName == login).Id.Value;
				assignment.Oid_OUId = unit == null ? (int?)null : int.Parse(unit.Id[0].Value);
				assignment.RoleId = role.Id.Value;
				assignment.Save();
				c.Database.Commit();
			}
		}

		/// <summary>A remoting proxy of a component the server publishes, reached as the master's own user (its key).</summary>
		public T Component<T>(string uri)
		{
			lock (Key)
				if (!s_channel)
				{
					AuthenticationHelper.RegisterClientChannel("bocif-tests", new TestServer(), false);
					s_channel = true;
				}
			return (T)Activator.GetObject(typeof(T), "tcp://localhost:" + TcpPort + "/" + uri);
		}

		TestServer() { }
		AuthenticationIdentity IIdentityProvider.GetIdentity() { return new AuthenticationIdentity("tssystem", Key, 0); }
		event EventHandler IIdentityProvider.IdentityChanged { add { } remove { } }

		public LanvoToDataContext Entities()
		{
			return new LanvoToDataContext(new MsSqlDatabase(), Database.ConnectionString());
		}

		public void Dispose()
		{
			if (m_process != null)
			{
				if (!m_process.HasExited) m_process.Kill();
				File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bocif-" + TcpPort + ".log"), Output);
				m_process.Dispose();
			}
			if (Database != null) Database.Dispose();
		}
	}
}
