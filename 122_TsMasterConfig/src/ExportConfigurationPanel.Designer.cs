namespace TsMasterConfig
{
    partial class ExportConfigurationPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.exportGroupBox = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.startExportButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.exportObjectsListBox = new System.Windows.Forms.CheckedListBox();
            this.exportBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.exportTimer = new System.Windows.Forms.Timer(this.components);
            this.exportGroupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // exportGroupBox
            // 
            this.exportGroupBox.Controls.Add(this.panel1);
            this.exportGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exportGroupBox.Location = new System.Drawing.Point(0, 0);
            this.exportGroupBox.Name = "exportGroupBox";
            this.exportGroupBox.Size = new System.Drawing.Size(357, 233);
            this.exportGroupBox.TabIndex = 0;
            this.exportGroupBox.TabStop = false;
            this.exportGroupBox.Text = "Export";
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Controls.Add(this.startExportButton);
            this.panel1.Controls.Add(this.statusLabel);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.exportObjectsListBox);
            this.panel1.Location = new System.Drawing.Point(20, 51);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(317, 153);
            this.panel1.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(3, 127);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(311, 23);
            this.progressBar1.TabIndex = 3;
            // 
            // startExportButton
            // 
            this.startExportButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.startExportButton.Location = new System.Drawing.Point(121, 79);
            this.startExportButton.Name = "startExportButton";
            this.startExportButton.Size = new System.Drawing.Size(75, 23);
            this.startExportButton.TabIndex = 2;
            this.startExportButton.Text = "Export...";
            this.startExportButton.UseVisualStyleBackColor = true;
            this.startExportButton.Click += new System.EventHandler(this.startExportButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusLabel.Location = new System.Drawing.Point(0, 110);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(317, 16);
            this.statusLabel.TabIndex = 1;
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(3, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(311, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Select data to include in export";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // exportObjectsListBox
            // 
            this.exportObjectsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.exportObjectsListBox.FormattingEnabled = true;
            this.exportObjectsListBox.Location = new System.Drawing.Point(3, 19);
            this.exportObjectsListBox.MultiColumn = true;
            this.exportObjectsListBox.Name = "exportObjectsListBox";
            this.exportObjectsListBox.Size = new System.Drawing.Size(311, 49);
            this.exportObjectsListBox.TabIndex = 0;
            // 
            // exportBackgroundWorker
            // 
            this.exportBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.exportBackgroundWorker_DoWork);
            this.exportBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.exportBackgroundWorker_RunWorkerCompleted);
            // 
            // exportTimer
            // 
            this.exportTimer.Interval = 1000;
            this.exportTimer.Tick += new System.EventHandler(this.exportTimer_Tick);
            // 
            // ExportConfigurationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.exportGroupBox);
            this.Name = "ExportConfigurationPanel";
            this.Size = new System.Drawing.Size(357, 233);
            this.exportGroupBox.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox exportGroupBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button startExportButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckedListBox exportObjectsListBox;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label statusLabel;
        private System.ComponentModel.BackgroundWorker exportBackgroundWorker;
        private System.Windows.Forms.Timer exportTimer;
    }
}
