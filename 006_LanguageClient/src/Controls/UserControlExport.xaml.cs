/*
 * A WPF control that exports language text rows from the database to a compressed file in a folder
 * the user picks. Each time it gets focus it refills two list boxes with cultures, one for
 * standard texts and one for custom texts. Expanding one expander collapses the other and clears
 * that list's selection. Picking a folder enables the export button. Export loads the rows for
 * each selected culture, builds a file name from a system parameter and today's date, and passes
 * the rows to an Exporter whose progress messages are appended to the status text.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using LanguageClient.Classes;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;


namespace LanguageClient.Controls
{
    public partial class UserControlExport : UserControl
    {
        #region Class members

        /// <summary>
        /// Created once in the constructor and shared by every handler that reads texts or system
        /// parameters.
        /// </summary>
        private LanvoToDataContext _db;
        /// <summary>
        /// Null until a folder is picked; the folder handler sets it and enables the export button
        /// at the same time.
        /// </summary>
        private string _saveFolder;
        #endregion Class members

        #region Constructor and overrides
        /// <summary>
        /// Initializes a new instance of the <see cref="UserControlExport"/> class.
        /// </summary>
        public UserControlExport()
        {

            InitializeComponent();
            _db = new LanvoToDataContext(new MsSqlDatabase(), Global.Instance.MasterConfiguration.DatabaseConnectionString);

        }

        #endregion Constructor and overrides
        #region Event and delegates

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            tbStatus.Text = "";
            // Stops early when neither list has a selection, so no file name is built and no
            // Exporter is created.
            if (lbExportLanguages.SelectedItems.Count < 1 && lbExportCustom.SelectedItems.Count < 1)
            {
                tbStatus.Text += "No languages selected..";
                return;
            }
            // For example, a LastRun version of "2.1.0" becomes "2_1_0" in the name. First()
            // throws if the parameter row is missing.
            string exportFile = String.Format("{0}\\webTime_{1}_{2}",
                               _saveFolder,
                               _db.SystemParameters.Load(o => o.Key == "WebTimeServer.Version.LastRun").First().Value.Replace(".", "_"),
                                DateTime.Now.ToShortDateString().Replace('/', '-'));
            List<TextClone> resultList = new List<TextClone>();

            if (lbExportLanguages.SelectedItems.Count > 0)
            {
                foreach (var lang in lbExportLanguages.SelectedItems)
                {
                    // An IsCustoom value of "0" selects the non-custom rows for this culture. Its
                    // name is then added in brackets, for example "[de-DE]".
                    resultList.AddRange(SyncHelper.GetTextClonesFromDbText(_db.Text.Load(t => t.LanguageId == ((CultureInfo)lang).Name & t.IsCustoom == "0"), false));
                    exportFile += String.Format("[{0}]", ((CultureInfo)lang).Name);
                }
                // Standard exports end in ".xml.gz", while custom exports end in "_Custom.xml.gz".
                exportFile += ".xml.gz";
            }

            if (lbExportCustom.SelectedItems.Count > 0)
            {
                foreach (var lang in lbExportCustom.SelectedItems)
                {
                    resultList.AddRange(SyncHelper.GetTextClonesFromDbText(_db.Text.Load(t => t.LanguageId == ((CultureInfo)lang).Name & t.IsCustoom == "1"), false));
                    exportFile += String.Format("[{0}]", ((CultureInfo)lang).Name);
                }
                exportFile += "_Custom.xml.gz";
            }


            Exporter exporter = new Exporter(resultList, exportFile, true);
            exporter.FlowChanged += new FlowChangeEventHandler(exporter_FlowChanged);
            exporter.FlowComplete += new FlowCompleteEventHandler(exporter_FlowComplete);

            // Both handlers are attached before Run, so the status box receives every message Run
            // raises.
            exporter.Run();
        }

        void exporter_FlowComplete(object sender, FlowCompleteArgs e)
        {
            // Messages are appended with no separator, so they rely on their own line breaks or
            // spacing.
            tbStatus.Text += e.Message;
        }

        void exporter_FlowChanged(object sender, FlowChangeArgs e)
        {
            tbStatus.Text += e.Message;
        }


        private void btnChooseExportFolder_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var fd = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = fd.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                _saveFolder = fd.SelectedPath;
                btnExport.IsEnabled = true;
            }
        }

        /// <summary>
        /// Handles the GotFocus event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clearing and refilling on every focus rebuilds the lists and also drops any earlier
            // selection.
            lbExportLanguages.Items.Clear();
            // This query does not filter on IsCustoom, so a culture appears here if any of its
            // rows has a language other than sv-SE or en-GB.
            var languages = _db.Text.Load(l => l.LanguageId != "sv-SE" & l.LanguageId != "en-GB").Select(t => t.LanguageId).Distinct();
            foreach (string lang in languages)
            {
                // The CultureInfo constructor throws if a stored LanguageId is not a recognised
                // culture name.
                lbExportLanguages.Items.Add(new CultureInfo(lang));
            }

            lbExportCustom.Items.Clear();
            languages = _db.Text.Load(l => l.IsCustoom == "1").Select(t => t.LanguageId).Distinct();
            foreach (string lang in languages)
            {
                lbExportCustom.Items.Add(new CultureInfo(lang));
            }
        }

        private void control_GotFocus(object sender, RoutedEventArgs e)
        {
            // Marks the routed GotFocus event as handled so it stops bubbling to ancestor
            // elements.
            e.Handled = true;
        }

        private void expanderCustom_Expanded(object sender, RoutedEventArgs e)
        {
            if (expanderLanguage == null) return; // for some reason the expander Expanded is fired up in InitalizedComponent, so we need to check for reference
            // Collapsing the other expander and clearing its list keeps selections to one list at
            // a time.
            expanderLanguage.IsExpanded = false;
            lbExportLanguages.SelectedItems.Clear();
        }

        private void expanderLanguage_Expanded(object sender, RoutedEventArgs e)
        {
            if (expanderCustom == null) return; // for some reason the expander Expanded is fired up in InitalizedComponent, so we need to check for reference
            expanderCustom.IsExpanded = false;
            lbExportCustom.SelectedItems.Clear();
        }
        #endregion Event and delegates


    }

}
