using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using LanvoTo.Entities;
using master;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Database.Tests
{
	/// <summary>
	/// The server host with 042's workpass generator from the shipped configuration (the licence component left out,
	/// as the README's configuration without it), its database the stand-in.
	/// </summary>
	public class WorkpassTests
	{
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
			// The generator stores the interval's id as the registration's workpass, which the foreign key
			// requires to be a workpass: one is made with the same id.
			Workpass workpass;
			do
			{
				workpass = c.Workpass.New();
				workpass.ResourceMembershipId = membership.Id.Value;
				workpass.IsInvalid = false;
				workpass.Status = default(WorkpassStatus);
				workpass.ViolationType = default(ViolationType);
				workpass.Type = default(WorkpassType);
				workpass.ViolationLevel = default(ViolationLevel);
				workpass.Save();
			} while (workpass.Id < interval.Id);
			return interval;
		}

		[Fact]
		public void Registration_gets_the_nearest_planned_interval_within_8_hours()
		{
			using (var standIn = new StandIn())
			{
				var c = new LanvoToDataContext(new MsSqlDatabase(), standIn.ConnectionString());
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
				Assert.Equal(standIn.ConnectionString().Replace("," + standIn.Port, ",1433"), hosts.m_databaseConnectionString);
				hosts.m_databaseConnectionString = standIn.ConnectionString();
				hosts.m_tcpPort = FreePort();
				hosts.m_httpPort = "http://localhost:" + FreePort() + "/webtime/rest/";
				hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName != "LanvoTo.Component.Workpass.dll");
				string file = Path.Combine(dir, "workpass-" + hosts.m_tcpPort + ".xml");
				using (FileStream s = File.Create(file))
					serializer.Serialize(s, hosts);
				using (var server = Process.Start(new ProcessStartInfo("mono", "WebTimeServer.exe " + file) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
				{
					try
					{
						int? workpass = null;
						for (int i = 0; i < 300 && workpass == null; i++)
						{
							Thread.Sleep(100);
							workpass = c.Registration.LoadById(early.Id.Value).WorkPassId;
						}
						Assert.True(shift.Id == workpass, server.HasExited ? server.StandardOutput.ReadToEnd() : "no workpass");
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
