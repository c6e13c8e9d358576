using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using Entities = LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using master;
using PRITANEX.License;
using PRITANEX.Shared.Orm;
using TsMasterConfig;
using Xunit;

namespace Bocif.Resources.Tests
{
	/// <summary>
	/// The server host in this process, from the shipped configuration with the licence component left out and the
	/// Bocif server (038) enabled, on the database stand-in; the service user comes from 122's ServiceUser and the
	/// licence runtime is the test's own (handed to LicenseRuntimeCaller before the components start).
	/// </summary>
	public sealed class Server : IDisposable
	{
		public const string Prefix = "http://localhost:10341/webtime/rest/";
		public const string User = "service", Password = "service-secret";
		public static readonly ViewPeriod From2026 = new ViewPeriod(new DateTime(2026, 1, 1), null);
		/// <summary>Seeded: the unit "Lager" and its employees Anna Berg (login anna) and Bo Ek (login bo).</summary>
		public Identifier[] Lager, Anna, Bo, Company, Contract;
		/// <summary>Anna's resource membership in Lager.</summary>
		public int AnnaResource;
		public readonly StandIn Database = new StandIn();
		static readonly StringWriter log = new StringWriter();
		static readonly TextWriter console = TextWriter.Synchronized(log);
		Master master;

		public Server()
		{
			try
			{
				Start();
			}
			catch (Exception e)
			{
				// Exceptions of the server's own types do not cross into the runner's domain: pass their text on.
				throw new InvalidOperationException(e.ToString() + Log());
			}
		}

		void Start()
		{
			Console.SetOut(console);
			Console.SetError(console);
			ServiceUser.Create(Data(), "webTime Service", User, Password);
			LicenseRuntimeCaller.Create(new TestLicence());
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			var serializer = new XmlSerializer(typeof(Hosts));
			Hosts hosts;
			using (FileStream s = File.OpenRead(Path.Combine(dir, "WebTimeServer.xml")))
				hosts = (Hosts)serializer.Deserialize(s);
			hosts.m_databaseConnectionString = Database.ConnectionString();
			hosts.m_tcpPort = 10340;
			hosts.m_tcpPortSpecified = true;
			hosts.m_httpPort = Prefix;
			hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll");
			foreach (string enabled in new[] { "LanvoTo.Component.Organization.dll", "LanvoTo.Payroll.PAXML.dll", "LanvoTo.Component.Import.dll", "LanvoTo.Import.TextFile.dll" })
				hosts.m_hostComponents[0].m_component.Find(x => x.m_fileName == enabled).m_enabled = true;
			string file = Path.Combine(dir, "resources-" + hosts.m_tcpPort + ".xml");
			using (FileStream s = File.Create(file))
				serializer.Serialize(s, hosts);
			master = new Master(file, new GeneralOptions(true, false, null));
			for (int i = 0; i < 600; i++)
			{
				try
				{
					Get("ServerTime");
					break;
				}
				catch (WebException e) when (e.Response == null)
				{
					Thread.Sleep(100);
				}
			}
			Seed();
		}

		/// <summary>What the server wrote to the console so far.</summary>
		public static string Log()
		{
			lock (log) return log.ToString();
		}

		void Seed()
		{
			HttpClient http = Client();
			new SubsidiaryClient(http).Create(new Subsidiary { Name = "Testbolaget AB" });
			Subsidiary subsidiary = new SubsidiaryClient(http).GetAll()[0];
			Company = subsidiary.Id;
			var ous = new OrganizationalUnitClient(http);
			ous.Create(new OrganizationalUnit { Name = "Lager", Subsidiary = new Subsidiary { Id = subsidiary.Id }, ParentUnit = new OrganizationalUnitOrRoot { Item = new object() } }, From2026);
			Lager = ous.GetAll().Single(u => u.Name == "Lager").Id;
			// Employments get a contract and their memberships schedules, as the clients give them (121's new resource, 025): the calculation needs both.
			new Rest<Contract>(http, "contract").Create(new Contract { Name = "Basavtal", Type = "Basavtal" });
			Contract = new Rest<Contract>(http, "contract").GetAll().Single().Id;
			Anna = Employ(http, "Anna", "Berg", "1001", "anna");
			Bo = Employ(http, "Bo", "Ek", "1002", "bo");
			Place(Anna, Lager, "1001");
			Place(Bo, Lager, "1002");
			AnnaResource = Data().ResourceMembershipOID.Load().Min(r => r.Id.Value);
		}

