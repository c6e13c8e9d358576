using System;
using System.IO;
using System.Linq;
using System.Threading;
using LanvoTo.Component.CC3;
using LanvoTo.Component.CC3.FrameTypes;
using TimeRTerminal;
using Xunit;

namespace CC3.Tests
{
	/// <summary>
	/// The jobs of the TimeR terminal service, with the terminal stand-in against the running component.
	/// </summary>
	public class TerminalJobTests : IClassFixture<TerminalServer>
	{
		readonly TerminalServer server;
		Reply connected;

		public TerminalJobTests(TerminalServer server)
		{
			this.server = server;
		}

		/// <summary>
		/// A logged-in stand-in for the registered terminal (a connection the previous test closed may still hold the serial for a moment).
		/// </summary>
		TerminalClient LoggedIn()
		{
			for (int i = 0; ; i++)
			{
				var terminal = new TerminalClient("localhost", TerminalServer.TerminalPort);
				try
				{
					connected = terminal.Login(TerminalServer.Serial, 96000);
					Assert.True(connected.IsAck, connected + server.Output);
					return terminal;
				}
				catch (IOException) when (i < 20)
				{
					terminal.Dispose();
					Thread.Sleep(500);
				}
			}
		}

		/// <summary>
		/// The terminal's employee list, once the poller (every two seconds) has filled it.
		/// </summary>
		static EmplistXyAck EmployeeList(TerminalClient terminal)
		{
			EmplistXyAck list = null;
			for (int i = 0; i < 30 && (list == null || list.entries == 0); i++, Thread.Sleep(1000))
				list = (EmplistXyAck)terminal.Request(msgApplication_e.MSG_TERMINAL_EMPLISTBEGIN, new EmpListReq { entries = 10 }).Payload;
			return list;
		}

		[Fact]
		public void Registered_terminal_logs_in_and_gets_the_versions_an_unknown_one_the_NAK()
		{
			using (LoggedIn())
			{
				ConnectAck ack = (ConnectAck)connected.Payload;
				Assert.Equal(0x177B4u, ack.primOsId);
				Assert.Equal(0x177BEu, ack.primApId);
				Assert.Equal(20000u, ack.intervalTimerHeartBeat);
			}
			using (var terminal = new TerminalClient("localhost", TerminalServer.TerminalPort))
			{
				Reply reply = terminal.Login(999, 96000);
				Assert.True(reply.IsNak, reply.ToString());
				Assert.Equal((byte)ErrorCode.NOT_VALID_TERMINAL, reply.Raw[0]);
			}
		}

