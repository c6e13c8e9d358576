using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenvoVo
{
    /// <summary>
    /// Shows an unexpected error of a server call: its message, and the full exception text in a
    /// read-only box below.
    /// </summary>
    public class ErrorDialog : Form
    {
        public ErrorDialog(Exception exception)
        {
            Text = LocalizedStrings.CaptionGenericError;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            Label message = new Label { Name = "messageLabel", Text = exception.Message, Location = new Point(12, 12), Size = new Size(440, 40) };
            TextBox details = new TextBox
            {
                Text = exception.ToString(), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                Location = new Point(12, 56), Size = new Size(440, 160), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(377, 224), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.AddRange(new Control[] { message, details, ok });
            AcceptButton = CancelButton = ok;
            ClientSize = new Size(464, 256);
        }
    }
}
