/*
 * Tests organization structure over REST on the shared collection server. A unit renamed from a
 * later day keeps a dated history that view periods can read, and subsidiaries are read and
 * deleted one at a time. Name parses a single-resource answer and returns the text of its Name
 * element.
 */
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>Organization structure over REST: a unit's history by view period, its change and deletion; subsidiaries by id.</summary>
	[Collection("Bocif server")]
	public class StructureTests
	{
		const string Ns = RestTests.Ns;
		static readonly XNamespace W = "http://www.lanvoto.se/2008/webTime";
		readonly BocifServer server;
		public StructureTests(BocifServer server) { this.server = server; }

		static string Name(string unit) { return XDocument.Parse(unit).Root.Element(W + "Name").Value; }

		// A unit renamed from 2027 keeps its old name before then, shows both in its history, and is deleted with its history.
		[Fact]
		public void Unit_is_renamed_from_a_date_and_deleted()
		{
			string body;
			// t= on the POST sets from when the new unit is valid.
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "OrganizationalUnit?t=20260101-", "<OrganizationalUnit " + Ns + "><Name>Struktur lager</Name><Subsidiary><Name>Struktur AB</Name></Subsidiary></OrganizationalUnit>", out body));
			string id = RestTests.IdOf(server.Get("OrganizationalUnit?t=20260101-"), "OrganizationalUnit", "Struktur lager");
			// The PUT with a later open-ended period adds a version from that day rather than
			// overwriting, so the old name stays valid before it.
			Assert.True(HttpStatusCode.OK == server.Send("PUT", "OrganizationalUnit/" + id + "?t=20270101-", "<OrganizationalUnit " + Ns + "><Id>" + id + "</Id><Name>Struktur centrallager</Name></OrganizationalUnit>", out body), body);

			// A period before the change reads the old name and one after it the new name; the
			// open-ended read carries a History element listing both.
			Assert.Equal("Struktur lager", Name(server.Get("OrganizationalUnit/" + id + "?t=20261201-20261231")));
			Assert.Equal("Struktur centrallager", Name(server.Get("OrganizationalUnit/" + id + "?t=20270601-20270630")));
			string history = XDocument.Parse(server.Get("OrganizationalUnit/" + id + "?t=20260101-")).Root.Element(W + "History").ToString();
			Assert.Contains("Struktur lager", history);
			Assert.Contains("Struktur centrallager", history);

			Assert.True(HttpStatusCode.OK == server.Send("DELETE", "OrganizationalUnit/" + id, null, out body), body);
			// After DELETE the unit answers 404 even for the open-ended period, so no version of
			// it remains.
			Assert.Equal(HttpStatusCode.NotFound, server.Send("GET", "OrganizationalUnit/" + id + "?t=20260101-", null, out body));
		}

		// A subsidiary is read and deleted by its id; the others stay.
		[Fact]
		public void Subsidiary_is_read_and_deleted_by_id()
		{
			string body;
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "Subsidiary", "<Subsidiary " + Ns + "><Name>Struktur Ett AB</Name></Subsidiary>", out body));
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "Subsidiary", "<Subsidiary " + Ns + "><Name>Struktur Två AB</Name></Subsidiary>", out body));
			// Only the second subsidiary is deleted, so the list must still hold the first.
			string two = RestTests.IdOf(server.Get("Subsidiary"), "Subsidiary", "Struktur Två AB");
			Assert.Equal("Struktur Två AB", Name(server.Get("Subsidiary/" + two)));
			Assert.True(HttpStatusCode.OK == server.Send("DELETE", "Subsidiary/" + two, null, out body), body);
			string list = server.Get("Subsidiary");
			Assert.DoesNotContain("Struktur Två AB", list);
			Assert.Contains("Struktur Ett AB", list);
		}
	}
}
