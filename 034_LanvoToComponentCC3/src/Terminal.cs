/*
 * Runs the server side of one connected terminal's session. The constructor reads the terminal's
 * identity from the connect request. Init loads the shared base parameters and the terminal's
 * registry record, then starts a one-minute clock push and a heartbeat watchdog. Each Handle
 * method casts the message payload to its request type, builds a reply from settings, services or
 * the shared sender containers, and writes an ack or nack to responseStream. Paging state for the
 * employee and function lists is kept between calls, and Dispose stops the timers and the proxy
 * when heartbeats stop or on restart.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Sockets;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using PRITANEX.Logger;
using LanvoTo.Component.CC3.FrameTypes;
using LanvoTo.Bocif;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;
using System.Data.SqlClient;
using System.Timers;
using System.Data;

namespace LanvoTo.Component.CC3 {
	using WebTime = LanvoTo.WebTime.Bocif;
	/// <summary>
	/// One instance exists per connection. The handlers read TimeRTerminalView,
	/// terminalBaseParameters, baseParameters and contractContainer, which only Init fills, so Init
	/// must complete before any handler runs.
	/// </summary>
	public class Terminal : IDisposable {

		/// <summary>
		/// Static, so one copy is shared by every Terminal instance. The first call to
		/// GetCreateBaseParameters fills it, and later non-forced calls return it without asking
		/// the settings service again.
		/// </summary>
		static private WebTime.TimeRBaseParameters baseParametersCache = null;
		static public Log logger = LogHandler.CreateLogger("cc3");
		public uint ProdNo; 
		public ushort Serial;
		public String IpAddress = "";
		public BinaryWriter responseStream;
		public bool isInitialized;
		/// <summary>
		/// Page size for the function list. It is set only when a begin frame arrives in
		/// HandleTermFuncBegin and is reused for the continuation frames.
		/// </summary>
		private ushort entriesIn;
		private Proxy proxy;
		private System.Timers.Timer timeTimer;//Updates Terminal with current time
		private System.Timers.Timer heartBeatTimer;//Internal timer, if reach the terminal is probably unplugged.
		public WebTime.TimeRTerminal TimeRTerminalView;
		private WebTime.TimeRBaseParameters terminalBaseParameters;//base parameters for this specific terminal.
		private ContractContainer contractContainer;//contains predefined values poluted by sender.
		private WebTime.TimeRBaseParameters baseParameters;

		/// <summary>
		/// Only records identity and the reply stream here; no service is called, and isInitialized
		/// stays false until the terminal logs its idle message.
		/// </summary>
		public Terminal(Message message, BinaryWriter respStream, Proxy proxy) {
			this.proxy = proxy;
			responseStream = respStream;
			ConnectReq conReq = (ConnectReq)message.PayLoad;
			String correctIpAdress = proxy.socketTimeR.Client.RemoteEndPoint.ToString();// something like 10.0.0.100:5000
			// Everything from the first colon on is dropped, which removes the port; an endpoint
			// string without a colon is kept whole.
			int indexOfColon = correctIpAdress.IndexOf(":");

			if (indexOfColon > 0) {
				IpAddress = correctIpAdress.Substring(0, indexOfColon);
			} else {
				IpAddress = correctIpAdress;
			}
			
			ProdNo = conReq.prodNo;
			Serial = conReq.serialNo;
			isInitialized = false;
			
		}

		/// <summary>
		/// The order matters: CreateUpdateTerminalPersreg sets terminalBaseParameters, and the
		/// heartbeat interval below is read from it. The heartbeat timer uses twice HeartBeatTime
		/// as its millisecond interval, so one missed beat is tolerated before Dispose runs.
		/// </summary>
		public void Init(Message message) {
			try {
				baseParameters = GetCreateBaseParameters(false);
				this.CreateUpdateTerminalPersreg();				
				//one minute is enough
				timeTimer = new System.Timers.Timer(60000);
				timeTimer.Elapsed += new ElapsedEventHandler(timeTimer_Elapsed);
				timeTimer.Start();
				//restart after hearbeat is satisfied
				heartBeatTimer = new System.Timers.Timer(terminalBaseParameters.HeartBeatTime * 2);

				//if not returned; logg it and remove terminal
				heartBeatTimer.Elapsed += new ElapsedEventHandler(heartBeatTimer_Elapsed);

				heartBeatTimer.Start();

			} catch (TerminalNotFoundException notFoundE) {
				logger.Info(notFoundE.Message);
				Converter.SendNack(new NackReason { ReasonCode = (int)ErrorCode.NOT_VALID_TERMINAL }.Buffer(), message.Header, responseStream);
				throw;
			} catch (UnauthorizedAccessException unauthE) {
				logger.Fatal(unauthE.Message);
				Converter.SendNack(new NackReason { ReasonCode = (int)ErrorCode.NOT_VALID_TERMINAL }.Buffer(), message.Header, responseStream);
			} catch (Exception unknownE) {
				logger.Info(unknownE.Message);
				Converter.SendNack(new NackReason { ReasonCode = (int)ErrorCode.NOT_VALID_TERMINAL }.Buffer(), message.Header, responseStream);
			}
		}

		/// <summary>
		/// Keeps cached parameters if nessacary.
		/// </summary>
		/// <param name="forceUpdate">Update cached parameters</param>
		/// <returns></returns>
		public WebTime.TimeRBaseParameters GetCreateBaseParameters(bool forceUpdate) {
			Settings sett;
			if (forceUpdate) {
				sett = CC3Service.SettingService.GetSettings(OrganizationIdentifier.Default, ViewPeriod.Always);
				baseParameters = sett.TimeRTerminalSettings.TimeRBaseParameters;
				baseParametersCache = baseParameters;
			}
			
			if (baseParametersCache != null) {
				return baseParametersCache;
			} else {
				sett = CC3Service.SettingService.GetSettings(OrganizationIdentifier.Default, ViewPeriod.Always);

				// Missing settings at any of the three levels are replaced by the default
				// parameters, and these are written back so the next lookup finds stored values.
				if (sett == null ||
					sett.TimeRTerminalSettings == null ||
					sett.TimeRTerminalSettings.TimeRBaseParameters == null) {
					//Create default
					sett = new Settings();
					sett.TimeRTerminalSettings = new TimeRTerminalSettings();
					sett.TimeRTerminalSettings.TimeRBaseParameters = WebTime.TimeRBaseParameters.defaultBaseParameters;
					CC3Service.SettingService.UpdateSettings(OrganizationIdentifier.Default, sett, ViewPeriod.Always);
				}

				baseParametersCache = sett.TimeRTerminalSettings.TimeRBaseParameters;
				return baseParametersCache;
			}
		}

		/// <summary>
		/// Runs on a timer thread. HandleHeartBeat restarts this timer on every beat, so it fires
		/// only after a full interval passes without a heartbeat.
		/// </summary>
		private void heartBeatTimer_Elapsed(object sender, ElapsedEventArgs e) {

			logger.Info("Heartbeat elapsed, terminal is disconnected! Dispose terminal and remove from list");
			isInitialized = false;
			Dispose();
		}

		/// <summary>
		/// Finilize all timers.
		/// </summary>
		public void Dispose() {
			logger.Info("Dispose!");
			if (timeTimer != null) {
				// The handler is detached before disposing so that a tick already queued cannot
				// run against a disposed timer through this subscription.
				timeTimer.Elapsed -= timeTimer_Elapsed;
				timeTimer.Dispose();
				timeTimer = null;
			}
			if (heartBeatTimer != null) {
				heartBeatTimer.Elapsed -= heartBeatTimer_Elapsed;
				heartBeatTimer.Dispose();
				heartBeatTimer = null;
			}
			if (proxy != null) {
				// Stopping the proxy ends the connection that responseStream writes to, so no
				// handler should send after Dispose.
				proxy.Stop();
				proxy = null;
			}
		}
		/// <summary>
		/// Pushes the server clock as whole seconds since the Unix epoch in UTC. Ticks are
		/// 100-nanosecond units, so the tick difference becomes a TimeSpan whose TotalSeconds is
		/// truncated by the uint cast.
		/// </summary>
		private void timeTimer_Elapsed(object sender, ElapsedEventArgs e) {
			TimeZone localZone = TimeZone.CurrentTimeZone;
			DateTime localTime = localZone.ToUniversalTime(DateTime.Now);
			long epoch = localTime.Ticks - new DateTime(1970, 1, 1).Ticks;
			TimeSpan span = new TimeSpan(epoch);
			uint seconds = (uint)span.TotalSeconds;
			TimeEvent te = new TimeEvent();
			te.currentTime = seconds;
			// A failed send is only logged, so the timer keeps firing each minute until Dispose
			// stops it.
			try {
				Converter.SendEvent(te.Buffer(), (int)MsgType.Event, (int)EventType.Time, responseStream);
			} catch (Exception ex) {
				logger.Info("Error sending time update to terminal. {0}", ex.Message);
			}
		}

		public bool Exists { get { return true; } }
		/// <summary>
		/// The restart command is sent while the stream is still open. The terminal is then removed
		/// from the listener and disposed, and disposing also stops the proxy.
		/// </summary>
		public void Restart() {
			RestartEvent re = new RestartEvent();
			Converter.SendEvent(re.Buffer(), (int)MsgType.Command, (int)CommandTypes.RESTART, responseStream);
			Listener.TryRemoveTerminal(this.Serial);//remove from listener			
			Dispose();
		}

		#region General Terminal handling
		/// <summary>
		/// The requested file name is resolved under the software subdirectory of the current
		/// working directory.
		/// </summary>
		public void HandleDownloadMess(Message mess, String terminalIP) {
			DownloadReq down = (DownloadReq)mess.PayLoad;
			String fileName = Converter.BytesToString(down.fileName);
			String applDir = Environment.CurrentDirectory + "\\" + CC3Service.SubDir_Software + "\\";
			String fullName = applDir + fileName;
			
			// The full-path prefix test rejects names containing parts like "..\" that resolve
			// outside the software directory. The ack goes out before the upload starts, so the
			// terminal learns the file exists before transfer begins.
			if (File.Exists(fullName) && Path.GetFullPath(fullName).StartsWith(Path.GetFullPath(applDir), StringComparison.Ordinal)) {
				Converter.SendEmptyAck(mess.Header, responseStream);
				FTPUpload upload = new FTPUpload(terminalIP, Serial.ToString(), fullName, fileName, responseStream);
				upload.Start();
			} else {
				Converter.SendNack(new NackReason { ReasonCode = (int)ErrorCode.SOFTWARE_NOT_AVAILABLE }.Buffer(), mess.Header, responseStream);
			}
		}

		/// <summary>
		/// The message text is searched for the idle phrase anywhere in it. Once found,
		/// isInitialized stays true until the heartbeat watchdog clears it.
		/// </summary>
		public void HandleLoggMess(Message mess) {
			string terminalMessage = Converter.BytesToString(((LoggEvent)mess.PayLoad).text.text);
			//Start reuieirng data from terminal after a time sync. ("Loader in state Idle" message)
			var loaderIdle = "Loader in state Idle";
			if (terminalMessage.IndexOf(loaderIdle) > -1) {
				isInitialized = true;
			}
			logger.Info(terminalMessage);
		}

		/// <summary>
		/// All three reply versions are filled from the same lookups, and only the one matching the
		/// request's message type is sent. Each requested id is looked up in the shared employee
		/// container.
		/// </summary>
		public void HandleEmpListEntry(Message mess) {
			EmpEntryListAck empEntryListAckV2 = new EmpEntryListAck();
			EmpEntry2ListAck empEntryListAckV3 = new EmpEntry2ListAck();
			EmpEntry3ListAck empEntryListAckV4 = new EmpEntry3ListAck();
			empEntryListAckV2.nrOf = ((EmpEntryListReq)mess.PayLoad).nrOfEmpIds;
			empEntryListAckV3.nrOf = empEntryListAckV2.nrOf;
			empEntryListAckV4.nrOf = empEntryListAckV2.nrOf;
			for (int i = 0; i < empEntryListAckV2.nrOf; i++) {
				uint id = ((EmpEntryListReq)mess.PayLoad).list[i].empId;
				EmployeeEntry empEntryToSend =  Sender.Get().employeeContainer.GetEmp(id);
				empEntryListAckV2.list.Add(empEntryToSend.EmpEntry);
				empEntryListAckV3.list.Add(empEntryToSend.EmpEntry2);
				empEntryListAckV4.list.Add(empEntryToSend.EmpEntry3);
			}
			// A message type that matches none of the three branches gets no reply at all.
			if (mess.Header.msgType == (int)StatusType.REQ_EMP_ENTRY_LIST) {
				Converter.SendAck(empEntryListAckV2.Buffer(), mess.Header, responseStream);
			} else if (mess.Header.msgType == (int)StatusType.REQ_EMP_ENTRY_LIST2) {
				Converter.SendAck(empEntryListAckV3.Buffer(), mess.Header, responseStream);
			} else if (mess.Header.msgType == (int)StatusType.REQ_EMP_ENTRY_LIST3) {
				Converter.SendAck(empEntryListAckV4.Buffer(), mess.Header, responseStream);
			}
		}

	
		/// <summary>
		/// The terminal's three time fields are moved by the terminal's time-zone offset before
		/// anything else, so every branch below stores shifted times.
		/// </summary>
		public void HandleTermFuncReg(Message mess) {
			#region update sender container

			TermFuncReg sendReg = (TermFuncReg) mess.PayLoad;
			TimeSpan offset = GetTimeZoneOffset();//windows function, this is what tr needs
			sendReg.time += (uint) offset.TotalSeconds;
			sendReg.c7From += (uint)offset.TotalSeconds;
			sendReg.c7To += (uint)offset.TotalSeconds;
			
			// Without an initialized reason dictionary no group or position can be resolved, so
			// the request is nacked at once.
			if (contractContainer == null || !contractContainer.IsRegistrationDictionaryInitialized) {
				Converter.SendNack(new NackReason { ReasonCode = (int)ErrorCode.TERMFUNCREG_FAILURE }.Buffer(), mess.Header, responseStream);
				return;
			}
			
			// Reasons are keyed as group and position joined by a pipe, for example group 3 and
			// position 7 give "3|7"; the same key is used for the reason lookups in the branches
			// below.
			Identifier[] regReasonID = contractContainer.GetReasonId(sendReg.c7Grp + "|" + sendReg.c7Pos);
			if (regReasonID == null) {
				Converter.SendNack(new NackReason { ReasonCode = (int)ErrorCode.TERMFUNCREG_FAILURE }.Buffer(), mess.Header, responseStream);
				return;
			}
			try {
				// Exactly one branch runs, chosen by the function of the reason group: a plain
				// registration, an employment date update, or a schedule substitution on a
				// resource membership.
				if (contractContainer.GetFunction(sendReg.c7Grp) == RegistrationReasonGroupFunction.RegularRegistration) {
					//Normal registration should be handled by tr. 
					//If no manual reason at request there would be no ability to 
					//save manual reason.
					CC3Service.RegistrationService.CreateRegistration(
						OrganizationIdentifier.Default, 
						null, 
						ResourceHelper.CreateRegistration(sendReg, regReasonID, this.TimeRTerminalView.Description), 
						ViewPeriod.Now);
					
				} else if (RegistrationReasonGroupFunction.EmploymentUpdate == contractContainer.GetFunction(sendReg.c7Grp)) {
					//update startdate or enddate for current employment
					CC3Service.EmploymentService.UpdateEmployment(OrganizationIdentifier.Default,
						ResourceHelper.CreateEmploymentUpdate(contractContainer.GetRegistrationReason(sendReg.c7Grp + "|" + sendReg.c7Pos), sendReg),
						ViewPeriod.Now);
				} else if (RegistrationReasonGroupFunction.ScheduleSubstitution == contractContainer.GetFunction(sendReg.c7Grp)) {
					var resource = ResourceHelper.CreateResourceMembershipUpdateScheduleSubstitue(contractContainer.GetRegistrationReason(sendReg.c7Grp + "|" + sendReg.c7Pos), sendReg);
					CC3Service.ResourceMembershipService.Update(OrganizationIdentifier.Default,
						resource,
						IdentifierTransformations.ToInternalIdentifier(resource.Id).Value,
						ViewPeriod.Now);
					logger.Info("RegistrationReasonGroupFunction ScheduleSubstitution received.");

				} else {
					// An unknown function is only logged; control still reaches the empty ack
					// below, so the terminal is not told of it.
					logger.Error("Unknown RegistrationReasonGroupFunction received!");
				}
				
			} catch (Exception e) {
				logger.Error("Error in HandleTermFuncReg (sending Nack)", e);
					Converter.SendNack(new NackReason { ReasonCode = (int)ErrorCode.REGISTRATION_FAILURE }.Buffer(), mess.Header, responseStream);
					return;
			}
			// Reached only when no branch threw, so an ack always means the chosen service call
			// finished.
			Converter.SendEmptyAck(mess.Header, responseStream);
			#endregion
		}
		/// <summary>
		/// Serves the shared function list in pages. The cursor funcIndex advances by the number of
		/// entries sent and is reset only by a begin frame.
		/// </summary>
		public void HandleTermFuncBegin(Message mess) {
			// A frame length of 11 marks the begin request, which carries the page size; shorter
			// continuation frames reuse the stored size and cursor.
			if (mess.Header.frameLen == 11) {
				entriesIn = ((TermFuncListReq)mess.PayLoad).nrOfEntries;
				funcIndex = 0;
			}
			int sendEntries;
			// The page is the smaller of the page size and what remains. With 25 entries and a
			// page size of 10, the pages hold 10, 10 and 5, and any further call sends 0.
			if (contractContainer.TermFuncList.list.Count - funcIndex >= entriesIn) {
				sendEntries = entriesIn;
			} else {
				sendEntries = contractContainer.TermFuncList.list.Count - funcIndex;
			}

			TermFuncListAck lastAck = new TermFuncListAck();
			lastAck.list.AddRange(contractContainer.TermFuncList.list.GetRange(funcIndex, sendEntries));
			lastAck.nrOfEntries = (ushort)sendEntries;
			Converter.SendAck(lastAck.Buffer(), mess.Header, responseStream);
			funcIndex += sendEntries;
		}

		/// <summary>
		/// Serves the employee list in pages from one enumerator that lives across calls. A frame
		/// longer than 9 bytes starts a new pass and stores the requested page size.
		/// </summary>
		public void HandleEmpListBeginNext(Message mess) {
			EmplistXyAck empListAck = new EmplistXyAck();
			if (mess.Header.frameLen > 9) {
				MaxEmpListAck = ((EmpListReq)mess.PayLoad).entries;
				enumerator = Sender.Get().employeeContainer.GetEnumerator();
			}
			int i = 0;
			// The loop stops at the page size or at the end of the container. A reply with fewer
			// entries than requested, including 0, therefore marks the end of the list.
			for (; i < MaxEmpListAck && enumerator.MoveNext(); i++) {
				EmployeeEntry current = enumerator.Current;
				empListAck.list.Add(current.EmpListEntry);
			}
			empListAck.entries = (ushort)i;
			Converter.SendAck(empListAck.Buffer(), mess.Header, responseStream);
		}
		/// <summary>
		/// Always answers with one fixed entry that carries the requested menu id, a constant price
		/// and a constant text.
		/// </summary>
		public void HandleLunchMenuEntryList(Message mess) {
			MenuList menyList = new MenuList();
			menyList.nrOf = 1;
			MenuEntry menuEntry = new MenuEntry();
			menuEntry.menuId = ((LunchMenuReq)mess.PayLoad).menuId;
			menuEntry.price = 4660;
			Byte[] text = Converter.StringToBytes("Meny saknas");
			Buffer.BlockCopy(text, 0, menuEntry.text, 0, text.Length);
			menyList.list.Add(menuEntry);
			Converter.SendAck(menyList.Buffer(), mess.Header, responseStream);
		}
		/// <summary>
		/// Det här är en raw metod som skickar alla culturer (neutral culturer) som har stöd av M3ActivityModule.
		/// Kollar man i databasen finns neutral: 1053 (Svenska), 2057 (Engelska, default), 1030 (Danska), 1044 (Norsk), 2068 (Norsk)
		/// Specifika: 2057,3081,4105,5129,13321 (engelska), 1053,2077 (svenska), 6155,7179,5131,9227 (norska), 1030,2067 (Danska)  
		/// </summary>
		/// <param name="mess"></param>
		public void HandleCultureList(Message mess) {
			// nrCultures is written by hand and must match the number of entries in the list.
			Converter.SendAck(new CultureList {
				prog = 16,
				nrCultures = 5,
				list = {
					new CultureEntry{ culture = 1053 },
					new CultureEntry{ culture = 2057 },
					new CultureEntry{ culture = 1030 },
					new CultureEntry{ culture = 1044 },
					new CultureEntry{ culture = 2068 }
				}
			}.Buffer(), mess.Header, responseStream);
		}

		/// <summary>
		/// All counts and lengths are zero, which is the reply used whenever the work system
		/// settings are inactive or out of range.
		/// </summary>
		private ParameterWorkSys CreateInactiveWorkSysParameters() {
			return new ParameterWorkSys {
				_workSysNrLevels = 0,
				_nProjStatus = 0,
				_nProjAntal = 0,
				workSys1Len = 0,
				workSys2Len = 0,
				workSys3Len = 0,
				workSys4Len = 0,
				workSys5Len = 0,
				_nProjStatusLen = 0,
				_nProjAntal1Len = 0,
				_nProjAntal2Len = 0,
			};
		}

		/// <summary>
		/// Builds the work system reply from the cached base parameters and the server settings.
		/// Inactive or out-of-range settings give the all-zero reply instead.
		/// </summary>
		private ParameterWorkSys CreateWorkSysParameters() {

			var serverSet = CC3Service.ServerSettingsService.Get(OrganizationIdentifier.Default,null, ViewPeriod.Always, "serversetting");

			// The first level must be 1 to 15 characters long and levels two to five 0 to 8. Any
			// value outside these ranges, or WorkSysActive other than 1, selects the inactive
			// reply.
			if (baseParameters.WorkSysActive == 1
					&& baseParameters.WorkSysParameters.WorkSys1Len > 0 && baseParameters.WorkSysParameters.WorkSys1Len <= 15
					&& baseParameters.WorkSysParameters.WorkSys2Len >= 0 && baseParameters.WorkSysParameters.WorkSys2Len <= 8
					&& baseParameters.WorkSysParameters.WorkSys3Len >= 0 && baseParameters.WorkSysParameters.WorkSys3Len <= 8
					&& baseParameters.WorkSysParameters.WorkSys4Len >= 0 && baseParameters.WorkSysParameters.WorkSys4Len <= 8
					&& baseParameters.WorkSysParameters.WorkSys5Len >= 0 && baseParameters.WorkSysParameters.WorkSys5Len <= 8) {

				var wsp = new ParameterWorkSys();
				// Levels are counted from the lengths by NrOfLevels, so a zero length ends the
				// count even if later lengths are set.
				wsp._workSysNrLevels = (byte)NrOfLevels();
				wsp._nProjStatus = 0;
				wsp._nProjAntal = (byte)(serverSet.UseProjectUnitRegistration ? 1 : 0);
				wsp.workSys1Len = (byte)baseParameters.WorkSysParameters.WorkSys1Len;
				wsp.workSys2Len = (byte)baseParameters.WorkSysParameters.WorkSys2Len;
				wsp.workSys3Len = (byte)baseParameters.WorkSysParameters.WorkSys3Len;
				wsp.workSys4Len = (byte)baseParameters.WorkSysParameters.WorkSys4Len;
				wsp.workSys5Len = (byte)baseParameters.WorkSysParameters.WorkSys5Len;
				wsp._nProjStatusLen = 0;
				// Unit lengths are sent only when the matching server setting enables unit
				// registration. The unit label is sent only when its length ends up above zero.
				wsp._nProjAntal1Len = (byte)(serverSet.UseProjectUnitRegistration ? baseParameters.UnitLenght : 0); //gets all zeroes if unit reg != 1
				wsp._nProjAntal2Len = (byte)(serverSet.UseProjectSecondUnitRegistration ? baseParameters.SecondUnitLenght : 0);
				wsp.SetNameNumber1Reg(wsp._nProjAntal1Len > 0 ? baseParameters.UnitLenghtText : "");		//gets all zeroes if unit reg != 1
				wsp.SetNameNumber2Reg(wsp._nProjAntal2Len > 0 ? baseParameters.SecondUnitLenghtText : "");
				wsp.SetNameStatusReg("");
				wsp.SetName(baseParameters.WorkSysParameters.SelectionName);
				wsp.SetNameRegistrateProject(baseParameters.WorkSysParameters.RegistrationName);
				// Names are sent only for levels within the counted number. With 2 levels, for
				// example, names three to five are sent empty.
				wsp.SetNameWorkSys1(wsp._workSysNrLevels > 0 ? baseParameters.WorkSysParameters.WorkSys1Name : "");
				wsp.SetNameWorkSys2(wsp._workSysNrLevels > 1 ? baseParameters.WorkSysParameters.WorkSys2Name : "");
				wsp.SetNameWorkSys3(wsp._workSysNrLevels > 2 ? baseParameters.WorkSysParameters.WorkSys3Name : "");
				wsp.SetNameWorkSys4(wsp._workSysNrLevels > 3 ? baseParameters.WorkSysParameters.WorkSys4Name : "");
				wsp.SetNameWorkSys5(wsp._workSysNrLevels > 4 ? baseParameters.WorkSysParameters.WorkSys5Name : "");

				return wsp;
			}
			return CreateInactiveWorkSysParameters();
		}

		/// <summary>
		/// Counts consecutive valid levels, stopping at the first invalid one. Lengths 10, 4, 0, 6,
		/// 3 give 2, because level three is 0 and the nesting stops there.
		/// </summary>
		private int NrOfLevels() {
			var nrOfLevels = 0;
			var wsParameters = baseParameters.WorkSysParameters;
			if (wsParameters == null) {
				return 0;
			}
			if (wsParameters.WorkSys1Len > 0 && wsParameters.WorkSys1Len <= 15) {
				nrOfLevels++;
				if (wsParameters.WorkSys2Len > 0 && wsParameters.WorkSys2Len <= 8) {
					nrOfLevels++;
					if (wsParameters.WorkSys3Len > 0 && wsParameters.WorkSys3Len <= 8) {
						nrOfLevels++;
						if (wsParameters.WorkSys4Len > 0 && wsParameters.WorkSys4Len <= 8) {
							nrOfLevels++;
							if (wsParameters.WorkSys5Len > 0 && wsParameters.WorkSys5Len <= 8) {
								nrOfLevels++;
							}
						}
					}
				}
			}
			return nrOfLevels;
		}
		/// <summary>
		/// The reply is built fresh on each request from the cached base parameters and the current
		/// server settings.
		/// </summary>
		public void HandleWorksys(Message mess) {
			var responseWorkreg = CreateWorkSysParameters();
			Converter.SendAck(responseWorkreg.Buffer(), mess.Header, responseStream);			
		}

		/// <summary>
		/// Returns the amount to add to a time read from the terminal. It is the negated hour
		/// offset of the terminal's stored time zone, plus one hour when the server's local zone is
		/// in daylight saving time.
		/// </summary>
		private TimeSpan GetTimeZoneOffset() {
			TimeSpan offset;
			//Set back in time to be able to record in the past
			var trTimeZone = TimeRTerminalView.TimeZone;
			try {
				//The postfix Z represents GMT (London) http://www.w3schools.com/XMl/schema_dtypes_date.asp

				String offsetString = "";
				int x;
				// Collects every sign character and every digit until a digit that is followed by
				// a letter. For "+2Z" this gives "+2", which becomes 2 hours and is negated to
				// minus 2 hours.
				for (x = 0; x < trTimeZone.TimeZone.Length; ++x) {
					if (trTimeZone.TimeZone[x] == '-' || trTimeZone.TimeZone[x] == '+') {
						offsetString += trTimeZone.TimeZone[x];
					}
					if (Char.IsDigit(trTimeZone.TimeZone[x])) {
						offsetString += trTimeZone.TimeZone[x];

						// The lookahead reads one character past the digit. A string that ends in
						// a digit therefore throws here and takes the fallback below, as does a
						// missing zone or text that does not parse as a number.
						if (Char.IsLetter(trTimeZone.TimeZone[x + 1])) {//consider: 1 digit, eg +2
							break;
						}
					}
				}
				TimeSpan hours = TimeSpan.FromHours(Convert.ToInt32(offsetString));
				offset = hours.Negate();
				
			} catch {
				//G:et local zone in case there is no zone in the database
				offset = TimeZoneInfo.Local.BaseUtcOffset.Negate();
			}
			
			// Daylight saving is tested for the server's local zone at the current time moved by
			// the offset, not for the terminal's zone.
			offset = TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now.Add(offset))
						? offset.Add(TimeSpan.FromHours(1))
						: offset;
		  return offset;
		}


		/// <summary>
		/// Stores a plain time registration for an employee. The reply is a nack if the time lies
		/// too far ahead or the service call fails.
		/// </summary>
		public void HandleEmpReg(Message mess) {
			EmpRegReq empReg = (EmpRegReq)mess.PayLoad;
			//Round down to whole minutes - the terminal should send whole minutes anyway
			uint wholeMinutes = (empReg.time / 60) * 60; //float division intended

			var time = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)
				.AddSeconds(wholeMinutes);

			var offset = GetTimeZoneOffset();

			var utcTime = DateTime.UtcNow;

			// The check compares the unshifted terminal time with the UTC clock and allows 2
			// minutes of drift. For example, a time 3 minutes ahead of the UTC clock is nacked.
			if (utcTime.AddMinutes(2) < time) {
				Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.REGISTRATION_FAILURE_IN_THE_FUTURE }.Buffer(), mess.Header, responseStream);
				return;
			}

			// The stored time is the terminal time moved by the zone offset, and the source name
			// is the terminal description.
			var registration = new Registration {
				TimeSpecified = true,
				Time = time.Add(offset),
				Employee = new Employee {
					Id = new[] { new Identifier { Value = empReg.empId.ToString() } }
				},
				Source = new RegistrationSource {
					Type = RegistrationSourceType.TimeTerminal,
					Name = this.TimeRTerminalView.Description
				}
			};


			try {
				CC3Service.RegistrationService.CreateRegistration(OrganizationIdentifier.Default, null,
										   registration, ViewPeriod.Now);
				// The ack is sent before the local log line, so a logging failure would still
				// reach the generic catch after the terminal got its ack.
				Converter.SendEmptyAck(mess.Header, responseStream);
				LoggRegistration(empReg.empId, wholeMinutes);
			} catch (SqlException sqlE) {
				logger.Warn("Error in HandleEmpReg (sending Nack). {0}", sqlE.Message);
				Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.DATABASE_ERROR }.Buffer(), mess.Header, responseStream);
			} catch (Exception e) {
				logger.Error("Error in HandleEmpReg (sending Nack)", e);
				Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.REGISTRATION_FAILURE }.Buffer(), mess.Header, responseStream);
			}
		}

		/// <summary>
		/// Like HandleEmpReg, but the time is not checked against the clock and the cost centre
		/// name is taken from the account bytes.
		/// </summary>
		public void HandleCostCentreRegistrationReq(Message mess) {
			CostCentreRegistrationReq costCentreRegistrationReq = (CostCentreRegistrationReq)mess.PayLoad;
		  //Round down to whole minutes - the terminal should send whole minutes anyway
			uint wholeMinutes = (costCentreRegistrationReq.time / 60) * 60; //float division intended

			logger.Info("Cost Centre registration empId {0}", costCentreRegistrationReq.empId);

			var time = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)
				.AddSeconds(wholeMinutes);

			var offset = GetTimeZoneOffset();

		  try {
			// The employee identifier is built from the terminal's numeric employee id.
			var registration = new CostCentreRegistration {
				Time = time.Add(offset),
				TimeSpecified = true,
				CostCentre = new CostCentre {
					Name = Converter.BytesToString(costCentreRegistrationReq.account),
				},
				Employee = new Employee {
					Id = IdentifierTransformations.ToIdentifierArray((int)costCentreRegistrationReq.empId)
				}
			};

		    CC3Service.CostCentreRegistrationService.Create(OrganizationIdentifier.Default, registration, ViewPeriod.Always);
			
				Converter.SendEmptyAck(mess.Header, responseStream);
			} catch (SqlException sqlE) {
				logger.Warn("Error in HandleCostCentreRegistrationReq (sending Nack). {0}", sqlE.Message);
				Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.DATABASE_ERROR }.Buffer(), mess.Header, responseStream);
		  } catch (Exception e) {
				logger.Error("Error in HandleCostCentreRegistrationReq (sending Nack)", e);
				Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.REGISTRATION_FAILURE }.Buffer(), mess.Header, responseStream);
		  }
		}

		/// <summary>
		/// Each concept part of the request becomes one terminal code string, in the order Concept
		/// returns them.
		/// </summary>
		private object CreateActivityIdentification(WorkRegReq workSysReg) {
			var terminalCodes = new List<string>();
			foreach (var item in workSysReg.Concept()) {
				terminalCodes.Add(Converter.BytesToString(item));
			}
			return new TerminalCodePath { TerminalCodes = terminalCodes.ToArray() };
		}

		/// <summary>
		/// The resource membership is looked up in the shared employee container by employee id. If
		/// none is found, the log shows -1.
		/// </summary>
		private ActivityProgress CreateActivityProgress(WorkRegReq workSysReg) {
			//Round down to whole minutes - the terminal should send whole minutes anyway
			uint wholeMinutes = (workSysReg.time / 60) * 60; //float division intended
			var resourceMembershipId = Sender.Get().employeeContainer.GetResourceMembershipId((uint)workSysReg.empId);

			var time = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)
				.AddSeconds(wholeMinutes);

			var offset = GetTimeZoneOffset();

			logger.Info("Projekt reg empId {0} rmId {1} name: {2} <ws1:{3} - ws2:{4} - ws3:{5} - ws4:{6} - ws5:{7}>",
				workSysReg.empId, resourceMembershipId == null ? -1 : resourceMembershipId.Value,
				Converter.BytesToString(Sender.Get().employeeContainer.GetEmp(workSysReg.empId).EmpEntry3.name),
				Converter.BytesToString(workSysReg.workSys1),
				Converter.BytesToString(workSysReg.workSys2),
				Converter.BytesToString(workSysReg.workSys3),
				Converter.BytesToString(workSysReg.workSys4),
				Converter.BytesToString(workSysReg.workSys5));

			// End is left at the default value and marked unspecified, so only the start time is
			// meaningful.
			var activityProgress = new ActivityProgress {
				StartOrTime = time.Add(offset),
				EndSpecified = false,
				Item = CreateActivityIdentification(workSysReg),
				ResourceMembership = new ResourceMembership {
					Id = IdentifierTransformations.ToIdentifierArray(resourceMembershipId)
				},
				End = new DateTime(),
			};

			return activityProgress;
		}
		
		/// <summary>
		/// Unit amounts are parsed before the try block. A work number that is not an integer
		/// therefore throws out of this method instead of producing a nack.
		/// </summary>
		public void HandleWorksysRegReq(Message mess, WorkSysRegType type) {
			WorkRegReq workSysReg = (WorkRegReq)mess.PayLoad;
			ActivityProgress activityProgress = CreateActivityProgress(workSysReg);
			//CC3 protocol can handle many units. 
			if (type == WorkSysRegType.Unit1) {
				activityProgress.UnitAmount = Convert.ToInt32(Converter.BytesToString(workSysReg.workNumber));
				activityProgress.UnitAmountSpecified = true;
			}else if (type == WorkSysRegType.Unit2) {
				activityProgress.SecondUnitAmount = Convert.ToInt32(Converter.BytesToString(workSysReg.workNumber));
				activityProgress.SecondUnitAmountSpecified = true;
			}

			// Only registrations that carry a positive unit amount go through the progress cache,
			// which may return an adjusted object.
			if (activityProgress.UnitAmount > 0 || activityProgress.SecondUnitAmount > 0) {
				//At the moment special cache for unit usage only
				activityProgress = CC3Service.ActivityProgressCache.AdjustToCache(Convert.ToInt32(workSysReg.empId), activityProgress);
			}

			try {
				CC3Service.ActivityProgressService.CreateactivityProgress(OrganizationIdentifier.Default, activityProgress, ViewPeriod.Now);
				Converter.SendEmptyAck(mess.Header, responseStream);
			} catch (SqlException sqlE) {
				//ignore errors if the record exist
				if (sqlE.Number == 2601) {
					Converter.SendEmptyAck(mess.Header, responseStream);
				} else {
					logger.Warn("Error in HandleWorksysRegReq  (sending Nack). {0}", sqlE.Message);
					Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.DATABASE_ERROR }.Buffer(), mess.Header, responseStream);
				}
			} catch (Exception e) {
				// NotSupportedException is logged at warning level; every other error is logged as
				// an error, and both send the same nack.
				if (e is System.NotSupportedException) {
					logger.Warn("Error in HandleWorksysRegReq (sending Nack)", e);
				} else {
					logger.Error("Error in HandleWorksysRegReq (sending Nack)", e);
				}
				Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.REGISTRATION_FAILURE }.Buffer(), mess.Header, responseStream);
			}
		}
		/// <summary>
		/// Decides whether a registration may be made without a reason code. It nacks with
		/// LUNCH_PRESENCE when the time falls inside a present interval of today's schedule, after
		/// that interval has been trimmed by lunch.
		/// </summary>
		public void HandleAllowEmpRegReq(Message mess) {
			AllowEmpRegReq empReg = (AllowEmpRegReq)mess.PayLoad;
			//Round down to whole minutes - the terminal should send whole minutes anyway
			uint wholeMinutes = (empReg.time / 60) * 60; //float division intended

			var time = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)
				.AddSeconds(wholeMinutes);

			var offset = GetTimeZoneOffset();


			try {
				// Only today's data is loaded, covering the employee's employment, resource
				// memberships, workdays with schedule intervals and the planned schedule.
				Employee employee = CC3Service.EmployeeService.GetEmployeesWithInclude(OrganizationIdentifier.Default,
										   new EmployeeIdentifier[] {
						new EmployeeIdentifier(
							IdentifierTransformations
								.ToIdentifier(Convert.ToInt32(empReg.empId)),
							EmployeeIdentifierType.InternalIdentifier)
														},
										   new ViewPeriod(DateTime.Today.Date, DateTime.Today.Date.AddDays(1)),
										   "employment/resourcemembership/workday/scheduleinterval|employment/resourcemembership/plannedschedule")
										.FirstOrDefault();

				if (employee == null) {
					logger.Error("Exception: Error in HandleAllowEmpRegReq (sending Nack): could not find emp with id " + empReg.empId);
					Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.REGISTRATION_FAILURE }.Buffer(), mess.Header, responseStream);
					return;
				}

				// An hourly planned schedule is always allowed. A missing employment or primary
				// membership makes First throw, which the catch turns into REGISTRATION_FAILURE.
				if (employee.Employments.First().ResourceMemberships.First(o => o.IsPrimary).PlannedSchedule.Attendance.Item is HourlySchedule) {
					Converter.SendEmptyAck(mess.Header, responseStream);
					return;
				}

				var schedules = employee.Employments.First().ResourceMemberships.First(o => o.IsPrimary).Workdays.Where(o => o.Date == DateTime.Today.Date).SelectMany(o => o.Schedule);

				if (schedules == null || !schedules.Any()) {
					logger.Error("Exception: Error in HandleAllowEmpRegReq (sending Nack): no schedule found on empId " + empReg.empId);
					Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.REGISTRATION_FAILURE }.Buffer(), mess.Header, responseStream);
					return;
				}

				var lunchIntervals = schedules.Where(o => o.StandardType == ScheduleStandardIntervalType.Lunch).ToList();
				var normalIntervals = schedules.Where(o => o.StandardType == ScheduleStandardIntervalType.Present).ToList();

				// Lunch trims a present interval only where it covers one of its edges. With
				// present 12:00 to 17:00 and lunch 12:00 to 13:00, the start moves to 13:00. A
				// lunch inside 08:00 to 17:00 changes nothing. The intervals are changed in place
				// on the fetched objects.
				if (lunchIntervals.Any()) {
					foreach (var normal in normalIntervals) {
						foreach (var lunch in lunchIntervals) {
							if (lunch.Start <= normal.Start && lunch.End > normal.Start) {
								normal.Start = lunch.End;
							}

							if (lunch.Start < normal.End && lunch.End >= normal.End) {
								normal.End = lunch.Start;
							}

						}
					}
				}

				var regTime = time.Add(offset);

				// Both bounds are strict, so a time exactly at an interval's start or end is
				// acked.
				if (normalIntervals.Any(o => o.Start < regTime && o.End > regTime)) {
					var nackReason = new NackReason();
					nackReason.ReasonCode = (int)ErrorCode.LUNCH_PRESENCE;
					// The nack payload is written as two raw bytes, the reason code followed by
					// zero.
					Converter.SendNack(new byte[] { (byte)ErrorCode.LUNCH_PRESENCE, 0 }, mess.Header, responseStream);
					LoggAllowEmpRegReq(empReg.empId, wholeMinutes);
				} else {
					Converter.SendEmptyAck(mess.Header, responseStream);
				}
			} catch (Exception e) {
				logger.Error("Exception: Error in HandleAllowEmpRegReq (sending Nack)", e);
				Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.REGISTRATION_FAILURE }.Buffer(), mess.Header, responseStream);
			}
		}

		/// <summary>
		/// Logs the time with the server's current UTC offset, not the terminal's zone offset used
		/// for storage.
		/// </summary>
		public void LoggAllowEmpRegReq(uint empId, uint wholeMinutes) {

			var time = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)
				.AddSeconds(wholeMinutes);

			var timeZone = TimeZone.CurrentTimeZone;
			var baseOffset = timeZone.GetUtcOffset(DateTime.Now);

			logger.Info("Tvingande orsakskod empId:{0}@{1}", empId.ToString(), time.Add(baseOffset));
		}
	  
		/// <summary>
		/// Uses the same server-local offset as LoggAllowEmpRegReq, for the log line only.
		/// </summary>
		public void LoggRegistration(uint empId, uint wholeMinutes) {

			var time = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)
				.AddSeconds(wholeMinutes);

			var timeZone = TimeZone.CurrentTimeZone;
			var baseOffset = timeZone.GetUtcOffset(DateTime.Now);

			logger.Info("Time reg empId:{0}@{1}", empId.ToString(), time.Add(baseOffset));
		}
		/// <summary>
		/// Stopping and starting the watchdog restarts its full interval. A serial the listener no
		/// longer knows gets no ack and is disposed.
		/// </summary>
		public void HandleHeartBeat(Message mess) {
			if (Listener.IsKnownTerminal(Serial)) {
				Converter.SendEmptyAck(mess.Header, responseStream);
				heartBeatTimer.Stop();
				heartBeatTimer.Start();
			} else {
				Dispose();
			}
			
		}
		/// <summary>
		/// Each reply version wraps the previous one and adds fields, so a later version carries
		/// every earlier field. The message type picks which version is serialized.
		/// </summary>
		public void HandleBaseParams(Message mess) {
			//This is first base params, only first bytes are use.
			Byte[] responseConcept = new Byte[0];
			ParametersBaseAck parAck = new ParametersBaseAck();
			parAck.cardTrack = (byte)baseParameters.CardTrack;
			parAck.cardNrLen = (byte)baseParameters.CardNumberField.Length;
			parAck.firmCodeLen = (byte)baseParameters.FirmField.Length;
			parAck.branchCodeLen = (byte)baseParameters.BranchField.Length;
			parAck.empNrLen = (byte)baseParameters.EmployeeNumberLength;
			parAck.cardNrStart = (byte)baseParameters.CardNumberField.Start;
			parAck.firmCodeStart = (byte)baseParameters.FirmField.Start;
			parAck.branchCodeStart = (byte)baseParameters.BranchField.Start;
			parAck.versionLen = (byte)baseParameters.VersionField.Length;
			parAck.versionStart = (byte)baseParameters.VersionField.Start;
			parAck.costCentre = (byte)baseParameters.CostCenter;
			parAck.costLen = (byte)baseParameters.CostLength;
			parAck.teamLen = (byte)baseParameters.TeamLength;
			parAck.formLen = (byte)baseParameters.FormLength;
			parAck.memoActive = (byte)baseParameters.MemoActive;
			// The language id in the first version is always zero; version 1 and later carry the
			// real language in languageId.
			parAck.NOT_USED_languageId = 0x00;
			parAck.workSysActive = (byte)baseParameters.WorkSysActive;
			parAck.updateHour = (byte)baseParameters.UpdateHour;
			parAck.updateMinute = (byte)baseParameters.UpdateMinute;
			parAck.SetBranchCode(baseParameters.BranchCode);
			parAck.SetFirmCode(baseParameters.CompanyCode);
			// Only one of these type checks can match. A type matching none of them leaves the
			// empty array, and an empty ack is sent.
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS) {
				responseConcept = parAck.Buffer();

			}
			ParametersBaseAck_1 parAck1 = new ParametersBaseAck_1(parAck);
			parAck1.languageId = (ushort)baseParameters.Language;
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS1) {
				responseConcept = parAck1.Buffer();
			}
			ParametersBaseAck_2 parAck2 = new ParametersBaseAck_2(parAck1);
			parAck2.proximityReader = (byte)baseParameters.ProximityReaderModel; // none, log(5), dec(10), hex(16), hollid(50)
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS2) {
				responseConcept = parAck2.Buffer();
			}
			ParametersBaseAck_3 parAck3 = new ParametersBaseAck_3(parAck2);
			parAck3.scanAll = (byte)baseParameters.ScanAll; // yes/no
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS3) {
				responseConcept = parAck3.Buffer();
			}
			ParametersBaseAck_4 parAck4 = new ParametersBaseAck_4(parAck3);
			parAck4.checkRegInterval = (byte)baseParameters.CheckRegInterval; //(minutes)
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS4) {
				responseConcept = parAck4.Buffer();
			}
			ParametersBaseAck_5 parAck5 = new ParametersBaseAck_5(parAck4);
			parAck5.applicationMode = (byte)baseParameters.ApplicationMode; //(TERMINAL = 0x01, SECURITY = 0x02, HYBRID = 0x03)
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS5) {
				responseConcept = parAck5.Buffer();
			}
			ParametersBaseAck_6 parAck6 = new ParametersBaseAck_6(parAck5);
			parAck6.cardNoDefault = (byte)baseParameters.CardNumberDefault;
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS6) {
				responseConcept = parAck6.Buffer();
			}
			ParametersBaseAck_7 parAck7 = new ParametersBaseAck_7(parAck6);
			parAck7.lunchKstLen = (byte)baseParameters.LunchCostLength;
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS7) {
				responseConcept = parAck7.Buffer();
			}
			ParametersBaseAck_8 parAck8 = new ParametersBaseAck_8(parAck7);
			parAck8.lunchRepSign = (byte)0; //obsolete > retransfer lunch menu
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS8) {
				responseConcept = parAck8.Buffer();
			}
			ParametersBaseAck_9 parAck9 = new ParametersBaseAck_9(parAck8);
			parAck9.lunchRegAntal = (byte)0; // obsolete (not in CC3.1)
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS9) {
				responseConcept = parAck9.Buffer();
			}
			ParametersBaseAck_10 parAck10 = new ParametersBaseAck_10(parAck9);
			parAck10.kundanpassning = (byte)0; // obsolete
			if (mess.Key.MsgType == (int)StatusType.REQ_BASE_PARAMETERS10) {
				responseConcept = parAck10.Buffer();
			}
			Converter.SendAck(responseConcept, mess.Header, responseStream);
		}

		/// <summary>
		/// Looks up each requested text by its text number in a localized cache for the table. A
		/// missing text is replaced by a placeholder naming culture, table and text id, and a
		/// warning is logged.
		/// </summary>
		public void HandleTextListBeginLocalized(Message mess) {	
			ushort cultureId = ((TextListReq)mess.PayLoad).cultureId;
			ushort progId = ((TextListReq)mess.PayLoad).progId;
			ushort tableId = ((TextListReq)mess.PayLoad).tableId;
			ushort noOfTexts = ((TextListReq)mess.PayLoad).nrOfTexts;
			List<TextEntryReq> texts = ((TextListReq)mess.PayLoad).list;
			// CultureInfo throws for an id it does not support, and this happens outside any try,
			// so the exception reaches the caller.
			var culture = new System.Globalization.CultureInfo(cultureId);
			var cache = string.Format("LanvoTo.Component.CC3.CC3TimeRTxtTable{0}", tableId);
			var textCache = CC3Service.GetLocalizedTextCache(cache);

			TextListAck textListAck = new TextListAck();
			textListAck.cultureId = cultureId;
			textListAck.progId = progId;
			textListAck.tableId = tableId;

			ushort validtexts = 0;
			if (culture != null && textCache != null) {
				for (int i = 0; i < texts.Count; i++) {
					TextEntryAck textEntryAck = new TextEntryAck();
					TextEntryReq textEntryReq = texts[i];
					VarLengthText varLengthText = new VarLengthText();
					
					var TxtTxt = textCache.GetText(culture.Name, string.Format("TimeR_TextId_{0}", textEntryReq.txtNr));
					if (string.IsNullOrEmpty(TxtTxt)) {
						TxtTxt = string.Format("Culture Id:{0} - TableId:{1} - TextId:{2}", cultureId, tableId, textEntryReq.txtNr);
						logger.Warn("TimeR requested text {0} missing.",TxtTxt);
					}

					// After the placeholder step the text is never empty, so every requested entry
					// is added when both culture and cache exist.
					if (!string.IsNullOrEmpty(TxtTxt)) {
						validtexts++;
						varLengthText.text = Converter.StringToBytes(TxtTxt);
						varLengthText.length = (ushort)(TxtTxt.Length);
						textEntryAck.varLengthText = varLengthText;
						textEntryAck.txtNr = textEntryReq.txtNr;
						textListAck.list.Add(textEntryAck);
					}
					
				}
			}
			// The count is set from the entries actually added, so it is zero when the culture or
			// the cache is missing.
			textListAck.nrOfTexts = validtexts;
			Converter.SendAck(textListAck.Buffer(), mess.Header, responseStream);
		}
		/// <summary>
		/// Raw method for solid language support
		/// no language db support (in contrary to php module)
		/// fails as a response for null string values
		/// </summary>
		/// <param name="mess"></param>
		public void HandleTextListBegin(Message mess) {
			Texts texts = new Texts();
			ushort cultureId = ((TextListReq)mess.PayLoad).cultureId;
			ushort progId = ((TextListReq)mess.PayLoad).progId;
			ushort tableId = ((TextListReq)mess.PayLoad).tableId;
			ushort noOfTexts = ((TextListReq)mess.PayLoad).nrOfTexts;
			List<TextEntryReq> texts2 = ((TextListReq)mess.PayLoad).list;
			TextListAck textListAck = new TextListAck();
			textListAck.cultureId = cultureId;
			textListAck.nrOfTexts = noOfTexts;
			textListAck.progId = progId;
			textListAck.tableId = tableId;
			TextEntryReq textEntryReq;
			TextEntryAck textEntryAck;
			String TxtTxt = "";
			for (int i = 0; i < texts2.Count; i++) {
				textEntryAck = new TextEntryAck();
				textEntryReq = texts2[i];
				VarLengthText varLengthText = new VarLengthText();
				TxtTxt = texts.GetText(tableId, (i + 1));
				varLengthText.text = Converter.StringToBytes(TxtTxt);
				varLengthText.length = (ushort)(TxtTxt.Length);
				textEntryAck.varLengthText = varLengthText;
				textEntryAck.txtNr = textEntryReq.txtNr;
				textListAck.list.Add(textEntryAck);
			}
			Converter.SendAck(textListAck.Buffer(), mess.Header, responseStream);
		}
		/// <summary>
		/// Connection mode, terminal mode and heartbeat interval come from the terminal's own
		/// parameters. The software versions and database id come from the shared base parameters.
		/// </summary>
		public void HandleConnectReq(Message mess) {
			ConnectAck connectAck = new ConnectAck();
			connectAck.connectionMode = (byte)terminalBaseParameters.ConnectionMode;
			connectAck.terminalMode = (byte)terminalBaseParameters.TerminalMode;
			connectAck.intervalTimerHeartBeat = (uint)terminalBaseParameters.HeartBeatTime;
			//Time should be UTC
			TimeZone localZone = TimeZone.CurrentTimeZone;
			DateTime localTime = localZone.ToUniversalTime(DateTime.Now);
			long epoch = localTime.Ticks - new DateTime(1970, 1, 1).Ticks;
			TimeSpan span = new TimeSpan(epoch);
			// The current time uses the same UTC seconds-since-epoch encoding as the minute clock
			// push.
			connectAck.currentTime = (uint)span.TotalSeconds;
			// The terminal's time zone string is copied as bytes into the fixed field. It is the
			// same string that GetTimeZoneOffset parses for incoming times.
			Converter.StringToBytes(this.TimeRTerminalView.TimeZone.TimeZone).CopyTo(connectAck.timeZone, 0);

			connectAck.primOsId = 0x177B4; //96020
			// Each version prefers the terminal's own software record and falls back to the shared
			// parameter name, as GetVersion decides.
			connectAck.primOsVer = GetVersion(this.TimeRTerminalView.PrimaryOperatingSystem, baseParameters.PrimaryOperatingSystemName);

			connectAck.secOsId = 0x177B4; //96020
			connectAck.secOsVer = GetVersion(this.TimeRTerminalView.SecondaryOperatingSystem, baseParameters.SecondaryOperatingSystemName);

			connectAck.primApId = 0x177BE; //96030
			connectAck.primApVer = GetVersion(this.TimeRTerminalView.PrimaryApplication, baseParameters.PrimaryApplicationName);
			
			connectAck.secApId = 0x177BE; //96030
			connectAck.secApVer = GetVersion(this.TimeRTerminalView.SecondaryApplication, baseParameters.SecondaryApplicationName);

			connectAck.nrEmpToRequest = 15;

			// The database id string is copied as bytes into the fixed dbGuid field.
			Converter.StringToBytes(baseParameters.DatabaseGUID).CopyTo(connectAck.dbGuid, 0);
			Converter.SendAck(connectAck.Buffer(), mess.Header, responseStream);
		}
		/// <summary>
		/// Always sends exactly six rows: the first six from the time bank request, padded with
		/// blank rows when fewer exist. Extra rows are skipped.
		/// </summary>
		public void HandleAccountInfo(Message mess) {
			UInt32 empId = ((AccountInfoReq)mess.PayLoad).empId;
			UInt32 time = ((AccountInfoReq)mess.PayLoad).time;
			var tbr = new TimeBankRequest(empId);
			AccountInfoAck accountInfoAck = new AccountInfoAck();
		  int rowCount = 6; //Only 6 times empId exists in response, otherwise we crash the terminal
		  foreach (String row in tbr.rows) {
				if (rowCount > 0) {
					rowCount--; //Countdown down to zero rows.
					AccountInfoEntryAck aiea = new AccountInfoEntryAck();
					aiea.SetAccountInfoRow(row);
					accountInfoAck.rows.Add(aiea);
				}
			}
			// With 4 source rows, rowCount is 2 here, so two blank rows are added.
			while (rowCount > 0) {
				rowCount--;
				// Set fields to space and 0 to empId
				AccountInfoEntryAck aiea = new AccountInfoEntryAck();
				aiea.SetAccountInfoRow(String.Format("{0:40}", " "));
				accountInfoAck.rows.Add(aiea);
			}
			Converter.SendAck(accountInfoAck.Buffer(), mess.Header, responseStream);
		}

		private const uint defaultSoftwareVersion = 0;
		/// <summary>
		/// The terminal's own software name wins. Otherwise the system name is used, and when both
		/// are empty the version is 0.
		/// </summary>
		private uint GetVersion(TimeRSoftware terminalVersion, String systemVersion) {
			if (terminalVersion != null
				&& !string.IsNullOrEmpty(terminalVersion.Name)) {
				return this.ParseVersion(terminalVersion.Name);
			} else {
				if (String.IsNullOrEmpty(systemVersion)) {
					return defaultSoftwareVersion;
				} else {
					return this.ParseVersion(systemVersion);
				}
			}
		}
		/// <summary>
		/// Version numbers are stored in databases as 1.0.0.3
		/// CC3 expects them to be in the sequential order is_IPv4 bitfield.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private uint ParseVersion(string name) {

			String[] split = name.Split(".".ToCharArray());
			if (split.Length < 4)
				return 0;
			Byte[] versionPart = new byte[4];

			for (int i = 0; i < 4; ++i) {
				Byte[] oneByte = { Convert.ToByte(split[i]) };
				Buffer.BlockCopy(oneByte, 0, versionPart, i, 1);
			}
		  uint validIntVersion = BitConverter.ToUInt32(versionPart, 0);
		  return (uint)System.Net.IPAddress.HostToNetworkOrder((int)validIntVersion);
		}

		#region EmpListbegin
		/// <summary>
		/// Page size and cursor kept between continuation frames of HandleEmpListBeginNext; only a
		/// begin frame resets them.
		/// </summary>
		int MaxEmpListAck;
		IEnumerator<EmployeeEntry> enumerator;
		#endregion EmpListbegin


		#endregion general terminal handling

		#region Function register

		// plain counter for empty list.
		int funcIndex;

		#endregion Function register

		/// <summary>
		/// Reads this terminal's registry record by serial number and copies only the fields the
		/// handlers use. It also takes the shared contract container and the terminal's own
		/// parameters that Init's heartbeat interval depends on.
		/// </summary>
		private void CreateUpdateTerminalPersreg() {
			var terminalByNo = CC3Service.TimerService.GetTerminalBySerialNo(OrganizationIdentifier.Default, Serial, ViewPeriod.Now);

			// A serial number missing from the registry throws here. Init turns this into a nack
			// and rethrows it.
			if (terminalByNo == null) { throw new TerminalNotFoundException(String.Format("Terminal med serienummer {0} finns inte i terminalregistret.", Serial)); } 
			
			this.TimeRTerminalView = new TimeRTerminal {
				Id = terminalByNo.Id,
				SerialNumber = terminalByNo.SerialNumber,
				SerialNumberSpecified = terminalByNo.SerialNumberSpecified,
				Description = terminalByNo.Description,
				TerminalNumber = terminalByNo.TerminalNumber,
				TerminalNumberSpecified = terminalByNo.TerminalNumberSpecified,
				OrganizationalUnit = new OrganizationalUnit {
					Id = terminalByNo.OrganizationalUnit.Id,
				},
				TimeZone = terminalByNo.TimeZone,
			};
			// The contract container is shared through the sender singleton, not copied, so
			// HandleTermFuncReg and HandleTermFuncBegin see whatever state it holds.
			contractContainer = Sender.Get().contractContainer;
			terminalBaseParameters = terminalByNo.BaseParameters;
		}
	}
}
