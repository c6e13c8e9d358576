/*
 * Starts one server host process for the "Bocif server" collection and gives tests an
 * authenticated HTTP helper. The constructor rewrites the shipped WebTimeServer.xml into
 * bocif-10420.xml beside the test binaries, starts mono on it, waits for the REST start line and
 * only then adds the service user to the StandIn database. That user therefore exists before any
 * test runs. Send and Get use its credentials against Prefix; Dispose stops the process and saves
 * its output as bocif-10420.log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using LanvoTo.Entities;
using master;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>
	/// The server host from the shipped configuration (the licence component left out), its database the stand-in,
	/// with the service user that 122's Tools page creates (ServiceUser.Create). One server for the tests of the
	/// "Bocif server" collection.
	/// </summary>
	public sealed class BocifServer : IDisposable
	{
		public const int TcpPort = 10420;
		public const string Prefix = "http://localhost:10421/webtime/rest/";
		public const string User = "service", Password = "pw-12-3";
		public readonly StandIn Database = new StandIn();
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();

		public BocifServer()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			var serializer = new XmlSerializer(typeof(Hosts));
			Hosts hosts;
			using (FileStream s = File.OpenRead(Path.Combine(dir, "WebTimeServer.xml")))
				hosts = (Hosts)serializer.Deserialize(s);
			hosts.m_databaseConnectionString = Database.ConnectionString();
			hosts.m_tcpPort = TcpPort;
			hosts.m_tcpPortSpecified = true;
			hosts.m_httpPort = Prefix;
			hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll");
			// The port in the file name keeps this config apart from the bocif-10422.xml that
			// BocifServerTests writes for its own server.
			string file = Path.Combine(dir, "bocif-" + TcpPort + ".xml");
			using (FileStream s = File.Create(file))
				serializer.Serialize(s, hosts);
			process = new Process { StartInfo = new ProcessStartInfo("mono", "WebTimeServer.exe -d " + file) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
			DataReceivedEventHandler collect = (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.OutputDataReceived += collect;
			process.ErrorDataReceived += collect;
			process.Start();
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			// At most 900 × 100 ms = 90 s; if the start line is still missing, the next line
			// throws with the whole log, which fails every test in the collection.
			for (int i = 0; i < 900 && !Log.Contains("HTTP Server REST started") && !process.HasExited; i++)
				Thread.Sleep(100);
			if (!Log.Contains("HTTP Server REST started")) throw new InvalidOperationException(Log);
			// Runs after the start line has appeared, so the server is already up when the account
			// that Send relies on is written.
			TsMasterConfig.ServiceUser.Create(new LanvoToDataContext(new MsSqlDatabase(), Database.ConnectionString()), "Tjänsteanvändare", User, Password);
		}

		public string Log { get { lock (output) return output.ToString(); } }

		/// <summary>Sends a request as the service user (or with the given password) and gives the status and the body.</summary>
		public HttpStatusCode Send(string method, string path, string body, out string response, string password = Password, string acceptEncoding = null, WebHeaderCollection headers = null)
		{
			var request = (HttpWebRequest)WebRequest.Create(Prefix + path);
			request.Method = method;
			request.Credentials = new NetworkCredential(User, password);
			// PreAuthenticate lets later requests send the credentials without first waiting for a
			// 401 challenge.
			request.PreAuthenticate = true;
			request.Timeout = 60000;
			if (acceptEncoding != null) request.Headers["Accept-Encoding"] = acceptEncoding;
			if (body != null)
			{
				request.ContentType = "application/xml; charset=utf-8";
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				using (Stream s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
			}
			HttpWebResponse answer;
			try { answer = (HttpWebResponse)request.GetResponse(); }
			catch (WebException e) when (e.Response != null) { answer = (HttpWebResponse)e.Response; }
			using (answer)
			using (var bytes = new MemoryStream())
			{
				if (headers != null) headers.Add(answer.Headers);
				// The body is buffered first so it can be decoded from memory whether or not it is
				// compressed.
				answer.GetResponseStream().CopyTo(bytes);
				bytes.Position = 0;
				// Only gzip is decoded: with acceptEncoding "gzip" and a gzip reply the caller
				// gets plain text, while any other Content-Encoding is read as UTF-8 unchanged.
				Stream content = answer.Headers["Content-Encoding"] == "gzip" ? new GZipStream(bytes, CompressionMode.Decompress) : (Stream)bytes;
				using (var reader = new StreamReader(content, Encoding.UTF8))
					response = reader.ReadToEnd();
				return answer.StatusCode;
			}
		}

		public string Get(string path)
		{
			string body;
			// Any status other than 200 fails the calling test here.
			Assert.Equal(HttpStatusCode.OK, Send("GET", path, null, out body));
			return body;
		}

		public void Dispose()
		{
			if (!process.HasExited) process.Kill();
			process.Dispose();
			// output still holds every line read before the kill, so the log can be saved after
			// the process is disposed.
			File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bocif-" + TcpPort + ".log"), Log);
			Database.Dispose();
		}
	}

	[CollectionDefinition("Bocif server")]
	public class BocifServerCollection : ICollectionFixture<BocifServer> { }
}
