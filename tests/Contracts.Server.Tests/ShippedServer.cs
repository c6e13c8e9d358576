using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using master;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Remoting.Helpers;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Contracts.Server.Tests
{
    // WebTimeServer.exe under mono from the test output folder on the shipped WebTimeServer.xml, the licensing entry left out
    // (as Bocif.Server.Tests does), its database the SQL Server stand-in; the test process signs in as tssystem with the
    // master's key.
    public sealed class ShippedServer : IDisposable, IIdentityProvider
    {
        public readonly int Port;
        public readonly string Rest;
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly byte[] Key = AuthenticationIdentity.GenerateRandomHash();
        static bool s_channel;
        public readonly StandIn Database = new StandIn();
        readonly Process m_process;
        readonly StringBuilder m_output = new StringBuilder();

        // The server on the port (and the next for REST), its database holding what seed stores before it starts.
        public ShippedServer(int port = 10410, Action<StandIn> seed = null)
        {
            Port = port;
            Rest = "http://localhost:" + (port + 1) + "/webtime/rest/";
            if (seed != null) seed(Database);
            // The previous class's server was killed with connections open: its ports stay taken (TIME_WAIT) for up to a minute.
            for (int i = 0; i < 90 && !(Free(Port) && Free(Port + 1)); i++) Thread.Sleep(1000);
            var serializer = new XmlSerializer(typeof(Hosts));
            Hosts hosts;
            using (FileStream s = File.OpenRead(Path.Combine(Dir, "WebTimeServer.xml")))
                hosts = (Hosts)serializer.Deserialize(s);
            hosts.m_databaseConnectionString = Database.ConnectionString();
            hosts.m_tcpPort = Port;
            hosts.m_tcpPortSpecified = true;
            hosts.m_httpPort = Rest;
            hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll");
            // The test's own licence runtime (LicenseStandIn), as a test may hand one to LicenseRuntimeCaller.
            hosts.m_hostComponents[0].m_component.Insert(0, new XMLComponent { m_enabled = true, m_fileName = "Contracts.Server.Tests.dll", m_logLevel = Zalnebex.LanvoTo.Component.LogObject.Level.Info, m_parameters = "" });
            string file = Path.Combine(Dir, "contracts-" + Port + ".xml");
            using (FileStream s = File.Create(file))
                serializer.Serialize(s, hosts);
            m_process = new Process { StartInfo = new ProcessStartInfo("mono", "WebTimeServer.exe -k" + Convert.ToBase64String(Key) + " " + file)
                { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            DataReceivedEventHandler collect = (s, e) => { lock (m_output) m_output.AppendLine(e.Data); };
            m_process.OutputDataReceived += collect;
            m_process.ErrorDataReceived += collect;
            m_process.Start();
            m_process.BeginOutputReadLine();
            m_process.BeginErrorReadLine();
            WaitFor("HTTP Server REST started");
        }

        static bool Free(int port)
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, port);
            try { listener.Start(); return true; } catch (System.Net.Sockets.SocketException) { return false; } finally { listener.Stop(); }
        }

        public string Output { get { lock (m_output) return m_output.ToString(); } }

        public bool WaitFor(string text, int seconds = 60)
        {
            for (int i = 0; i < seconds * 10 && !Output.Contains(text) && !m_process.HasExited; i++)
                Thread.Sleep(100);
            return Output.Contains(text);
        }

        public T Get<T>(string uri)
        {
            if (!s_channel)
            {
                AuthenticationHelper.RegisterClientChannel("contracts", this, false); // the identity is the static key's
                s_channel = true;
            }
            return (T)Activator.GetObject(typeof(T), "tcp://localhost:" + Port + "/" + uri);
        }

        public AuthenticationIdentity GetIdentity() { return new AuthenticationIdentity("tssystem", Key, 0); }
        public event EventHandler IdentityChanged { add { } remove { } }

        public void Dispose()
        {
            if (!m_process.HasExited) m_process.Kill();
            m_process.WaitForExit();
            m_process.Dispose();
            Database.Dispose();
        }
    }
}
