/*
 * A panel for the application share and the Windows service. Its buttons call MasterService, and
 * the service's StatusChanged event updates the status line. The share text is written to the
 * configuration only on commit. Each configuration change reloads the text and refreshes the
 * service state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TsMasterConfig;

namespace LanvoTo.Config
{
    /// <summary>
    /// The server's program folder (share) and the Windows service: install, uninstall, start and
    /// stop through MasterService; the status line shows its state or the error of the last call.
    /// </summary>
    public class InstallationConfigurationPanel : ConfigurationPanel
    {
        private MasterService service;
        private TextBox shareTextBox;
        private Label statusLabel;

        public InstallationConfigurationPanel()
        {
            // Control.Invoke needs a window handle, so before the handle exists a callback is run
            // directly on the calling thread; after that it is marshalled to the UI thread.
            service = new MasterService(new FormsDispatcher(m => IsHandleCreated ? Invoke(m) : m.DynamicInvoke()));
            service.StatusChanged += new EventHandler(service_StatusChanged);

            shareTextBox = new TextBox { Name = "shareTextBox", Location = new System.Drawing.Point(112, 8), Width = 260 };
            shareTextBox.TextChanged += delegate { OnValueChanged(); };
            statusLabel = new Label { Name = "statusLabel", Location = new System.Drawing.Point(8, 70), Size = new System.Drawing.Size(364, 120) };
            Controls.Add(new Label { Text = "Share:", Location = new System.Drawing.Point(8, 11), AutoSize = true });
            Controls.Add(shareTextBox);
            // The account is set just before installing so the service uses the host account as it
            // is in the configuration state.
            AddButton("installButton", "Install", 8, delegate { SetCredentials(); service.Install(); });
            // The buttons are placed 90 pixels apart on one row: at 8, 98, 188 and 278.
            AddButton("uninstallButton", "Uninstall", 98, delegate { service.Uninstall(); });
            AddButton("startButton", "Start", 188, delegate { service.Start(); });
            AddButton("stopButton", "Stop", 278, delegate { service.Stop(); });
            Controls.Add(statusLabel);
        }

        private void AddButton(string name, string text, int x, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text, Location = new System.Drawing.Point(x, 38), Width = 85 };
            button.Click += click;
            Controls.Add(button);
        }

        /// <summary>
        /// The service runs under the account of the first host.
        /// </summary>
        private void SetCredentials()
        {
            // Uses the first host only, because of the break; with no hosts, no account is set
            // before Install.
            foreach (Host host in ConfigurationState.Hosts)
            {
                service.SetCredentials(host.Username, host.Password);
                break;
            }
        }

        protected override void OnConfigurationStateChanged()
        {
            shareTextBox.Text = ConfigurationState.ApplicationShare;
            // Refreshing raises StatusChanged, and that updates the status line.
            service.Refresh();
        }

        protected override void OnCommitChanges()
        {
            ConfigurationState.ApplicationShare = shareTextBox.Text;
        }

        private void service_StatusChanged(object sender, EventArgs e)
        {
            // An error from the last call takes the place of the state text until a call succeeds.
            Exception error = service.GetLastError();
            if (error != null)
                statusLabel.Text = error.Message;
            else
                statusLabel.Text = !service.IsInstalled ? "The service is not installed." : service.IsRunning ? "The service is running." : "The service is stopped.";
        }
    }
}
