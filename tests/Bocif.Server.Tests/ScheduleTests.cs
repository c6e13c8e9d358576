using System.Linq;
using System.Net;
using System.Xml.Linq;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif.Client;
using WebTime = LanvoTo.WebTime.Bocif;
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

		// A named period made from a seeded one is read by its id, renamed and deleted.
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

		// A named period that refers to one period by both its id and its name, and to another by its name, is stored with both references.
		[Fact]
		public void Named_period_referring_to_another_by_id_and_name_is_stored()
		{
			string body;
			XElement[] periods = XDocument.Parse(server.Get("NamedPeriod")).Root.Elements(W + "NamedPeriod").ToArray();
			XElement seeded = periods.First(p => p.Element(W + "PeriodSet") != null), other = periods.First(p => p != seeded);
			XElement referring = new XElement(seeded);
			referring.Elements(W + "Id").Remove();
			referring.Element(W + "Name").Value = "Schema referens";
			referring.Element(W + "PeriodSet").ReplaceWith(new XElement(W + "PeriodSet", new XElement(W + "Periods",
				new XElement(W + "NamedPeriod", seeded.Element(W + "Id"), seeded.Element(W + "Name")), new XElement(W + "NamedPeriod", other.Element(W + "Name")))));
			Assert.True(HttpStatusCode.Created == server.Send("POST", "NamedPeriod", referring.ToString(), out body), body);
			string id = RestTests.IdOf(server.Get("NamedPeriod"), "NamedPeriod", "Schema referens");
			XElement stored = XDocument.Parse(server.Get("NamedPeriod/" + id)).Root.Element(W + "PeriodSet").Element(W + "Periods");
			Assert.Equal(new[] { seeded.Element(W + "Name").Value, other.Element(W + "Name").Value }, stored.Elements(W + "NamedPeriod").Select(p => p.Element(W + "Name").Value).ToArray());
		}

		// A shared weekly schedule is created, read with its entries in a view period, changed and deleted.
		[Fact]
		public void Planned_schedule_is_created_changed_and_deleted()
		{
			string body;
			string schedule = "<PlannedSchedule xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"WeeklySchedule\" " + RestTests.Ns + "><Name>Dagtid</Name><IsShared>true</IsShared>"
				+ "<Entries><DayOfWeek>1</DayOfWeek><Attendance><Start>08:00:00</Start><End>17:00:00</End></Attendance><LunchBreak><Start>12:00:00</Start><End>13:00:00</End></LunchBreak></Entries></PlannedSchedule>";
			Assert.True(HttpStatusCode.Created == server.Send("POST", "PlannedSchedule", schedule, out body), body);
			string id = RestTests.IdOf(server.Get("PlannedSchedule"), "PlannedSchedule", "Dagtid");
			XElement read = XDocument.Parse(server.Get("PlannedSchedule/" + id + "?t=20260101-20261231&i=PlannedScheduleDetails")).Root;
			Assert.Equal("13:00:00", read.Element(W + "Entries").Element(W + "LunchBreak").Element(W + "End").Value.Substring(0, 8));

			Assert.True(HttpStatusCode.OK == server.Send("PUT", "PlannedSchedule/" + id, schedule.Replace("<Name>Dagtid</Name>", "<Id>" + id + "</Id><Name>Dagtid sommar</Name>").Replace("17:00:00", "16:00:00"), out body), body);
			read = XDocument.Parse(server.Get("PlannedSchedule/" + id + "?i=PlannedScheduleDetails")).Root;
			Assert.Equal("Dagtid sommar", read.Element(W + "Name").Value);
			Assert.Equal("16:00:00", read.Element(W + "Entries").Element(W + "Attendance").Element(W + "End").Value.Substring(0, 8));
			Assert.True(HttpStatusCode.OK == server.Send("DELETE", "PlannedSchedule/" + id, null, out body), body);
			Assert.DoesNotContain("Dagtid", server.Get("PlannedSchedule"));
		}

		// Saving a shared schedule queues the days of a swap to it, though the other employment on the schedule ended before the swap.
		[Fact]
		public void Saved_schedule_queues_the_swap_to_it_outside_the_range_of_its_other_employment()
		{
			string body;
			string schedule = "<PlannedSchedule xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"WeeklySchedule\" " + RestTests.Ns + "><Name>Bytesschema</Name><IsShared>true</IsShared>"
				+ "<Entries><DayOfWeek>1</DayOfWeek><Attendance><Start>07:00:00</Start><End>16:00:00</End></Attendance></Entries></PlannedSchedule>";
			Assert.True(HttpStatusCode.Created == server.Send("POST", "PlannedSchedule", schedule, out body), body);
			string id = RestTests.IdOf(server.Get("PlannedSchedule"), "PlannedSchedule", "Bytesschema");
			var data = new LanvoToDataContext(new MsSqlDatabase(), server.Database.ConnectionString());
			var company = data.Company.New();
			company.Name = "Byte AB";
			company.Save();
			var unit = data.OUOID.New();
			unit.Save();
			var history = data.OUHistory.New();
			history.Oid_OUId = unit.Id.Value;
			history.Name = "Byte enhet";
			history.CompanyId = company.Id.Value;
			history.IsAttest = true;
			history.IsSelfAttest = false;
			history.IsPayroll = false;
			history.DisplayType = 0;
			history.Save();
			System.Func<string, int?, System.DateTime?, System.DateTime?, ResourceMembershipOID> member = (number, regular, from, to) =>
			{
				var absence = data.Schedule.New();
				absence.Name = "Frånvaro " + number;
				absence.Valid = new PRITANEX.Shared.DateSet.DateSetStarting();
				absence.IsShared = false;
				absence.IsHidden = false;
				absence.ScheduleModel = ScheduleModel.IntervalsFlat;
				absence.Save();
				var employee = data.EmployeeOID.New();
				employee.FirstName = "Byte";
				employee.LastName = number;
				employee.Save();
				var employment = data.EmploymentOID.New();
				employment.EmpId = employee.Id.Value;
				employment.CompanyId = company.Id.Value;
				employment.ScheduleAbsenceId = absence.Id.Value;
				employment.EmploymentNo = number;
				employment.Save();
				var oid = data.ResourceMembershipOID.New();
				oid.Oid_EmploymentId = employment.Id.Value;
				oid.Save();
				var membership = data.ResourceMembership.New();
				membership.Oid_ResourceMembershipId = oid.Id.Value;
				membership.Oid_OUId = unit.Id.Value;
				membership.ScheduleIdRegularId = regular;
				membership.From = from;
				membership.To = to;
				membership.IsPrimary = true;
				membership.IsAttestDelegated = false;
				membership.IsPayrollDelegated = false;
				membership.IsOnCallEnabled = false;
				membership.Save();
				return oid;
			};
			member("7401", int.Parse(id), new System.DateTime(2024, 1, 1), new System.DateTime(2024, 3, 1));
			ResourceMembershipOID swapped = member("7402", null, new System.DateTime(2024, 1, 1), null);
			var swap = data.ScheduleSwap.New();
			swap.Oid_ResourceMembershipId = swapped.Id.Value;
			swap.ScheduleIdRegularId = int.Parse(id);
			swap.From = new System.DateTime(2024, 4, 1);
			swap.To = new System.DateTime(2024, 4, 8);
			swap.Reason = default(SwapReason);
			swap.Save();

			Assert.True(HttpStatusCode.OK == server.Send("PUT", "PlannedSchedule/" + id, schedule.Replace("<Name>Bytesschema</Name>", "<Id>" + id + "</Id><Name>Bytesschema</Name>").Replace("16:00:00", "15:00:00"), out body), body);
			int swappedEmployment = swapped.Oid_EmploymentId;
			// Still in the queue, or the calc worker has already taken it.
			bool queued = false;
			for (int i = 0; i < 600 && !(queued = data.CalcQueue.Load(q => q.Oid_EmploymentId == swappedEmployment).Any(q => q.From <= swap.From && q.To >= swap.To)) && !server.Log.Contains("employment " + swappedEmployment + " for period") && !server.Log.Contains("Done for employment " + swappedEmployment + " period"); i++)
				System.Threading.Thread.Sleep(100);
			Assert.True(queued || server.Log.Contains("employment " + swappedEmployment + " for period") || server.Log.Contains("Done for employment " + swappedEmployment + " period"), server.Log);
		}

		// A seasonal schedule whose interval has a standard interval type reads back with that type.
		[Fact]
		public void Seasonal_schedule_interval_of_a_standard_type_reads_back_its_type()
		{
			var summer = new WebTime.CalendarPeriod { Start = new WebTime.CalendarEvent(1, WebTime.CalendarEventIndexOrder.FromStart, new WebTime.CalendarEventUnit(), new WebTime.CalendarEventInterval(6, WebTime.CalendarEventType.Month)),
				End = new WebTime.CalendarEvent(1, WebTime.CalendarEventIndexOrder.FromEnd, new WebTime.CalendarEventUnit(), new WebTime.CalendarEventInterval(8, WebTime.CalendarEventType.Month)) };
			var schedules = new PlannedScheduleClient(new HttpClient(new System.Uri(BocifServer.Prefix), BocifServer.User, BocifServer.Password));
			schedules.Create(new WebTime.SeasonalSchedule { Name = "Sommarschema", IsShared = true, IsSharedSpecified = true, Season = new[] { new WebTime.ScheduleSeason { Name = "Sommar", Item = summer,
				Intervals = new[] { new WebTime.SeasonalScheduleInterval(WebTime.ScheduleStandardIntervalType.Vacation, new WebTime.PeriodSet { Periods = new object[] { summer } }) } } } });
			string id = RestTests.IdOf(server.Get("PlannedSchedule"), "PlannedSchedule", "Sommarschema");
			XElement interval = XDocument.Parse(server.Get("PlannedSchedule/" + id + "?i=PlannedScheduleDetails")).Root.Element(W + "Season").Element(W + "Intervals").Element(W + "Interval");
			Assert.Equal("Vacation", (string)interval.Element(W + "StandardType"));
		}

		// The server settings are stored and read back through the Settings resource.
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

		// A save that names one setting keeps the others as they are stored.
		[Fact]
		public void Server_settings_left_out_of_a_save_keep_their_stored_values()
		{
			string body;
			Assert.True(HttpStatusCode.Created == server.Send("POST", "Setting", "<Settings " + RestTests.Ns + "><ServerSettings><DefaultLanguage>sv-SE</DefaultLanguage><UseAutomaticProjectCreation>true</UseAutomaticProjectCreation><AutomaticProjectCreationDepth>3</AutomaticProjectCreationDepth></ServerSettings></Settings>", out body), body);
			Assert.True(HttpStatusCode.Created == server.Send("POST", "Setting", "<Settings " + RestTests.Ns + "><ServerSettings><DefaultLanguage>sv-SE</DefaultLanguage><UseProjectUnitRegistration>false</UseProjectUnitRegistration></ServerSettings></Settings>", out body), body);
			XElement settings = XDocument.Parse(server.Get("Setting?i=ServerSetting")).Root.Descendants(W + "ServerSettings").Single();
			Assert.Equal("3", settings.Element(W + "AutomaticProjectCreationDepth").Value);
			Assert.Equal("true", settings.Element(W + "UseAutomaticProjectCreation").Value);
		}

		// A text stored in the database is served in its domain, in the server's language.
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
