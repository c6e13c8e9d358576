/*
 * A panel for the licence file in the application share. It shows the file's signature status, or
 * its customer and period, and installs a new file only after its signature checks as valid.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PRITANEX.License;
using TsMasterConfig;

namespace LanvoTo.Config
{
    /// <summary>
    /// The server's licence file (WebTimeServer.license in the share): shows whom it is signed for and
    /// its period, and installs another file only when its signature is valid.
    /// </summary>
    public class LicenseConfigurationPanel : ConfigurationPanel
    {
        private Label licenseLabel;

        public LicenseConfigurationPanel()
        {
            licenseLabel = new Label { Name = "licenseLabel", Location = new System.Drawing.Point(8, 8), Size = new System.Drawing.Size(364, 120) };
            Button installButton = new Button { Name = "installButton", Text = "Install...", Location = new System.Drawing.Point(8, 136) };
            installButton.Click += new EventHandler(installButton_Click);
            Controls.Add(licenseLabel);
            Controls.Add(installButton);
        }

        private string LicenseFilename
        {
            get
            {
                // Uses the committed share from the configuration state, not the text on the
                // installation panel, and falls back to the process's current folder when the
                // share is empty.
                string share = String.IsNullOrEmpty(ConfigurationState.ApplicationShare) ? Directory.GetCurrentDirectory() : ConfigurationState.ApplicationShare;
                return Path.Combine(share, ConfigurationState.DefaultLicenseName);
            }
        }

        protected override void OnConfigurationStateChanged()
        {
            LicenseVerifySignature.SignatureStatus status;
            if (!File.Exists(LicenseFilename))
            {
                licenseLabel.Text = LicenseFilename + " is missing: the server does not start without it.";
                return;
            }
            // When reading fails, the returned status is shown in place of the licence details.
            LicenseFile license = LicenseFileIO.Read(LicenseFilename, out status);
            if (license == null)
                licenseLabel.Text = String.Format("{0}: {1}", LicenseFilename, status);
            else
                licenseLabel.Text = String.Format("{0}\r\n{1}\r\n{2}", LicenseFilename, license.LicensedCustomer, license.LicenseSystemPeriod);
        }

        private void installButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "webTime License Files (*.license)|*.license";
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                LicenseVerifySignature.SignatureStatus status = LicenseVerifySignature.Verify(dlg.FileName);
                // An invalid file is reported with its own path, and the installed licence is not
                // touched.
                if (status != LicenseVerifySignature.SignatureStatus.Valid)
                {
                    licenseLabel.Text = String.Format("{0}: {1}", dlg.FileName, status);
                    return;
                }
                // Overwrites any existing licence, then reloads the label from the new file.
                File.Copy(dlg.FileName, LicenseFilename, true);
                OnConfigurationStateChanged();
            }
        }
    }
}