		Identifier[] Employ(HttpClient http, string first, string last, string number, string login)
		{
			var employees = new EmployeeClient(http);
			employees.Create(new Employee { Name = new EmployeeName { FirstName = first, LastName = last }, EmployeeNumber = number, Identification = "C" + number, Login = new EmployeeLogin { LoginName = login, LoginPassword = login + "-pw" } }, From2026);
			// An employee without an employment is not listed yet: its id is read from the employee table by login.
			return Id(Data().EmployeeOID.LoadSingleOrNull(e => e.LoginName == login).Id.Value);
		}

		void Place(Identifier[] employee, Identifier[] unit, string number)
		{
			new Rest<Employment>(Client(), "employment").Create(new Employment { Employee = new Employee { Id = employee }, EmploymentNumber = number, EffectiveStartDate = new DateTime(2026, 1, 1), EffectiveStartDateSpecified = true, Contract = new Contract { Id = Contract },
				ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = unit }, IsPrimary = true, IsPrimarySpecified = true, PlannedSchedule = new ResourcePlannedSchedule() } } }, From2026);
		}

		public static Identifier[] Id(int id)
		{
			return new[] { new Identifier { Value = id.ToString() } };
		}

		public Entities.LanvoToDataContext Data()
		{
			return new Entities.LanvoToDataContext(new MsSqlDatabase(), Database.ConnectionString());
		}

		public HttpClient Client()
		{
			return new HttpClient(new Uri(Prefix), User, Password);
		}

		/// <summary>An answer: status, content type and body.</summary>
		public class Reply
		{
			public HttpStatusCode Status;
			public string ContentType;
			public byte[] Body;
			public string Text { get { return Encoding.UTF8.GetString(Body); } }
		}

		/// <summary>A request on a path under the prefix with the service user's credentials (none when user is null).</summary>
		public static Reply Send(string method, string path, string body = null, string user = User, string password = Password, string prefix = Prefix)
		{
			var request = (HttpWebRequest)WebRequest.Create(prefix + path);
			request.Method = method;
			if (user != null)
				request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
			if (body != null)
			{
				request.ContentType = "application/xml; charset=utf-8";
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				using (Stream s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
			}
			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				response = (HttpWebResponse)e.Response;
			}
			using (response)
			using (var buffer = new MemoryStream())
			{
				response.GetResponseStream().CopyTo(buffer);
				return new Reply { Status = response.StatusCode, ContentType = response.ContentType, Body = buffer.ToArray() };
			}
		}

		public static Reply Get(string path, string user = User, string password = Password)
		{
			return Send("GET", path, null, user, password);
		}

		public void Dispose()
		{
			try { master.terminate(); } catch { }
			Database.Dispose();
		}
	}

	/// <summary>A resource of the REST interface through 028's client, for resources 028 has no client of its own for.</summary>
	public class Rest<T> : ResourceClient<T> where T : class
	{
		public Rest(HttpClient client, string name) : base(client, name) { }
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<Server> { }

	/// <summary>The test's licence runtime: every licence object valid, the customer "Testkunden AB", valid 2026-2027.</summary>
	public class TestLicence : MarshalByRefObject, ILicenseRuntime
	{
		public void LicenseObjectValid(int licenseId) { }
		public void LicenseObjectParameterEqualValid(int licenseId, int parameterId, object val) { }
		public void LicenseObjectParameterGreaterValid(int licenseId, int parameterId, object val) { }
		public void LicenseObjectParameterLessValid(int licenseId, int parameterId, object val) { }
		public void LicenseObjectValid(string name) { }
		public void LicenseObjectParameterEqualValid(string licenseName, string parameterName, object val) { }
		public void LicenseObjectParameterGreaterValid(string licenseName, string parameterName, object val) { }
		public void LicenseObjectParameterLessValid(string licenseName, string parameterName, object val) { }
		public bool IsLicenseObjectValid(string name) { return true; }
		public int MaxUsers() { return 100; }
		public LicensedCustomer LicensedCustomer { get { return new LicensedCustomer { CustomerName = "Testkunden AB" }; } }
		public LicenseSystemPeriod LicensePeriod { get { return new LicenseSystemPeriod { ValidFrom = "2026-01-01", ValidTo = "2027-12-31" }; } }
	}
}
