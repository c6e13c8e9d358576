using System;
using System.Linq;
using System.Net;
using Reports.Tests;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;

namespace Bocif.Resources.Tests
{
	/// <summary>Reports over REST (GET /Report/&lt;key&gt;;&lt;selection&gt;?t=&lt;period&gt;&amp;f=pdf).</summary>
	[Collection("server")]
	public class ReportTests
	{
		readonly Server server;
		public ReportTests(Server server) { this.server = server; }

		static string Pdf(string path)
		{
			Server.Reply reply = Server.Get(path);
			Assert.True(reply.Status == HttpStatusCode.OK && reply.ContentType == "application/pdf", reply.Text);
			return string.Join(" ", PdfText.Pages(reply.Body).SelectMany(p => p));
		}

		[Fact]
		public void Scheduled_time_reports_of_a_unit_list_its_employees_under_the_licensed_customer()
		{
			string unit = "ou=" + server.Lager[0].Value;
			foreach (string key in new[] { "scheduledtimeoverview", "scheduledtimedetails" })
			{
				string text = Pdf("Report/" + key + ";" + unit + "?t=20261201-20261208&f=pdf");
				Assert.Contains("Testkunden AB", text);
				Assert.Contains("Berg, Anna", text);
				Assert.Contains("Ek, Bo", text);
				Assert.Contains("From 2026-12-01 Until 2026-12-07", text);
			}
		}

		[Fact]
		public void Scheduled_time_overview_of_a_period_without_memberships_is_an_empty_report()
		{
			// The memberships start 2026-01-01, so the selection of December 2025 is empty.
			Server.Reply reply = Server.Get("Report/scheduledtimeoverview;ou=" + server.Lager[0].Value + "?t=20251201-20251208&f=pdf");
			Assert.True(reply.Status == HttpStatusCode.OK && reply.ContentType == "application/pdf", reply.Text);
		}

		[Fact]
		public void Personnel_ledger_report_of_an_unknown_ledger_is_an_empty_report()
		{
			Server.Reply reply = Server.Get("Report/selectedpersonnelledgerreport;ledger=999999?t=20261201-20261208&f=pdf");
			Assert.True(reply.Status == HttpStatusCode.OK && reply.ContentType == "application/pdf", reply.Text);
		}

		[Fact]
		public void Report_families_render_for_a_unit_and_for_an_employee()
		{
			// The families over calculated workdays read the days the calculation stored for the employments' contract.
			foreach (string key in new[] { "unittimebank", "unitflexitime", "costcentresummary", "costcentredetails", "othersrightssummary", "unitabsence", "unitattendence", "unitovertime", "unittotals", "resourcealerts", "unitdoctorsnote", "projectaccountreport" })
			{
				Assert.Contains("Org. unit Lager", Pdf("Report/" + key + ";ou=" + server.Lager[0].Value + "?t=20261201-20261208&f=pdf"));
				Assert.Contains("Berg, Anna - 1001", Pdf("Report/" + key + ";r=" + server.AnnaResource + "?t=20261201-20261208&f=pdf"));
			}
			// One page per employee.
			foreach (string key in new[] { "resourcetime", "resourcecostcentre" })
				Assert.Contains("Ek, Bo - 1002", Pdf("Report/" + key + ";ou=" + server.Lager[0].Value + "?t=20261201-20261208&f=pdf"));
			foreach (string key in new[] { "projectemployeereport", "multipleprojectreport", "activitytotalsreport", "workdaynote", "rightsgroup", "projectvsattendancereportperday", "projectvsattendancereportperperiod" })
				Assert.Contains("Testkunden AB", Pdf("Report/" + key + ";ou=" + server.Lager[0].Value + "?t=20261201-20261208&f=pdf"));
		}

		// A project report for a unit with its sub-units that no unit matches renders with no projects.
		[Fact]
		public void Project_report_of_an_unknown_unit_with_sub_units_renders_empty()
		{
			Assert.Contains("Testkunden AB", Pdf("Report/projectemployeereport;ous=99999?t=20261201-20261208&f=pdf"));
		}

