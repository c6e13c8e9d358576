/*
 * Runs a master inside the test process to check the component manager's lookups, and checks the
 * logger. The lookups are by name, by type and by generic interface. The logger checks are the
 * request id stamped per thread, the refusal of unregistered logger names and tolerance of bad
 * configuration. The master is created lazily once and shared by both registry tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using master;
using PRITANEX.Logger;
using Xunit;
using Zalnebex.LanvoTo.Component;

namespace Server.Tests
{
    public class ComponentRegistryTests
    {
        class InProcessMaster : Master
        {
            /// <summary>
            /// The file comes from ServerProcess.Config with TCP port 0, which leaves the port
            /// unspecified in the written configuration.
            /// </summary>
            public InProcessMaster(string file) : base(file, new GeneralOptions(false, false, null)) { }
            /// <summary>
            /// Exposes the master's m_cm field so the tests can query the registry directly.
            /// </summary>
            public ComponentManager Cm { get { return m_cm; } }
        }

        // One master per test process: TsMaster and TsComponentManager are published under fixed names.
        static readonly Lazy<ComponentManager> s_cm = new Lazy<ComponentManager>(() =>
            new InProcessMaster(ServerProcess.Config(0, "Server.Tests.dll;alpha", "Server.Tests.dll;beta")).Cm);

        [Fact]
        public void LooksUpComponentsByNameAndType()
        {
            ComponentManager cm = s_cm.Value;
            TestComponent alpha = cm.getComponent<TestComponent>("alpha");
            Assert.Equal("alpha", alpha.name);
            Assert.Same(alpha, cm.getComponents("alpha").Single());
            // An unknown name gives null, not an empty sequence.
            Assert.Null(cm.getComponents("none"));
            // The component exists but does not implement the requested type, so the lookup gives
            // null.
            Assert.Null(cm.getComponent<IDisposable>("alpha"));
            // Lookup by type returns every matching component in registration order: alpha, then
            // beta.
            Assert.Equal(new[] { "alpha", "beta" }, cm.getComponents<IComponentControl>().Select(c => c.name));
            Assert.Same(alpha, cm.getComponent(typeof(IComponentControl)));
            Assert.Same(alpha, cm.getComponentFirstOrNull<ITestStore<int>>());
            Assert.Null(cm.getComponentFirstOrNull<IDisposable>());
        }

        [Fact]
        public void GenericInterfaceLookupComparesTypeArguments()
        {
            ComponentManager cm = s_cm.Value;
            Assert.Same(cm.getComponent<TestComponent>("alpha"), cm.getComponent<ITestStore<int>>());
            // TestComponent implements ITestStore<int> only, so asking for ITestStore<string>
            // finds nothing; the type arguments take part in the match.
            Assert.Null(cm.getComponent(typeof(ITestStore<string>)));
        }
    }

    public class LoggerTests
    {
        /// <summary>
        /// The pattern writes request property, logger name and message separated by '|', so the
        /// asserts can match exact substrings.
        /// </summary>
        const string Config = "<log4net><appender name='c' type='log4net.Appender.ConsoleAppender'><layout type='log4net.Layout.PatternLayout'>" +
            "<conversionPattern value='%property{req}|%logger|%message%newline'/></layout></appender><root><level value='INFO'/><appender-ref ref='c'/></root></log4net>";

        [Fact]
        public void LogsWithTheRequestIdOfTheThread()
        {
            // Console output is redirected before Configure runs, so the console appender writes
            // into the StringWriter. The finally block restores the real writer even when an
            // assert fails.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                LogHandler.Configure(Config);
                Log log = LogHandler.CreateLogger("test.log");
                // The request id belongs to the calling thread. The second thread never begins a
                // request, so its line carries Guid.Empty.
                log.BeginRequest();
                log.Info("hello {0}", 1);
                Thread other = new Thread(() => log.Info("other"));
                other.Start();
                other.Join();
                Assert.Contains(log.Request + "|test.log|hello 1", output.ToString());
                Assert.Contains(Guid.Empty + "|test.log|other", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void UnregisteredLoggerNameIsRejected()
        {
            // Only names declared with the assembly Register attribute are accepted, such as
            // test.log in TestComponent.cs.
            Assert.Throws<ArgumentException>(() => LogHandler.CreateLogger("not.registered"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<log4net")]
        public void BadConfigurationDoesNotThrow(string configuration)
        {
            // Both a null configuration and truncated XML must be absorbed; the test passes by not
            // throwing.
            LogHandler.Configure(configuration);
        }
    }
}
