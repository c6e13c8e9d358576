using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>Employments (placed in a unit), registrations and reason codes over REST, as the service user.</summary>
	[Collection("Bocif server")]
	public class EmploymentTests
	{
		const string Ns = RestTests.Ns;
		static readonly XNamespace W = "http://www.lanvoto.se/2008/webTime";
		readonly BocifServer server;
		public EmploymentTests(BocifServer server) { this.server = server; }

		LanvoToDataContext Data() { return new LanvoToDataContext(new MsSqlDatabase(), server.Database.ConnectionString()); }

		/// <summary>An employment of the service user's own employee from 2026-11-01, placed in a new unit; gives the employment id.</summary>
		int Employ(string unit, string number)
		{
			string body;
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "OrganizationalUnit?t=20261101-", "<OrganizationalUnit " + Ns + "><Name>" + unit + "</Name><Subsidiary><Name>" + unit + " AB</Name></Subsidiary></OrganizationalUnit>", out body));
			string ou = RestTests.IdOf(server.Get("OrganizationalUnit?t=20261101-"), "OrganizationalUnit", unit);
			int employee = Data().EmployeeOID.LoadSingleOrNull(e => e.LoginName == BocifServer.User).Id.Value;
			Assert.True(HttpStatusCode.Created == server.Send("POST", "Employment?t=20261101-", "<Employment " + Ns + "><Employee><Id>" + employee + "</Id></Employee><EmploymentNumber>" + number + "</EmploymentNumber><Subsidiary><Name>" + unit + " AB</Name></Subsidiary><ResourceMemberships><Resource><OrganizationalUnit><Id>" + ou + "</Id></OrganizationalUnit><IsPrimary>true</IsPrimary></Resource></ResourceMemberships></Employment>", out body), body);
			return Data().EmploymentOID.LoadSingleOrNull(e => e.EmploymentNo == number).Id.Value;
		}

		// An employment placed in a unit is read with its view period, changed and deleted.
		[Fact]
		public void Employment_is_read_changed_and_deleted()
		{
			string body;
			int id = Employ("Anst enhet", "7101");
			XElement employment = XDocument.Parse(server.Get("Employment/" + id + "?t=20261101-")).Root;
			Assert.Equal("7101", employment.Element(W + "EmploymentNumber").Value);
			Assert.Equal(HttpStatusCode.NotFound, server.Send("GET", "Employment/" + id + "?t=20260101-20260131", null, out body));

			Assert.True(HttpStatusCode.OK == server.Send("PUT", "Employment/" + id + "?t=20261101-", "<Employment " + Ns + "><Id>" + id + "</Id><EmploymentNumber>7102</EmploymentNumber></Employment>", out body), body);
			Assert.Equal("7102", XDocument.Parse(server.Get("Employment/" + id + "?t=20261101-")).Root.Element(W + "EmploymentNumber").Value);

			Assert.True(HttpStatusCode.OK == server.Send("DELETE", "Employment/" + id, null, out body), body);
			Assert.Null(Data().EmploymentOID.LoadSingleOrNull(e => e.Id == id));
		}

		// Moving the employment's start earlier queues the days from the new start to the old one.
		[Fact]
		public void Moved_start_queues_the_days_between_the_old_and_the_new_start()
		{
			string body;
			int id = Employ("Start enhet", "7301");
			Assert.True(HttpStatusCode.OK == server.Send("PUT", "Employment/" + id + "?t=20261101-", "<Employment " + Ns + "><Id>" + id + "</Id><Created>2026-10-20T00:00:00</Created></Employment>", out body), body);
			DateTime from = new DateTime(2026, 10, 20), to = new DateTime(2026, 11, 1);
			// Still in the queue, or the calc worker has already taken it (this employment has no contract to calculate on).
			string taken = "employment " + id + " for period " + from + "-" + to + ".";
			bool queued = false;
			for (int i = 0; i < 600 && !(queued = Data().CalcQueue.Load(q => q.Oid_EmploymentId == id).Any(q => q.From <= from && q.To >= to)) && !server.Log.Contains(taken); i++)
				System.Threading.Thread.Sleep(100);
			Assert.True(queued || server.Log.Contains(taken), server.Log);
		}

		// A reason code is read and deleted by its id; the other codes stay.
		[Fact]
		public void Reason_code_is_read_and_deleted_by_id()
		{
			string body;
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "RegistrationReason", "<RegistrationReason " + Ns + "><Code>72</Code><Group>Reg grupp</Group><Text>Läkarbesök</Text></RegistrationReason>", out body));
			Assert.Equal(HttpStatusCode.Created, server.Send("POST", "RegistrationReason", "<RegistrationReason " + Ns + "><Code>73</Code><Group>Reg grupp</Group><Text>Tandläkare</Text></RegistrationReason>", out body));
			string id = XDocument.Parse(server.Get("RegistrationReason")).Root.Elements(W + "RegistrationReason").Single(r => (string)r.Element(W + "Code") == "73").Element(W + "Id").Value;
			Assert.Equal("Tandläkare", XDocument.Parse(server.Get("RegistrationReason/" + id)).Root.Element(W + "Text").Value);
			Assert.True(HttpStatusCode.OK == server.Send("DELETE", "RegistrationReason/" + id, null, out body), body);
			string reasons = server.Get("RegistrationReason");
			Assert.DoesNotContain("Tandläkare", reasons);
			Assert.Contains("Läkarbesök", reasons);
		}

		// A registration is stored for the employee and its day is queued for calculation.
		[Fact]
		public void Registration_queues_its_day_for_calculation()
		{
			string body;
			int employment = Employ("Reg enhet", "7201");
			int employee = Data().EmployeeOID.LoadSingleOrNull(e => e.LoginName == BocifServer.User).Id.Value;
			HttpStatusCode status = server.Send("POST", "Registration", "<Registration " + Ns + "><Time>2026-11-10T08:00:00</Time><Employee><Id>" + employee + "</Id></Employee></Registration>", out body);
			Assert.True(HttpStatusCode.Created == status, status + body);
			Registration stored = Data().Registration.LoadSingleOrNull(r => r.EmpId == employee);
			Assert.Equal(new DateTime(2026, 11, 10, 8, 0, 0), stored.Time);
			// The queued day is still in the queue, or the calc worker has already taken it and calculated the employment.
			// (Asked again while waiting: the stand-in shows other sessions a shared transaction's writes once it commits.)
			bool queued = false;
			for (int i = 0; i < 600 && !(queued = Data().CalcQueue.Load(q => q.Oid_EmploymentId == employment).Any(q => q.From <= stored.Time && (q.To == null || q.To >= stored.Time.Date)))
				&& !server.Log.Contains("Done for employment " + employment + " period["); i++)
				System.Threading.Thread.Sleep(100);
			Assert.True(queued || server.Log.Contains("Done for employment " + employment + " period["), server.Log);
			// One from the web clients (024, 025, 055) keeps its source.
			status = server.Send("POST", "Registration", "<Registration " + Ns + "><Time>2026-11-10T16:00:00</Time><Employee><Id>" + employee + "</Id></Employee><Source><Type>Web</Type></Source></Registration>", out body);
			Assert.True(HttpStatusCode.Created == status, status + body);
			Registration web = Data().Registration.Load(r => r.EmpId == employee).Single(r => r.Time.Hour == 16);
			Assert.Equal(LanvoTo.Entities.ReigstrationSourceType.WebRegistration, Data().RegistrationSource.LoadSingleOrNull(s => s.Id == web.SourceId).RegistrationSourceType);
		}
	}
}
