/*
 * Lets the user pick data groups, then exports that part of the organization to a gzip-compressed
 * XML file on a background thread. The click handler stores the file name and a pipe-joined
 * include string in fields, starts a one-second timer and runs the worker. The worker fetches the
 * organization, strips identifiers by reflection and serializes it. The completion handler
 * restores the UI, clears the client and reports the outcome.
 */
using System;
using System.IO;
using System.Reflection;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Collections;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Authentication;
using System.Text;
using System.Windows.Forms;

namespace TsMasterConfig
{
    public partial class ExportConfigurationPanel : ConfigurationPanel
    {
        /// <summary>
        /// Built lazily from ConfigurationState and set back to null after every run, so each
        /// export reads the current configuration.
        /// </summary>
        private BocifClient client;
        /// <summary>
        /// Set on the UI thread before RunWorkerAsync and read by the worker; this also holds for
        /// include.
        /// </summary>
        private string filename;
        private Stopwatch stopwatch;
        private string include;

        public ExportConfigurationPanel()
        {
            InitializeComponent();
            AddExportObjects();
        }

        /// <summary>
        /// Each entry starts checked; the list box shows an item's Name through
        /// ExportObject.ToString.
        /// </summary>
        private void AddExportObjects()
        {
            exportObjectsListBox.Items.Add(
                new ExportObject("Settings", "setting/terminalsetting/terminaltimezone|setting/terminalsetting/terminalossoftware|setting/terminalsetting/terminalappsoftware"),
                true);

            exportObjectsListBox.Items.Add(
                new ExportObject("Schedules", "namedperiod|scheduleintervaltype|plannedschedule/plannedscheduledetails"),
                true);

            exportObjectsListBox.Items.Add(
                new ExportObject("Accounts", "accountgroup/account|accountdomain"),
                true);
            
            exportObjectsListBox.Items.Add(
                new ExportObject("Contracts", "namedperiod|salaryperiod|contract/contractreason/registrationreasongroup/registrationreason|contract/contractnamedperiodreference|contract/contractscheduleintervaltypereference|contract/contractaccountreference|contract/contractregistrationreasonreference|contract/contractrule/contractrulenamedperiodreference|contract/contractrule/contractrulescheduleintervaltypereference|contract/contractrule/contractruleaccountreference|contract/contractrule/contractruleregistrationreasonreference|contract/contractrule/contractruleinterval/scheduleintervaltype|contract/contractrule/contractruleinterval/account|contract/contractrule/contractruleinterval/registrationreason"),
                true);

            exportObjectsListBox.Items.Add(
                new ExportObject("Rights Groups", "rightsgroup"),
                true);

            exportObjectsListBox.Items.Add(
                new ExportObject("Payroll Systems", "payrollsystem/payrollaccountcode/account"),
                true);
        }

