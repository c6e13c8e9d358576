/*
 * Runs the server process against a database from StandIn and checks that its workpass job links
 * stamp registrations to workpasses. The first test writes a trimmed copy of WebTimeServer.xml,
 * keeping only the workpass component and setting new ports and the StandIn connection string. It
 * then polls the database for the job's result. The second test seeds data through JobServer's
 * callback and posts stamps to its REST prefix. In both tests the server is killed or disposed
 * before StandIn deletes the database.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using LanvoTo.Entities;
using master;
using PRITANEX.Shared.Orm;
using Server.Jobs;
using TsMasterConfig;
using Xunit;

namespace Database.Tests
{
	/// <summary>
	/// The server host with 042's workpass generator from the shipped configuration (the licence component left out,
	/// as the README's configuration without it), its database the stand-in.
	/// </summary>
	public class WorkpassTests
	{
		/// <summary>
		/// Seeds, in foreign-key order, a membership of the employment, an interval type and
		/// subtype, a default subtype, a seven-day planned-interval period from the start date, and
		/// then the interval itself. Each Save produces the Id that the next entity refers to, so
		/// the order cannot change.
		/// </summary>
		static PlannedIntervals Plan(LanvoToDataContext c, EmploymentOID employment, DateTime from, DateTime to)
		{
			var membership = c.ResourceMembershipOID.New();
			membership.Oid_EmploymentId = employment.Id.Value;
			membership.Save();
			var type = c.IntervalType.New();
			type.Name = "Arbete";
			type.Save();
			var subType = c.IntervalSubType.New();
			subType.IntervalTypeId = type.Id.Value;
			subType.Name = "Ordinarie";
			subType.Save();
			var defaultSubType = c.DefaultIntervalSubType.New();
			defaultSubType.Name = "Ordinarie";
			defaultSubType.Save();
			var period = c.PlannedIntervalPeriod.New();
			period.Oid_EmploymentId = employment.Id.Value;
			period.From = from.Date;
			period.To = from.Date.AddDays(7);
			period.LastRegistrationDirection = 0;
			period.CurrentAttendanceStatus = 0;
			period.ExpectedAttendanceStatus = 0;
			period.Save();
			var interval = c.PlannedIntervals.New();
			interval.From = from;
			interval.To = to;
			interval.IntervalSubTypeId = subType.Id.Value;
			interval.DefaultIntervalSubTypeId = defaultSubType.Id.Value;
			interval.ResourceMembershipId = membership.Id.Value;
			interval.Oid_EmploymentId = employment.Id.Value;
			interval.IsSwap = false;
			interval.IsInvoluntary = false;
			interval.Save();
			return interval;
		}

		[Fact]
		public void Registration_gets_the_nearest_planned_interval_within_8_hours()
		{
			using (var standIn = new StandIn())
			{
				var c = new LanvoToDataContext(new MsSqlDatabase(), standIn.ConnectionString());
				// The first employee's shift runs 13:00-17:00 with a registration at 12:00, one
				// hour early. The second employee's shift starts at 08:00 two days later, so the
				// 12:01 stamp is 43 h 59 min away, beyond 8 hours.
				int source = EntityTests.Source(c);
				var day = new DateTime(2024, 3, 4);
				EmploymentOID anna = EntityTests.Employ(c, "Anna"), bo = EntityTests.Employ(c, "Bo");
				PlannedIntervals shift = Plan(c, anna, day.AddHours(13), day.AddHours(17));
				Plan(c, bo, day.AddDays(2).AddHours(8), day.AddDays(2).AddHours(16));
				Registration early = EntityTests.Register(c, anna.EmpId, source, day.AddHours(12));
				Registration open = EntityTests.Register(c, bo.EmpId, source, day.AddHours(12).AddMinutes(1));

				string dir = AppDomain.CurrentDomain.BaseDirectory;
				var serializer = new XmlSerializer(typeof(Hosts));
				Hosts hosts;
				using (FileStream s = File.OpenRead(Path.Combine(dir, "WebTimeServer.xml")))
					hosts = (Hosts)serializer.Deserialize(s);
				// The shipped file must match StandIn's string except for the port, which it gives
				// as 1433.
				Assert.Equal(standIn.ConnectionString().Replace("," + standIn.Port, ",1433"), hosts.m_databaseConnectionString);
				hosts.m_databaseConnectionString = standIn.ConnectionString();
				// Both server ports are new free ones, so the run does not clash with a server
				// already listening.
				hosts.m_tcpPort = FreePort();
				hosts.m_httpPort = "http://localhost:" + FreePort() + "/webtime/rest/";
				// Only the first host's component list is trimmed, keeping the entry whose file
				// name is the workpass DLL.
				hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName != "LanvoTo.Component.Workpass.dll");
				// The TCP port in the file name gives each run its own configuration file.
				string file = Path.Combine(dir, "workpass-" + hosts.m_tcpPort + ".xml");
				using (FileStream s = File.Create(file))
					serializer.Serialize(s, hosts);
				using (var server = Process.Start(new ProcessStartInfo("mono", "WebTimeServer.exe " + file) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
				{
					try
					{
						int? workpass = null;
						// Polls every 100 ms for about 30 seconds until the job sets WorkPassId on
						// the early registration.
						for (int i = 0; i < 300 && workpass == null; i++)
						{
							Thread.Sleep(100);
							workpass = c.Registration.LoadById(early.Id.Value).WorkPassId;
						}
						// Standard output is read only after the server has exited, because
						// ReadToEnd on a running process waits for the stream to close.
						Assert.True(workpass != null, server.HasExited ? server.StandardOutput.ReadToEnd() : "no workpass");
						// A workpass of the interval's membership made at its start, as none was there yet.
						Workpass made = c.Workpass.LoadById(workpass.Value);
						// Joining membership and date into one string puts both values in a single
						// failure message; AccountDate must equal the shift's From.
						Assert.Equal(shift.ResourceMembershipId + " " + shift.From, made.ResourceMembershipId + " " + made.AccountDate);
						// The 2 s pause gives the job time to handle the second registration
						// before the test checks that it got no workpass.
						Thread.Sleep(2000);
						Assert.Null(c.Registration.LoadById(open.Id.Value).WorkPassId);
					}
					finally
					{
						if (!server.HasExited) server.Kill();
					}
				}
			}
		}

		// Stamps POSTed within a second for two employees with a weekly plan 08:00-17:00, on the shipped server (042
		// enabled, the test's licence runtime licensed): the server stays up, each stamp joins a workpass of its
		// membership on its day, and each day's attendance runs from its first stamp to its second.
		[Fact]
		public void Stamps_posted_together_join_their_days_workpass_and_are_all_calculated()
		{
			// (DayOfWeek + 6) % 7 counts days since Monday, with Sunday becoming 6, so day is the
			// Monday of last week at midnight. On a Wednesday, for example, that is 7 + 2 = 9 days
			// back.
			DateTime day = DateTime.Today.AddDays(-7 - ((int)DateTime.Today.DayOfWeek + 6) % 7);
			Staff staff = null;
			Staff.Employee anna = null, bo = null;
			using (var server = new JobServer(10474, 10475, "Database.Tests.dll", c =>
			{
				ServiceUser.Create(c, "webTime Service", "service", "secret");
				staff = new Staff(c) { Hired = day.AddDays(-3) };
				anna = staff.Add("1", "Anna", "Berg", true);
				bo = staff.Add("2", "Bo", "Ek", true);
				// Anna's plan of the day as 038 stores it (after 300 planned intervals stored and removed, so its id is past
				// any workpass's), her period, and her stamps of the day: there when the server starts.
				PlannedIntervals plan = null;
				for (int i = 0; i < 301; i++)
				{
					plan = c.PlannedIntervals.New();
					plan.From = day.AddHours(8);
					plan.To = day.AddHours(17);
					plan.IntervalSubTypeId = staff.Planned;
					plan.DefaultIntervalSubTypeId = c.DefaultIntervalSubType.LoadSingleOrNull(o => o.Name == "Attendence").Id.Value;
					plan.ResourceMembershipId = anna.Membership;
					plan.Oid_EmploymentId = anna.Employment;
					plan.IsSwap = plan.IsInvoluntary = false;
					plan.Save();
				}
				// All the saved rows except the last have a smaller Id, so only plan remains.
				c.PlannedIntervals.Delete(o => o.Id < plan.Id);
				var period = c.PlannedIntervalPeriod.New();
				period.Oid_EmploymentId = anna.Employment;
				period.From = staff.Hired;
				period.To = day.AddDays(1);
				period.LastRegistrationDirection = period.CurrentAttendanceStatus = period.ExpectedAttendanceStatus = 0;
				period.Save();
				// The first employee's day-one stamps at 07:30 and 16:30 are already stored, which
				// is why the POST loop skips them for that employee.
				staff.Stamp(anna, day, 7.5, 16.5);
				staff.Stamp(bo, day);
			}, true))
			{
				// Waits for the REST start line and then for a finished run per employment; the
				// third WaitFor uses its default timeout. Output is the failure message.
				Assert.True(server.WaitFor("HTTP Server REST started", 120) && server.WaitFor("Done for employment " + anna.Employment + " period[", 120) && server.WaitFor("Done for employment " + bo.Employment + " period["), server.Output);
				var c = server.Entities;
				// None of the first employee's planned-interval ids may show up among the workpass
				// ids.
				Assert.DoesNotContain(c.PlannedIntervals.Load(o => o.Oid_EmploymentId == anna.Employment).Select(i => i.Id.Value), c.Workpass.Load(o => o.Id.IsNotNull()).Select(w => w.Id.Value).Contains);
				var web = new WebClient { Credentials = new NetworkCredential("service", "secret") };
				foreach (var e in new[] { anna, bo })
					foreach (double hour in new[] { 7.5, 16.5, 24 + 7.5, 24 + 16.5 }.Skip(e == anna ? 2 : 0))
				{
					web.Headers[HttpRequestHeader.ContentType] = "application/xml";
					// Each POST carries one Registration in the XML namespace the server reads,
					// with its time in the sortable "s" format.
					web.UploadString(server.Prefix + "Registration", "<Registration xmlns=\"http://www.lanvoto.se/2008/webTime\"><Time>" + day.AddHours(hour).ToString("s") + "</Time><Employee><Id>" + e.Id + "</Id></Employee></Registration>");
				}
				// Lists the employee's attendance intervals from day onward, reached through their
				// workpass membership, formatted as "dd HH:mm-HH:mm" and sorted. Stamps at 07:30
				// and 16:30 on the 4th give "04 07:30-16:30".
				Func<Staff.Employee, string> attendance = e => string.Join(" ", c.ResultingIntervals.Load(o => o.IntervalSubTypeId == staff.Attendance & o.WorkPass.ResourceMembershipId == e.Membership & o.From >= day)
					.Select(i => i.From.ToString("dd HH:mm") + "-" + i.To.ToString("HH:mm")).OrderBy(t => t));
				string expected = day.ToString("dd 07:30-16:30 ") + day.AddDays(1).ToString("dd 07:30-16:30");
				// Polls up to 1200 times at 100 ms, about two minutes, and stops early when both
				// lists match or the output shows FATAL.
				for (int i = 0; i < 1200 && !(attendance(anna) == expected && attendance(bo) == expected) && !server.Output.Contains("FATAL"); i++)
					Thread.Sleep(100);
				Assert.True(attendance(anna) == expected && attendance(bo) == expected, attendance(anna) + " | " + attendance(bo) + "\n" + server.Output);
				foreach (var e in new[] { anna, bo })
					foreach (Registration r in c.Registration.Load(o => o.EmpId == e.Id))
					{
						// Every registration, seeded or posted, must carry a workpass of its
						// employee's membership whose AccountDate falls on the registration's
						// date.
						Workpass w = c.Workpass.LoadById(r.WorkPassId.Value);
						Assert.Equal(e.Membership + " " + r.Time.Date, w.ResourceMembershipId + " " + w.AccountDate.Value.Date);
					}
				Assert.DoesNotContain("FATAL", server.Output);
			}
		}

		static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
