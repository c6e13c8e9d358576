using System.Linq;
using System.Net;
using System.Xml.Linq;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>Organization records over REST on the server without a licence runtime.</summary>
	[Collection("Bocif server")]
	public class OrganizationTests
	{
		const string Ns = RestTests.Ns;
		static readonly XNamespace W = "http://www.lanvoto.se/2008/webTime";
		readonly BocifServer server;
		public OrganizationTests(BocifServer server) { this.server = server; }

		// Reason codes are created in their group, changed and read back; an employment is stored for an employee.
		[Fact]
		public void Reason_codes_and_employments_are_stored()
		{
			string body;
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "RegistrationReason", "<RegistrationReason " + Ns + "><Code>61</Code><Group>Org resor</Group><Text>Tjänsteresa</Text></RegistrationReason>", out body));
			XElement reason = XDocument.Parse(server.Get("RegistrationReason")).Root.Elements(W + "RegistrationReason").Single(r => (string)r.Element(W + "Code") == "61");
			string id = reason.Element(W + "Id").Value;
			Assert.Equal("Org resor", reason.Element(W + "Group").Value);
			Assert.Equal("TerminalAndManual", reason.Element(W + "Usage").Value);
			Assert.Equal(HttpStatusCode.OK, server.Send("PUT", "RegistrationReason/" + id, "<RegistrationReason " + Ns + "><Id>" + id + "</Id><Code>61</Code><Group>Org resor</Group><Text>Resa i tjänsten</Text></RegistrationReason>", out body));
			Assert.Contains("<Text>Resa i tjänsten</Text>", server.Get("RegistrationReason"));

			// The service user (an employee of 122's) gets an employment from 2026-11-01.
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "Subsidiary", "<Subsidiary " + Ns + "><Name>Org AB</Name></Subsidiary>", out body));
			string subsidiary = RestTests.IdOf(server.Get("Subsidiary"), "Subsidiary", "Org AB");
			var data = new LanvoToDataContext(new MsSqlDatabase(), server.Database.ConnectionString());
			int employee = data.EmployeeOID.LoadSingleOrNull(e => e.LoginName == BocifServer.User).Id.Value;
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "Employment?t=20261101-", "<Employment " + Ns + "><Employee><Id>" + employee + "</Id></Employee><EmploymentNumber>6101</EmploymentNumber><Subsidiary><Id>" + subsidiary + "</Id></Subsidiary></Employment>", out body));
			Assert.Equal(employee, data.EmploymentOID.LoadSingleOrNull(e => e.EmploymentNo == "6101").EmpId);
		}

		// A contract imported (as 121's setup sends it) beside a contract whose reason codes are not numbers is created with
		// its reason.
		[Fact]
		public void Imported_contract_beside_reasons_without_numeric_codes_is_created()
		{
			string body;
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "Contract", "<Contract " + Ns + "><Name>Sjukavtal</Name><Type>Basavtal</Type><RegistrationReasons><ContractReasonGroup><ReasonGroup>" +
				"<Name>Sjukdom</Name><Reason><Code>S</Code><Text>Sjuk</Text></Reason></ReasonGroup></ContractReasonGroup></RegistrationReasons></Contract>", out body));
			Assert.True(HttpStatusCode.Created == server.Send("POST", "Contract;import=true", "<Contract " + Ns + "><Name>Importavtal</Name><Type>Basavtal</Type><RegistrationReasons><ContractReasonGroup>" +
				"<ReasonGroup><Name>Ledighet</Name><Reason><Code>L</Code><Text>Semester</Text></Reason></ReasonGroup></ContractReasonGroup></RegistrationReasons></Contract>", out body), body);
			string id = RestTests.IdOf(server.Get("Contract"), "Contract", "Importavtal");
			Assert.Contains("<Text>Semester</Text>", server.Get("Contract/" + id + "?i=ContractReason/RegistrationReasonGroup/RegistrationReason"));
		}

		// A contract imported with a reason group named as a stored contract's group adds its new reason to that group.
		[Fact]
		public void Imported_contract_adds_its_reason_to_the_stored_group_of_the_same_name()
		{
			string body;
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "Contract", "<Contract " + Ns + "><Name>Resavtal</Name><Type>Basavtal</Type><RegistrationReasons><ContractReasonGroup><ReasonGroup>" +
				"<Name>Resor</Name><Reason><Code>R</Code><Text>Tjänsteresa</Text></Reason></ReasonGroup></ContractReasonGroup></RegistrationReasons></Contract>", out body));
			Assert.True(HttpStatusCode.Created == server.Send("POST", "Contract;import=true", "<Contract " + Ns + "><Name>Resimport</Name><Type>Basavtal</Type><RegistrationReasons><ContractReasonGroup>" +
				"<ReasonGroup><Name>Resor</Name><Reason><Code>K</Code><Text>Kundbesök</Text></Reason></ReasonGroup></ContractReasonGroup></RegistrationReasons></Contract>", out body), body);
			string reasons = server.Get("Contract/" + RestTests.IdOf(server.Get("Contract"), "Contract", "Resimport") + "?i=ContractReason/RegistrationReasonGroup/RegistrationReason");
			Assert.Contains("<Text>Tjänsteresa</Text>", reasons);
			Assert.Contains("<Text>Kundbesök</Text>", reasons);
		}

		// Creating an employee asks the licence runtime first; without one the request fails and nothing is stored.
		[Fact]
		public void Employee_creation_is_refused_without_a_licence()
		{
			string body;
			Assert.Equal(HttpStatusCode.InternalServerError, server.Send("POST", "Employee?t=20261101-", "<Employee " + Ns + "><Name><FirstName>Anna</FirstName><LastName>Olicensierad</LastName></Name></Employee>", out body));
			Assert.Equal(W + "Error", XDocument.Parse(body).Root.Name);
			var data = new LanvoToDataContext(new MsSqlDatabase(), server.Database.ConnectionString());
			Assert.Null(data.EmployeeOID.LoadSingleOrNull(e => e.LastName == "Olicensierad"));
		}

		// Texts: the database texts and 038's default texts (DefaultTexts) by domain.
		[Fact]
		public void Texts_include_the_default_texts()
		{
			XElement texts = XDocument.Parse(server.Get("Text/LanvoTo.Component.Organization")).Root;
			Assert.Equal("Unknown resource", texts.Elements(W + "Text").Single(t => (string)t.Attribute("Name") == "UnknownResource").Value);
		}
	}
}
