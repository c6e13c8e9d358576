/*
 * Edits a file-content value with a label that shows the chosen path and a Browse button. Browse
 * opens a file dialog filtered by the description. On OK the label shows the path, a ByteArray
 * built from that path is stored as the value, and OnValueChanged is raised. Outside value changes
 * only rewrite the label. No event lock is needed because neither control has a handler that
 * writes back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public class FileDataValueEditor : ValueEditor
    {
        Label filenameLabel;
        Button browseButton;

        protected override Control CreateEditor()
        {
            // Fixed 23-pixel row that holds the filling label and the fixed-width button.
            Panel panel = new Panel();
            panel.Height = 23;

            filenameLabel = new Label();
            filenameLabel.AutoSize = false;
            filenameLabel.TextAlign = ContentAlignment.MiddleLeft;
            filenameLabel.Dock = DockStyle.Fill;
            filenameLabel.Text = LocalizedStrings.LabelNoFile;
            filenameLabel.Height = 23;

            panel.Controls.Add(filenameLabel);

            browseButton = new Button();
            browseButton.Text = LocalizedStrings.ButtonBrowse;
            browseButton.Click += new EventHandler(browseButton_Click);
            // Docked right at 75 pixels so that the label, docked to fill, takes the rest of the
            // width.
            browseButton.Dock = DockStyle.Right;
            browseButton.Width = 75;
            browseButton.Height = 23;

            panel.Controls.Add(browseButton);

            ApplyTooltip(filenameLabel);
            ApplyTooltip(browseButton);

            return panel;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            FileDataValueDescription valueDescription = (FileDataValueDescription)description;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = valueDescription.Filter;
            dialog.RestoreDirectory = true;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Any exception from building or storing the file data is reported in an error
                // message box instead of propagating.
                try
                {
                    //update the UI and the value
                    filenameLabel.Text = dialog.FileName;

                    value.SetCurrentValue(new ByteArray(dialog.FileName));
                    OnValueChanged();
                }
                catch (Exception)
                {
                    MessageBox.Show(LocalizedStrings.MessageFileOpenError, LocalizedStrings.CaptionFileOpenError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        protected override void OnValueChangedInternal()
        {
            if (!value.IsNull)
            {
                filenameLabel.Text = value.ToString();
            }
            else
            {
                // A null value clears the label rather than restoring the no-file text set at
                // creation.
                filenameLabel.Text = string.Empty;
            }
        }
    }
}
