/*
 * A dialog that wraps a DateListEditor, limited to the date set kinds the operands allow, above a
 * strip with OK and Cancel. The editor holds all the state. Callers load a set with ParseDateSet
 * before showing the dialog, and after OK they read GetDateSet and GetDateSetDescription, which
 * pass the call straight to the editor.
 */
using System.Drawing;
using System.Windows.Forms;
using PRITANEX.Shared.Items;

namespace DateSetEditorTest
{
    /// <summary>
    /// The date set dialog: the list editor of the parts, limited to the kinds the operands allow,
    /// with OK and Cancel.
    /// </summary>
    public class DateSetEditor : Form
    {
        DateListEditor listEditor;

        public DateSetEditor(DateSetOperands operands)
        {
            Text = "Datumset";
            listEditor = new DateListEditor();
            listEditor.Dock = DockStyle.Fill;
            listEditor.EnableDateSetTypes(operands);
            Panel buttons = new Panel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 34;
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // The left edge comes from the panel's width before docking sizes it. The right anchor
            // then keeps that distance to the right edge as the panel widens.
            ok.Location = new Point(buttons.Width - 164, 6);
            Button cancel = new Button();
            cancel.Text = "Avbryt";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cancel.Location = new Point(buttons.Width - 82, 6);
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            // The Fill editor is added before the bottom panel because docking lays out the
            // later-added panel first. The editor then gets only the space above the buttons.
            Controls.Add(listEditor);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(360, 260);
        }

        public void ParseDateSet(PRITANEX.Shared.DateSet.DateSet dateSet)
        {
            listEditor.ParseDateSet(dateSet);
        }

        public PRITANEX.Shared.DateSet.DateSet GetDateSet()
        {
            return listEditor.GetDateSet();
        }

        public string GetDateSetDescription()
        {
            return listEditor.GetDateSetDescription();
        }
    }
}
