/*
 * Lets the user pick a file, lists the languages an Importer reports for it, and imports the
 * languages selected in the list box. Progress messages from the importer are appended to the
 * status text.
 */
using System.Windows;
using System.Windows.Controls;
using LanguageClient.Classes;
using System.Windows.Forms;
using System.Linq;

namespace LanguageClient.Controls
{
    public partial class UserControlImport : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// A new importer is created for each opened file, and the import button always uses the
        /// one created last.
        /// </summary>
        private Importer _importer;

        public UserControlImport()
        {
            InitializeComponent();
        }

        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            var dr = ofd.ShowDialog();

            if (dr == DialogResult.OK)
            {
                _importer = new Importer(ofd.FileName);
                _importer.FlowChanged += imp_FlowChanged;
                var languages = _importer.GetLanguages();
                foreach (var lang in languages)
                {
                    lbImportLanguages.Items.Add(lang);
                }
                btnImport.IsEnabled = true;
                expanderLanguagesInFile.IsExpanded = true;
            }

        }

        private void imp_FlowChanged(object sender, FlowChangeArgs e)
        {
            // Each message is appended as it is, so any line breaks have to come from the message
            // itself.
            tbStatus.Text += e.Message;

        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            tbStatus.Text = "";
            if (lbImportLanguages.SelectedItems.Count < 1)
            {
                tbStatus.Text = "Choose language to import..";
                return;
            }

            // Cast throws if any selected item is not a CultureInfo, so the items added after
            // opening a file must be CultureInfo objects.
            var selected = lbImportLanguages.SelectedItems.Cast<System.Globalization.CultureInfo>().ToList<System.Globalization.CultureInfo>();
            _importer.ImportLanguagesAsync(selected);

        }
    }
}
