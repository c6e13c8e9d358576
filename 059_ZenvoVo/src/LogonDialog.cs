/*
 * Shows a fixed-size modal logon dialog that asks for user name and password, plus a domain when
 * useDomain is set, and shows the last error in red. The constructor stacks rows through AddField,
 * which moves a y offset shared by ref. That way the error label and buttons always sit below
 * however many fields were added. What was typed is read back through Domain, UserName and
 * Password.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenvoVo
{
    /// <summary>
    /// Asks for user name and password (and the domain when the server logs on against a Windows
    /// domain), showing the error of the last attempt.
    /// </summary>
    public class LogonDialog : Form
    {
        TextBox domainTextBox;
        TextBox userNameTextBox;
        TextBox passwordTextBox;
        Label errorLabel;

        public LogonDialog(string userName, bool useDomain, string domain)
        {
            Text = "Logga in";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            // With a domain field, the boxes sit at 12, 40 and 68, the error label at 96 and the
            // buttons at 132; without it, every row moves up 28.
            int y = 12;
            if (useDomain)
                domainTextBox = AddField("Domän", domain, ref y);
            userNameTextBox = AddField("Användarnamn", userName, ref y);
            passwordTextBox = AddField("Lösenord", null, ref y);
            passwordTextBox.UseSystemPasswordChar = true;
            passwordTextBox.Name = "passwordTextBox";
            userNameTextBox.Name = "userNameTextBox";
            errorLabel = new Label { Location = new Point(12, y), Size = new Size(300, 32), ForeColor = Color.Red };
            y += 36;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(156, y) };
            Button cancel = new Button { Text = "Avbryt", DialogResult = DialogResult.Cancel, Location = new Point(237, y) };
            Controls.AddRange(new Control[] { errorLabel, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // Height is the button row plus 34: 166 with a domain field, 138 without.
            ClientSize = new Size(324, y + 34);
            // A known user name puts the caret in the password box; otherwise focus goes to the
            // first text box.
            if (!String.IsNullOrEmpty(userName))
                ActiveControl = passwordTextBox;
        }

        TextBox AddField(string label, string value, ref int y)
        {
            // The label is 3 pixels lower than its box so their texts line up; each row takes 28
            // pixels.
            Controls.Add(new Label { Text = label, Location = new Point(12, y + 3), Size = new Size(100, 20) });
            TextBox textBox = new TextBox { Text = value, Location = new Point(112, y), Width = 200 };
            Controls.Add(textBox);
            y += 28;
            return textBox;
        }

        public void SetLastError(string error)
        {
            errorLabel.Text = error;
        }

        public string Domain
        {
            // Null, not empty, when the dialog was built without the domain field.
            get { return domainTextBox == null ? null : domainTextBox.Text; }
        }

        public string UserName
        {
            get { return userNameTextBox.Text; }
        }

        public string Password
        {
            get { return passwordTextBox.Text; }
        }
    }
}