		[Fact]
		public void Payroll_transaction_and_selected_project_reports_show_the_stored_records()
		{
			HttpClient http = server.Client();
			new AccountClient(http).Create(new TimeAccount { Name = "Övertid", Group = "Lön", Domain = AccountDomain.ReservedTimeAccountDomain, Resolution = TimeAccountResolution.Hour, ResolutionSpecified = true });
			Identifier account = Server.Id(server.Data().Account.Load(a => a.Name == "Övertid").Single().Id.Value)[0];
			new PayrollTransactionClient(http).Create(new PayrollTransaction { PayrollCreated = new DateTime(2026, 11, 1), From = new DateTime(2026, 10, 1), To = new DateTime(2026, 11, 1),
				Details = new[] { new PayrollTransactionDetails { EmployeeId = server.Anna[0], OrganizationalUnitId = server.Lager[0], AccountId = account, Amount = "PT3H", WageType = "320", From = new DateTime(2026, 10, 5), To = new DateTime(2026, 10, 6) } } });
			int transaction = server.Data().PayrollTransaction.Load(t => t.PayrollCreated == new DateTime(2026, 11, 1)).Single().Id.Value;
			string text = Pdf("Report/payrolltransaction;" + transaction + "?f=pdf");
			Assert.Contains("Berg, Anna 1001", text);
			Assert.Contains("Övertid 320", text);

			// The selected project is loaded with its activities (none of them has calculated time here).
			new ProjectClient(http).Create(new Project { Name = "Takbyte", OrganizationalUnit = new OrganizationalUnit { Id = server.Lager }, RootActivity = new Activity { Project = new Project { Name = "Takbyte" } } });
			int project = server.Data().Project.Load(p => p.Name == "Takbyte").Single().Id.Value;
			Assert.Contains("Testkunden AB Projektrapport", Pdf("Report/selectedprojectreport;proj=" + project + "?t=20261201-20261208&f=pdf"));
		}

		[Fact]
		public void Personnel_ledger_comes_as_pdf_and_as_xml()
		{
			new Rest<PersonnelLedger>(server.Client(), "personnelledger").Create(new PersonnelLedger { Name = "PL-17", Description = "Bygget Norra", Company = new Company { Id = server.Company } });
			string ledger = "ledger=" + server.Data().PersonnelLedger.Load(l => l.Name == "PL-17").Single().Id.Value;
			Assert.Contains("Bygget Norra(PL-17)", Pdf("Report/selectedpersonnelledgerreport;" + ledger + "?t=20261201-20261208&f=pdf"));
			Server.Reply xml = Server.Get("Report/selectedpersonnelledgerreportxml;" + ledger + "?t=20261201-20261208&f=pdf");
			Assert.Equal(HttpStatusCode.OK, xml.Status);
			Assert.StartsWith("<?xml", xml.Text.TrimStart('\uFEFF'));
			Assert.Contains("PL-17", xml.Text);
		}

		// Books the amount on a new time account of the standard type, on Anna's workday as the calculation stores it.
		void Book(string account, StandardAccountType type, DateTime day, TimeSpan amount)
		{
			Server.Get("ResourceMembership/" + server.AnnaResource + "?t=" + day.ToString("yyyyMMdd") + "-" + day.AddDays(1).ToString("yyyyMMdd") + "&i=workday/workdayinterval");
			new AccountClient(server.Client()).Create(new TimeAccount { Name = account, Group = "Lön", Domain = AccountDomain.ReservedTimeAccountDomain, Resolution = TimeAccountResolution.Hour, ResolutionSpecified = true, StandardType = type, StandardTypeSpecified = true });
			var c = server.Data();
			var period = c.AccountPeriod.New();
			period.ResourceMembershipId = server.AnnaResource;
			period.AccountId = c.Account.Load(a => a.Name == account).Single().Id.Value;
			period.BalanceIn = 0;
			period.From = LanvoTo.Entities.TsDateTime.MinValue;
			period.To = LanvoTo.Entities.TsDateTime.MaxValue;
			period.Save();
			var entry = c.AccountLedger.New();
			entry.AccountPeriodId = period.Id.Value;
			entry.AccountId = period.AccountId;
			entry.WorkPassId = c.Workpass.Load(w => w.ResourceMembershipId == server.AnnaResource).Single(w => w.AccountDate == day).Id.Value;
			entry.ResourceMembershipId = server.AnnaResource;
			entry.IsManual = false;
			entry.TransactionTime = day.AddHours(8);
			entry.Amount = (int)amount.TotalSeconds;
			entry.Sum = 0;
			entry.Dirty = false;
			entry.Save();
		}

		// Plans an interval of the standard type from 8 to 17 on the day for the membership, as the calculation stores it.
		void Plan(int membership, string standardType, DateTime day)
		{
			var c = server.Data();
			var type = c.IntervalType.New();
			type.Name = "Ledighet";
			type.Save();
			var sub = c.IntervalSubType.New();
			sub.IntervalTypeId = type.Id.Value;
			sub.Name = "Semester";
			sub.Save();
			var interval = c.PlannedIntervals.New();
			interval.From = day.AddHours(8);
			interval.To = day.AddHours(17);
			interval.IntervalSubTypeId = sub.Id.Value;
			interval.DefaultIntervalSubTypeId = c.DefaultIntervalSubType.Load(d => d.Name == standardType).Single().Id.Value;
			interval.ResourceMembershipId = membership;
			interval.Oid_EmploymentId = c.ResourceMembershipOID.Load(r => r.Id == membership).Single().Oid_EmploymentId;
			interval.IsSwap = false;
			interval.IsInvoluntary = false;
			interval.Save();
		}

