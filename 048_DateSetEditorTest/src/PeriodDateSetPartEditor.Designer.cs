namespace DateSetEditorTest
{
    partial class PeriodDateSetPartEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.fromCheckBox = new System.Windows.Forms.CheckBox();
            this.lengthCheckBox = new System.Windows.Forms.CheckBox();
            this.endCheckBox = new System.Windows.Forms.CheckBox();
            this.timeCheckBox = new System.Windows.Forms.CheckBox();
            this.fromPanel = new System.Windows.Forms.Panel();
            this.fromEventInYear = new DateSetEditorTest.EventInYear();
            this.lengthPanel = new System.Windows.Forms.Panel();
            this.durationUnitComboBox = new System.Windows.Forms.ComboBox();
            this.durationUpDown = new System.Windows.Forms.NumericUpDown();
            this.endPanel = new System.Windows.Forms.Panel();
            this.endEventInYear = new DateSetEditorTest.EventInYear();
            this.timePanel = new System.Windows.Forms.Panel();
            this.timeOfDay = new DateSetEditorTest.TimeOfDay();
            this.fromPanel.SuspendLayout();
            this.lengthPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.durationUpDown)).BeginInit();
            this.endPanel.SuspendLayout();
            this.timePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // fromCheckBox
            // 
            this.fromCheckBox.AutoSize = true;
            this.fromCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.fromCheckBox.Location = new System.Drawing.Point(0, 0);
            this.fromCheckBox.Name = "fromCheckBox";
            this.fromCheckBox.Padding = new System.Windows.Forms.Padding(5, 5, 5, 0);
            this.fromCheckBox.Size = new System.Drawing.Size(273, 22);
            this.fromCheckBox.TabIndex = 0;
            this.fromCheckBox.Text = SR.GetText("Text_FromLabel", new object[0]);
            this.fromCheckBox.UseVisualStyleBackColor = true;
            this.fromCheckBox.CheckedChanged += new System.EventHandler(this.fromCheckBox_CheckedChanged);
            // 
            // lengthCheckBox
            // 
            this.lengthCheckBox.AutoSize = true;
            this.lengthCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.lengthCheckBox.Location = new System.Drawing.Point(0, 103);
            this.lengthCheckBox.Name = "lengthCheckBox";
            this.lengthCheckBox.Padding = new System.Windows.Forms.Padding(5, 5, 5, 0);
            this.lengthCheckBox.Size = new System.Drawing.Size(273, 22);
            this.lengthCheckBox.TabIndex = 1000;
            this.lengthCheckBox.Text = SR.GetText("Text_LengthLabel", new object[0]);
            this.lengthCheckBox.UseVisualStyleBackColor = true;
            this.lengthCheckBox.CheckedChanged += new System.EventHandler(this.lengthCheckBox_CheckedChanged);
            // 
            // endCheckBox
            // 
            this.endCheckBox.AutoSize = true;
            this.endCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.endCheckBox.Location = new System.Drawing.Point(0, 151);
            this.endCheckBox.Name = "endCheckBox";
            this.endCheckBox.Padding = new System.Windows.Forms.Padding(5, 5, 5, 0);
            this.endCheckBox.Size = new System.Drawing.Size(273, 22);
            this.endCheckBox.TabIndex = 2000;
            this.endCheckBox.Text = SR.GetText("Text_ToLabel", new object[0]);
            this.endCheckBox.UseVisualStyleBackColor = true;
            this.endCheckBox.CheckedChanged += new System.EventHandler(this.endCheckBox_CheckedChanged);
            // 
            // timeCheckBox
            // 
            this.timeCheckBox.AutoSize = true;
            this.timeCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.timeCheckBox.Enabled = false;
            this.timeCheckBox.Location = new System.Drawing.Point(0, 254);
            this.timeCheckBox.Name = "timeCheckBox";
            this.timeCheckBox.Padding = new System.Windows.Forms.Padding(5, 5, 5, 0);
            this.timeCheckBox.Size = new System.Drawing.Size(273, 22);
            this.timeCheckBox.TabIndex = 3000;
            this.timeCheckBox.Text = SR.GetText("Text_TimeOfDayLabel", new object[0]);
            this.timeCheckBox.UseVisualStyleBackColor = true;
            this.timeCheckBox.CheckedChanged += new System.EventHandler(this.timeCheckBox_CheckedChanged);
            // 
            // fromPanel
            // 
            this.fromPanel.Controls.Add(this.fromEventInYear);
            this.fromPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.fromPanel.Enabled = false;
            this.fromPanel.Location = new System.Drawing.Point(0, 22);
            this.fromPanel.Name = "fromPanel";
            this.fromPanel.Padding = new System.Windows.Forms.Padding(18, 0, 0, 0);
            this.fromPanel.Size = new System.Drawing.Size(273, 81);
            this.fromPanel.TabIndex = 10;
            // 
            // fromEventInYear
            // 
            this.fromEventInYear.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fromEventInYear.Location = new System.Drawing.Point(18, 0);
            this.fromEventInYear.Name = "fromEventInYear";
            this.fromEventInYear.Size = new System.Drawing.Size(255, 81);
            this.fromEventInYear.TabIndex = 0;
            // 
            // lengthPanel
            // 
            this.lengthPanel.Controls.Add(this.durationUnitComboBox);
            this.lengthPanel.Controls.Add(this.durationUpDown);
            this.lengthPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.lengthPanel.Enabled = false;
            this.lengthPanel.Location = new System.Drawing.Point(0, 125);
            this.lengthPanel.Name = "lengthPanel";
            this.lengthPanel.Padding = new System.Windows.Forms.Padding(18, 0, 0, 0);
            this.lengthPanel.Size = new System.Drawing.Size(273, 26);
            this.lengthPanel.TabIndex = 1010;
            // 
            // durationUnitComboBox
            // 
            this.durationUnitComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.durationUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.durationUnitComboBox.FormattingEnabled = true;
            this.durationUnitComboBox.Location = new System.Drawing.Point(104, 2);
            this.durationUnitComboBox.Name = "durationUnitComboBox";
            this.durationUnitComboBox.Size = new System.Drawing.Size(166, 21);
            this.durationUnitComboBox.TabIndex = 1;
            // 
            // durationUpDown
            // 
            this.durationUpDown.Location = new System.Drawing.Point(49, 3);
            this.durationUpDown.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.durationUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.durationUpDown.Name = "durationUpDown";
            this.durationUpDown.Size = new System.Drawing.Size(49, 20);
            this.durationUpDown.TabIndex = 0;
            this.durationUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // endPanel
            // 
            this.endPanel.Controls.Add(this.endEventInYear);
            this.endPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.endPanel.Enabled = false;
            this.endPanel.Location = new System.Drawing.Point(0, 173);
            this.endPanel.Name = "endPanel";
            this.endPanel.Padding = new System.Windows.Forms.Padding(18, 0, 0, 0);
            this.endPanel.Size = new System.Drawing.Size(273, 81);
            this.endPanel.TabIndex = 2010;
            // 
            // endEventInYear
            // 
            this.endEventInYear.Dock = System.Windows.Forms.DockStyle.Fill;
            this.endEventInYear.Location = new System.Drawing.Point(18, 0);
            this.endEventInYear.Name = "endEventInYear";
            this.endEventInYear.Size = new System.Drawing.Size(255, 81);
            this.endEventInYear.TabIndex = 1;
            // 
            // timePanel
            // 
            this.timePanel.Controls.Add(this.timeOfDay);
            this.timePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.timePanel.Enabled = false;
            this.timePanel.Location = new System.Drawing.Point(0, 276);
            this.timePanel.Name = "timePanel";
            this.timePanel.Size = new System.Drawing.Size(273, 27);
            this.timePanel.TabIndex = 3010;
            // 
            // timeOfDay
            // 
            this.timeOfDay.Location = new System.Drawing.Point(19, 1);
            this.timeOfDay.Name = "timeOfDay";
            this.timeOfDay.Size = new System.Drawing.Size(238, 25);
            this.timeOfDay.TabIndex = 0;
            // 
            // PeriodDateSetPartEditor
            // 
            this.Controls.Add(this.timePanel);
            this.Controls.Add(this.timeCheckBox);
            this.Controls.Add(this.endPanel);
            this.Controls.Add(this.endCheckBox);
            this.Controls.Add(this.lengthPanel);
            this.Controls.Add(this.lengthCheckBox);
            this.Controls.Add(this.fromPanel);
            this.Controls.Add(this.fromCheckBox);
            this.Name = "PeriodDateSetPartEditor";
            this.Size = new System.Drawing.Size(273, 255);
            this.fromPanel.ResumeLayout(false);
            this.lengthPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.durationUpDown)).EndInit();
            this.endPanel.ResumeLayout(false);
            this.timePanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox fromCheckBox;
        private System.Windows.Forms.CheckBox lengthCheckBox;
        private System.Windows.Forms.CheckBox endCheckBox;
        private System.Windows.Forms.CheckBox timeCheckBox;
        private System.Windows.Forms.Panel fromPanel;
        private System.Windows.Forms.Panel lengthPanel;
        private System.Windows.Forms.Panel endPanel;
        private System.Windows.Forms.Panel timePanel;
        private EventInYear fromEventInYear;
        private EventInYear endEventInYear;
        private System.Windows.Forms.NumericUpDown durationUpDown;
        private System.Windows.Forms.ComboBox durationUnitComboBox;
        private TimeOfDay timeOfDay;
    }
}
