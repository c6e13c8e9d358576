/*
 * A panel for editing the database connection string. It fills the text box from the configuration
 * state and writes it back on commit, but only after SqlConnectionStringBuilder has parsed it.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using TsMasterConfig;

namespace LanvoTo.Config
{
    /// <summary>
    /// The server's database connection string; one SqlConnectionStringBuilder cannot read is refused.
    /// </summary>
    public class DatabaseConfigurationPanel : ConfigurationPanel
    {
        private TextBox connectionStringTextBox;

        public DatabaseConfigurationPanel()
        {
            connectionStringTextBox = new TextBox { Name = "connectionStringTextBox", Location = new System.Drawing.Point(112, 8), Width = 260 };
            // Every keystroke marks the panel as changed.
            connectionStringTextBox.TextChanged += delegate { OnValueChanged(); };
            Controls.Add(new Label { Text = "Connection string:", Location = new System.Drawing.Point(8, 11), AutoSize = true });
            Controls.Add(connectionStringTextBox);
        }

        protected override void OnConfigurationStateChanged()
        {
            connectionStringTextBox.Text = ConfigurationState.DatabaseConnectionString;
        }

        protected override void OnCommitChanges()
        {
            // Throws ArgumentException for text that is no connection string.
            new SqlConnectionStringBuilder(connectionStringTextBox.Text);
            // Not reached when the parse throws, so the stored string is left unchanged and the
            // exception stops the save.
            ConfigurationState.DatabaseConnectionString = connectionStringTextBox.Text;
        }
    }
}
