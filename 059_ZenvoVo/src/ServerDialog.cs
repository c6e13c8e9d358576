/*
 * Shows a fixed-size modal dialog that lists the configured server connections, with the first one
 * preselected, and a red label for the last connection error. The list holds the connection
 * objects themselves, so SelectedConnection hands back the chosen object directly.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZenvoVo
{
    /// <summary>
    /// Lets the user pick one of the configured server connections, showing the error of the last
    /// attempt to connect.
    /// </summary>
    public class ServerDialog : Form
    {
        ListBox connectionList;
        Label errorLabel;

        public ServerDialog(ServerConnections connections)
        {
            Text = "Välj server";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            // The items are the connection objects, and the list shows each one through its
            // ToString.
            connectionList = new ListBox { Name = "connectionList", Location = new Point(12, 12), Size = new Size(300, 120) };
            foreach (ServerConnection connection in connections.Connections)
                connectionList.Items.Add(connection);
            if (connectionList.Items.Count > 0)
                connectionList.SelectedIndex = 0;
            // Double-clicking closes the modal dialog with OK, but only when an entry is selected.
            connectionList.DoubleClick += (s, e) => { if (SelectedConnection != null) DialogResult = DialogResult.OK; };
            errorLabel = new Label { Location = new Point(12, 138), Size = new Size(300, 32), ForeColor = Color.Red };
            // OK closes the dialog even when the list is empty, so a caller reading
            // SelectedConnection must handle null.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(156, 174) };
            Button cancel = new Button { Text = "Avbryt", DialogResult = DialogResult.Cancel, Location = new Point(237, 174) };
            Controls.AddRange(new Control[] { connectionList, errorLabel, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(324, 208);
        }

        public void SetErrorMessage(string error)
        {
            errorLabel.Text = error;
        }

        public ServerConnection SelectedConnection
        {
            get { return connectionList.SelectedItem as ServerConnection; }
        }
    }
}