		[Fact]
		public void A_second_connection_with_a_connected_serial_is_closed_and_the_first_stays_registered()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				using (var second = new TerminalClient("localhost", TerminalServer.TerminalPort))
					Assert.ThrowsAny<IOException>(() => second.Login(TerminalServer.Serial, 96000));
				Thread.Sleep(1000);
				var view = server.Get<PRITANEX.Shared.Items.IItem>("LanvoTo.zalnebex.se/RubberBand/TerminalStatus");
				Assert.Single(view.GetItems());
				Assert.True(terminal.HeartBeat().IsAck);
			}
		}

		[Fact]
		public void Heartbeat_is_answered_and_the_server_sends_its_time()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				// The time event comes once a minute; the heartbeat keeps the terminal connected meanwhile.
				Reply time = null;
				for (int i = 0; i < 8 && time == null; i++)
				{
					Assert.True(terminal.HeartBeat().IsAck);
					time = terminal.Events.Find(e => e.MsgType == (byte)MsgSystem_e.MSG_SYSTEM_TIME);
					if (time == null) Thread.Sleep(10000);
				}
				Assert.NotNull(time);
				uint now = (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
				Assert.InRange(((TimeEvent)time.Payload).currentTime, now - 15, now + 1);
			}
		}

		[Fact]
		public void Employee_list_holds_the_allowed_employee_with_card_and_entry()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				EmplistXyAck list = EmployeeList(terminal);
				Assert.True(list.entries == 1, server.Output);
				Assert.Equal((uint)TerminalServer.EmployeeId, list.list[0].empId);

				var request = new EmpEntryListReq { nrOfEmpIds = 1 };
				request.list.Add(new EmpEntryReq { empId = list.list[0].empId });
				Reply reply = terminal.Request(msgApplication_e.MSG_TERMINAL_EMPENTRYLIST_3, request);
				Assert.True(reply.Payload is EmpEntry3ListAck, reply.ToString());
				var entry = (EmpEntry3ListAck)reply.Payload;
				Assert.Equal(TerminalServer.Card, Converter.BytesToString(entry.list[0].cardNo).TrimEnd('\0', ' '));
				Assert.Equal(TerminalServer.EmployeeNumber, Converter.BytesToString(entry.list[0].empNo).TrimEnd('\0', ' '));
			}
		}

		[Fact]
		public void Memberships_without_an_employment_or_employee_give_no_employee_identifier()
		{
			var employee = new LanvoTo.WebTime.Bocif.Employee { Id = new[] { new LanvoTo.WebTime.Bocif.Identifier("", "7") } };
			LanvoTo.WebTime.Bocif.Identifier[] ids = new EmployeeContainer().GetEmployeeIdentifiers(new[] {
				new LanvoTo.WebTime.Bocif.ResourceMembership(),
				new LanvoTo.WebTime.Bocif.ResourceMembership { Employment = new LanvoTo.WebTime.Bocif.Employment() },
				new LanvoTo.WebTime.Bocif.ResourceMembership { Employment = new LanvoTo.WebTime.Bocif.Employment { Employee = employee } } });
			Assert.Equal("7", ids.Single().Value);
		}

		[Fact]
		public void A_membership_updated_without_an_employee_id_is_kept_under_its_employee()
		{
			var container = new EmployeeContainer();
			container.Update(new LanvoTo.WebTime.Bocif.ResourceMembership
			{
				Id = new[] { new LanvoTo.WebTime.Bocif.Identifier("", "3") },
				Employment = new LanvoTo.WebTime.Bocif.Employment { Employee = new LanvoTo.WebTime.Bocif.Employee
				{
					Id = new[] { new LanvoTo.WebTime.Bocif.Identifier("", "7") }, Identification = "1234", EmployeeNumber = "E7",
					Name = new LanvoTo.WebTime.Bocif.EmployeeName { FirstName = "Anna", LastName = "Ek" }, Registrations = new LanvoTo.WebTime.Bocif.Registration[0]
				} }
			}, null);
			Assert.Equal(3u, container.GetEmp(7).RmId);
		}

		[Fact]
		public void In_and_out_stamps_are_stored_and_a_stamp_without_a_schedule_is_not_allowed()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				uint now = (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
				Reply stampIn = terminal.Request(msgApplication_e.MSG_TERMINAL_EMPREG, new EmpRegReq { empId = (uint)TerminalServer.EmployeeId, time = now - 600 });
				Assert.True(stampIn.IsAck, stampIn + server.Output);
				Assert.True(terminal.Request(msgApplication_e.MSG_TERMINAL_EMPREG, new EmpRegReq { empId = (uint)TerminalServer.EmployeeId, time = now - 60 }).IsAck);
				Assert.Equal(2L, server.Scalar("SELECT COUNT(*) FROM TSRegistration WHERE fk_empId = @p0 AND fk_reason IS NULL", TerminalServer.EmployeeId));

				// The seeded schedule has no intervals, so HandleAllowEmpRegReq finds no schedule for today.
				Reply allow = terminal.Request(msgApplication_e.MSG_TERMINAL_ALLOWEMPREG, new AllowEmpRegReq { empId = (uint)TerminalServer.EmployeeId, time = now });
				Assert.True(allow.IsNak, allow.ToString());
				Assert.Equal((byte)ErrorCode.REGISTRATION_FAILURE, allow.Raw[0]);
			}
		}

		[Fact]
		public void Absence_planned_absence_and_schedule_change_entered_at_the_terminal_are_stored()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				var functions = (TermFuncListAck)terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCBEGIN, new TermFuncListReq { nrOfEntries = 10 }).Payload;
				Func<string, TermFuncEntryAck> function = text => functions.list.Single(f => f.C7TYP == (byte)AllowedEntries.Reasons && Converter.BytesToString(f.C7TEXT).TrimEnd('\0', ' ') == text);
				uint now = (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
				TermFuncEntryAck sick = function("Sjuk");
				Reply reply = terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCREG, new TermFuncReg { empId = (uint)TerminalServer.EmployeeId, time = now - 7200, c7Grp = sick.C7GRP, c7Pos = sick.C7POS });
				Assert.True(reply.IsAck, reply + server.Output);
				Assert.Equal(1L, server.Scalar("SELECT COUNT(*) FROM TSRegistration WHERE fk_empId = @p0 AND fk_reason IS NOT NULL", TerminalServer.EmployeeId));

				TermFuncEntryAck evening = function("Kvällsskift");
				reply = terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCREG, new TermFuncReg { empId = (uint)TerminalServer.EmployeeId, time = now, c7Grp = evening.C7GRP, c7Pos = evening.C7POS, c7From = now });
				Assert.True(reply.IsAck, reply + server.Output);
				Assert.Equal(1L, server.Scalar("SELECT COUNT(*) FROM TSScheduleSwap WHERE fk_oid_ResourceMembershipId = 1"));

				TermFuncEntryAck vacation = function("Semester");
				reply = terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCREG, new TermFuncReg { empId = (uint)TerminalServer.EmployeeId, time = now, c7Grp = vacation.C7GRP, c7Pos = vacation.C7POS, c7From = now + 86400, c7To = now + 3 * 86400 });
				Assert.True(reply.IsAck, reply + server.Output);
				Assert.Equal(1L, server.Scalar("SELECT COUNT(*) FROM TSScheduleEntry e JOIN TSEmploymentOID o ON o.fk_scheduleAbsence = e.fk_parentSchedule WHERE e.fk_intervalSubType = 1"));
			}
		}

		[Fact]
		public void Function_list_paged_past_its_last_partial_page_gives_an_empty_page()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				var all = (TermFuncListAck)terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCBEGIN, new TermFuncListReq { nrOfEntries = 100 }).Payload;
				int count = all.nrOfEntries;
				Assert.True(count >= 3, "functions: " + count);

				var first = (TermFuncListAck)terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCBEGIN, new TermFuncListReq { nrOfEntries = (ushort)(count - 1) }).Payload;
				Assert.Equal(count - 1, first.nrOfEntries);
				var last = (TermFuncListAck)terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCNEXT, null).Payload;
				Assert.Equal(1, last.nrOfEntries);
				Reply past = terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCNEXT, null);
				Assert.True(past.IsAck, past + server.Output);
				Assert.Equal(0, ((TermFuncListAck)past.Payload).nrOfEntries);
			}
		}

		[Fact]
		public void Activity_stamp_is_stored_once_and_a_cost_centre_stamp_creates_its_registration()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				EmployeeList(terminal);
				uint now = (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
				var work = new WorkRegReq { empId = (uint)TerminalServer.EmployeeId, time = now - 3600 };
				Buffer.BlockCopy(Converter.StringToBytes("P1"), 0, work.workSys1, 0, 2);
				for (int i = 0; i < 2; i++)
				{
					Reply reply = terminal.Request(msgApplication_e.MSG_TERMINAL_WORKREG, work);
					Assert.True(reply.IsAck, reply + server.Output);
				}
				Assert.Equal(1L, server.Scalar("SELECT COUNT(*) FROM TSProjectReporting WHERE fk_activity = 1"));

				var cost = new CostCentreRegistrationReq { empId = (uint)TerminalServer.EmployeeId, time = now - 1800 };
				Buffer.BlockCopy(Converter.StringToBytes("KST1"), 0, cost.account, 0, 4);
				Reply costReply = terminal.Request(msgApplication_e.MSG_TERMINAL_COSTREG, cost);
				Assert.True(costReply.IsAck, costReply + server.Output);
				Assert.Equal(1L, server.Scalar("SELECT COUNT(*) FROM TSCostCentreRegistration WHERE fk_empId = @p0", TerminalServer.EmployeeId));
			}
		}

		[Fact]
		public void Unit_stamps_of_many_employees_from_several_terminals_at_once_are_each_cached()
		{
			var cache = new ActivityProgressCache();
			DateTime start = DateTime.Now.Date.AddHours(DateTime.Now.Hour);
			var terminals = Enumerable.Range(0, 8).Select(t => System.Threading.Tasks.Task.Run(() => {
				for (int empId = t; empId < 20000; empId += 8)
					cache.AdjustToCache(empId, new LanvoTo.WebTime.Bocif.ActivityProgress { StartOrTime = start });
			})).ToArray();
			Assert.True(System.Threading.Tasks.Task.WaitAll(terminals, 60000));
			// Each employee's stamp was kept, so a second one in the same minute starts a minute later.
			for (int empId = 0; empId < 20000; empId++)
				Assert.Equal(start.AddMinutes(1), cache.AdjustToCache(empId, new LanvoTo.WebTime.Bocif.ActivityProgress { StartOrTime = start }).StartOrTime);
		}

		[Fact]
		public void Time_bank_and_account_balances_are_sent()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				var info = (AccountInfoAck)terminal.Request(msgApplication_e.MSG_TERMINAL_ACCOUNTINFO, new AccountInfoReq { empId = (uint)TerminalServer.EmployeeId }).Payload;
				// Six rows always: the seeded time bank of 2:30, then blank rows.
				string[] rows = info.rows.Select(r => Converter.BytesToString(r.accountInfoRow).TrimEnd('\0', ' ')).ToArray();
				Assert.Equal(new[] { "Tidbank                 2:30t", "", "", "", "", "" }, rows);
			}
		}

		[Fact]
		public void Parameters_texts_cultures_and_lunch_menu_are_sent()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				var parameters = (ParametersBaseAck_10)terminal.Request(msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_10, null).Payload;
				Assert.Equal(5, parameters.empNrLen);
				Assert.Equal(4, parameters.cardNrLen);

				var workSys = (ParameterWorkSys)terminal.Request(msgApplication_e.MSG_TERMINAL_WORKSYSPARAMETERS_1, null).Payload;
				Assert.Equal(0, workSys._workSysNrLevels);

				var texts = (TextListAck)terminal.TextList(1053, 16, 2, 3).Payload;
				Assert.Equal(1, texts.nrOfTexts);
				Assert.Equal("Registrering OK.", Converter.BytesToString(texts.list[0].varLengthText.text));

				var cultures = (CultureList)terminal.Request(msgApplication_e.MSG_TERMINAL_CULTURE_LIST, null).Payload;
				Assert.Equal(new ushort[] { 1053, 2057, 1030, 1044, 2068 }, cultures.list.ConvertAll(c => c.culture).ToArray());

				var menu = (MenuList)terminal.Request(msgApplication_e.MSG_TERMINAL_LUNCHMENUENTRYLIST, new LunchMenuReq()).Payload;
				Assert.Equal("Meny saknas", Converter.BytesToString(menu.list[0].text));
			}
		}
	
		[Fact]
		public void Software_in_the_terminal_folder_is_uploaded_to_the_terminals_FTP_server()
		{
			string software = Path.Combine(TerminalServer.Dir, "TimeR");
			Directory.CreateDirectory(software);
			File.WriteAllText(Path.Combine(software, "tr96030.bin"), "TimeR application 1.0.0.3");
			string ftpRoot = Path.Combine(Path.GetTempPath(), "cc3-ftp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(ftpRoot);
			using (TerminalClient terminal = LoggedIn())
			using (var ftp = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/python3",
				"-m pyftpdlib -i 127.0.0.1 -p " + TerminalServer.FtpPort + " -w -r 10434-10436 -d " + ftpRoot) { UseShellExecute = false, RedirectStandardError = true }))
			{
				try
				{
					Thread.Sleep(1000);
					var request = new DownloadReq();
					byte[] name = Converter.StringToBytes("tr96030.bin");
					Buffer.BlockCopy(name, 0, request.fileName, 0, name.Length);
					terminal.Send(MsgPort_e.MSG_PORT_SYSTEM, (byte)MsgSystem_e.MSG_SYSTEM_DOWNLOAD, request);
					Assert.True(terminal.ReceiveReply().IsAck);
					Reply ready = terminal.Receive();
					while (ready.MsgType != (byte)MsgSystem_e.MSG_SYSTEM_DOWNLOADREADY)
						ready = terminal.Receive();
					Assert.Equal(0, ready.Raw[0]);
					Assert.Equal("TimeR application 1.0.0.3", File.ReadAllText(Path.Combine(ftpRoot, "tr96030.bin")));
				}
				finally
				{
					if (!ftp.HasExited) ftp.Kill();
					Directory.Delete(ftpRoot, true);
				}
			}
		}
	
		[Fact]
		public void A_failed_upload_is_answered_with_the_failed_download_status()
		{
			string software = Path.Combine(TerminalServer.Dir, "TimeR");
			Directory.CreateDirectory(software);
			File.WriteAllText(Path.Combine(software, "tr96031.bin"), "TimeR application 1.0.0.4");
			// No FTP server listens on the terminal's FTP port, so the upload fails.
			using (TerminalClient terminal = LoggedIn())
			{
				var request = new DownloadReq();
				byte[] name = Converter.StringToBytes("tr96031.bin");
				Buffer.BlockCopy(name, 0, request.fileName, 0, name.Length);
				terminal.Send(MsgPort_e.MSG_PORT_SYSTEM, (byte)MsgSystem_e.MSG_SYSTEM_DOWNLOAD, request);
				Assert.True(terminal.ReceiveReply().IsAck);
				Reply ready = terminal.Receive();
				while (ready.MsgType != (byte)MsgSystem_e.MSG_SYSTEM_DOWNLOADREADY)
					ready = terminal.Receive();
				Assert.Equal(1, ready.Raw[0]);
			}
		}
	
		[Fact]
		public void Admin_view_lists_the_connected_terminal_and_restarts_it()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				var view = server.Get<PRITANEX.Shared.Items.IItem>("LanvoTo.zalnebex.se/RubberBand/TerminalStatus");
				PRITANEX.Shared.Items.Item item = view.GetItems().Single();
				Assert.Equal((int)TerminalServer.Serial, ((PRITANEX.Shared.Items.TSInt32)item.ValueList["SerialNumber"]).CurrentVal);

				var predicate = new PRITANEX.Shared.Items.PredicateItem();
				foreach (string key in new[] { "Id", "SerialNumber", "TerminalNumber", "Description" })
					predicate.Add(key, item.ValueList[key]);
				Assert.Equal("Omstarts kommando skickat till anslutna terminaler.", view.DoStuff("Starta om", predicate));
				Reply restart = terminal.Receive();
				Assert.Equal((byte)MsgSystem_e.MSG_SYSTEM_RESTART, restart.MsgType);
				Assert.Equal((byte)Flags_e.FLAG_EVENT, restart.Flags);
				Assert.Empty(view.GetItems());
			}
		}
	
		[Fact]
		public void Requests_that_cannot_be_served_get_their_NAK()
		{
			using (TerminalClient terminal = LoggedIn())
			{
				var download = new DownloadReq();
				Buffer.BlockCopy(Converter.StringToBytes("saknas.bin"), 0, download.fileName, 0, 10);
				terminal.Send(MsgPort_e.MSG_PORT_SYSTEM, (byte)MsgSystem_e.MSG_SYSTEM_DOWNLOAD, download);
				Reply missing = terminal.ReceiveReply();
				Assert.True(missing.IsNak);
				Assert.Equal((byte)ErrorCode.SOFTWARE_NOT_AVAILABLE, missing.Raw[0]);

				uint inAnHour = (uint)(DateTime.UtcNow.AddHours(1) - new DateTime(1970, 1, 1)).TotalSeconds;
				Reply future = terminal.Request(msgApplication_e.MSG_TERMINAL_EMPREG, new EmpRegReq { empId = 1, time = inAnHour });
				Assert.True(future.IsNak);
				Assert.Equal((byte)ErrorCode.REGISTRATION_FAILURE_IN_THE_FUTURE, future.Raw[0]);

				Reply function = terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCREG, new TermFuncReg { empId = 1, c7Grp = 9, c7Pos = 1 });
				Assert.True(function.IsNak);
				Assert.Equal((byte)ErrorCode.TERMFUNCREG_FAILURE, function.Raw[0]);

				// A schedule change for an employee the server does not know fails: the NAK is its only reply.
				Reply swap = terminal.Request(msgApplication_e.MSG_TERMINAL_TERMFUNCREG, new TermFuncReg { empId = 999, c7Grp = 2, c7Pos = 1 });
				Assert.True(swap.IsNak, swap.ToString());
				Assert.Equal((byte)ErrorCode.REGISTRATION_FAILURE, swap.Raw[0]);

				var texts = (TextListAck)terminal.TextList(1053, 16, 9, 1).Payload;
				Assert.Equal(0, texts.nrOfTexts);
			}
		}
	}
}
