/*
 * A Windows Forms panel lets the user pick an XML or gzip-compressed XML file, loads and
 * deserializes it on one background worker, then sends it to the server on a second background
 * worker. The file's root element name selects an entry in a static table, which gives both the
 * type to deserialize into and the delegate that pushes the object through the client. The load
 * worker fills shared fields (type name, object, statistics) that the completion handler and the
 * import worker read later. The start button is enabled only after a load succeeds. The client is
 * built lazily from the configuration state and is cleared after every import and whenever that
 * state changes.
 */
namespace TsMasterConfig
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Security.Authentication;
    using System.Windows.Forms;
    using System.Xml;
    using PRITANEX.Collections;
    using LanvoTo.WebTime;
    using LanvoTo.WebTime.Bocif;
    using ResourceSerializer = LanvoTo.WebTime.Bocif.ResourceSerializer;

    public class ImportConfigurationPanel : ConfigurationPanel
    {
        /// <summary>
        /// Keys use the default case-sensitive string comparison, so the root element must match
        /// exactly, e.g. "Organization". Each entry pairs the type to deserialize with the delegate
        /// that sends the result. Organizations are created with a NowUntilForever period, and
        /// registrations go under the default organization identifier.
        /// </summary>
        private static readonly Dictionary<string, ImportDescription> importDescriptions =
            new Dictionary<string, ImportDescription>
            {
                {
                    "Organization",
                    new ImportDescription
                    {
                        DataType = typeof(Organization),
                        Importer = (c, o) => c.GetOrganizationService().CreateOrganization(
                            (Organization)o, ViewPeriod.NowUntilForever)
                    }
                },
                
                {
                    "Registrations",
                    new ImportDescription
                    {
                        DataType = typeof(Registration[]),
                        Importer = (c, o) =>
                                       {
                                           var registrationService = c.GetRegistrationService();

                                           // Registrations are sent one call per item in array
                                           // order; an exception ends the loop at that item and
                                           // reaches importWorker's completion handler as e.Error.
                                           foreach (var registration in (Registration[])o)
                                           {
                                               registrationService.CreateRegistration(
                                                   OrganizationIdentifier.Default, null, registration, ViewPeriod.NowUntilForever);
                                           }
                                       }
                    }
                }
            };

        /// <summary>
        /// These fields are written by the load worker on a background thread and read afterwards
        /// by the completion handler and the import worker.
        /// </summary>
        private string importFile;
        private object importObject;
        private string importType;
        private string importStatistics;

        /// <summary>
        /// Null means the dates in the file are kept; otherwise it holds the picked day with its
        /// time part dropped.
        /// </summary>
        private DateTime? updatedStartDate;
        
        /// <summary>
        /// Null forces the next start or import to build a new client from ConfigurationState.
        /// </summary>
        private BocifClient client;
        /// <summary>
        /// Started just before the timer so every tick has a running stopwatch to read.
        /// </summary>
        private Stopwatch importStopwatch;

        private IContainer components;
        private GroupBox importGroupBox;
        private Button browseButton;
        private Label infoLabel;
        private ProgressBar progressBar;
        private Button startImportButton;
        private Label statusLabel;
        private Panel panel1;
        private BackgroundWorker loadImportFileWorker;
        private BackgroundWorker importWorker;
        private Timer importTimer;
        private GroupBox optionsGroupBox;
        private DateTimePicker startDatePicker;
        private Label startDateLabel;
        private Label statisticsLabel;
        private CheckBox overrideDateCheckBox;

        public ImportConfigurationPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Clearing the cached client makes the next import pick up the changed settings.
        /// </summary>
        protected override void OnConfigurationStateChanged()
        {
            // Invalidate security credentials and
            // webTime server connection settings.
            this.client = null;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "webTime Import XML Files (*.xml, *.xml.gz)|*.xml;*.xml.gz";
            dlg.Multiselect = false;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Load the import file simultaneously (async) to display any errors.

                this.importFile = dlg.FileName;
                // Both buttons stay disabled while the worker runs so no second load or import can
                // start; the completion handler re-enables them.
                this.browseButton.Enabled = this.startImportButton.Enabled = false;
                this.progressBar.Style = ProgressBarStyle.Marquee;
                this.statusLabel.Text = String.Format("Opening {0}", dlg.SafeFileName);
                this.statusLabel.Visible = true;
                // importFile is assigned before the worker starts because DoWork reads it.
                this.loadImportFileWorker.RunWorkerAsync();
            }
        }

        private void startImportButton_Click(object sender, EventArgs e)
        {
            if (this.client == null)
                this.client = BocifClient.FromMasterConfiguration(this.ConfigurationState);

            // FromMasterConfiguration can yield null; the import is then not started and the
            // buttons stay as they were.
            if (this.client == null)
            {
                this.statusLabel.Text = "No credentials supplied.";
                return;
            }

            if (this.overrideDateCheckBox.Checked)
                this.updatedStartDate = this.startDatePicker.Value.Date;
            else
                this.updatedStartDate = null;

            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.statusLabel.Text = "Importing...";
            this.statusLabel.Visible = true;
            this.startImportButton.Enabled = this.browseButton.Enabled = false;
            // The elapsed-time display comes from this stopwatch, refreshed by the one-second
            // timer.
            this.importStopwatch = Stopwatch.StartNew();
            this.importTimer.Start();
            this.importWorker.RunWorkerAsync();
        }

        private void loadImportFileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The file is opened twice: this pass reads only up to the first element to learn the
            // type, and a fresh stream is opened for deserializing because a GZipStream cannot
            // seek back.
            this.importType = GetRootElement(this.OpenImportFile());

            ImportDescription import;
            // An unknown root name throws here; the BackgroundWorker passes it to the completion
            // handler, which shows it as a load error.
            if (!importDescriptions.TryGetValue(this.importType, out import))
                throw new ArgumentException("Unexpected import file type.");

            using (Stream importStream = this.OpenImportFile())
            {
                this.importObject = Deserialize(importStream, import.DataType, this.importType);
            }

            this.importStatistics = GetObjectStatistics(this.importObject);
        }

        private Stream OpenImportFile()
        {
            Stream inputStream = File.OpenRead(this.importFile);

            // Only the last extension counts, compared in lower case: "data.XML.GZ" gives ".gz"
            // and is decompressed, "data.xml" is read as is.
            if (Path.GetExtension(this.importFile).ToLower() == ".gz")
                inputStream = new GZipStream(inputStream, CompressionMode.Decompress);

            return inputStream;
        }

        private string GetRootElement(Stream stream)
        {
            using (XmlTextReader xml = new XmlTextReader(stream))
            {
                // With no resolver, external DTDs and entities are not fetched while probing the
                // file.
                xml.XmlResolver = null;

                // Declarations, comments and whitespace are skipped; the first element node's name
                // is returned, and a document with no element falls through to the exception.
                while (xml.Read())
                {
                    if (xml.NodeType == XmlNodeType.Element)
                        return xml.Name;
                }
            }

            throw new ArgumentException("Invalid XML data.");
        }

        private object Deserialize(Stream inputStream, Type type, string rootName)
        {
            ResourceSerializer.PrecompileSerializers();

            var serializer = new ResourceSerializer();
            return serializer.Deserialize(type, inputStream, null, false);
        }

        /// <summary>
        /// Statistics are only informational, so any exception yields an empty string, as does any
        /// object type other than Organization or a Registration array.
        /// </summary>
        private string GetObjectStatistics(object obj)
        {
            try
            {
                // Going forward some interface that exposes
                // statistics of interest on any implementing
                // object type might offer the more elegant path.

                var org = obj as Organization;
                if (org != null)
                {
                    // Materialized once so the unit count and the resource query do not walk the
                    // tree twice.
                    var orgUnits = org.Units.Flatten(u => u.SubUnits).ToList();
                    int resourceCount = orgUnits
                        .Where(u => u.Resources != null)
                        .SelectMany(u => u.Resources)
                        .Count();

                    // A null Contracts or Schedules section counts as zero rather than failing.
                    int contractCount = org.Contracts == null ? 0 : org.Contracts.Contract.Count();
                    int scheduleCount = org.Schedules == null ? 0 : org.Schedules.Items.Count();

                    return String.Format("{0} Organizational Units, {1} Resources, {2} Contracts, {3} Schedules.",
                        orgUnits.Count, resourceCount, contractCount, scheduleCount);
                }

                var registrations = obj as Registration[];
                if (registrations != null)
                    return String.Format("{0} registrations.", registrations.Length);
            }
            catch
            {
                // Don't care if there's an error, this is just informational.
            }
            
            return String.Empty;
        }

        private void loadImportFileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Enable/disable some controls and update progress.

            this.progressBar.Style = ProgressBarStyle.Blocks;
            this.browseButton.Enabled = true;

            // With no error, importObject was set by DoWork; if the deserializer returned null,
            // the last branch throws on the UI thread. Only the success branch enables the start
            // button.
            if (e.Error != null)
            {
                // Display failure.

                this.statusLabel.Text = String.Format("Error loading file: {0}", e.Error.Message);
                this.statisticsLabel.Text = String.Empty;
            }
            else if (this.importObject != null)
            {
                // Display success.

                this.startImportButton.Enabled = true;
                this.statusLabel.Text = "Ready for import of " + this.importType;
                this.statisticsLabel.Text = this.importStatistics;
            }
            else
            {
                // Hmm ... just in case.

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The start-date override changes importObject in place before it is sent.
        /// </summary>
        private void importWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (this.updatedStartDate != null)
                this.UpdateImportObjectStartDate(this.importObject, this.updatedStartDate.Value);

            // The client is rebuilt here if a configuration change cleared it after the start
            // button was clicked.
            if (this.client == null)
                this.client = BocifClient.FromMasterConfiguration(this.ConfigurationState);

            ImportDescription import;
            // The type is looked up again from importType, which the load worker stored.
            if (!importDescriptions.TryGetValue(this.importType, out import))
                throw new ArgumentException("Unexpected import file type.");

            import.Importer(this.client, this.importObject);
        }

        /// <summary>
        /// Only Organization imports are changed; registration arrays are sent with their own
        /// dates.
        /// </summary>
        private void UpdateImportObjectStartDate(object importObject, DateTime date)
        {
            if (importObject is Organization)
            {
                Organization org = (Organization)importObject;

                if (org.Units != null)
                {
                    IEnumerable<ResourceMembership> resources =
                        org.Units.Flatten(u => u.SubUnits)
                        .Where(u => u.Resources != null)
                        .SelectMany(u => u.Resources);

                    foreach (var resource in resources)
                    {
                        this.UpdateResourceStartDate(resource, date);
                    }
                }
            }
        }

        private void UpdateResourceStartDate(ResourceMembership resource, DateTime date)
        {
            // History is replaced with what UpdateStartDate returns; employment history is updated
            // only when an employment is present.
            resource.History = resource.History.UpdateStartDate(date);

            if (resource.Employment != null)
            {
                resource.Employment.History = resource.Employment.History.UpdateStartDate(date);
            }
        }

        /// <summary>
        /// The object and client are cleared whatever the outcome, and the start button stays
        /// disabled, so another import needs a new file load.
        /// </summary>
        private void importWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.importTimer.Stop();
            this.progressBar.Style = ProgressBarStyle.Blocks;
            this.browseButton.Enabled = true;

            // Prepare for possible further import (also dumps objects).
            this.importObject = null;
            this.client = null;

            // Credential and access exceptions get short fixed messages; any other error shows its
            // own message.
            if (e.Error != null)
            {
                // Display failure.

                if (e.Error is InvalidCredentialException)
                {
                    this.statusLabel.Text = "Invalid credentials.";
                }
                else if (e.Error is UnauthorizedAccessException)
                {
                    this.statusLabel.Text = "Unauthorized.";
                }
                else
                {
                    this.statusLabel.Text = String.Format("Error importing: {0}", e.Error.Message); 
                }
            }
            else
            {
                // Display success.

                this.statusLabel.Text = this.importType + " created successfully";
            }
        }

        private void importTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan elapsed = this.importStopwatch.Elapsed;
            // For 125 seconds elapsed, TotalMinutes 2.08 truncates to 2 and Seconds is 5, giving
            // "Importing - 2:05"; minutes are not wrapped, so 75 minutes shows as "75:00".
            this.statusLabel.Text = String.Format("Importing - {0:0}:{1:00}", (int)elapsed.TotalMinutes, elapsed.Seconds);
        }

        private void overrideDateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The picker starts disabled and follows the checkbox, matching when
            // startImportButton_Click reads its value.
            this.startDatePicker.Enabled = this.overrideDateCheckBox.Checked;
        }

        /// <summary>
        /// The components container owns the timer, so disposing it stops and frees the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires both workers and the timer (1000 ms interval) to their
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.importGroupBox = new GroupBox();
            this.panel1 = new Panel();
            this.startImportButton = new Button();
            this.statusLabel = new Label();
            this.browseButton = new Button();
            this.progressBar = new ProgressBar();
            this.infoLabel = new Label();
            this.loadImportFileWorker = new BackgroundWorker();
            this.importWorker = new BackgroundWorker();
            this.importTimer = new Timer(this.components);
            this.optionsGroupBox = new GroupBox();
            this.startDatePicker = new DateTimePicker();
            this.startDateLabel = new Label();
            this.statisticsLabel = new Label();
            this.overrideDateCheckBox = new CheckBox();
            this.importGroupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.optionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // importGroupBox
            // 
            this.importGroupBox.Controls.Add(this.panel1);
            this.importGroupBox.Dock = DockStyle.Top;
            this.importGroupBox.Location = new System.Drawing.Point(0, 0);
            this.importGroupBox.Name = "importGroupBox";
            this.importGroupBox.Size = new System.Drawing.Size(357, 154);
            this.importGroupBox.TabIndex = 0;
            this.importGroupBox.TabStop = false;
            this.importGroupBox.Text = "Import";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.startImportButton);
            this.panel1.Controls.Add(this.statusLabel);
            this.panel1.Controls.Add(this.browseButton);
            this.panel1.Controls.Add(this.progressBar);
            this.panel1.Controls.Add(this.infoLabel);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(3, 16);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(351, 133);
            this.panel1.TabIndex = 5;
            // 
            // startImportButton
            // 
            this.startImportButton.Anchor = AnchorStyles.Top;
            this.startImportButton.Enabled = false;
            this.startImportButton.Location = new System.Drawing.Point(179, 50);
            this.startImportButton.Name = "startImportButton";
            this.startImportButton.Size = new System.Drawing.Size(75, 23);
            this.startImportButton.TabIndex = 2;
            this.startImportButton.Text = "Start Import";
            this.startImportButton.UseVisualStyleBackColor = true;
            this.startImportButton.Click += new EventHandler(this.startImportButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.statusLabel.AutoEllipsis = true;
            this.statusLabel.Location = new System.Drawing.Point(3, 91);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(345, 13);
            this.statusLabel.TabIndex = 4;
            this.statusLabel.Text = "status";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.statusLabel.Visible = false;
            // 
            // browseButton
            // 
            this.browseButton.Anchor = AnchorStyles.Top;
            this.browseButton.Location = new System.Drawing.Point(98, 50);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 1;
            this.browseButton.Text = "&Browse...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Enabled = false;
            this.progressBar.Location = new System.Drawing.Point(3, 107);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(345, 23);
            this.progressBar.TabIndex = 3;
            // 
            // infoLabel
            // 
            this.infoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.infoLabel.Location = new System.Drawing.Point(39, 4);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(270, 34);
            this.infoLabel.TabIndex = 0;
            this.infoLabel.Text = "Select data file for import and click Start Import to initiate the process.";
            this.infoLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // loadImportFileWorker
            // 
            this.loadImportFileWorker.DoWork += new DoWorkEventHandler(this.loadImportFileWorker_DoWork);
            this.loadImportFileWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.loadImportFileWorker_RunWorkerCompleted);
            // 
            // importWorker
            // 
            this.importWorker.DoWork += new DoWorkEventHandler(this.importWorker_DoWork);
            this.importWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.importWorker_RunWorkerCompleted);
            // 
            // importTimer
            // 
            this.importTimer.Interval = 1000;
            this.importTimer.Tick += new EventHandler(this.importTimer_Tick);
            // 
            // optionsGroupBox
            // 
            this.optionsGroupBox.Controls.Add(this.overrideDateCheckBox);
            this.optionsGroupBox.Controls.Add(this.startDatePicker);
            this.optionsGroupBox.Controls.Add(this.startDateLabel);
            this.optionsGroupBox.Controls.Add(this.statisticsLabel);
            this.optionsGroupBox.Dock = DockStyle.Top;
            this.optionsGroupBox.Location = new System.Drawing.Point(0, 154);
            this.optionsGroupBox.Name = "optionsGroupBox";
            this.optionsGroupBox.Size = new System.Drawing.Size(357, 91);
            this.optionsGroupBox.TabIndex = 1;
            this.optionsGroupBox.TabStop = false;
            this.optionsGroupBox.Text = "Options";
            // 
            // startDatePicker
            // 
            this.startDatePicker.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.startDatePicker.Enabled = false;
            this.startDatePicker.Location = new System.Drawing.Point(101, 63);
            this.startDatePicker.Name = "startDatePicker";
            this.startDatePicker.Size = new System.Drawing.Size(250, 20);
            this.startDatePicker.TabIndex = 3;
            // 
            // startDateLabel
            // 
            this.startDateLabel.Location = new System.Drawing.Point(33, 61);
            this.startDateLabel.Name = "startDateLabel";
            this.startDateLabel.Size = new System.Drawing.Size(62, 23);
            this.startDateLabel.TabIndex = 2;
            this.startDateLabel.Text = "Date:";
            this.startDateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // statisticsLabel
            // 
            this.statisticsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.statisticsLabel.Location = new System.Drawing.Point(42, 16);
            this.statisticsLabel.Name = "statisticsLabel";
            this.statisticsLabel.Size = new System.Drawing.Size(270, 18);
            this.statisticsLabel.TabIndex = 1;
            this.statisticsLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // overrideDateCheckBox
            // 
            this.overrideDateCheckBox.AutoSize = true;
            this.overrideDateCheckBox.Location = new System.Drawing.Point(9, 42);
            this.overrideDateCheckBox.Name = "overrideDateCheckBox";
            this.overrideDateCheckBox.Size = new System.Drawing.Size(151, 17);
            this.overrideDateCheckBox.TabIndex = 4;
            this.overrideDateCheckBox.Text = "Override Employment Start";
            this.overrideDateCheckBox.UseVisualStyleBackColor = true;
            this.overrideDateCheckBox.CheckedChanged += new EventHandler(this.overrideDateCheckBox_CheckedChanged);
            // 
            // ImportConfigurationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.optionsGroupBox);
            this.Controls.Add(this.importGroupBox);
            this.Name = "ImportConfigurationPanel";
            this.Size = new System.Drawing.Size(357, 246);
            this.importGroupBox.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.optionsGroupBox.ResumeLayout(false);
            this.optionsGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// One table entry: the type the file is deserialized into and the delegate that is called with
    /// the client and that object.
    /// </summary>
    public class ImportDescription
    {
        public Type DataType { get; set; }
        public Importer Importer { get; set; }
    }
}
