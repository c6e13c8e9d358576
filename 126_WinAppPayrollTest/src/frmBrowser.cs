/*
 * A form with a path box docked on top, a file list on the left and a read-only text view filling
 * the rest. Every edit of the path relists the files of that folder and clears the view, and
 * choosing a file reads its whole text into the view.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace WinAppPayrollTest
{
    /// <summary>
    /// Browses the files of a folder (the working folder to begin with) and shows the text of the
    /// file chosen, e.g. a payroll file just published.
    /// </summary>
    public class frmBrowser : Form
    {
        private TextBox txtPath;
        private ListBox lstFiles;
        private TextBox txtContent;

        public frmBrowser()
        {
            Text = "Browser";
            Width = 700;
            Height = 500;
            txtPath = new TextBox { Name = "txtPath", Dock = DockStyle.Top, Text = Environment.CurrentDirectory };
            lstFiles = new ListBox { Name = "lstFiles", Dock = DockStyle.Left, Width = 250 };
            txtContent = new TextBox { Name = "txtContent", Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
            // Controls are added fill first and top last because WinForms docks in reverse order
            // of adding, so the path box and the list take their space before the text view fills
            // what remains.
            Controls.Add(txtContent);
            Controls.Add(lstFiles);
            Controls.Add(txtPath);
            txtPath.TextChanged += (s, e) => ListFiles();
            lstFiles.SelectedIndexChanged += (s, e) => ShowFile();
            ListFiles();
        }

        private void ListFiles()
        {
            lstFiles.Items.Clear();
            txtContent.Text = string.Empty;
            // A path that is not an existing folder leaves the list empty, so typing a path letter
            // by letter does no harm.
            if (!Directory.Exists(txtPath.Text))
                return;
            foreach (string file in Directory.GetFiles(txtPath.Text))
                lstFiles.Items.Add(Path.GetFileName(file));
        }

        private void ShowFile()
        {
            // A cleared list has no selected item, and then nothing is read.
            if (lstFiles.SelectedItem == null)
                return;
            txtContent.Text = File.ReadAllText(Path.Combine(txtPath.Text, (string)lstFiles.SelectedItem));
        }
    }
}
