using System;
using System.Net;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;

namespace Bocif.Resources.Tests
{
	/// <summary>The rules the resources' jobs rest on: what the handlers refuse, and with which status.</summary>
	[Collection("server")]
	public class RefusalTests
	{
		readonly Server server;
		public RefusalTests(Server server) { this.server = server; }

		static HttpStatusCode Refused(Action request)
		{
			var refused = Assert.Throws<BocifRequestException>(request);
			return ((HttpWebResponse)refused.Response).StatusCode;
		}

		[Fact]
		public void Creation_without_what_the_handler_requires_is_a_bad_request()
		{
			HttpClient http = server.Client();
			Assert.Equal(HttpStatusCode.BadRequest, Refused(() => new Rest<TimeRTerminal>(http, "terminal").Create(new TimeRTerminal { OrganizationalUnit = new OrganizationalUnit { Id = server.Lager },
				TerminalNumber = 8, TerminalNumberSpecified = true, TerminalType = "TimeR", TimeZone = new TimeRTimeZone { Name = "Stockholm", TimeZone = "W. Europe Standard Time" } })));
			Assert.Equal(HttpStatusCode.BadRequest, Refused(() => new Rest<Permission>(http, "permission").Create(new Permission { Item = new Employee { Id = server.Bo }, IsGlobal = true, IsGlobalSpecified = true,
				OrganizationalUnit = new OrganizationalUnit { Id = server.Lager }, Rights = new RightsGroup { Name = "Läsare" } })));
			Assert.Equal(HttpStatusCode.BadRequest, Refused(() => new Rest<PersonnelLedger>(http, "personnelledger").Create(new PersonnelLedger { Name = "PL-utan" })));
		}

		[Fact]
		public void Personnel_ledger_name_is_unique()
		{
			var ledgers = new Rest<PersonnelLedger>(server.Client(), "personnelledger");
			ledgers.Create(new PersonnelLedger { Name = "PL-20", Description = "Hamnen", Company = new Company { Id = server.Company } });
			Assert.Equal(HttpStatusCode.BadRequest, Refused(() => ledgers.Create(new PersonnelLedger { Name = "PL-20", Description = "Hamnen Syd", Company = new Company { Id = server.Company } })));
		}

		[Fact]
		public void Wrong_password_is_unauthorized()
		{
			Assert.Equal(HttpStatusCode.Unauthorized, Server.Get("ServerTime", Server.User, "fel").Status);
			Assert.Equal(HttpStatusCode.Unauthorized, Server.Get("ServerTime", null).Status);
		}

		[Fact]
		public void Report_keys_are_matched_case_sensitively()
		{
			Assert.Equal(HttpStatusCode.NotFound, Server.Get("Report/ScheduledTimeOverview;ou=" + server.Lager[0].Value + "?t=20261201-20261208&f=pdf").Status);
		}

		[Fact]
		public void Notes_listed_without_a_membership_are_only_those_the_user_may_read()
		{
			var note = server.Data().Note.New();
			note.Oid_ResourceMembershipId = server.AnnaResource;
			note.DateTime = new DateTime(2026, 11, 10, 10, 0, 0);
			note.NoteValue = "Tandläkare";
			note.Save();
			new Rest<Permission>(server.Client(), "permission").Create(new Permission { Item = new Employee { Id = server.Anna }, OrganizationalUnit = new OrganizationalUnit { Id = server.Lager },
				Rights = new RightsGroup { Name = "Arbetsläsare", Granted = new[] { RightsAttribute.ReadWorkByResourceMembership } } });
			Func<string, WorkdayNote[]> notes = login => new Rest<WorkdayNote>(new HttpClient(new Uri(Server.Prefix), login, login + "-pw"), "workdaynote")
				.GetAll(new ViewPeriod(new DateTime(2026, 11, 1), new DateTime(2026, 12, 1))) ?? new WorkdayNote[0];
			Assert.Contains(notes("anna"), n => n.Text == "Tandläkare");
			Assert.DoesNotContain(notes("bo"), n => n.Text == "Tandläkare");
		}
	}
}
