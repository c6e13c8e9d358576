/*
 * Drives the shared server of the shipped collection over HTTP as the service user: it fetches the
 * custom logo, sends an e-mail through the message client and looks for it in the mail sink, and
 * expects a report request to fail.
 */
using System.Net;
using System.Text;
using System.Xml.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;

namespace Bocif.Resources.Tests
{
	/// <summary>The server started as the README says (no licence): logo, e-mail, reports refused.</summary>
	[Collection("shipped")]
	public class ShippedServerTests
	{
		readonly ShippedServer server;
		public ShippedServerTests(ShippedServer server) { this.server = server; }

		/// <summary>
		/// Every request authenticates as Server.User with Server.Password, the account the fixture
		/// creates, against the fixture's prefix.
		/// </summary>
		static Server.Reply Get(string path)
		{
			return Server.Send("GET", path, null, Server.User, Server.Password, ShippedServer.Prefix);
		}

		[Fact]
		public void Application_logo_is_the_file_the_logo_settings_name()
		{
			Server.Reply reply = Get("ApplicationLogo/custom");
			Assert.True(reply.Status == HttpStatusCode.OK, reply.Text + server.Log());
			XNamespace ns = "http://www.lanvoto.se/2008/webTime";
			// The logo comes back base64-encoded in the Image element; decoding it must give
			// exactly the bytes the fixture wrote to logo.png.
			Assert.Equal(server.Logo, System.Convert.FromBase64String(XDocument.Parse(reply.Text).Root.Element(ns + "Image").Value));
		}

		[Fact]
		public void Email_message_goes_to_the_smtp_server_of_the_mail_settings()
		{
			var http = new HttpClient(new System.Uri(ShippedServer.Prefix), Server.User, Server.Password);
			new MessageClient(http).Create(new EmailMessage { To = new[] { "anna@localhost" }, Subject = "Schemat", Content = "Nytt schema från måndag." });
			// Mails waits for the first stored message and returns all of them, so the asserts
			// search headers and body alike.
			string mail = string.Join("\n", server.Mails());
			Assert.Contains("Subject: Schemat", mail);
			Assert.Contains("anna@localhost", mail);
			Assert.Contains("webtime@localhost", mail);
		}

		[Fact]
		public void Report_is_refused_without_a_licence()
		{
			Server.Reply reply = Get("Report/othersrightssummary?f=pdf");
			// Without the licensing component the licence runtime is unset: the report header's customer read fails.
			Assert.Equal(HttpStatusCode.InternalServerError, reply.Status);
			// Besides the status, the body must be an XML error element rather than a report.
			Assert.Contains("<Error", reply.Text);
		}
	}
}
