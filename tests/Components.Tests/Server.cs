using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using master;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Remoting.Helpers;
using Zalnebex.LanvoTo.Component;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Components.Tests
{
    // WebTimeServer.exe run under mono from the test output folder on the shipped WebTimeServer.xml with another
    // TCP port, the shipped components that keep() accepts and the extra ones ("file;parameters").
    public sealed class Server : IDisposable, IIdentityProvider
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly byte[] Key = AuthenticationIdentity.GenerateRandomHash();
        static Server s_client;
        readonly Process m_process;
        readonly StringBuilder m_output = new StringBuilder();
        public readonly int Port;

        public Server(int port, Predicate<string> keep, params string[] extra) : this(port, null, keep, extra) { }

        // httpPrefix (when not null) replaces the shipped HTTP prefix.
        public Server(int port, string httpPrefix, Predicate<string> keep, params string[] extra)
        {
            Port = port;
            XmlSerializer serializer = new XmlSerializer(typeof(Hosts));
            Hosts hosts;
            using (FileStream s = File.OpenRead(Path.Combine(Dir, "WebTimeServer.xml")))
                hosts = (Hosts)serializer.Deserialize(s);
            hosts.m_tcpPort = port;
            hosts.m_tcpPortSpecified = true;
            if (httpPrefix != null) hosts.m_httpPort = httpPrefix;
            List<XMLComponent> components = hosts.m_hostComponents[0].m_component;
            components.RemoveAll(c => !keep(c.m_fileName));
            foreach (string e in extra)
            {
                string[] p = e.Split(new[] { ';' }, 2);
                components.Add(new XMLComponent { m_enabled = true, m_fileName = p[0], m_logLevel = LogObject.Level.Info, m_parameters = p[1] });
            }
            string file = Path.Combine(Dir, "components-" + port + ".xml");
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
        }

        Server() { }

        // The shipped components that start without a database: not the Bocif server (038), whose start needs one, nor the
        // payroll systems, import parts, contract controls and rules that look its services up (the contract and rule parts
        // start on a database in tests/Contracts.Server.Tests).
        public static bool WithoutDatabase(string f)
        {
            return f != "LanvoTo.Component.Organization.dll" && !f.StartsWith("LanvoTo.Payroll.") && f != "LanvoTo.Component.Import.dll" && !f.StartsWith("LanvoTo.Import.")
                && !f.StartsWith("LanvoTo.Rule.") && !(f.StartsWith("LanvoTo.Contract.") && f != "LanvoTo.Contract.WorkTimeReduction.dll");
        }

        public string Output { get { lock (m_output) return m_output.ToString(); } }

        public bool WaitFor(string text)
        {
            for (int i = 0; i < 300 && !Output.Contains(text); i++)
                Thread.Sleep(100);
            return Output.Contains(text);
        }

        public int WaitForExit()
        {
            if (!m_process.WaitForExit(30000)) return -1;
            m_process.WaitForExit();
            return m_process.ExitCode;
        }

        // A remoting proxy for a published object; the test process signs in as tssystem with the master's key.
        public T Get<T>(string uri)
        {
            if (s_client == null)
            {
                s_client = new Server();
                AuthenticationHelper.RegisterClientChannel("components", s_client, false);
            }
            return (T)Activator.GetObject(typeof(T), "tcp://localhost:" + Port + "/" + uri);
        }

        public AuthenticationIdentity GetIdentity() { return new AuthenticationIdentity("tssystem", Key, 0); }
        public event EventHandler IdentityChanged { add { } remove { } }

        public void Dispose()
        {
            if (!m_process.HasExited) m_process.Kill();
            m_process.Dispose();
        }
    }
}