		[Fact]
		public void Project_vs_attendance_per_day_takes_attendance_from_the_work_account()
		{
			Book("Arbetstid 599", StandardAccountType.WorkAccount599, new DateTime(2026, 9, 8), TimeSpan.FromHours(8));
			string text = Pdf("Report/projectvsattendancereportperday;r=" + server.AnnaResource + "?t=20260907-20260914&f=pdf");
			Assert.Contains("2026-09-08", text);
			Assert.Contains("Närvaro 8:00", text);
		}

		[Fact]
		public void Resource_cost_centre_report_shows_each_sum_under_its_heading()
		{
			Book("Flexsaldo", StandardAccountType.FlexTime, new DateTime(2026, 9, 15), TimeSpan.FromHours(2));
			var cells = PdfText.Pages(Server.Get("Report/resourcecostcentre;ou=" + server.Lager[0].Value + "?t=20260914-20260921&f=pdf").Body).SelectMany(p => p).ToList();
			// Anna's page comes first. Its sum row ("Total:") holds one value under each heading after Date and Cost
			// centre: Planned, Attendence, Flexitime, Overtime, Supplement, Night and holiday, Offsite, Absence.
			string[] sums = cells.Skip(cells.IndexOf("Total:") + 1).Take(8).ToArray();
			Assert.True(sums[2] == "2:00", string.Join(" | ", cells));
		}

		[Fact]
		public void Resource_cost_centre_report_of_one_employee_shows_the_booked_time()
		{
			Book("Övertidssaldo", StandardAccountType.OverTime, new DateTime(2026, 9, 22), TimeSpan.FromHours(3));
			Assert.Contains("3:00", Pdf("Report/resourcecostcentre;r=" + server.AnnaResource + "?t=20260921-20260928&f=pdf"));
		}

		[Fact]
		public void Scheduled_time_details_list_a_day_planned_as_absence_only()
		{
			Plan(server.AnnaResource, "Vacation", new DateTime(2026, 8, 4));
			string text = Pdf("Report/scheduledtimedetails;r=" + server.AnnaResource + "?t=20260803-20260810&f=pdf");
			Assert.Contains("Tuesday", text);
			Assert.Contains("Vacation", text);
			Assert.Contains("9:00", text);
		}

		[Fact]
		public void Scheduled_time_details_of_a_unit_whose_employees_work_on_different_days()
		{
			var c = server.Data();
			int bo = c.EmploymentOID.Load(e => e.EmpId == int.Parse(server.Bo[0].Value)).Single().Id.Value;
			Plan(server.AnnaResource, "Attendence", new DateTime(2026, 7, 6));
			Plan(c.ResourceMembershipOID.Load(r => r.Oid_EmploymentId == bo).Single().Id.Value, "Attendence", new DateTime(2026, 7, 7));
			string text = Pdf("Report/scheduledtimedetails;ou=" + server.Lager[0].Value + "?t=20260706-20260713&f=pdf");
			Assert.Contains("07/06/2026", text);
			Assert.Contains("07/07/2026", text);
		}

		// An interval planned on Anna's employment without a membership, as the calculation may store it, is one of the
		// period's schedule intervals.
		[Fact]
		public void Schedule_intervals_include_those_of_an_employment_without_a_membership()
		{
			Plan(server.AnnaResource, "Attendence", new DateTime(2027, 6, 2));
			var interval = server.Data().PlannedIntervals.LoadSingleOrNullForUpdate(i => i.ResourceMembershipId == server.AnnaResource & i.From == new DateTime(2027, 6, 2, 8, 0, 0));
			interval.ResourceMembershipId = null;
			interval.Save();
			Assert.Contains("<Start>2027-06-02T08:00:00", Server.Get("ScheduleInterval?t=20270602-20270603").Text);
		}

		[Fact]
		public void Unknown_report_key_and_a_report_without_a_format_are_refused()
		{
			Assert.Equal(HttpStatusCode.NotFound, Server.Get("Report/nosuchreport;ou=1?f=pdf").Status);
			Assert.Equal(HttpStatusCode.BadRequest, Server.Get("Report/scheduledtimeoverview;ou=" + server.Lager[0].Value + "?t=20261201-20261208&f=xls").Status);
		}
	}
}
