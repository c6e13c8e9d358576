/*
 * Starts the real server executable under mono as an xUnit collection fixture shared by every test
 * in the "Client programs" collection, and seeds it with the data those tests expect. The
 * constructor rewrites the shipped host configuration to use a fresh database and fixed ports, and
 * swaps the licensing and workpass components for this test assembly. It then launches the process
 * and polls the captured log until the REST endpoint reports that it has started. Populate creates
 * the service user directly in the database, then the unit, contract and employees over REST.
 * Dispose kills the process, saves its log next to the binaries and disposes the database, and any
 * failure during startup disposes before rethrowing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using master;
using PRITANEX.Shared.Orm;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClientPrograms.Server.Tests
{
    // The server host from the shipped WebTimeServer.xml with the licensing entry replaced by this assembly's
    // LicenseStandIn (as Contracts.Server.Tests does), its database the SQL Server stand-in, the service user made by
    // 122's ServiceUser.Create; one unit with two employees (Anna and Berit, each with a login of its own, every right on itself as its personal rights) created over REST with 028's clients.
    public sealed class Server : IDisposable
    {
        /// <summary>
        /// Fixed ports, so two runs on the same machine at the same time would collide.
        /// </summary>
        public const int TcpPort = 10450;
        public const string Prefix = "http://localhost:10451/webtime/rest/";
        public const string User = "service", Password = "pw-12-3";
        public const string EmployeeLogin = "anna", EmployeePassword = "anna-pw";
        public const string SecondLogin = "berit", SecondPassword = "berit-pw";
        /// <summary>
        /// The test binaries' folder, which must hold the server executable, its shipped
        /// configuration and the client executables.
        /// </summary>
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Disposed last in Dispose, after the server process has stopped.
        /// </summary>
        public readonly StandIn Database = new StandIn();
        /// <summary>
        /// Authenticates as the service user that Populate creates, so it only works once the
        /// constructor has finished.
        /// </summary>
        public readonly HttpClient Client = new HttpClient(new Uri(Prefix), User, Password);
        /// <summary>
        /// Internal identifiers, as strings, of the seeded unit and of employee 701.
        /// </summary>
        public readonly string UnitId, EmployeeId;
        public string VacationTypeId { get; private set; }
        readonly Process process;
        /// <summary>
        /// Filled by the output and error reader callbacks on other threads, so every access locks
        /// on it.
        /// </summary>
        readonly StringBuilder output = new StringBuilder();

        public Server()
        {
            var serializer = new XmlSerializer(typeof(Hosts));
            Hosts hosts;
            using (FileStream s = File.OpenRead(Path.Combine(Dir, "WebTimeServer.xml")))
                hosts = (Hosts)serializer.Deserialize(s);
            hosts.m_databaseConnectionString = Database.ConnectionString();
            hosts.m_tcpPort = TcpPort;
            hosts.m_tcpPortSpecified = true;
            // m_httpPort takes the whole REST prefix, not a port number.
            hosts.m_httpPort = Prefix;
            // The workpass generator (042) is left out too: its worker thread ends the server on the first failed read
            // from the database, and these programs do not need it.
            hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll" || x.m_fileName == "LanvoTo.Component.Workpass.dll");
            hosts.m_hostComponents[0].m_component.Insert(0, new XMLComponent { m_enabled = true, m_fileName = "ClientPrograms.Server.Tests.dll", m_logLevel = Zalnebex.LanvoTo.Component.LogObject.Level.Info, m_parameters = "" });
            // The rewritten configuration is named after the TCP port and passed to the server on
            // its command line.
            string file = Path.Combine(Dir, "clients-" + TcpPort + ".xml");
            using (FileStream s = File.Create(file))
                serializer.Serialize(s, hosts);
            // The executable is named by a relative path, so WorkingDirectory must be Dir.
            process = new Process { StartInfo = new ProcessStartInfo("mono", "WebTimeServer.exe " + file) { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            // Both streams go into one buffer in arrival order; e.Data is null at the end of a
            // stream, which appends an empty line.
            DataReceivedEventHandler collect = (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.OutputDataReceived += collect;
            process.ErrorDataReceived += collect;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Polls for up to 900 × 100 ms = 90 seconds, stopping early once the readiness line
            // appears or the process exits.
            for (int i = 0; i < 900 && !Log.Contains("HTTP Server REST started") && !process.HasExited; i++)
                Thread.Sleep(100);
            // If the line never appeared, the process is cleaned up and the whole captured log
            // becomes the exception message that xUnit reports as the fixture failure.
            if (!Log.Contains("HTTP Server REST started")) { Dispose(); throw new InvalidOperationException(Log); }
            // A constructor that throws is never disposed by xUnit, so seeding failures kill the
            // server here before rethrowing.
            try { UnitId = Populate(out EmployeeId); }
            catch { Dispose(); throw; }
        }

        string Populate(out string employeeId)
        {
            // Written straight to the database because every REST call authenticates as this user,
            // so it must come before the first client call.
            TsMasterConfig.ServiceUser.Create(new LanvoTo.Entities.LanvoToDataContext(new MsSqlDatabase(), Database.ConnectionString()), "Tjänsteanvändare", User, Password);

            var units = new OrganizationalUnitClient(Client);
            units.Create(new OrganizationalUnit { Name = "Klienter", IsSelfAttestUnit = true, IsSelfAttestUnitSpecified = true, Subsidiary = new Subsidiary { Name = "Klient AB" } });
            // Read back by name to get the id the server assigned.
            OrganizationalUnit unit = units.GetAll().Single(u => u.Name == "Klienter");
            string unitId = unit.Id.ToInternalIdentifier().Value;
            // The employment gets a contract and its membership a schedule, as the clients give them: the calculation needs both.
            // The contract's absence rule (082) offers vacation for planned absence.
            var contracts = new ContractClient(Client);
            contracts.Create(new Contract { Name = "Bas", Type = "Basavtal", Rules = new[] { new ContractRule { Name = "Frånvaro", Type = "regel för Frånvaro", IsActive = true, IsActiveSpecified = true,
                Options = "<AbsenceRuleConfiguration><Header><IntervalSubTypeIdImproperAbsence>1</IntervalSubTypeIdImproperAbsence></Header></AbsenceRuleConfiguration>",
                References = new ContractReferenceCollection { ScheduleIntervalTypeReferences = new[] { new ScheduleIntervalTypeReference(1, true, new ScheduleIntervalType { Name = "Otillåten frånvaro", Category = "Frånvaro" }) } },
                RuleInterval = new[] { new ContractRuleInterval { ScheduleInterval = new ScheduleIntervalType { Name = "Semester", Category = "Frånvaro" }, ScheduleStandardInterval = ScheduleStandardIntervalType.Vacation, ScheduleStandardIntervalSpecified = true,
                    Item = new TimeAccount { Name = "Semester", Group = "Frånvaro", Domain = "Frånvaro", Resolution = TimeAccountResolution.Interval, ResolutionSpecified = true } } } } } });
            // Looked up only after the contract is created, because the Semester interval type is
            // created together with the contract's rule.
            VacationTypeId = new ScheduleIntervalTypeClient(Client).GetAll().Single(t => t.Name == "Semester").Id.ToInternalIdentifier().Value;
            var employees = new EmployeeClient(Client);
            // Berit (702) is hired alike, for a second employee signed in at the same time.
            foreach (string[] e in new[] { new[] { "701", "Anna", EmployeeLogin, EmployeePassword }, new[] { "702", "Berit", SecondLogin, SecondPassword } })
            employees.Create(new Employee
            {
                EmployeeNumber = e[0],
                Name = new EmployeeName { FirstName = e[1], LastName = "Klient" },
                Login = new EmployeeLogin(e[2], e[3]),
                // Globally she may list the interval types (those her contract offers come with her schedule).
                Permissions = new[] { new Permission { IsGlobal = true, IsGlobalSpecified = true, Rights = new RightsGroup { Name = "Anställd", Granted = new[] { RightsAttribute.ManageScheduleIntervalList } } } },
                Employments = new[] { new Employment { EmploymentNumber = e[0], Contract = new Contract { Id = contracts.GetAll().Single().Id },
                    ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = unit.Id }, IsPrimary = true, IsPrimarySpecified = true, PlannedSchedule = new ResourcePlannedSchedule(),
                    PersonalRights = new PersonalRights { Item = new RightsGroup { Name = "Personlig", Granted = (RightsAttribute[])Enum.GetValues(typeof(RightsAttribute)) } } } } } }
            }, new ViewPeriod(new DateTime(2026, 11, 1), null));
            // Only the first employee's id is returned, looked up with the key "@701".
            employeeId = employees.Get("@701").Id.ToInternalIdentifier().Value;
            return unitId;
        }

        /// <summary>
        /// Sends an authenticated GET for a path under the REST prefix and returns the body. A
        /// WebException, such as an HTTP error status, is returned as its message instead of
        /// thrown, so callers compare the returned text.
        /// </summary>
        public string Raw(string path)
        {
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(Prefix + path);
            request.Credentials = new System.Net.NetworkCredential(User, Password);
            try { using (var r = request.GetResponse()) using (var reader = new StreamReader(r.GetResponseStream())) return reader.ReadToEnd(); }
            catch (System.Net.WebException e) { return e.Message; }
        }

        /// <summary>
        /// A snapshot taken under the same lock that the reader callbacks use.
        /// </summary>
        public string Log { get { lock (output) return output.ToString(); } }

        public void Dispose()
        {
            // Killed only if still running; WaitForExit then also waits for the asynchronous
            // readers to drain, so the log written next is complete.
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            process.Dispose();
            File.WriteAllText(Path.Combine(Dir, "clients-" + TcpPort + ".log"), Log);
            // The database goes last, after the server process that used it has stopped.
            Database.Dispose();
        }
    }

    /// <summary>
    /// Binds the "Client programs" collection name to one Server instance shared by every class
    /// marked with it.
    /// </summary>
    [CollectionDefinition("Client programs")]
    public class ServerCollection : ICollectionFixture<Server> { }
}