        /// <summary>
        /// Joins the Includes of the checked items with "|". With Accounts and Rights Groups
        /// checked this gives "accountgroup/account|accountdomain|rightsgroup". With nothing
        /// checked it gives an empty string. Paths shared by two groups, such as namedperiod, are
        /// not de-duplicated.
        /// </summary>
        private string GetInclude()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ExportObject _object in exportObjectsListBox.CheckedItems)
            {
                if (sb.Length > 0) sb.Append("|");
                sb.Append(_object.Includes);
            }
            return sb.ToString();
        }

        private void startExportButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "webTime Export Files (*.xml.gz)|*.xml.gz";
                saveFileDialog.FileName = string.Format("webTime_Export_{0:yyyyMMdd-HHmmss}.xml.gz", DateTime.Now);
                saveFileDialog.RestoreDirectory = true;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // A null result after creation means no credentials are configured, so the
                    // export stops before any UI state is changed.
                    if (client == null) client = BocifClient.FromMasterConfiguration(ConfigurationState);
                    if (client == null)
                    {
                        statusLabel.Text = "No credentials supplied.";
                        return;
                    }
                    filename = saveFileDialog.FileName;
                    include = GetInclude();
                    progressBar1.Style = ProgressBarStyle.Marquee;
                    // Disabling the inputs prevents a second RunWorkerAsync while the worker is
                    // busy.
                    startExportButton.Enabled = exportObjectsListBox.Enabled = false;
                    stopwatch = Stopwatch.StartNew();
                    exportTimer.Start();
                    exportBackgroundWorker.RunWorkerAsync();
                }
            }
        }

        private void exportTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan ts = stopwatch.Elapsed;
            // Whole minutes, then seconds padded to two digits: 125 seconds elapsed shows
            // "Exporting - 2:05".
            statusLabel.Text = String.Format("Exporting - {0:0}:{1:00}", (int)ts.TotalMinutes, ts.Seconds);
        }

        private void exportBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (client == null) client = BocifClient.FromMasterConfiguration(ConfigurationState);
            IOrganizationService org = client.GetOrganizationService();
            // The include string chosen in the dialog limits which related data is loaded.
            var organization = org.GetOrganizationWithInclude(OrganizationIdentifier.Default, ViewPeriod.Always, include);
            organization.Name = null;
            ClearIdentifiers(organization);
            ResourceSerializer.PrecompileSerializers();
            ResourceSerializer serializer = new ResourceSerializer();
            // FileMode.Create overwrites any existing file at the chosen path.
            using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                serializer.Serialize<Organization>(organization, fs, Encoding.UTF8, "gzip");
            }
        }

        /// <summary>
        /// Walks the object graph, recursing only into object[] arrays and types in the
        /// LanvoTo.WebTime.Bocif namespace. Strings and other framework types are skipped. Among
        /// public instance fields, an Id of type Identifier[] is filtered through
        /// ClearInternalIdentifier, any other Id is set to null, and every other field is visited
        /// recursively.
        /// </summary>
        private void ClearIdentifiers(object root)
        {
            if (root == null) return;

            Type type = root.GetType();
            if (!type.IsClass) return;
            if (type != typeof(object[]) && type.Namespace != "LanvoTo.WebTime.Bocif") return;

            if (type.IsArray)
            {
                foreach (var item in (IEnumerable)root)
                {
                    ClearIdentifiers(item);
                }
            }
            else
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (field.Name == "Id")
                    {
                        if (field.FieldType == typeof(Identifier[]))
                        {
                            field.SetValue(root, ClearInternalIdentifier((Identifier[])field.GetValue(root)));
                        }
                        else
                        {
                            field.SetValue(root, null);
                        }
                    }
                    else
                    {
                        ClearIdentifiers(field.GetValue(root));
                    }
                }
            }

        }

        /// <summary>
        /// Keeps only identifiers with a non-empty Source. For example, [Source "", Source "x"]
        /// becomes [Source "x"]. A null, empty or all-empty-Source array becomes null.
        /// </summary>
        private Identifier[] ClearInternalIdentifier(Identifier[] value)
        {
            if (value == null || value.Length == 0) return null;
            if (value.All(v => string.IsNullOrEmpty(v.Source))) return null;
            return value.Where(v => !string.IsNullOrEmpty(v.Source)).ToList().ToArray();
        }

        private void exportBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            exportTimer.Stop();
            progressBar1.Style = ProgressBarStyle.Blocks;
            startExportButton.Enabled = exportObjectsListBox.Enabled = true;
            // Clearing the client forces the next export to rebuild it from the current
            // configuration.
            client = null;
            if (e.Error != null)
            {
                if (e.Error is InvalidCredentialException)
                    statusLabel.Text = "Invalid credentials.";
                else if (e.Error is UnauthorizedAccessException)
                    statusLabel.Text = "Unauthorized.";
                else
                    statusLabel.Text = string.Format("Error exporting: {0}", e.Error.Message);
                return;
            }
            statusLabel.Text = "Data exported successfully";
        }
    }

    public class ExportObject
    {
        public string Name { get; set; }
        public string Includes { get; set; }

        public ExportObject(string name, string includes)
        {
            Name = name;
            Includes = includes;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
