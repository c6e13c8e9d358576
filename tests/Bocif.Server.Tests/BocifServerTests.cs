/*
 * Checks a full server start in isolation. The test writes its own host config with the
 * Organization component enabled, on ports of its own and a fresh StandIn database, starts mono on
 * it and reads the collected output. It asserts the REST start line with the exact prefix and the
 * payroll service registration, then sends a request without credentials and expects 401. The
 * finally block kills the server before the process and the database are disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using master;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>
	/// The server host from the shipped configuration (the licence component left out) with the Bocif server (038)
	/// enabled, its database the stand-in.
	/// </summary>
	public class BocifServerTests
	{
		[Fact]
		public void Server_registers_the_Bocif_services_and_its_REST_asks_for_credentials()
		{
			using (var standIn = new StandIn())
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				var serializer = new XmlSerializer(typeof(Hosts));
				Hosts hosts;
				using (FileStream s = File.OpenRead(Path.Combine(dir, "WebTimeServer.xml")))
					hosts = (Hosts)serializer.Deserialize(s);
				string prefix = "http://localhost:10423/webtime/rest/";
				hosts.m_databaseConnectionString = standIn.ConnectionString();
				hosts.m_tcpPort = 10422;
				hosts.m_tcpPortSpecified = true;
				hosts.m_httpPort = prefix;
				hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll");
				// Find returns null if the shipped file lacks this component, which makes this
				// line throw.
				hosts.m_hostComponents[0].m_component.Find(x => x.m_fileName == "LanvoTo.Component.Organization.dll").m_enabled = true;
				string file = Path.Combine(dir, "bocif-" + hosts.m_tcpPort + ".xml");
				using (FileStream s = File.Create(file))
					serializer.Serialize(s, hosts);
				var output = new StringBuilder();
				using (var server = new Process { StartInfo = new ProcessStartInfo("mono", "WebTimeServer.exe -d " + file) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } })
				{
					DataReceivedEventHandler collect = (s, e) => { lock (output) output.AppendLine(e.Data); };
					server.OutputDataReceived += collect;
					server.ErrorDataReceived += collect;
					server.Start();
					server.BeginOutputReadLine();
					server.BeginErrorReadLine();
					try
					{
						Func<string> log = () => { lock (output) return output.ToString(); };
						// Waits up to 900 × 100 ms = 90 s, stopping early when the start line
						// appears or the server exits.
						for (int i = 0; i < 900 && !log().Contains("HTTP Server REST started") && !server.HasExited; i++)
							Thread.Sleep(100);
						// The start line must name this exact prefix, which shows the server read
						// the rewritten file rather than the shipped one.
						Assert.True(log().Contains("HTTP Server REST started for prefix " + prefix), log());
						Assert.Contains("Registered component LanvoTo.zalnebex.se/Bocif/IPayrollService", log());
						Assert.DoesNotContain("Local component LanvoTo.zalnebex.se/Bocif/IPayrollService not found", log());
						var request = (HttpWebRequest)WebRequest.Create(prefix + "OrganizationalUnit");
						// No credentials are set, so the server answers 401 and GetResponse throws
						// a WebException carrying that response.
						var e401 = Assert.Throws<WebException>(() => request.GetResponse().Dispose());
						Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)e401.Response).StatusCode);
					}
					finally
					{
						// Kills the server before the using blocks end, so the process is gone
						// before the StandIn database is disposed.
						if (!server.HasExited) server.Kill();
					}
				}
			}
		}
	}
}
