/*
 * Holds the settings for an unattended setup and the steps that act on the master service. The
 * constructor keeps the settings object, and Cleanup stops the service before it uninstalls it.
 */
using System.Windows.Forms;
using LanvoTo.Bocif;
using LanvoTo.Config;
using System.Drawing.Design;
using System.Security.Principal;
using System.Net.Security;
using System.Configuration.Install;
using System.IO;
using PRITANEX.License;

namespace TsMasterConfig
{
    public class AutoConfigure
    {
        private AutoConfigureSettings settings;

        public AutoConfigure(AutoConfigureSettings settings, TextWriter output)
        {
            this.settings = settings;
        }
        public void Configure()
        {
            
        }
        static FormsDispatcher dispatcher;
        private void Cleanup()
        {
            // The dispatcher given to the service runs each delegate it is handed straight away,
            // through DynamicInvoke.
            var service = new MasterService(new FormsDispatcher(m => m.DynamicInvoke()));

            // Stop comes before Uninstall so that the service is no longer running when it is
            // removed.
            service.Stop();
            service.Uninstall();
        }
        
        
    }
    
    public class AutoConfigureSettings
    {
        public int TcpPort { get; set; }
        public string HttpPort { get; set; }

        public string AdminPassword { get; set; }
        public string LicenseFilename { get; set; }
        public string[] ImportFilenames { get; set; }
    }
}
