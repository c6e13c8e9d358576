/*
 * A component the master loads from this test assembly. It registers itself with the master under
 * the name from its parameters and logs each start phase, so the process tests can check the order
 * in the output. The assembly attributes register the logger names used here and by the logger
 * tests. They also run tests one at a time, because the tests share fixed ports, a static client
 * identity and console redirection.
 */
using System;
using PRITANEX.Logger;
using Zalnebex.LanvoTo.Component;

[assembly: Register("test.component")]
[assembly: Register("test.log")]
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Server.Tests
{
    public interface ITestStore<T> { T Value { get; } }

    // Loaded by the master from this assembly; parameters: name[;fail] (fail: start() throws).
    public class TestComponent : MarshalByRefObject, IComponentControl, ITestStore<int>
    {
        /// <summary>
        /// Created when the type is first used; this relies on the Register("test.component")
        /// attribute above.
        /// </summary>
        static Log logger = LogHandler.CreateLogger("test.component");
        string m_name = "TestComponent";
        bool m_fail;

        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            // Without parameters, the component keeps the default name.
            setup(master, cm, logLevel, logMask, new string[0]);
        }

        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            if (parameters.Length > 0) m_name = parameters[0];
            // "fail" counts only as the second parameter: {"beta","fail"} gives name beta and a
            // start that throws.
            m_fail = parameters.Length > 1 && parameters[1] == "fail";
            master.registerComponent(this, Environment.MachineName, m_name);
        }

        public void start()
        {
            // The master test expects exactly this message in "Component beta failed to start:
            // refused".
            if (m_fail) throw new InvalidOperationException("refused");
            logger.Info("{0} start", m_name);
        }

        public void secondStart() { logger.Info("{0} secondStart", m_name); }
        public void stop(bool forced) { }
        public string name { get { return m_name; } }
        public int Value { get { return 1; } }
    }
}
