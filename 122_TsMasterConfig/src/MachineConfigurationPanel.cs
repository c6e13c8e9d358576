/*
 * A panel for one host. The account fields are written to the host on commit, but the settings of
 * the selected component are written to that HostComponent as soon as they are edited. Choosing a
 * component fills the editors while the updating flag is set, so that filling them, which raises
 * their change events, neither writes back nor marks the panel as changed.
 */
using System;
using System.Windows.Forms;

namespace TsMasterConfig
{
    /// <summary>
    /// One host of the configuration: the account it runs under and, for every component found in the
    /// server folder, whether it is loaded, its log level and its parameters (';'-separated).
    /// </summary>
    public class MachineConfigurationPanel : ConfigurationPanel
    {
        private Host host;
        private bool updating;
        private TextBox usernameTextBox;
        private TextBox passwordTextBox;
        private ListBox componentsListBox;
        private CheckBox enabledCheckBox;
        private LogLevelControl logLevelControl;
        private TextBox parametersTextBox;

        public MachineConfigurationPanel(Host host)
        {
            this.host = host;
            InitializeComponent();
        }

        protected override void OnConfigurationStateChanged()
        {
            usernameTextBox.Text = host.Username;
            passwordTextBox.Text = host.Password;
            componentsListBox.Items.Clear();
            // Reloading clears the list, so no component is selected afterwards.
            foreach (HostComponent component in host.Components)
                componentsListBox.Items.Add(component);
        }

        protected override void OnCommitChanges()
        {
            host.Username = usernameTextBox.Text;
            host.Password = passwordTextBox.Text;
        }

        private HostComponent SelectedComponent
        {
            get { return (HostComponent)componentsListBox.SelectedItem; }
        }

        private void componentsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            HostComponent component = SelectedComponent;
            // Showing a component must not configure it; only an edit does.
            updating = true;
            // With no selection the editors are disabled and keep whatever values they last
            // showed.
            enabledCheckBox.Enabled = logLevelControl.Enabled = parametersTextBox.Enabled = component != null;
            if (component != null)
            {
                LogLevel level;
                enabledCheckBox.Checked = component.Enabled;
                // A log level that cannot be parsed is shown as None, but the stored text stays
                // until the user picks a level.
                logLevelControl.Level = Enum.TryParse(component.LogLevel, out level) ? level : LogLevel.None;
                parametersTextBox.Text = component.Paramters;
            }
            updating = false;
        }

        private void enabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (updating || SelectedComponent == null)
                return;
            // Writes into the component right away, not at commit.
            SelectedComponent.Enabled = enabledCheckBox.Checked;
            OnValueChanged();
        }

        private void logLevelControl_LevelChanged(object sender, EventArgs e)
        {
            if (updating || SelectedComponent == null)
                return;
            // Stored as the enum name, which the parse on selection reads back.
            SelectedComponent.LogLevel = logLevelControl.Level.ToString();
            OnValueChanged();
        }

        private void parametersTextBox_TextChanged(object sender, EventArgs e)
        {
            if (updating || SelectedComponent == null)
                return;
            SelectedComponent.Paramters = parametersTextBox.Text;
            OnValueChanged();
        }

        private void InitializeComponent()
        {
            this.usernameTextBox = new TextBox { Name = "usernameTextBox", Location = new System.Drawing.Point(112, 8), Width = 260 };
            this.passwordTextBox = new TextBox { Name = "passwordTextBox", Location = new System.Drawing.Point(112, 34), Width = 260, UseSystemPasswordChar = true };
            this.componentsListBox = new ListBox { Name = "componentsListBox", Location = new System.Drawing.Point(8, 64), Size = new System.Drawing.Size(364, 120), DisplayMember = "ComponentName" };
            this.enabledCheckBox = new CheckBox { Name = "enabledCheckBox", Text = "Enabled", Location = new System.Drawing.Point(112, 192), Enabled = false };
            this.logLevelControl = new LogLevelControl { Name = "logLevelControl", Location = new System.Drawing.Point(112, 218), Width = 260, Enabled = false };
            this.parametersTextBox = new TextBox { Name = "parametersTextBox", Location = new System.Drawing.Point(112, 246), Width = 260, Enabled = false };
            this.componentsListBox.SelectedIndexChanged += new EventHandler(this.componentsListBox_SelectedIndexChanged);
            this.enabledCheckBox.CheckedChanged += new EventHandler(this.enabledCheckBox_CheckedChanged);
            this.logLevelControl.LevelChanged += new EventHandler(this.logLevelControl_LevelChanged);
            this.parametersTextBox.TextChanged += new EventHandler(this.parametersTextBox_TextChanged);
            this.Controls.Add(new Label { Text = "User:", Location = new System.Drawing.Point(8, 11), AutoSize = true });
            this.Controls.Add(this.usernameTextBox);
            this.Controls.Add(new Label { Text = "Password:", Location = new System.Drawing.Point(8, 37), AutoSize = true });
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.componentsListBox);
            this.Controls.Add(this.enabledCheckBox);
            this.Controls.Add(new Label { Text = "Log level:", Location = new System.Drawing.Point(8, 221), AutoSize = true });
            this.Controls.Add(this.logLevelControl);
            this.Controls.Add(new Label { Text = "Parameters:", Location = new System.Drawing.Point(8, 249), AutoSize = true });
            this.Controls.Add(this.parametersTextBox);
            this.Name = "MachineConfigurationPanel";
            this.Size = new System.Drawing.Size(386, 278);
        }
    }
}
