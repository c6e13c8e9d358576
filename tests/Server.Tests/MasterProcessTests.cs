/*
 * Runs the server executable as separate mono processes and checks them over .NET remoting. One
 * master per test class is started with an enabled component, a component whose start fails and a
 * disabled component, and its collected output is checked for the startup order. Other tests start
 * their own processes on other ports, so they never clash with the fixture's master. They also
 * check that a component-manager process joins the master with the shared key, and that only
 * clients presenting that key are served. The client identity is process-wide state in
 * ClientIdentity, so each test sets it before its first remote call.
 */
using System;
using System.Runtime.Remoting;
using System.Security.Authentication;
using master;
using PRITANEX.Shared.Remoting;
using Xunit;
using Zalnebex.LanvoTo.Component;

namespace Server.Tests
{
    public class MasterFixture : IDisposable
    {
        public const int Port = 10102;
        /// <summary>
        /// Each entry is file;name[;fail], and a leading '-' disables it. Here alpha starts
        /// normally, beta's start() throws and gamma is never loaded.
        /// </summary>
        public readonly ServerProcess Master = ServerProcess.Master(Port, "Server.Tests.dll;alpha", "Server.Tests.dll;beta;fail", "-Server.Tests.dll;gamma");
        /// <summary>
        /// "beta secondStart" is the last message the order test expects, so tests begin only after
        /// both phases have run. WaitFor's false result is ignored here, so a master that starts
        /// slowly shows up as failing asserts in the tests.
        /// </summary>
        public MasterFixture() { Master.WaitFor("beta secondStart"); }
        public void Dispose() { Master.Dispose(); }
    }

    public class MasterProcessTests : IClassFixture<MasterFixture>
    {
        readonly MasterFixture m_fixture;
        public MasterProcessTests(MasterFixture fixture) { m_fixture = fixture; }

        static IComponentManager Manager(int port)
        {
            // GetObject only builds a proxy for the well-known name on that port. Connection and
            // credential errors therefore surface at the first method call, not here.
            return (IComponentManager)Activator.GetObject(typeof(IComponentManager), "tcp://localhost:" + port + "/TsComponentManager");
        }

        [Fact]
        public void MasterStartsEnabledComponentsInTwoPhases()
        {
            string output = m_fixture.Master.Output;
            // Each index is the first occurrence of a message, or -1 if it is missing. The loop
            // below requires strictly increasing indexes, so a missing or misplaced message fails.
            // For example, beta's start failure must fall between "alpha start" and "alpha
            // secondStart", and beta still receives secondStart.
            int[] order = { output.IndexOf("Loading Server.Tests.dll"), output.IndexOf("Registered component alpha"), output.IndexOf("Registered component beta"),
                output.IndexOf("alpha start"), output.IndexOf("Component beta failed to start: refused"), output.IndexOf("alpha secondStart"), output.IndexOf("beta secondStart") };
            Assert.True(order[0] >= 0, output);
            for (int i = 1; i < order.Length; i++) Assert.True(order[i] > order[i - 1], output);
            // The disabled component must leave no trace in the output: it is neither loaded nor
            // registered.
            Assert.DoesNotContain("gamma", output);
        }

        [Fact]
        public void MissingComponentFileFailsTheStart()
        {
            using (ServerProcess server = ServerProcess.Master(10103, "Missing.dll"))
            {
                // WaitForExit returns -1 if the process is still running after 30 s, so only a
                // real exit code of 1 passes.
                Assert.Equal(1, server.WaitForExit());
                Assert.Contains("Unable to start components in assemblyfile Missing.dll", server.Output);
                Assert.Contains("Terminating localhost", server.Output);
            }
        }

        [Fact]
        public void ComponentManagerProcessConnectsWithTheKey()
        {
            // Starts the executable without a configuration file. It is given the fixture master's
            // TsMaster URI and the same Base64 key, and it serves its own component manager on
            // 10104.
            using (ServerProcess cm = new ServerProcess("-p10104 -ilocalhost tcp://localhost:" + MasterFixture.Port + "/TsMaster -k" + Convert.ToBase64String(ServerProcess.Key)))
            {
                Assert.True(cm.WaitFor("connected"), cm.Output);
                ClientIdentity.UseSystem();
                IComponentManager manager = Manager(10104);
                Assert.Equal(Environment.MachineName, manager.computerName());
                // The components load inside the component-manager process, which logs "Loading",
                // but they register with the fixture's master, whose output is checked next.
                manager.load("Server.Tests.dll", LogObject.Level.Info, 0, new[] { "remote" });
                Assert.True(m_fixture.Master.WaitFor("Registered component remote"), m_fixture.Master.Output);
                Assert.Contains("Loading Server.Tests.dll", cm.Output);
            }
        }

        [Fact]
        public void ClientWithTheKeyIsServed()
        {
            ClientIdentity.UseSystem();
            Assert.Equal(Environment.MachineName, Manager(MasterFixture.Port).computerName());
        }

        [Theory]
        [InlineData("tssystem")]
        [InlineData("someone")]
        [InlineData(null)]
        public void ClientWithoutTheKeyIsRefused(string name)
        {
            // A null name presents no identity at all. The other cases use a random hash instead
            // of ServerProcess.Key, even with the "tssystem" user name that UseSystem presents.
            ClientIdentity.Use(name == null ? null : new AuthenticationIdentity(name, AuthenticationIdentity.GenerateRandomHash(), 0));
            Exception exc = Record.Exception(() => Manager(MasterFixture.Port).computerName());
            // The server sink throws InvalidCredentialException; an anonymous refusal reaches mono's client as a transport error.
            Assert.True(exc is InvalidCredentialException || (name == null && exc is RemotingException), "" + exc);
        }

        [Fact]
        public void TerminateEndsTheMasterProcess()
        {
            using (ServerProcess server = ServerProcess.Master(10105))
            {
                Assert.True(server.WaitFor("Using local component manager"), server.Output);
                ClientIdentity.UseSystem();
                Master master = (Master)Activator.GetObject(typeof(Master), "tcp://localhost:10105/TsMaster");
                // The call's outcome is recorded and not checked; the test judges termination only
                // by the exit code and the output.
                Record.Exception(() => master.terminate());
                // A requested termination exits with 0, unlike the failed start above, which exits
                // with 1.
                Assert.Equal(0, server.WaitForExit());
                Assert.Contains("Terminating localhost", server.Output);
            }
        }
    }
}
