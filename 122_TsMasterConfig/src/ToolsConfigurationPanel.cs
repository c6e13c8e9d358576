/*
 * Lays out name, login and password fields, the password already filled by
 * ServiceUser.GeneratePassword and refilled by the Generate button, along with a create button and
 * a status label. A click on create refuses empty fields and opens a data context over an
 * MsSqlDatabase with the connection string held in ConfigurationState. It then calls
 * ServiceUser.Create with the three values and, once that returns, keeps the login and password as
 * temporary options. Every outcome, including an exception's message, ends up in the status label
 * rather than in a dialog.
 */
using System;
using System.Windows.Forms;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using TsMasterConfig;

namespace LanvoTo.Config
{
    /// <summary>
    /// Creates the service user and the administrators' rights group in the configured database
    /// (ServiceUser); the Bocif client of the import and export pages then signs in as that user.
    /// </summary>
    public class ToolsConfigurationPanel : ConfigurationPanel
    {
        private TextBox displayNameTextBox;
        private TextBox loginTextBox;
        private TextBox passwordTextBox;
        private Label statusLabel;

        public ToolsConfigurationPanel()
        {
            // Rows sit 26 pixels apart at y 8, 34 and 60, which leaves y 88 free for the buttons.
            displayNameTextBox = AddTextBox("displayNameTextBox", "Name:", 8);
            loginTextBox = AddTextBox("loginTextBox", "Login:", 34);
            passwordTextBox = AddTextBox("passwordTextBox", "Password:", 60);
            passwordTextBox.Text = ServiceUser.GeneratePassword();
            Button generateButton = new Button { Name = "generateButton", Text = "Generate", Location = new System.Drawing.Point(112, 88) };
            generateButton.Click += delegate { passwordTextBox.Text = ServiceUser.GeneratePassword(); };
            Button createButton = new Button { Name = "createButton", Text = "Create service user", Location = new System.Drawing.Point(200, 88), Width = 172 };
            createButton.Click += new EventHandler(createButton_Click);
            statusLabel = new Label { Name = "statusLabel", Location = new System.Drawing.Point(8, 120), Size = new System.Drawing.Size(364, 100) };
            Controls.Add(generateButton);
            Controls.Add(createButton);
            Controls.Add(statusLabel);
        }

        /// <summary>
        /// The label goes at x 8, three pixels below the box's top so the texts line up, and the
        /// box goes at x 112; only the box is returned and kept.
        /// </summary>
        private TextBox AddTextBox(string name, string label, int y)
        {
            TextBox textBox = new TextBox { Name = name, Location = new System.Drawing.Point(112, y), Width = 260 };
            Controls.Add(new Label { Text = label, Location = new System.Drawing.Point(8, y + 3), AutoSize = true });
            Controls.Add(textBox);
            return textBox;
        }

        private void createButton_Click(object sender, EventArgs e)
        {
            // An empty name, login or password is refused, as the Mail page refuses an empty field.
            if (displayNameTextBox.Text == String.Empty || loginTextBox.Text == String.Empty || passwordTextBox.Text == String.Empty)
            {
                // Only an exactly empty field is refused; a field of spaces passes this check.
                statusLabel.Text = "Name, login and password must not be empty.";
                return;
            }
            try
            {
                LanvoToDataContext dataContext = new LanvoToDataContext(new MsSqlDatabase(), ConfigurationState.DatabaseConnectionString);
                ServiceUser.Create(dataContext, displayNameTextBox.Text, loginTextBox.Text, passwordTextBox.Text);
                // Both options are set only after Create returns, so a failed creation leaves them
                // as they were.
                ConfigurationState.SetTempOption("serviceusername", loginTextBox.Text);
                ConfigurationState.SetTempOption("serviceuserpassword", passwordTextBox.Text);
                statusLabel.Text = "The service user " + loginTextBox.Text + " is in the database.";
            }
            catch (Exception ex)
            {
                statusLabel.Text = ex.Message;
            }
        }
    }
}
