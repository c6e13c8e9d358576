/*
 * Starts the server executable under Mono as a separate process, with a host configuration
 * rewritten for one test. The test database is created and seeded first. The configuration then
 * points the server at that database and at the given ports, and replaces the licensing component
 * with the test assembly. Standard output and standard error go into one locked buffer, which
 * WaitFor polls. Get and SignIn share one static client channel and static credentials that
 * GetIdentity hands out. Test parallelization is turned off for the assembly, so only one test at
 * a time uses those statics.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using LanvoTo.Entities;
using master;
using PRITANEX.License;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Remoting.Helpers;
using Zalnebex.LanvoTo.Component;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Server.Jobs
{
    // WebTimeServer.exe from the shipped WebTimeServer.xml on the database stand-in: the licensing entry is
    // replaced by this assembly's licence runtime (no licence object valid), everything else as shipped.
    public sealed class JobServer : IDisposable, IIdentityProvider
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// One random key per test process: it is passed to the server after -k, and GetIdentity
        /// presents it for tssystem, so both sides hold the same key for the process's lifetime.
        /// </summary>
        static readonly byte[] Key = AuthenticationIdentity.GenerateRandomHash();
        /// <summary>
        /// Created on the first Get and never reset, so every later server in the process reuses
        /// the same client channel and identity provider.
        /// </summary>
        static JobServer s_client;
        public readonly StandIn Database;
        public readonly LanvoToDataContext Entities;
        public readonly int Port;
        public readonly string Prefix;
        Process m_process;
        readonly StringBuilder m_output = new StringBuilder();

        /// <summary>
        /// The database is created and seeded before the configuration is written and the process
        /// started, so the server finds the seeded rows when it starts; port is the remoting TCP
        /// port, and httpPort is only used inside Prefix.
        /// </summary>
        public JobServer(int port, int httpPort, string testAssembly, Action<LanvoToDataContext> seed, bool licensed = false)
        {
            Port = port;
            Prefix = "http://localhost:" + httpPort + "/webtime/rest/";
            Database = new StandIn();
            Entities = new LanvoToDataContext(new MsSqlDatabase(), Database.ConnectionString());
            seed(Entities);
            XmlSerializer serializer = new XmlSerializer(typeof(Hosts));
            Hosts hosts;
            using (FileStream s = File.OpenRead(Path.Combine(Dir, "WebTimeServer.xml")))
                hosts = (Hosts)serializer.Deserialize(s);
            hosts.m_tcpPort = port;
            hosts.m_tcpPortSpecified = true;
            hosts.m_httpPort = Prefix;
            hosts.m_databaseConnectionString = Database.ConnectionString();
            // Only the first host's component list is searched, and the shipped file must have the
            // licensing entry there; otherwise Find returns null and the next assignment throws.
            List<XMLComponent> components = hosts.m_hostComponents[0].m_component;
            XMLComponent licensing = components.Find(c => c.m_fileName == "LanvoTo.Component.Licensing.dll");
            licensing.m_fileName = testAssembly;
            // NoLicence's five-argument setup looks for exactly this word among its parameters.
            licensing.m_parameters = licensed ? "licensed" : "";
            // The file name includes the port, so servers started on different ports each write
            // their own configuration.
            string file = Path.Combine(Dir, "jobs-" + port + ".xml");
            using (FileStream s = File.Create(file))
                serializer.Serialize(s, hosts);
            // The Base64 key follows -k with no space, then the configuration path comes as a
            // separate argument.
            m_process = new Process { StartInfo = new ProcessStartInfo("mono", "WebTimeServer.exe -k" + Convert.ToBase64String(Key) + " " + file)
                { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            // MONO_IOMAP=all makes Mono resolve file paths case-insensitively and accept
            // backslashes.
            m_process.StartInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Both streams feed the same builder from event threads, hence the lock; Output takes
            // the same lock when it reads.
            DataReceivedEventHandler collect = (s, e) => { lock (m_output) m_output.AppendLine(e.Data); };
            m_process.OutputDataReceived += collect;
            m_process.ErrorDataReceived += collect;
            m_process.Start();
            // Asynchronous reading can only begin after Start; without it, nothing reaches the
            // buffer and WaitFor never succeeds.
            m_process.BeginOutputReadLine();
            m_process.BeginErrorReadLine();
        }

        /// <summary>
        /// Only used for s_client; it has no process or database, so Dispose returns at once.
        /// </summary>
        JobServer() { }

        public string Output { get { lock (m_output) return m_output.ToString(); } }

        /// <summary>
        /// Polls every 100 ms up to seconds × 10 times, so the default 60 gives 600 checks; the
        /// last check after the loop catches text that arrived during the final sleep.
        /// </summary>
        public bool WaitFor(string text, int seconds = 60)
        {
            for (int i = 0; i < seconds * 10 && !Output.Contains(text); i++)
                Thread.Sleep(100);
            return Output.Contains(text);
        }

        // A remoting proxy for a published object; the test process signs in as tssystem with the master's key.
        public T Get<T>(string uri)
        {
            if (s_client == null)
            {
                s_client = new JobServer();
                AuthenticationHelper.RegisterClientChannel("jobs", s_client, false);
            }
            // The proxy is built locally, so an unreachable server shows only on the first remote
            // call.
            return (T)Activator.GetObject(typeof(T), "tcp://localhost:" + Port + "/" + uri);
        }

        // Remoting calls go as tssystem until a database user signs in (as a client program does).
        static string s_user, s_password;
        public void SignIn(string user, string password)
        {
            // Ensures the client channel exists, so s_client is not null when the event is raised.
            Get<IComponentManager>("TsComponentManager");
            s_user = user;
            s_password = password;
            if (s_client.IdentityChanged != null) s_client.IdentityChanged(s_client, EventArgs.Empty);
        }

        /// <summary>
        /// Until SignIn runs, calls go as tssystem with the process key; after it, they go with the
        /// stored user and password for every server.
        /// </summary>
        public AuthenticationIdentity GetIdentity() { return s_user == null ? new AuthenticationIdentity("tssystem", Key, 0) : new AuthenticationIdentity(s_user, s_password); }
        public event EventHandler IdentityChanged;

        public void Dispose()
        {
            if (m_process == null) return;
            // Kills the server if it still runs before the database is disposed, so the server
            // never outlives its database.
            if (!m_process.HasExited) m_process.Kill();
            m_process.Dispose();
            Database.Dispose();
        }
    }

    // The licence runtime in place of 037 (which needs a signed licence): no licence object is valid, and what a
    // licence guards refuses; started with the parameter "licensed" (a test's own runtime) every object is valid.
    public class NoLicence : MarshalByRefObject, IComponentControl, ILicenseRuntime
    {
        /// <summary>
        /// Defaults to false, so when the four-argument setup is used alone every guarded call
        /// refuses.
        /// </summary>
        bool m_licensed;
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { master.registerComponent(this, Environment.MachineName, LicenseRuntimeCaller.ServiceUri); }
        /// <summary>
        /// A null parameter array counts as unlicensed; only an element equal to "licensed" turns
        /// licensing on.
        /// </summary>
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters) { m_licensed = parameters != null && Array.IndexOf(parameters, "licensed") >= 0; setup(master, cm, logLevel, logMask); }
        void Refuse() { if (!m_licensed) throw new InvalidOperationException("Not licensed"); }
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return LicenseRuntimeCaller.ServiceUri; } }
        /// <summary>
        /// A null lease keeps the remoted object alive for as long as the application domain lives.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
        /// <summary>
        /// The only check that answers with a bool rather than throwing.
        /// </summary>
        public bool IsLicenseObjectValid(string name) { return m_licensed; }
        public void LicenseObjectValid(int licenseId) { Refuse(); }
        public void LicenseObjectParameterEqualValid(int licenseId, int parameterId, object val) { Refuse(); }
        public void LicenseObjectParameterGreaterValid(int licenseId, int parameterId, object val) { Refuse(); }
        public void LicenseObjectParameterLessValid(int licenseId, int parameterId, object val) { Refuse(); }
        public void LicenseObjectValid(string name) { Refuse(); }
        public void LicenseObjectParameterEqualValid(string licenseName, string parameterName, object val) { Refuse(); }
        public void LicenseObjectParameterGreaterValid(string licenseName, string parameterName, object val) { Refuse(); }
        public void LicenseObjectParameterLessValid(string licenseName, string parameterName, object val) { Refuse(); }
        /// <summary>
        /// For example, an unlicensed runtime reports 0 users and a licensed one 100.
        /// </summary>
        public int MaxUsers() { return m_licensed ? 100 : 0; }
        /// <summary>
        /// Refuse runs before the value is built, so an unlicensed caller gets an exception and no
        /// customer data.
        /// </summary>
        public LicensedCustomer LicensedCustomer { get { Refuse(); return new LicensedCustomer { CustomerName = "Lanvo", CustomerId = "1" }; } }
        public LicenseSystemPeriod LicensePeriod { get { Refuse(); return new LicenseSystemPeriod { ValidFrom = "2000-01-01", ValidTo = "2099-12-31" }; } }
    }
}
