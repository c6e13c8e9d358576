/*
 * A small fixed-size form that asks for a user name and a password. It closes with OK or Cancel
 * and lets the caller read both values afterwards.
 */
using System.Windows.Forms;

namespace TsMasterConfig
{
    /// <summary>
    /// Asks for the user name and password the Bocif client signs in with.
    /// </summary>
    public class CredentialsDialog : Form
    {
        private TextBox usernameTextBox;
        private TextBox passwordTextBox;

        public CredentialsDialog()
        {
            Text = "Sign in to webTime";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new System.Drawing.Size(280, 110);
            Controls.Add(new Label { Text = "User name:", Location = new System.Drawing.Point(8, 11), AutoSize = true });
            usernameTextBox = new TextBox { Name = "usernameTextBox", Location = new System.Drawing.Point(90, 8), Width = 180 };
            Controls.Add(usernameTextBox);
            Controls.Add(new Label { Text = "Password:", Location = new System.Drawing.Point(8, 39), AutoSize = true });
            // The characters are masked on screen only; Password still returns the plain text.
            passwordTextBox = new TextBox { Name = "passwordTextBox", Location = new System.Drawing.Point(90, 36), Width = 180, UseSystemPasswordChar = true };
            Controls.Add(passwordTextBox);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(114, 72) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(195, 72) };
            Controls.Add(ok);
            Controls.Add(cancel);
            // Enter and Escape press these buttons, and each button's DialogResult closes the form
            // with that result.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Username
        {
            get { return usernameTextBox.Text; }
        }

        public string Password
        {
            get { return passwordTextBox.Text; }
        }
    }
}
