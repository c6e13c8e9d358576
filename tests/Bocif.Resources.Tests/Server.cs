using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using LanvoTo.Entities;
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
		public readonly StandIn Database = new StandIn();
		static readonly StringWriter log = new StringWriter();
		static readonly TextWriter console = TextWriter.Synchronized(log);
		readonly Master master;

		public Server()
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
			hosts.m_hostComponents[0].m_component.Find(x => x.m_fileName == "LanvoTo.Component.Organization.dll").m_enabled = true;
			string file = Path.Combine(dir, "resources-" + hosts.m_tcpPort + ".xml");
			using (FileStream s = File.Create(file))
				serializer.Serialize(s, hosts);
			master = new Master(file, new GeneralOptions(true, false, null));
			for (int i = 0; i < 600; i++)
			{
				try
				{
					Get("ServerTime");
					return;
				}
				catch (WebException e) when (e.Response == null)
				{
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>What the server wrote to the console so far.</summary>
		public static string Log()
		{
			lock (log) return log.ToString();
		}

		public LanvoToDataContext Data()
		{
			return new LanvoToDataContext(new MsSqlDatabase(), Database.ConnectionString());
		}

		public HttpClient Client()
		{
			return new HttpClient(new Uri(Prefix), User, Password);
		}

		/// <summary>GET of a path under the prefix with the service user's credentials: the status and the body.</summary>
		public static HttpWebResponse Get(string path, string user = User, string password = Password)
		{
			var request = (HttpWebRequest)WebRequest.Create(Prefix + path);
			if (user != null)
				request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
			try
			{
				return (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				return (HttpWebResponse)e.Response;
			}
		}

		public static byte[] Body(HttpWebResponse response)
		{
			using (response)
			using (var buffer = new MemoryStream())
			{
				response.GetResponseStream().CopyTo(buffer);
				return buffer.ToArray();
			}
		}

		public void Dispose()
		{
			try { master.terminate(); } catch { }
			Database.Dispose();
		}
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<Server> { }

	/// <summary>The test's licence runtime: every licence object valid, the customer "Testkunden AB".</summary>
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
		public LicenseSystemPeriod LicensePeriod { get { return new LicenseSystemPeriod(); } }
	}
}
