/*
 * Starts the server host as a separate mono process from a folder of its own, together with a
 * Python aiosmtpd mail sink, for the xUnit "shipped" collection. The constructor first creates the
 * service user in the StandIn database. It then rewrites the shipped WebTimeServer.xml twice into
 * the folder: once as Hosts (database, ports, components) and once as MasterConfigHelper (mail and
 * logo settings), the second pass reading the file the first wrote. Server output is gathered
 * under a lock from the redirect threads, and Log and Mails poll that output and the mail folder.
 * Dispose kills both processes and removes the database and the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using master;
using TsMasterConfig;
using Xunit;

namespace Bocif.Resources.Tests
{
	/// <summary>
	/// The server host as its own process, as the README starts it: from a folder holding WebTimeServer.xml (the shipped
	/// configuration with the licence component left out and 038 enabled, and the mail and logo settings 122's pages
	/// write), on the database stand-in with 122's service user, beside the README's SMTP server.
	/// </summary>
	public sealed class ShippedServer : IDisposable
	{
		/// <summary>
		/// The server is given this prefix as its HTTP setting and tests build request URLs from
		/// it, so both always agree.
		/// </summary>
		public const string Prefix = "http://localhost:10344/webtime/rest/";
		public const int SmtpPort = 10342;
		/// <summary>
		/// A fresh folder per instance keeps the config, logo and maildir of one run apart from any
		/// other; Dispose deletes it.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "resources-shipped-" + Guid.NewGuid().ToString("N"));
		public readonly byte[] Logo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");
		readonly StandIn database = new StandIn();
		readonly StringBuilder output = new StringBuilder();
		readonly Process server, smtp;

		public ShippedServer()
		{
			Directory.CreateDirectory(Folder);
			ServiceUser.Create(new LanvoTo.Entities.LanvoToDataContext(new PRITANEX.Shared.Orm.MsSqlDatabase(), database.ConnectionString()), "webTime Service", Server.User, Server.Password);
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			string file = Path.Combine(Folder, "WebTimeServer.xml");
			var serializer = new XmlSerializer(typeof(Hosts));
			Hosts hosts;
			using (FileStream s = File.OpenRead(Path.Combine(dir, "WebTimeServer.xml")))
				hosts = (Hosts)serializer.Deserialize(s);
			hosts.m_databaseConnectionString = database.ConnectionString();
			hosts.m_tcpPort = 10343;
			hosts.m_tcpPortSpecified = true;
			hosts.m_httpPort = Prefix;
			hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll");
			// Find returns null when a component name is absent, so a shipped file without either
			// of these components throws NullReferenceException here.
			foreach (string enabled in new[] { "LanvoTo.Component.Organization.dll", "LanvoTo.Payroll.PAXML.dll" })
				hosts.m_hostComponents[0].m_component.Find(x => x.m_fileName == enabled).m_enabled = true;
			using (FileStream s = File.Create(file))
				serializer.Serialize(s, hosts);
			// The Mail and Logo pages' settings, in 122's own configuration form.
			var config = new XmlSerializer(typeof(MasterConfigHelper));
			MasterConfigHelper helper;
			// Reads back the file just written, so this second pass starts from the adjusted host
			// settings rather than the shipped ones.
			using (FileStream s = File.OpenRead(file))
				helper = (MasterConfigHelper)config.Deserialize(s);
			File.WriteAllBytes(Path.Combine(Folder, "logo.png"), Logo);
			// Port is SmtpPort, where the sink started below listens, and the server is pointed at
			// localhost.
			helper.MailSettings = new MailSettings { From = "webtime@localhost", SmtpServer = "localhost", Port = SmtpPort, AccountLogin = "", AccountPassword = "" };
			helper.LogoSettings = new LogoSettings { UseCustomLogo = true, FileName = Path.Combine(Folder, "logo.png") };
			using (FileStream s = File.Create(file))
				config.Serialize(s, helper);

			// The aiosmtpd Mailbox handler stores each received message as a file in a maildir
			// under the folder, which Mails reads from its new subfolder.
			smtp = Process.Start(new ProcessStartInfo(File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3", "-m aiosmtpd -n -l localhost:" + SmtpPort + " -c aiosmtpd.handlers.Mailbox " + Path.Combine(Folder, "maildir"))
				{ UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
			// The working directory is the folder, so the relative -d WebTimeServer.xml resolves
			// to the rewritten file, not the shipped one beside the executable.
			server = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "WebTimeServer.exe") + "\" -d WebTimeServer.xml") { WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
			// Output and error lines arrive on background threads, so these appends and Log share
			// the lock on output.
			DataReceivedEventHandler collect = (s, e) => { lock (output) output.AppendLine(e.Data); };
			server.OutputDataReceived += collect;
			server.ErrorDataReceived += collect;
			server.Start();
			server.BeginOutputReadLine();
			server.BeginErrorReadLine();
			// Waits at most 600 × 100 ms = 60 s, leaving early when the start line appears or the
			// process exits; it does not throw, so a failed start shows up in tests that append
			// Log() to their messages.
			for (int i = 0; i < 600 && !Log().Contains("HTTP Server REST started") && !server.HasExited; i++)
				Thread.Sleep(100);
		}

		public string Log()
		{
			lock (output) return output.ToString();
		}

		public string[] Mails()
		{
			string inbox = Path.Combine(Folder, "maildir", "new");
			// Polls up to 50 × 100 ms = 5 s until at least one message file exists, returning as
			// soon as one does, so messages still in transit may be missing from the result.
			for (int i = 0; i < 50 && !(Directory.Exists(inbox) && Directory.GetFiles(inbox).Any()); i++)
				Thread.Sleep(100);
			return Directory.Exists(inbox) ? Directory.GetFiles(inbox).Select(File.ReadAllText).ToArray() : new string[0];
		}

		public void Dispose()
		{
			// HasExited guards against killing a server that already stopped, for example during
			// startup.
			if (!server.HasExited) server.Kill();
			if (!smtp.HasExited) smtp.Kill();
			database.Dispose();
			Directory.Delete(Folder, true);
		}
	}

	/// <summary>
	/// xUnit creates one ShippedServer for all test classes marked with the "shipped" collection
	/// and disposes it after the last one.
	/// </summary>
	[CollectionDefinition("shipped")]
	public class ShippedCollection : ICollectionFixture<ShippedServer> { }
}
