/*
 * A panel for the report logo. A check box chooses a custom image, and a file name, typed or
 * picked by browsing, names it. The settings object is taken from the configuration state, or from
 * the default settings when none are stored, and written back on commit.
 */
using System;
using System.Windows.Forms;
using TsMasterConfig;

namespace LanvoTo.Config
{
    /// <summary>
    /// The logo the server prints on its reports: the built-in one or an image file.
    /// </summary>
    public class LogoConfigurationPanel : ConfigurationPanel
    {
        private LogoSettings config;
        private CheckBox useCustomLogoCheckBox;
        private TextBox fileNameTextBox;

        public LogoConfigurationPanel()
        {
            useCustomLogoCheckBox = new CheckBox { Name = "useCustomLogoCheckBox", Text = "Use custom logo", Location = new System.Drawing.Point(8, 8), AutoSize = true };
            // The file box can be edited only while a custom logo is chosen; every toggle marks
            // the panel as changed.
            useCustomLogoCheckBox.CheckedChanged += delegate { fileNameTextBox.Enabled = useCustomLogoCheckBox.Checked; OnValueChanged(); };
            fileNameTextBox = new TextBox { Name = "fileNameTextBox", Location = new System.Drawing.Point(8, 36), Width = 280 };
            fileNameTextBox.TextChanged += delegate { OnValueChanged(); };
            Button browseButton = new Button { Name = "browseButton", Text = "Browse...", Location = new System.Drawing.Point(294, 35) };
            browseButton.Click += new EventHandler(browseButton_Click);
            Controls.Add(useCustomLogoCheckBox);
            Controls.Add(fileNameTextBox);
            Controls.Add(browseButton);
        }

        protected override void OnConfigurationStateChanged()
        {
            // Later commits edit and store this object.
            config = ConfigurationState.LogoSettings ?? LogoSettings.Default;
            useCustomLogoCheckBox.Checked = config.UseCustomLogo;
            fileNameTextBox.Text = config.FileName;
            // Set directly as well, because setting Checked to the value it already has raises no
            // CheckedChanged event.
            fileNameTextBox.Enabled = config.UseCustomLogo;
        }

        protected override void OnCommitChanges()
        {
            config.UseCustomLogo = useCustomLogoCheckBox.Checked;
            config.FileName = fileNameTextBox.Text;
            // Assigning it back stores the settings even when they came from the defaults.
            ConfigurationState.LogoSettings = config;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Images (*.png, *.jpg, *.gif, *.bmp)|*.png;*.jpg;*.gif;*.bmp";
                // Puts the chosen path in the text box, which raises TextChanged and so marks the
                // panel as changed.
                if (dlg.ShowDialog() == DialogResult.OK)
                    fileNameTextBox.Text = dlg.FileName;
            }
        }
    }
}
