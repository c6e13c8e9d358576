using System.Linq;
using System.Net;
using System.Xml.Linq;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>Named periods, the server settings and the texts over REST.</summary>
	[Collection("Bocif server")]
	public class ScheduleTests
	{
		static readonly XNamespace W = "http://www.lanvoto.se/2008/webTime";
		readonly BocifServer server;
		public ScheduleTests(BocifServer server) { this.server = server; }

		// Job 7: a named period made from a seeded one is read by its id, renamed and deleted.
		[Fact]
		public void Named_period_is_created_renamed_and_deleted()
		{
			string body;
			XElement seeded = XDocument.Parse(server.Get("NamedPeriod")).Root.Elements(W + "NamedPeriod").First(p => p.Element(W + "PeriodSet") != null);
			seeded.Elements(W + "Id").Remove();
			seeded.Element(W + "Name").Value = "Schema kopia";
			Assert.True(HttpStatusCode.Created == server.Send("POST", "NamedPeriod", seeded.ToString(), out body), body);
			string id = RestTests.IdOf(server.Get("NamedPeriod"), "NamedPeriod", "Schema kopia");
			Assert.Equal(seeded.Element(W + "PeriodSet").ToString(), XDocument.Parse(server.Get("NamedPeriod/" + id)).Root.Element(W + "PeriodSet").ToString());

			Assert.True(HttpStatusCode.OK == server.Send("PUT", "NamedPeriod/" + id, "<NamedPeriod " + RestTests.Ns + "><Id>" + id + "</Id><Name>Schema kopian</Name></NamedPeriod>", out body), body);
			Assert.Equal("Schema kopian", XDocument.Parse(server.Get("NamedPeriod/" + id)).Root.Element(W + "Name").Value);
			Assert.True(HttpStatusCode.OK == server.Send("DELETE", "NamedPeriod/" + id, null, out body), body);
			Assert.DoesNotContain("Schema kopian", server.Get("NamedPeriod"));
		}

		// Job 7: the server settings are stored and read back through the Settings resource.
		[Fact]
		public void Server_settings_are_stored()
		{
			string body;
			Assert.True(HttpStatusCode.Created == server.Send("POST", "Setting", "<Settings " + RestTests.Ns + "><ServerSettings><DefaultLanguage>sv-SE</DefaultLanguage><UseAutomaticProjectCreation>true</UseAutomaticProjectCreation><AutomaticProjectCreationDepth>3</AutomaticProjectCreationDepth></ServerSettings></Settings>", out body), body);
			string answer = server.Get("Setting?i=ServerSetting");
			XElement settings = XDocument.Parse(answer).Root.Descendants(W + "ServerSettings").Single();
			Assert.Equal("3", settings.Element(W + "AutomaticProjectCreationDepth").Value);
			Assert.Equal("sv-SE", settings.Element(W + "DefaultLanguage").Value);
		}

		// Job 7: a text stored in the database is served in its domain, in the server's language.
		[Fact]
		public void Database_texts_are_served_by_domain()
		{
			var data = new LanvoToDataContext(new MsSqlDatabase(), server.Database.ConnectionString());
			var text = data.Text.New();
			text.DomainId = "Schema.Texter";
			text.TextId = "Halsning";
			text.LanguageId = "sv-SE";
			text.IsCustoom = true;
			text.TextValue = "Hej på dig";
			text.Save();
			XElement texts = XDocument.Parse(server.Get("Text/Schema.Texter")).Root;
			Assert.Equal("Hej på dig", texts.Elements(W + "Text").Single(t => (string)t.Attribute("Name") == "Halsning").Value);
		}
	}
}
