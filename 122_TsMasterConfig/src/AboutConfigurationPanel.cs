/*
 * Shows the file version of the assembly that holds ConfigurationState, together with the
 * configured program and service names, and refreshes it whenever the configuration state changes.
 */
using System.Diagnostics;
using System.Windows.Forms;
using TsMasterConfig;

namespace LanvoTo.Config
{
    /// <summary>
    /// Names the program, its version and the server it configures.
    /// </summary>
    public class AboutConfigurationPanel : ConfigurationPanel
    {
        private Label infoLabel;

        public AboutConfigurationPanel()
        {
            infoLabel = new Label { Name = "infoLabel", Dock = DockStyle.Fill };
            Controls.Add(infoLabel);
        }

        protected override void OnConfigurationStateChanged()
        {
            // Read from the assembly file on each change, so the version shown is that of the
            // configuration library on disk.
            infoLabel.Text = string.Format("webTime Server Configuration {0}\r\nConfigures {1} (service \"{2}\").",
                FileVersionInfo.GetVersionInfo(typeof(ConfigurationState).Assembly.Location).FileVersion,
                ConfigurationState.ProgramName, ConfigurationState.DefaultServiceName);
        }
    }
}
