/*
 * Starts the server as a child process for the terminal tests. The constructor first seeds the
 * database, then rewrites the shipped host configuration to point at that database, use fixed
 * ports and enable the terminal component. It saves the result beside the tests, launches the
 * server under Mono and blocks until the output shows the terminal port listening. Both output
 * streams are gathered into one buffer, which tests add to failure messages and Dispose writes to
 * a log file. Get, Execute and Scalar let tests reach the server through remoting and the database
 * through SQL. One instance serves every test in the class.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using LanvoTo.Entities;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.WebTime.Bocif;
using master;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Remoting.Helpers;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CC3.Tests
{
	/// <summary>
	/// The server host from the shipped configuration (the licence component left out) with the Bocif server (038) and
	/// the TimeR terminal service (034) enabled, on the database stand-in holding one organizational unit and the
	/// terminal with serial number 4711 (terminal port 10432).
	/// </summary>
	public sealed class TerminalServer : IDisposable, IIdentityProvider
	{
		/// <summary>
		/// A new random key for each run. The server receives it on its command line and
		/// GetIdentity presents it, so the test process can sign in to remoting.
		/// </summary>
		static readonly byte[] Key = AuthenticationIdentity.GenerateRandomHash();
		/// <summary>
		/// Static, so the client channel is registered only once in the process, however many
		/// fixtures are created.
		/// </summary>
		static bool channel;
		public const int TerminalPort = 10432;
		public const ushort Serial = 4711;
		public const int FtpPort = 10433;
		/// <summary>
		/// The test binaries, the shipped configuration and the server executable all sit here, and
		/// it is the server's working directory.
		/// </summary>
		public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
		public readonly StandIn StandIn;
		readonly Process process;
		/// <summary>
		/// Written from the process's output threads and read by tests, so every access locks it.
		/// </summary>
		readonly StringBuilder output = new StringBuilder();

		public TerminalServer()
		{
			StandIn = new StandIn();
			// Seeding comes first so the terminal and employee already exist when the server
			// starts.
			Seed();
			var serializer = new XmlSerializer(typeof(Hosts));
			Hosts hosts;
			using (FileStream s = File.OpenRead(Path.Combine(Dir, "WebTimeServer.xml")))
				hosts = (Hosts)serializer.Deserialize(s);
			hosts.m_databaseConnectionString = StandIn.ConnectionString();
			// Port 10430 is the remoting port Get connects to; 10431 serves HTTP.
			hosts.m_tcpPort = 10430;
			hosts.m_tcpPortSpecified = true;
			hosts.m_httpPort = "http://localhost:10431/webtime/rest/";
			// The licensing component is removed and the organization component is enabled.
			hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll");
			hosts.m_hostComponents[0].m_component.Find(x => x.m_fileName == "LanvoTo.Component.Organization.dll").m_enabled = true;
			XMLComponent cc3 = hosts.m_hostComponents[0].m_component.Find(x => x.m_fileName == "LanvoTo.Component.CC3.dll");
			cc3.m_enabled = true;
			// PollIntervalInSeconds=2 sets the poll the employee-list helper waits for.
			// SubDirectory=TimeR is where the upload tests put software.
			cc3.m_parameters = "TCP-Port=" + TerminalPort + ";SubDirectory=TimeR;PollIntervalInSeconds=2";
			// The file name carries the remoting port, giving cc3-10430.xml.
			string file = Path.Combine(Dir, "cc3-" + hosts.m_tcpPort + ".xml");
			using (FileStream s = File.Create(file))
				serializer.Serialize(s, hosts);
			// The key follows -k as base64 with no space. Both output streams are redirected so
			// they can be collected.
			process = new Process { StartInfo = new ProcessStartInfo("mono", "WebTimeServer.exe -k" + Convert.ToBase64String(Key) + " " + file) { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
			process.StartInfo.EnvironmentVariables["FTP_PORT"] = FtpPort.ToString();
			// Makes Mono resolve file paths regardless of case and separator style.
			process.StartInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
			// Lines arrive on background threads. The null that ends a stream is appended as an
			// empty line.
			DataReceivedEventHandler collect = (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.OutputDataReceived += collect;
			process.ErrorDataReceived += collect;
			process.Start();
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			// Gives up after at most 60 seconds, or sooner if the process exits, and throws with
			// everything it printed.
			if (!WaitFor("CC3 listen on tcp-port"))
				throw new InvalidOperationException(Output);
		}

		/// <summary>
		/// A remoting proxy for a published object; the test process signs in as tssystem with the master's key.
		/// </summary>
		public T Get<T>(string uri)
		{
			if (!channel)
			{
				// Registers a client channel with this object as identity provider, so remote
				// calls carry the tssystem identity and key from GetIdentity.
				AuthenticationHelper.RegisterClientChannel("cc3", this, false);
				channel = true;
			}
			// The address combines localhost, the remoting port set in the constructor and the
			// published object's path.
			return (T)Activator.GetObject(typeof(T), "tcp://localhost:10430/" + uri);
		}

		public AuthenticationIdentity GetIdentity() { return new AuthenticationIdentity("tssystem", Key, 0); }
		/// <summary>
		/// The identity never changes, so handlers are ignored.
		/// </summary>
		public event EventHandler IdentityChanged { add { } remove { } }

		public string Output { get { lock (output) return output.ToString(); } }

		public bool WaitFor(string text)
		{
			// Polls every 100 ms, at most 600 times.
			for (int i = 0; i < 600 && !Output.Contains(text) && !process.HasExited; i++)
				Thread.Sleep(100);
			return Output.Contains(text);
		}

		/// <summary>
		/// Runs one statement on the stand-in with its values as parameters.
		/// </summary>
		public void Execute(string sql, params object[] values)
		{
			using (var connection = new SqlConnection(StandIn.ConnectionString()))
			{
				connection.Open();
				using (var command = new SqlCommand(sql, connection))
				{
					for (int i = 0; i < values.Length; i++)
						command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
					command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// The first value a query gives, its values as parameters.
		/// </summary>
		public object Scalar(string sql, params object[] values)
		{
			using (var connection = new SqlConnection(StandIn.ConnectionString()))
			{
				connection.Open();
				using (var command = new SqlCommand(sql, connection))
				{
					for (int i = 0; i < values.Length; i++)
						command.Parameters.AddWithValue("@p" + i, values[i]);
					object value = command.ExecuteScalar();
					// COUNT(*) comes back as int. Widening it to long lets tests compare it with
					// long literals such as 2L.
					return value is int ? (long)(int)value : value;
				}
			}
		}

		void Seed()
		{
			// The literal 1s in later statements refer to rows inserted earlier here, so the order
			// of these inserts matters.
			Execute("INSERT INTO TSCompany (rowVersion, name) VALUES (1, @p0)", "Företaget");
			Execute("INSERT INTO TSOUOID (rowVersion) VALUES (1)");
			Execute("INSERT INTO TSCostCentre (rowVersion, name) VALUES (1, @p0)", "KST1");
			Execute("INSERT INTO TSOUHistory (rowVersion, fk_oid_OUId, fk_oid_parent, [from], [to], name, fk_company, IsAttest, IsSelfAttest, IsPayroll, displayType, fk_costCentre) VALUES (1, 1, NULL, NULL, NULL, @p0, 1, 0, 0, 0, 0, 1)", "Verkstaden");
			// Project P1 with its root activity, for the terminal's activity stamps.
			Execute("INSERT INTO TSProject (rowVersion, name, terminalCode, status, details, fk_OUOid) VALUES (1, @p0, @p1, 2, @p2, 1)", "Projekt 1", "P1", "");
			Execute("INSERT INTO TSActivity (rowVersion, fk_project, scheduleModel, completionCondition, position, length, priority, status, scheduleOptions) VALUES (1, 1, 1, 1, 0, 0, 0, 1, 0)");
			Execute("INSERT INTO TSTimeZone (rowVersion, name, timeZone) VALUES (1, @p0, @p1)", "Stockholm", "W. Europe Standard Time");
			Execute("INSERT INTO TSTerminalType (rowVersion, terminalType) VALUES (1, @p0)", "TimeR");
			var xml = new StringWriter();
			new XmlSerializer(typeof(TimeRBaseParameters)).Serialize(xml, TimeRBaseParameters.defaultBaseParameters);
			// The terminal row carries the serial the tests log in with and the default base
			// parameters as XML.
			Execute("INSERT INTO TSTerminal (rowVersion, terminalNo, fk_terminalTypeId, serialNo, description, fk_timeZoneId, baseParameters, fk_oid_OUId) VALUES (1, 1, 1, @p0, @p1, 1, @p2, 1)", (int)Serial, "Entrén", xml.ToString());
			Execute("INSERT INTO TSIntervalType (rowVersion, name) VALUES (1, @p0)", "Absence");
			// Interval subtype 1 is the one the vacation reason books and the absence test counts.
			Execute("INSERT INTO TSIntervalSubType (rowVersion, fk_intervalType, name) VALUES (1, 1, @p0)", "Semester");
			SeedEmployee();
			// A time bank of 2:30 booked on the employee's resource membership on 2026-01-02.
			Execute("INSERT INTO TSAccountDomain (rowVersion, name, allowMultipleAccountAssignmentsToActivityFromDomain) VALUES (1, @p0, 0)", "Tid");
			Execute("INSERT INTO TSAccountGroup (rowVersion, name, fk_accountDomain) VALUES (1, @p0, 1)", "Saldon");
			Execute("INSERT INTO TSDefaultAccountType (rowVersion, name) VALUES (1, @p0)", "TimeBank");
			Execute("INSERT INTO TSAccount (rowVersion, name, unit, fk_accountGroup, fk_defaultAccountType, properties, IsPrivileged, lockedByAttest) VALUES (1, @p0, 1, 1, 1, 0, 0, 0)", "Tidbank");
			// The ledger's transaction time lies within the period's bounds, all given in seconds
			// since 1970. Its amount of 9000 is the balance the account-info test expects.
			Execute("INSERT INTO TSAccountPeriod (rowVersion, [from], [to], fk_account, balanceIn, fk_resourceMembershipId) VALUES (1, @p0, @p1, 1, 0, 1)", 1767225600, 1798761600);
			Execute("INSERT INTO TSAccountLedger (rowVersion, fk_accountPeriod, transactionTime, amount, sum, dirty, fk_account, fk_resourceMembershipId, isManual) VALUES (1, 1, @p0, 9000, 9000, 0, 1, 1, 0)", 1767340800);
		}

		public const string EmployeeNumber = "101", Card = "4455";
		/// <summary>
		/// Set from the saved employee's generated id. Tests send it as the employee id in their
		/// terminal requests.
		/// </summary>
		public static int EmployeeId;

		/// <summary>
		/// One employee allowed on the terminal: history (card and employee number), employment on a contract, a resource
		/// membership in the unit, and a role granting Terminal_Register on the unit; stored through 049's entities.
		/// </summary>
		void SeedEmployee()
		{
			// Each Save writes its entity at once, and later entities refer to earlier ones by
			// their generated Id.Value, so each entity is saved before it is referenced.
			var c = new LanvoToDataContext(new MsSqlDatabase(), StandIn.ConnectionString());
			var schedule = c.Schedule.New();
			// This schedule becomes the employment's absence schedule, where planned absence from
			// the terminal lands.
			schedule.Name = "Frånvaro";
			schedule.Valid = new DateSetStarting();
			schedule.IsShared = false;
			schedule.IsHidden = false;
			schedule.ScheduleModel = ScheduleModel.Hourly;
			schedule.Save();
			var day = c.Schedule.New();
			day.Name = "Dagtid";
			day.Valid = new DateSetStarting();
			day.IsShared = true;
			day.IsHidden = false;
			// This shared weekly schedule becomes the membership's regular schedule. It has no
			// intervals, so allow-registration requests find no schedule for today.
			day.ScheduleModel = ScheduleModel.WeeklySchedule;
			day.Save();
			var contract = c.Contract.New();
			contract.Name = "Tjänstemän";
			contract.UriConfig = "LanvoTo.zalnebex.se/Contracts/Identity/Component";
			contract.IsHidden = false;
			contract.Save();
			var group = c.ReasonGroup.New();
			group.Name = "Frånvaro";
			group.Text = "Frånvaro";
			// Three reason groups follow, one for each kind of terminal function: registration,
			// schedule substitution and schedule planning. They are linked to the contract at
			// positions 1, 2 and 3.
			group.ReasonGroupFunction = ReasonGroupFunction.Registration;
			group.Save();
			var reason = c.RegistrationReason.New();
			reason.ReasonGroupId = group.Id.Value;
			reason.Code = "SJ";
			reason.Position = 1;
			reason.Text = "Sjuk";
			reason.Usage = ReasonUsage.Terminal;
			reason.DatePrompt = DatePrompt.No;
			reason.Save();
			var contractGroup = c.Contract2ReasonGroup.New();
			contractGroup.ContractId = contract.Id.Value;
			contractGroup.ReasonGroupId = group.Id.Value;
			contractGroup.Position = 1;
			contractGroup.Save();
			var swapGroup = c.ReasonGroup.New();
			swapGroup.Name = "Schemabyte";
			swapGroup.Text = "Schemabyte";
			swapGroup.ReasonGroupFunction = ReasonGroupFunction.ScheduleSubstitution;
			swapGroup.Save();
			var swap = c.RegistrationReason.New();
			swap.ReasonGroupId = swapGroup.Id.Value;
			swap.Code = "KV";
			swap.Position = 1;
			swap.Text = "Kvällsskift";
			swap.Usage = ReasonUsage.Terminal;
			// Prompts only for a from date, which the swap test sends in c7From.
			swap.DatePrompt = DatePrompt.From;
			var evening = c.Schedule.New();
			evening.Name = "Kväll";
			evening.Valid = new DateSetStarting();
			evening.IsShared = true;
			evening.IsHidden = false;
			evening.ScheduleModel = ScheduleModel.Hourly;
			evening.Save();
			// The swap reason is saved only after the evening schedule, since it needs that
			// schedule's id.
			swap.SubstitutionScheduleId = evening.Id.Value;
			swap.Save();
			var contractSwapGroup = c.Contract2ReasonGroup.New();
			contractSwapGroup.ContractId = contract.Id.Value;
			contractSwapGroup.ReasonGroupId = swapGroup.Id.Value;
			contractSwapGroup.Position = 2;
			contractSwapGroup.Save();
			var planGroup = c.ReasonGroup.New();
			planGroup.Name = "Dagfrånvaro";
			planGroup.Text = "Dagfrånvaro";
			planGroup.ReasonGroupFunction = ReasonGroupFunction.SchedulePlanning;
			planGroup.Save();
			var vacation = c.RegistrationReason.New();
			vacation.ReasonGroupId = planGroup.Id.Value;
			vacation.Code = "SE";
			vacation.Position = 1;
			vacation.Text = "Semester";
			vacation.Usage = ReasonUsage.Terminal;
			// Prompts for a from and to date, and books interval subtype 1 seeded in Seed.
			vacation.DatePrompt = DatePrompt.Range;
			vacation.IntervalSubTypeId = 1;
			vacation.Save();
			var contractPlanGroup = c.Contract2ReasonGroup.New();
			contractPlanGroup.ContractId = contract.Id.Value;
			contractPlanGroup.ReasonGroupId = planGroup.Id.Value;
			contractPlanGroup.Position = 3;
			contractPlanGroup.Save();
			var employee = c.EmployeeOID.New();
			employee.FirstName = "Åsa";
			employee.LastName = "Berg";
			employee.Signature = "1234";
			employee.Save();
			EmployeeId = employee.Id.Value;
			var history = c.EmployeeHistory.New();
			history.Oid_EmpId = employee.Id.Value;
			history.From = new DateTime(2020, 1, 1);
			history.EmpNo = EmployeeNumber;
			// The card and employee number that the employee-list test reads back.
			history.Identification = Card;
			history.Save();
			var employmentOid = c.EmploymentOID.New();
			employmentOid.EmpId = employee.Id.Value;
			employmentOid.CompanyId = 1;
			employmentOid.ScheduleAbsenceId = schedule.Id.Value;
			employmentOid.EmploymentNo = EmployeeNumber;
			employmentOid.Save();
			var employment = c.Employment.New();
			employment.Oid_EmploymentId = employmentOid.Id.Value;
			employment.ContractId = contract.Id.Value;
			employment.From = new DateTime(2020, 1, 1);
			employment.WeeklyWorkingHours = 40;
			employment.IsCostCentreEnabled = false;
			employment.AutoReturnToCostCentreHome = false;
			employment.Save();
			var membershipOid = c.ResourceMembershipOID.New();
			membershipOid.Oid_EmploymentId = employmentOid.Id.Value;
			membershipOid.Save();
			var membership = c.ResourceMembership.New();
			membership.Oid_ResourceMembershipId = membershipOid.Id.Value;
			membership.Oid_OUId = 1;
			membership.From = new DateTime(2020, 1, 1);
			membership.IsAttestDelegated = false;
			membership.IsPayrollDelegated = false;
			membership.IsPrimary = true;
			// The same schedule serves as both the regular and the supplemental schedule.
			membership.ScheduleIdRegularId = day.Id.Value;
			membership.ScheduleIdSupplementalId = day.Id.Value;
			membership.IsOnCallEnabled = false;
			membership.Save();
			var attribute = c.RoleAttribute.New();
			attribute.Name = "Terminal_Register";
			attribute.Save();
			var role = c.Role.New();
			role.Name = "Terminal";
			role.Usage = default(RoleUsage);
			role.Save();
			var granted = c.RoleGrantedAttribute.New();
			granted.RoleId = role.Id.Value;
			granted.AttributeId = attribute.Id.Value;
			granted.Denied = false;
			granted.Save();
			// The role is assigned on unit 1, granting Terminal_Register there for the employee.
			var assignment = c.Employee2OURoleAssignment.New();
			assignment.Oid_EmpId = employee.Id.Value;
			assignment.Oid_OUId = 1;
			assignment.RoleId = role.Id.Value;
			assignment.Save();
		}

		public void Dispose()
		{
			// The process is stopped before the log is written, so the file holds all output
			// gathered by then.
			if (!process.HasExited) process.Kill();
			File.WriteAllText(Path.Combine(Dir, "cc3-server.log"), Output);
			process.Dispose();
			// The database goes last, after the server that used it has stopped.
			StandIn.Dispose();
		}
	}
}
