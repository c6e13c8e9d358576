using System;
using System.Threading;
using Zalnebex.LanvoTo.Component;

namespace master
{
    /// <summary>
    ///  WebTimeServer.exe [-d] [-v] [-k&lt;base64 key&gt;] &lt;configuration file&gt; runs the master;
    ///  WebTimeServer.exe -p&lt;tcp port&gt; -i&lt;computer&gt; &lt;master uri&gt; -k&lt;base64 key&gt; [-a] (see Master.activate) a component manager.
    /// </summary>
    public static class Program
    {
        private static ManualResetEvent s_terminated = new ManualResetEvent(false);

        public static int Main(String[] args)
        {
            bool debug = false, verbose = false, domainAuth = false;
            int tcpPort = 0;
            String computerName = null, target = null;
            byte[] authKey = null;
            foreach (String arg in args)
            {
                if (arg.StartsWith("-d")) debug = true;
                else if (arg.StartsWith("-v")) verbose = true;
                else if (arg.StartsWith("-a")) domainAuth = true;
                else if (arg.StartsWith("-p")) tcpPort = int.Parse(arg.Substring(2));
                else if (arg.StartsWith("-i")) computerName = arg.Substring(2);
                else if (arg.StartsWith("-k")) authKey = Convert.FromBase64String(arg.Substring(2));
                else target = arg;
            }
            if (target == null)
            {
                Console.WriteLine("Usage: WebTimeServer [-d] [-v] [-k<key>] <configuration file>\n       WebTimeServer -p<tcp port> -i<computer> <master uri> -k<key> [-a]");
                return 1;
            }

            GeneralOptions options = new GeneralOptions(debug, verbose, authKey);
            try
            {
                if (tcpPort != 0)
                    new RemoteManager(tcpPort, domainAuth, computerName, target, options);
                else
                    new Master(target, options);
            }
            catch (Exception exc)
            {
                Console.Error.WriteLine(exc.Message);
                return 1;
            }
            s_terminated.WaitOne();
            return 0;
        }

        public static void terminate()
        {
            s_terminated.Set();
        }

        // A component manager on another computer, loading components on behalf of the master at masterUri.
        private class RemoteManager : MasterBase
        {
            public RemoteManager(int tcpPort, bool domainAuth, String computerName, String masterUri, GeneralOptions options) : base(options)
            {
                m_tcpPort = tcpPort;
                m_domainAuth = domainAuth;
                m_authKey = options.m_authKey;
                registerRemotingChannel();
                m_cm = new ComponentManager(this, masterUri, options);
                ((IMaster)Activator.GetObject(typeof(IMaster), masterUri)).registerComponentManager(computerName);
            }
        }
    }
}
