using System.Drawing;
using System.Windows.Forms;

namespace DateSetEditorTest
{
    /// <summary>
    /// One part of a date set in the list editor: it turns itself back into a DateSet, describes
    /// itself (ToString) and is edited in a dialog around its part editor control.
    /// </summary>
    public abstract class DateSetItem
    {
        protected abstract DateSetPartEditorControl GetEditor();

        public abstract PRITANEX.Shared.DateSet.DateSet ToDateSet();

        /// <summary>
        /// Shows the part editor in a dialog; OK saves the input into this item and returns true.
        /// </summary>
        public bool Edit()
        {
            DateSetPartEditorControl editor = GetEditor();
            using (Form form = new Form())
            {
                Label label = new Label();
                label.Text = editor.Description;
                label.Location = new Point(8, 8);
                label.AutoSize = true;
                editor.Location = new Point(8, 30);
                editor.Height = editor.ActualHeight;
                editor.DateSet = this;
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Location = new Point(editor.Right - 160, editor.Bottom + 8);
                Button cancel = new Button();
                cancel.Text = "Avbryt";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.Location = new Point(editor.Right - 78, editor.Bottom + 8);
                form.Controls.AddRange(new Control[] { label, editor, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = form.MaximizeBox = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(editor.Right + 8, cancel.Bottom + 8);
                if (form.ShowDialog() != DialogResult.OK)
                    return false;
                editor.Save();
                return true;
            }
        }
    }
}
