using System.Linq;
using System.Net;
using System.Xml.Linq;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>REST (ResourceTransferService) at the server's HTTP prefix, as the service user 122 creates.</summary>
	[Collection("Bocif server")]
	public class RestTests
	{
		public const string Ns = "xmlns=\"http://www.lanvoto.se/2008/webTime\"";
		static readonly XNamespace W = "http://www.lanvoto.se/2008/webTime";
		readonly BocifServer server;
		public RestTests(BocifServer server) { this.server = server; }

		public static string IdOf(string list, string element, string name)
		{
			return XDocument.Parse(list).Root.Elements(W + element).Single(e => (string)e.Element(W + "Name") == name).Element(W + "Id").Value;
		}

		// A list and one unit with an include path and a view period, a change, a new resource and its deletion, XML in and out.
		[Fact]
		public void Service_user_reads_changes_creates_and_deletes_resources()
		{
			string body;
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "OrganizationalUnit", "<OrganizationalUnit " + Ns + "><Name>Rest huvudkontor</Name><Subsidiary><Name>Rest AB</Name></Subsidiary></OrganizationalUnit>", out body));
			string id = IdOf(server.Get("OrganizationalUnit"), "OrganizationalUnit", "Rest huvudkontor");
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "OrganizationalUnit", "<OrganizationalUnit " + Ns + "><Name>Rest filial</Name><ParentUnit><OrganizationalUnit><Id>" + id + "</Id></OrganizationalUnit></ParentUnit><Subsidiary><Name>Rest AB</Name></Subsidiary></OrganizationalUnit>", out body));

			XElement unit = XDocument.Parse(server.Get("OrganizationalUnit/" + id + "?t=20000101-&i=SubUnit%2BSubsidiary")).Root;
			Assert.Equal("Rest AB", unit.Element(W + "Subsidiary").Element(W + "Name").Value);
			XElement sub = unit.Element(W + "SubUnits").Elements(W + "OrganizationalUnit").Single();
			Assert.Equal("Rest filial", sub.Element(W + "Name").Value);
			string subId = sub.Element(W + "Id").Value;
			Assert.Null(XDocument.Parse(server.Get("OrganizationalUnit/" + id)).Root.Element(W + "SubUnits"));

			Assert.Equal(HttpStatusCode.OK, server.Send("PUT", "OrganizationalUnit/" + subId, "<OrganizationalUnit " + Ns + "><Id>" + subId + "</Id><Name>Rest filialen</Name></OrganizationalUnit>", out body));
			Assert.Equal("Rest filialen", XDocument.Parse(server.Get("OrganizationalUnit/" + subId)).Root.Element(W + "Name").Value);

			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "RightsGroup", "<RightsGroup " + Ns + "><Name>Rest läsare</Name><Granted>Account_Read</Granted></RightsGroup>", out body));
			string group = IdOf(server.Get("RightsGroup"), "RightsGroup", "Rest läsare");
			Assert.Equal(HttpStatusCode.OK, server.Send("DELETE", "RightsGroup/" + group, null, out body));
			Assert.Equal(HttpStatusCode.NotFound, server.Send("GET", "RightsGroup/" + group, null, out body));
			Assert.Contains("Systemadministratör", server.Get("RightsGroup"));
		}

		// Account groups are listed with their accounts only when these are included.
		[Fact]
		public void Account_groups_are_listed_with_and_without_their_accounts()
		{
			string body;
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "AccountGroup", "<AccountGroup " + Ns + "><Name>Rest kontogrupp</Name><Domain>Rest domän</Domain></AccountGroup>", out body));
			Assert.Contains("<Name>Rest kontogrupp</Name>", server.Get("AccountGroup?i=Account"));
			Assert.Contains("<Name>Rest kontogrupp</Name>", server.Get("AccountGroup"));
		}

		[Fact]
		public void Answer_is_gzipped_when_the_request_accepts_it()
		{
			var headers = new WebHeaderCollection();
			string body;
			Assert.Equal(HttpStatusCode.OK, server.Send("GET", "RightsGroup", null, out body, acceptEncoding: "gzip", headers: headers));
			Assert.Equal("gzip", headers["Content-Encoding"]);
			Assert.Contains("Systemadministratör", body);
		}

		[Fact]
		public void Wrong_password_is_refused()
		{
			string body;
			Assert.Equal(HttpStatusCode.Unauthorized, server.Send("GET", "RightsGroup", null, out body, password: "wrong"));
		}

		// Errors: an unknown id is 404; an unknown resource (also in an include path), a bad view period and a missing value
		// are 400 with ExceptionTranslator's XML error body.
		[Theory]
		[InlineData("GET", "OrganizationalUnit/9999", null, HttpStatusCode.NotFound, null)]
		[InlineData("GET", "NoSuchResource/1", null, HttpStatusCode.BadRequest, "Unknown resource")]
		[InlineData("GET", "OrganizationalUnit?i=SubUnit/NoSuchResource", null, HttpStatusCode.BadRequest, "Unknown resource")]
		[InlineData("GET", "OrganizationalUnit?t=yesterday", null, HttpStatusCode.BadRequest, "Invalid view period name yesterday.")]
		[InlineData("POST", "RightsGroup/5", "<RightsGroup " + Ns + "><Name>x</Name></RightsGroup>", HttpStatusCode.BadRequest, null)]
		[InlineData("POST", "RegistrationReason", "<RegistrationReason " + Ns + "><Code>77</Code><Text>Utan grupp</Text></RegistrationReason>", HttpStatusCode.BadRequest, "Value must be specified for RegistrationReason with Group.")]
		[InlineData("DELETE", "RightsGroup", null, HttpStatusCode.BadRequest, null)]
		public void Errors_give_their_status_and_error_body(string method, string path, string request, HttpStatusCode status, string message)
		{
			string body;
			Assert.Equal(status, server.Send(method, path, request, out body));
			if (message != null)
			{
				XElement error = XDocument.Parse(body).Root;
				Assert.Equal(W + "Error", error.Name);
				Assert.Equal(message, error.Element(W + "Message").Value);
				Assert.NotEmpty(error.Element(W + "Identifier").Value);
			}
		}
	}
}
