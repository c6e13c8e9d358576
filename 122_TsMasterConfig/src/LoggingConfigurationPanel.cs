/*
 * A Windows Forms panel for editing log settings for four destinations: rolling file, event log,
 * colored console and telnet. Each destination has an enable checkbox, a threshold level and, for
 * file and telnet, extra fields. When the base class reports a new configuration state, the panel
 * stores that state's LogSettings in config and fills the controls from it. On commit it writes
 * the control values back into config and assigns config to the state. Every destination uses the
 * same two generic helpers, with a per-type delegate for its extra fields, and every edit
 * control's change event goes to one handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
namespace TsMasterConfig
{
    /// <summary>
    /// Provides a user interface to edit the logging configuration settings
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LoggingConfigurationPanel : ConfigurationPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingConfigurationPanel"/> class.
        /// </summary>
        public LoggingConfigurationPanel()
        {
            // Builds the controls and wires their change events to OnControlChanged; config stays
            // null until OnConfigurationStateChanged runs, so neither refresh method may be called
            // before that.
            InitializeComponent();
        }

        /// <summary>
        /// Called when [configuration state changed].
        /// </summary>
        protected override void OnConfigurationStateChanged()
        {
            // config is assigned only here, and both RefreshUI and RefreshData read it, so this
            // must happen before any commit.
            config = this.ConfigurationState.LogSettings;
            OnValueChanged();
            // Setting control values here fires their change events, so OnControlChanged runs for
            // each value that actually changes and updates sub-panel enablement as a side effect.
            RefreshUI();
        }

        /// <summary>
        /// Called when [commit changes].
        /// </summary>
        protected override void OnCommitChanges()
        {
            // RefreshData runs first so that the object handed back holds the current control
            // values and has a non-null RootLogger.
            RefreshData();
            this.ConfigurationState.LogSettings = config;
        }

        /// <summary>
        /// Refreshes the UI from the configuration.
        /// </summary>
        private void RefreshUI()
        {
            // Each call touches its controls only when config already holds an appender of that
            // type; otherwise those controls keep whatever values they had, such as their designer
            // defaults.
            this.RefreshControls<RollingFileAppenderConfig>(
                enableFileCheckBox,
                fileLogLevel,
                delegate(RollingFileAppenderConfig a)
                {
                    // The up-down minimum is 1, so the count is raised to at least 1. For example,
                    // a count of -1 or null shows 1 unchecked, 5 shows 5 checked, and 0 shows 1
                    // checked.
                    fileLimitUpDown.Value = (decimal)Math.Max(a.MaxSizeRollBackups ?? 0, 1);
                    fileLimitCheckBox.Checked = (a.MaxSizeRollBackups ?? -1) >= 0;
                    this.directoryTextBox.Text = a.File;
                });

            this.RefreshControls<EventLogAppenderConfig>(
                enableEventLogCheckBox,
                eventLogLevel,
                null);

            this.RefreshControls<ColoredConsoleAppenderConfig>(
                enableConsoleCheckBox,
                consoleLogLevel,
                null);

            this.RefreshControls<TelnetAppenderConfig>(
                enableNetworkCheckbox,
                networkLogLevel,
                a => networkPortUpDown.Value = (decimal)(a.Port ?? 10005)
                );
        }

        /// <summary>
        /// Refreshes the configuration from the UI
        /// </summary>
        private void RefreshData()
        {
            // RefreshAppender calls SetAppenderReference on RootLogger without a null check, so a
            // default is supplied first.
            if (config.RootLogger == null)
            {
                config.RootLogger = RootLoggerConfig.Default;
            }

            // The constructor lambda runs only when File is checked and config has no rolling file
            // appender yet.
            this.RefreshAppender(
                enableFileCheckBox.Checked,
                fileLogLevel.Level,
                () => RollingFileAppenderConfig.Default,
                delegate(RollingFileAppenderConfig a)
                {
                    // -1 is stored when the limit is off; RefreshUI reads any negative or null
                    // value back as unchecked, so the state round-trips.
                    a.MaxSizeRollBackups = this.fileLimitCheckBox.Checked ? (int)this.fileLimitUpDown.Value : -1;
                    a.File = this.directoryTextBox.Text;
                });

            this.RefreshAppender(
                enableEventLogCheckBox.Checked,
                eventLogLevel.Level,
                () => EventLogAppenderConfig.Default,
                null);

            this.RefreshAppender(
                enableConsoleCheckBox.Checked,
                consoleLogLevel.Level,
                () => ColoredConsoleAppenderConfig.Default,
                null);

            this.RefreshAppender(
                enableNetworkCheckbox.Checked,
                networkLogLevel.Level,
                () => TelnetAppenderConfig.Default,
                a => a.Port = (int)this.networkPortUpDown.Value
                );
        }

        /// <summary>
        /// Refreshes the controls from data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enabled">The enabled checkbox.</param>
        /// <param name="logLevel">The log level selector.</param>
        /// <param name="updater">The updater.</param>
        private void RefreshControls<T>(CheckBox enabled, LogLevelControl logLevel, Action<T> updater)
            where T : AppenderConfig
        {
            // A null result means no appender of this type exists, and then no control is changed.
            var ar = config.GetAppender<T>();
            if (ar != null)
            {
                logLevel.Level = ar.ThresholdLevel;

                if (updater != null)
                {
                    updater(ar);
                }

                // The checkbox reflects whether the root logger references the appender, not
                // merely whether the appender exists, so an unreferenced appender shows its
                // settings with the box unchecked.
                enabled.Checked = config.RootLogger != null && config.RootLogger.HasAppender(ar);
            }
        }

        /// <summary>
        /// Refreshes the appender from UI.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="constructor">The constructor.</param>
        /// <param name="updater">The updater.</param>
        /// <remarks>
        /// No event is generated if the panel is being disabled
        /// </remarks>
        private void RefreshAppender<T>(bool enabled, LogLevel logLevel, Func<T> constructor, Action<T> updater)
            where T : AppenderConfig
        {
            // An existing appender is updated even when its destination is unchecked, so its level
            // and fields reflect the current controls.
            var ar = config.GetAppender<T>();
            if (ar == null)
            {
                // A missing appender is created only when its destination is enabled; if it is
                // disabled and absent, nothing below runs.
                if (enabled)
                {
                    ar = constructor();
                }
            }

            if (ar != null)
            {
                // Level and type-specific fields are written before the reference is set, so the
                // appender is complete when it is linked or unlinked.
                ar.ThresholdLevel = logLevel;
                if (updater != null)
                {
                    updater(ar);
                }
                // The enabled flag decides whether the root logger references this appender.
                config.RootLogger.SetAppenderReference(ar, enabled);
            }
        }

        /// <summary>
        /// Called when a control is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        /// <remarks>
        /// This not only causes an event, but also updates the various panels so they are enabled/disabled
        /// </remarks>
        private void OnControlChanged(object sender, EventArgs e)
        {
            // Each destination's sub-panel follows its checkbox; fileLimitUpDown follows the limit
            // checkbox on its own, inside filePanel.
            filePanel.Enabled = enableFileCheckBox.Checked;
            fileLimitUpDown.Enabled = fileLimitCheckBox.Checked;
            eventLogPanel.Enabled = enableEventLogCheckBox.Checked;
            consolePanel.Enabled = enableConsoleCheckBox.Checked;
            networkPanel.Enabled = enableNetworkCheckbox.Checked;
            // Raised for every control change, including those caused by RefreshUI filling the
            // controls.
            OnValueChanged();
        }

        #region UI Setup
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.destinationsGroupBox = new System.Windows.Forms.GroupBox();
            this.networkPanel = new System.Windows.Forms.Panel();
            this.networkPortUpDown = new System.Windows.Forms.NumericUpDown();
            this.networkLogLevel = new TsMasterConfig.LogLevelControl();
            this.label7 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.networkPortLabel = new System.Windows.Forms.Label();
            this.consolePanel = new System.Windows.Forms.Panel();
            this.consoleLogLevel = new TsMasterConfig.LogLevelControl();
            this.label2 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.eventLogPanel = new System.Windows.Forms.Panel();
            this.eventLogLevel = new TsMasterConfig.LogLevelControl();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.enableNetworkCheckbox = new System.Windows.Forms.CheckBox();
            this.filePanel = new System.Windows.Forms.Panel();
            this.fileLimitUpDown = new System.Windows.Forms.NumericUpDown();
            this.fileLimitCheckBox = new System.Windows.Forms.CheckBox();
            this.fileLogLevel = new TsMasterConfig.LogLevelControl();
            this.directoryBrowseButton = new System.Windows.Forms.Button();
            this.splitterLabel = new System.Windows.Forms.Label();
            this.directoryTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.directoryLabel = new System.Windows.Forms.Label();
            this.enableConsoleCheckBox = new System.Windows.Forms.CheckBox();
            this.enableEventLogCheckBox = new System.Windows.Forms.CheckBox();
            this.enableFileCheckBox = new System.Windows.Forms.CheckBox();
            this.advancedGroupBox = new System.Windows.Forms.GroupBox();
            this.destinationsGroupBox.SuspendLayout();
            this.networkPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.networkPortUpDown)).BeginInit();
            this.consolePanel.SuspendLayout();
            this.eventLogPanel.SuspendLayout();
            this.filePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileLimitUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // destinationsGroupBox
            // 
            this.destinationsGroupBox.Controls.Add(this.networkPanel);
            this.destinationsGroupBox.Controls.Add(this.consolePanel);
            this.destinationsGroupBox.Controls.Add(this.eventLogPanel);
            this.destinationsGroupBox.Controls.Add(this.enableNetworkCheckbox);
            this.destinationsGroupBox.Controls.Add(this.filePanel);
            this.destinationsGroupBox.Controls.Add(this.enableConsoleCheckBox);
            this.destinationsGroupBox.Controls.Add(this.enableEventLogCheckBox);
            this.destinationsGroupBox.Controls.Add(this.enableFileCheckBox);
            this.destinationsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.destinationsGroupBox.Location = new System.Drawing.Point(0, 0);
            this.destinationsGroupBox.Name = "destinationsGroupBox";
            this.destinationsGroupBox.Size = new System.Drawing.Size(314, 345);
            this.destinationsGroupBox.TabIndex = 0;
            this.destinationsGroupBox.TabStop = false;
            this.destinationsGroupBox.Text = "Output";
            // 
            // networkPanel
            // 
            this.networkPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.networkPanel.Controls.Add(this.networkPortUpDown);
            this.networkPanel.Controls.Add(this.networkLogLevel);
            this.networkPanel.Controls.Add(this.label7);
            this.networkPanel.Controls.Add(this.label3);
            this.networkPanel.Controls.Add(this.networkPortLabel);
            this.networkPanel.Enabled = false;
            this.networkPanel.Location = new System.Drawing.Point(6, 281);
            this.networkPanel.Name = "networkPanel";
            this.networkPanel.Size = new System.Drawing.Size(302, 59);
            this.networkPanel.TabIndex = 7;
            // 
            // networkPortUpDown
            // 
            this.networkPortUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.networkPortUpDown.Location = new System.Drawing.Point(77, 33);
            this.networkPortUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.networkPortUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.networkPortUpDown.Name = "networkPortUpDown";
            this.networkPortUpDown.Size = new System.Drawing.Size(222, 20);
            this.networkPortUpDown.TabIndex = 4;
            this.networkPortUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.networkPortUpDown.ValueChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // networkLogLevel
            // 
            this.networkLogLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.networkLogLevel.Level = TsMasterConfig.LogLevel.Debug;
            this.networkLogLevel.Location = new System.Drawing.Point(77, 5);
            this.networkLogLevel.Name = "networkLogLevel";
            this.networkLogLevel.Size = new System.Drawing.Size(225, 21);
            this.networkLogLevel.TabIndex = 2;
            this.networkLogLevel.LevelChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(0, 5);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(71, 23);
            this.label7.TabIndex = 1;
            this.label7.Text = "Level:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(302, 1);
            this.label3.TabIndex = 1;
            // 
            // networkPortLabel
            // 
            this.networkPortLabel.Location = new System.Drawing.Point(0, 30);
            this.networkPortLabel.Name = "networkPortLabel";
            this.networkPortLabel.Size = new System.Drawing.Size(71, 23);
            this.networkPortLabel.TabIndex = 3;
            this.networkPortLabel.Text = "Port:";
            this.networkPortLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // consolePanel
            // 
            this.consolePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.consolePanel.Controls.Add(this.consoleLogLevel);
            this.consolePanel.Controls.Add(this.label2);
            this.consolePanel.Controls.Add(this.label6);
            this.consolePanel.Enabled = false;
            this.consolePanel.Location = new System.Drawing.Point(6, 218);
            this.consolePanel.Name = "consolePanel";
            this.consolePanel.Size = new System.Drawing.Size(302, 31);
            this.consolePanel.TabIndex = 6;
            // 
            // consoleLogLevel
            // 
            this.consoleLogLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.consoleLogLevel.Level = TsMasterConfig.LogLevel.Info;
            this.consoleLogLevel.Location = new System.Drawing.Point(77, 5);
            this.consoleLogLevel.Name = "consoleLogLevel";
            this.consoleLogLevel.Size = new System.Drawing.Size(225, 21);
            this.consoleLogLevel.TabIndex = 2;
            this.consoleLogLevel.LevelChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(302, 1);
            this.label2.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(0, 5);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(71, 23);
            this.label6.TabIndex = 1;
            this.label6.Text = "Level:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // eventLogPanel
            // 
            this.eventLogPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.eventLogPanel.Controls.Add(this.eventLogLevel);
            this.eventLogPanel.Controls.Add(this.label1);
            this.eventLogPanel.Controls.Add(this.label5);
            this.eventLogPanel.Enabled = false;
            this.eventLogPanel.Location = new System.Drawing.Point(6, 157);
            this.eventLogPanel.Name = "eventLogPanel";
            this.eventLogPanel.Size = new System.Drawing.Size(302, 31);
            this.eventLogPanel.TabIndex = 3;
            // 
            // eventLogLevel
            // 
            this.eventLogLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.eventLogLevel.Level = TsMasterConfig.LogLevel.Error;
            this.eventLogLevel.Location = new System.Drawing.Point(77, 5);
            this.eventLogLevel.Name = "eventLogLevel";
            this.eventLogLevel.Size = new System.Drawing.Size(225, 21);
            this.eventLogLevel.TabIndex = 2;
            this.eventLogLevel.LevelChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(302, 1);
            this.label1.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(0, 5);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(71, 23);
            this.label5.TabIndex = 1;
            this.label5.Text = "Level:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // enableNetworkCheckbox
            // 
            this.enableNetworkCheckbox.Location = new System.Drawing.Point(22, 261);
            this.enableNetworkCheckbox.Name = "enableNetworkCheckbox";
            this.enableNetworkCheckbox.Size = new System.Drawing.Size(155, 18);
            this.enableNetworkCheckbox.TabIndex = 6;
            this.enableNetworkCheckbox.Text = "Network";
            this.enableNetworkCheckbox.UseVisualStyleBackColor = true;
            this.enableNetworkCheckbox.CheckedChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // filePanel
            // 
            this.filePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.filePanel.Controls.Add(this.fileLimitUpDown);
            this.filePanel.Controls.Add(this.fileLimitCheckBox);
            this.filePanel.Controls.Add(this.fileLogLevel);
            this.filePanel.Controls.Add(this.directoryBrowseButton);
            this.filePanel.Controls.Add(this.splitterLabel);
            this.filePanel.Controls.Add(this.directoryTextBox);
            this.filePanel.Controls.Add(this.label4);
            this.filePanel.Controls.Add(this.directoryLabel);
            this.filePanel.Enabled = false;
            this.filePanel.Location = new System.Drawing.Point(6, 41);
            this.filePanel.Name = "filePanel";
            this.filePanel.Size = new System.Drawing.Size(302, 86);
            this.filePanel.TabIndex = 1;
            // 
            // fileLimitUpDown
            // 
            this.fileLimitUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.fileLimitUpDown.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.fileLimitUpDown.Location = new System.Drawing.Point(224, 61);
            this.fileLimitUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.fileLimitUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.fileLimitUpDown.Name = "fileLimitUpDown";
            this.fileLimitUpDown.Size = new System.Drawing.Size(75, 20);
            this.fileLimitUpDown.TabIndex = 7;
            this.fileLimitUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.fileLimitUpDown.ValueChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // fileLimitCheckBox
            // 
            this.fileLimitCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fileLimitCheckBox.Location = new System.Drawing.Point(77, 58);
            this.fileLimitCheckBox.Name = "fileLimitCheckBox";
            this.fileLimitCheckBox.Size = new System.Drawing.Size(141, 24);
            this.fileLimitCheckBox.TabIndex = 6;
            this.fileLimitCheckBox.Text = "Limit file count:";
            this.fileLimitCheckBox.UseVisualStyleBackColor = true;
            this.fileLimitCheckBox.CheckedChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // fileLogLevel
            // 
            this.fileLogLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fileLogLevel.Level = TsMasterConfig.LogLevel.Info;
            this.fileLogLevel.Location = new System.Drawing.Point(77, 5);
            this.fileLogLevel.Name = "fileLogLevel";
            this.fileLogLevel.Size = new System.Drawing.Size(225, 21);
            this.fileLogLevel.TabIndex = 2;
            this.fileLogLevel.LevelChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // directoryBrowseButton
            // 
            this.directoryBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.directoryBrowseButton.Location = new System.Drawing.Point(224, 32);
            this.directoryBrowseButton.Name = "directoryBrowseButton";
            this.directoryBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.directoryBrowseButton.TabIndex = 5;
            this.directoryBrowseButton.Text = "&Browse...";
            this.directoryBrowseButton.UseVisualStyleBackColor = true;
            // 
            // splitterLabel
            // 
            this.splitterLabel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitterLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitterLabel.Location = new System.Drawing.Point(0, 0);
            this.splitterLabel.Name = "splitterLabel";
            this.splitterLabel.Size = new System.Drawing.Size(302, 1);
            this.splitterLabel.TabIndex = 1;
            // 
            // directoryTextBox
            // 
            this.directoryTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.directoryTextBox.Location = new System.Drawing.Point(77, 34);
            this.directoryTextBox.Name = "directoryTextBox";
            this.directoryTextBox.Size = new System.Drawing.Size(141, 20);
            this.directoryTextBox.TabIndex = 4;
            this.directoryTextBox.TextChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(0, 5);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(71, 23);
            this.label4.TabIndex = 1;
            this.label4.Text = "Level:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // directoryLabel
            // 
            this.directoryLabel.Location = new System.Drawing.Point(0, 32);
            this.directoryLabel.Name = "directoryLabel";
            this.directoryLabel.Size = new System.Drawing.Size(71, 23);
            this.directoryLabel.TabIndex = 3;
            this.directoryLabel.Text = "Directory:";
            this.directoryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // enableConsoleCheckBox
            // 
            this.enableConsoleCheckBox.Location = new System.Drawing.Point(22, 198);
            this.enableConsoleCheckBox.Name = "enableConsoleCheckBox";
            this.enableConsoleCheckBox.Size = new System.Drawing.Size(155, 18);
            this.enableConsoleCheckBox.TabIndex = 4;
            this.enableConsoleCheckBox.Text = "Console";
            this.enableConsoleCheckBox.UseVisualStyleBackColor = true;
            this.enableConsoleCheckBox.CheckedChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // enableEventLogCheckBox
            // 
            this.enableEventLogCheckBox.Location = new System.Drawing.Point(22, 137);
            this.enableEventLogCheckBox.Name = "enableEventLogCheckBox";
            this.enableEventLogCheckBox.Size = new System.Drawing.Size(155, 18);
            this.enableEventLogCheckBox.TabIndex = 2;
            this.enableEventLogCheckBox.Text = "Windows Event Log";
            this.enableEventLogCheckBox.UseVisualStyleBackColor = true;
            this.enableEventLogCheckBox.CheckedChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // enableFileCheckBox
            // 
            this.enableFileCheckBox.Location = new System.Drawing.Point(22, 23);
            this.enableFileCheckBox.Name = "enableFileCheckBox";
            this.enableFileCheckBox.Size = new System.Drawing.Size(72, 17);
            this.enableFileCheckBox.TabIndex = 0;
            this.enableFileCheckBox.Text = "File";
            this.enableFileCheckBox.UseVisualStyleBackColor = true;
            this.enableFileCheckBox.CheckedChanged += new System.EventHandler(this.OnControlChanged);
            // 
            // advancedGroupBox
            // 
            this.advancedGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedGroupBox.Location = new System.Drawing.Point(0, 345);
            this.advancedGroupBox.Name = "advancedGroupBox";
            this.advancedGroupBox.Size = new System.Drawing.Size(314, 79);
            this.advancedGroupBox.TabIndex = 1;
            this.advancedGroupBox.TabStop = false;
            this.advancedGroupBox.Text = "Advanced";
            // 
            // LoggingConfigurationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.advancedGroupBox);
            this.Controls.Add(this.destinationsGroupBox);
            this.Name = "LoggingConfigurationPanel";
            this.Size = new System.Drawing.Size(314, 424);
            this.destinationsGroupBox.ResumeLayout(false);
            this.networkPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.networkPortUpDown)).EndInit();
            this.consolePanel.ResumeLayout(false);
            this.eventLogPanel.ResumeLayout(false);
            this.filePanel.ResumeLayout(false);
            this.filePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileLimitUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        #endregion

        /// <summary>
        /// The configuration being edited
        /// </summary>
        private LogSettings config;

        /// <summary>
        /// The components container
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The destinations group box
        /// </summary>
        private GroupBox destinationsGroupBox;

        /// <summary>
        /// The splitter label
        /// </summary>
        private Label splitterLabel;

        /// <summary>
        /// The enable file check box
        /// </summary>
        private CheckBox enableFileCheckBox;

        /// <summary>
        /// The directory label
        /// </summary>
        private Label directoryLabel;

        /// <summary>
        /// The directory textbox
        /// </summary>
        private TextBox directoryTextBox;

        /// <summary>
        /// The file log level selector
        /// </summary>
        private LogLevelControl fileLogLevel;

        /// <summary>
        /// The directory browse button
        /// </summary>
        private Button directoryBrowseButton;

        /// <summary>
        /// The file panel
        /// </summary>
        private Panel filePanel;

        /// <summary>
        /// The file limit up down
        /// </summary>
        private NumericUpDown fileLimitUpDown;

        /// <summary>
        /// The file limit check box
        /// </summary>
        private CheckBox fileLimitCheckBox;

        /// <summary>
        /// The event log check box
        /// </summary>
        private CheckBox enableEventLogCheckBox;

        /// <summary>
        /// The event log panel
        /// </summary>
        private Panel eventLogPanel;

        /// <summary>
        /// The event log log level
        /// </summary>
        private LogLevelControl eventLogLevel;

        /// <summary>
        /// The label1 label
        /// </summary>
        private Label label1;

        /// <summary>
        /// The console panel
        /// </summary>
        private Panel consolePanel;

        /// <summary>
        /// The console log level
        /// </summary>
        private LogLevelControl consoleLogLevel;

        /// <summary>
        /// The label2 label
        /// </summary>
        private Label label2;

        /// <summary>
        /// The enable console check box
        /// </summary>
        private CheckBox enableConsoleCheckBox;

        /// <summary>
        /// The network panel
        /// </summary>
        private Panel networkPanel;

        /// <summary>
        /// The network log level
        /// </summary>
        private LogLevelControl networkLogLevel;

        /// <summary>
        /// The label3 label
        /// </summary>
        private Label label3;

        /// <summary>
        /// The enable network checkbox
        /// </summary>
        private CheckBox enableNetworkCheckbox;

        /// <summary>
        /// The network port up down
        /// </summary>
        private NumericUpDown networkPortUpDown;

        /// <summary>
        /// The network port label
        /// </summary>
        private Label networkPortLabel;

        /// <summary>
        /// The advanced group box
        /// </summary>
        private GroupBox advancedGroupBox;

        /// <summary>
        /// The label7 label
        /// </summary>
        private Label label7;

        /// <summary>
        /// The label6 label
        /// </summary>
        private Label label6;

        /// <summary>
        /// The label5 label
        /// </summary>
        private Label label5;

        /// <summary>
        /// The label4 label
        /// </summary>
        private Label label4;
    }
}
