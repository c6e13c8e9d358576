/*
 * Starts the server executable as a child process and collects everything it prints. It writes
 * test configuration files derived from the shipped one, and holds the authentication key for the
 * whole test process. Servers receive the key as -k in Base64, and ClientIdentity.UseSystem
 * presents the same key as tssystem, so the test process and its servers agree without extra
 * setup. WaitFor polls the collected output, WaitForExit bounds the wait for exit, and Dispose
 * kills any process still running. ClientIdentity keeps one registered client channel and swaps
 * the identity it presents.
 */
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

namespace Server.Tests
{
    // Runs WebTimeServer.exe from the test output folder under mono and collects what it prints.
    public sealed class ServerProcess : IDisposable
    {
        /// <summary>
        /// The output folder holds the executable, the shipped WebTimeServer.xml, Server.Tests.dll
        /// and the written test configurations.
        /// </summary>
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Generated once per test process and shared by every server started here and every
        /// UseSystem identity.
        /// </summary>
        public static readonly byte[] Key = AuthenticationIdentity.GenerateRandomHash();
        readonly Process m_process;
        readonly StringBuilder m_output = new StringBuilder();

        public ServerProcess(string arguments)
        {
            // The working directory is the output folder, so relative names such as
            // Server.Tests.dll resolve there.
            m_process = new Process { StartInfo = new ProcessStartInfo("mono", "WebTimeServer.exe " + arguments)
                { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            // One handler serves both streams. The lock is needed because stdout and stderr events
            // arrive on different threads, and lines are kept in arrival order.
            DataReceivedEventHandler collect = (s, e) => { lock (m_output) m_output.AppendLine(e.Data); };
            m_process.OutputDataReceived += collect;
            m_process.ErrorDataReceived += collect;
            m_process.Start();
            // Asynchronous reading can begin only after Start. Without these calls the
            // DataReceived events never fire.
            m_process.BeginOutputReadLine();
            m_process.BeginErrorReadLine();
        }

        // The shipped WebTimeServer.xml with another TCP port and only the given components (file;name[;fail], '-' first = disabled).
        public static string Config(int tcpPort, params string[] components)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Hosts));
            Hosts hosts;
            using (FileStream s = File.OpenRead(Path.Combine(Dir, "WebTimeServer.xml")))
                hosts = (Hosts)serializer.Deserialize(s);
            hosts.m_tcpPort = tcpPort;
            // Port 0 clears the Specified flag, so XmlSerializer leaves the port out of the
            // written file.
            hosts.m_tcpPortSpecified = tcpPort != 0;
            // Only the first host's component list is replaced; everything else in the shipped
            // file is kept.
            hosts.m_hostComponents[0].m_component.Clear();
            foreach (string c in components)
            {
                // Splitting with a limit of 2 keeps everything after the file name as one
                // parameter string. "-Server.Tests.dll;gamma" gives a disabled entry with
                // parameters "gamma". "Server.Tests.dll;beta;fail" gives parameters "beta;fail".
                // "Missing.dll" gives null parameters.
                string[] p = c.TrimStart('-').Split(new[] { ';' }, 2);
                hosts.m_hostComponents[0].m_component.Add(new XMLComponent { m_enabled = c[0] != '-', m_fileName = p[0], m_logLevel = LogObject.Level.Info, m_parameters = p.Length > 1 ? p[1] : null });
            }
            // One file per port, so a later call with the same port overwrites the earlier file.
            string file = Path.Combine(Dir, "test-" + tcpPort + ".xml");
            using (FileStream s = File.Create(file))
                serializer.Serialize(s, hosts);
            return file;
        }

        public static ServerProcess Master(int tcpPort, params string[] components)
        {
            return new ServerProcess("-k" + Convert.ToBase64String(Key) + " " + Config(tcpPort, components));
        }

        public string Output { get { lock (m_output) return m_output.ToString(); } }

        public bool WaitFor(string text)
        {
            // Polls up to 300 × 100 ms, about 30 s. The final check after the loop counts a match
            // that arrived during the last sleep.
            for (int i = 0; i < 300 && !Output.Contains(text); i++)
                Thread.Sleep(100);
            return Output.Contains(text);
        }

        public int WaitForExit()
        {
            // On timeout it returns -1 and leaves the process for Dispose. The parameterless wait
            // lets the asynchronous readers drain, so Output holds the last lines.
            if (!m_process.WaitForExit(30000)) return -1;
            m_process.WaitForExit();
            return m_process.ExitCode;
        }

        public void Dispose()
        {
            if (!m_process.HasExited) m_process.Kill();
            m_process.Dispose();
        }
    }

    // The test process's one authenticated client channel; the identity it presents can be switched.
    public class ClientIdentity : IIdentityProvider
    {
        static ClientIdentity s_instance;
        AuthenticationIdentity m_identity;

        /// <summary>
        /// The instance and its channel are created on the first call only; later calls just swap
        /// the identity.
        /// </summary>
        public static void Use(AuthenticationIdentity identity)
        {
            if (s_instance == null)
            {
                s_instance = new ClientIdentity();
                AuthenticationHelper.RegisterClientChannel("tests", s_instance, false);
            }
            s_instance.m_identity = identity;
            // Raised after the swap, so subscribers that call GetIdentity see the new identity.
            if (s_instance.IdentityChanged != null) s_instance.IdentityChanged(s_instance, EventArgs.Empty);
        }

        public static void UseSystem() { Use(new AuthenticationIdentity("tssystem", ServerProcess.Key, 0)); }

        /// <summary>
        /// This is null after Use(null), which is how a client with no identity is produced.
        /// </summary>
        public AuthenticationIdentity GetIdentity() { return m_identity; }
        public event EventHandler IdentityChanged;
    }
}
