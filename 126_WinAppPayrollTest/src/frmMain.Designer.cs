using System;
using System.Windows.Forms;

namespace WinAppPayrollTest
{
    partial class frmMain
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTimeSpan = new System.Windows.Forms.Label();
            this.txtTimeSpan1 = new System.Windows.Forms.TextBox();
            this.txtTimeSpan2 = new System.Windows.Forms.TextBox();
            this.lblTimeSpan2 = new System.Windows.Forms.Label();
            this.txtTimeSpan3 = new System.Windows.Forms.TextBox();
            this.lblTimeSpan3 = new System.Windows.Forms.Label();
            this.cmdAdd = new System.Windows.Forms.Button();
            this.cmdSub = new System.Windows.Forms.Button();
            this.txtDays = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtHours = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtMinutes = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSeconds = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtNegate = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtDuration = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.chkMove = new System.Windows.Forms.CheckBox();
            this.cmdClear = new System.Windows.Forms.Button();
            this.txtRound = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtCeling = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtFloor = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtTruncate = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtValue = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cmdCalc = new System.Windows.Forms.Button();
            this.cmdStartEnd = new System.Windows.Forms.Button();
            this.txtCalcDuration = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txtEnd = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtStart = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.cmdBrowser = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cmdPublish = new System.Windows.Forms.Button();
            this.cmdFileExists = new System.Windows.Forms.Button();
            this.cmdValidateAccessability = new System.Windows.Forms.Button();
            this.cmdValidateFileName = new System.Windows.Forms.Button();
            this.cmdPathExists = new System.Windows.Forms.Button();
            this.chkOver = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.txtResult = new System.Windows.Forms.TextBox();
            this.txtToFile = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.txtToPath = new System.Windows.Forms.TextBox();
            this.txtFromFile = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtFromPath = new System.Windows.Forms.TextBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTimeSpan
            // 
            this.lblTimeSpan.AutoSize = true;
            this.lblTimeSpan.Location = new System.Drawing.Point(12, 10);
            this.lblTimeSpan.Name = "lblTimeSpan";
            this.lblTimeSpan.Size = new System.Drawing.Size(61, 13);
            this.lblTimeSpan.TabIndex = 0;
            this.lblTimeSpan.Text = "TimeSpan1";
            // 
            // txtTimeSpan1
            // 
            this.txtTimeSpan1.Location = new System.Drawing.Point(90, 7);
            this.txtTimeSpan1.Name = "txtTimeSpan1";
            this.txtTimeSpan1.Size = new System.Drawing.Size(103, 20);
            this.txtTimeSpan1.TabIndex = 1;
            this.txtTimeSpan1.Text = "1.02:23:44";
            // 
            // txtTimeSpan2
            // 
            this.txtTimeSpan2.Location = new System.Drawing.Point(90, 33);
            this.txtTimeSpan2.Name = "txtTimeSpan2";
            this.txtTimeSpan2.Size = new System.Drawing.Size(103, 20);
            this.txtTimeSpan2.TabIndex = 3;
            this.txtTimeSpan2.Text = "2.23:59";
            // 
            // lblTimeSpan2
            // 
            this.lblTimeSpan2.AutoSize = true;
            this.lblTimeSpan2.Location = new System.Drawing.Point(12, 36);
            this.lblTimeSpan2.Name = "lblTimeSpan2";
            this.lblTimeSpan2.Size = new System.Drawing.Size(61, 13);
            this.lblTimeSpan2.TabIndex = 2;
            this.lblTimeSpan2.Text = "TimeSpan2";
            // 
            // txtTimeSpan3
            // 
            this.txtTimeSpan3.Location = new System.Drawing.Point(90, 59);
            this.txtTimeSpan3.Name = "txtTimeSpan3";
            this.txtTimeSpan3.Size = new System.Drawing.Size(103, 20);
            this.txtTimeSpan3.TabIndex = 5;
            // 
            // lblTimeSpan3
            // 
            this.lblTimeSpan3.AutoSize = true;
            this.lblTimeSpan3.Location = new System.Drawing.Point(12, 62);
            this.lblTimeSpan3.Name = "lblTimeSpan3";
            this.lblTimeSpan3.Size = new System.Drawing.Size(61, 13);
            this.lblTimeSpan3.TabIndex = 4;
            this.lblTimeSpan3.Text = "TimeSpan3";
            // 
            // cmdAdd
            // 
            this.cmdAdd.Location = new System.Drawing.Point(15, 267);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(178, 23);
            this.cmdAdd.TabIndex = 6;
            this.cmdAdd.Text = "TimeSpane3=Add(1,2)";
            this.cmdAdd.UseVisualStyleBackColor = true;
            this.cmdAdd.Click += new System.EventHandler( Add );
            // 
            // cmdSub
            // 
            this.cmdSub.Location = new System.Drawing.Point(15, 296);
            this.cmdSub.Name = "cmdSub";
            this.cmdSub.Size = new System.Drawing.Size(178, 23);
            this.cmdSub.TabIndex = 7;
            this.cmdSub.Text = "TimeSpane3=Sub(1,2)";
            this.cmdSub.UseVisualStyleBackColor = true;
            this.cmdSub.Click += new System.EventHandler( Sub );
            // 
            // txtDays
            // 
            this.txtDays.Location = new System.Drawing.Point(90, 85);
            this.txtDays.Name = "txtDays";
            this.txtDays.Size = new System.Drawing.Size(103, 20);
            this.txtDays.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 88);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Days";
            // 
            // txtHours
            // 
            this.txtHours.Location = new System.Drawing.Point(90, 111);
            this.txtHours.Name = "txtHours";
            this.txtHours.Size = new System.Drawing.Size(103, 20);
            this.txtHours.TabIndex = 11;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 114);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Hours";
            // 
            // txtMinutes
            // 
            this.txtMinutes.Location = new System.Drawing.Point(90, 137);
            this.txtMinutes.Name = "txtMinutes";
            this.txtMinutes.Size = new System.Drawing.Size(103, 20);
            this.txtMinutes.TabIndex = 13;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 140);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(44, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Minutes";
            // 
            // txtSeconds
            // 
            this.txtSeconds.Location = new System.Drawing.Point(90, 163);
            this.txtSeconds.Name = "txtSeconds";
            this.txtSeconds.Size = new System.Drawing.Size(103, 20);
            this.txtSeconds.TabIndex = 15;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 166);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(49, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "Seconds";
            // 
            // txtNegate
            // 
            this.txtNegate.Location = new System.Drawing.Point(90, 189);
            this.txtNegate.Name = "txtNegate";
            this.txtNegate.Size = new System.Drawing.Size(103, 20);
            this.txtNegate.TabIndex = 17;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 192);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(42, 13);
            this.label5.TabIndex = 16;
            this.label5.Text = "Negate";
            // 
            // txtDuration
            // 
            this.txtDuration.Location = new System.Drawing.Point(90, 215);
            this.txtDuration.Name = "txtDuration";
            this.txtDuration.Size = new System.Drawing.Size(103, 20);
            this.txtDuration.TabIndex = 19;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 218);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(47, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "Duration";
            // 
            // chkMove
            // 
            this.chkMove.AutoSize = true;
            this.chkMove.Location = new System.Drawing.Point(90, 244);
            this.chkMove.Name = "chkMove";
            this.chkMove.Size = new System.Drawing.Size(81, 17);
            this.chkMove.TabIndex = 20;
            this.chkMove.Text = "Move result";
            this.chkMove.UseVisualStyleBackColor = true;
            // 
            // cmdClear
            // 
            this.cmdClear.Location = new System.Drawing.Point(15, 325);
            this.cmdClear.Name = "cmdClear";
            this.cmdClear.Size = new System.Drawing.Size(178, 23);
            this.cmdClear.TabIndex = 21;
            this.cmdClear.Text = "Clear all";
            this.cmdClear.UseVisualStyleBackColor = true;
            this.cmdClear.Click += new System.EventHandler(this.cmdClear_Click);
            // 
            // txtRound
            // 
            this.txtRound.Location = new System.Drawing.Point(289, 111);
            this.txtRound.Name = "txtRound";
            this.txtRound.Size = new System.Drawing.Size(103, 20);
            this.txtRound.TabIndex = 31;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(211, 114);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(39, 13);
            this.label7.TabIndex = 30;
            this.label7.Text = "Round";
            // 
            // txtCeling
            // 
            this.txtCeling.Location = new System.Drawing.Point(289, 85);
            this.txtCeling.Name = "txtCeling";
            this.txtCeling.Size = new System.Drawing.Size(103, 20);
            this.txtCeling.TabIndex = 29;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(211, 88);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(36, 13);
            this.label8.TabIndex = 28;
            this.label8.Text = "Celing";
            // 
            // txtFloor
            // 
            this.txtFloor.Location = new System.Drawing.Point(289, 59);
            this.txtFloor.Name = "txtFloor";
            this.txtFloor.Size = new System.Drawing.Size(103, 20);
            this.txtFloor.TabIndex = 27;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(211, 62);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(30, 13);
            this.label9.TabIndex = 26;
            this.label9.Text = "Floor";
            // 
            // txtTruncate
            // 
            this.txtTruncate.Location = new System.Drawing.Point(289, 33);
            this.txtTruncate.Name = "txtTruncate";
            this.txtTruncate.Size = new System.Drawing.Size(103, 20);
            this.txtTruncate.TabIndex = 25;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(211, 36);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(50, 13);
            this.label10.TabIndex = 24;
            this.label10.Text = "Truncate";
            // 
            // txtValue
            // 
            this.txtValue.Location = new System.Drawing.Point(289, 7);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(103, 20);
            this.txtValue.TabIndex = 23;
            this.txtValue.Text = "12,6758";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(211, 10);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(43, 13);
            this.label11.TabIndex = 22;
            this.label11.Text = "Amount";
            // 
            // cmdCalc
            // 
            this.cmdCalc.Location = new System.Drawing.Point(214, 144);
            this.cmdCalc.Name = "cmdCalc";
            this.cmdCalc.Size = new System.Drawing.Size(178, 23);
            this.cmdCalc.TabIndex = 32;
            this.cmdCalc.Text = "Calculate";
            this.cmdCalc.UseVisualStyleBackColor = true;
            this.cmdCalc.Click += new System.EventHandler(this.cmdCalc_Click);
            // 
            // cmdStartEnd
            // 
            this.cmdStartEnd.Location = new System.Drawing.Point(214, 267);
            this.cmdStartEnd.Name = "cmdStartEnd";
            this.cmdStartEnd.Size = new System.Drawing.Size(178, 23);
            this.cmdStartEnd.TabIndex = 39;
            this.cmdStartEnd.Text = "Duration";
            this.cmdStartEnd.UseVisualStyleBackColor = true;
            this.cmdStartEnd.Click += new System.EventHandler(this.cmdStartEnd_Click);
            // 
            // txtCalcDuration
            // 
            this.txtCalcDuration.Location = new System.Drawing.Point(289, 234);
            this.txtCalcDuration.Name = "txtCalcDuration";
            this.txtCalcDuration.Size = new System.Drawing.Size(103, 20);
            this.txtCalcDuration.TabIndex = 38;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(211, 237);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(47, 13);
            this.label12.TabIndex = 37;
            this.label12.Text = "Duration";
            // 
            // txtEnd
            // 
            this.txtEnd.Location = new System.Drawing.Point(289, 208);
            this.txtEnd.Name = "txtEnd";
            this.txtEnd.Size = new System.Drawing.Size(103, 20);
            this.txtEnd.TabIndex = 36;
            this.txtEnd.Text = "2010-09-01 09:00";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(211, 211);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(26, 13);
            this.label13.TabIndex = 35;
            this.label13.Text = "End";
            // 
            // txtStart
            // 
            this.txtStart.Location = new System.Drawing.Point(289, 182);
            this.txtStart.Name = "txtStart";
            this.txtStart.Size = new System.Drawing.Size(103, 20);
            this.txtStart.TabIndex = 34;
            this.txtStart.Text = "2010-09-01 07:00";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(211, 185);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(29, 13);
            this.label14.TabIndex = 33;
            this.label14.Text = "Start";
            // 
            // cmdBrowser
            // 
            this.cmdBrowser.Location = new System.Drawing.Point(214, 296);
            this.cmdBrowser.Name = "cmdBrowser";
            this.cmdBrowser.Size = new System.Drawing.Size(178, 23);
            this.cmdBrowser.TabIndex = 40;
            this.cmdBrowser.Text = "Browser";
            this.cmdBrowser.UseVisualStyleBackColor = true;
            this.cmdBrowser.Click += new System.EventHandler(this.cmdBrowser_Click);
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.Location = new System.Drawing.Point(415, 7);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(211, 312);
            this.listView1.TabIndex = 41;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler( ColumnClick );
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cmdPublish);
            this.groupBox1.Controls.Add(this.cmdFileExists);
            this.groupBox1.Controls.Add(this.cmdValidateAccessability);
            this.groupBox1.Controls.Add(this.cmdValidateFileName);
            this.groupBox1.Controls.Add(this.cmdPathExists);
            this.groupBox1.Controls.Add(this.chkOver);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.txtResult);
            this.groupBox1.Controls.Add(this.txtToFile);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.txtToPath);
            this.groupBox1.Controls.Add(this.txtFromFile);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.txtFromPath);
            this.groupBox1.Location = new System.Drawing.Point(15, 354);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(611, 110);
            this.groupBox1.TabIndex = 42;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Publication";
            // 
            // cmdPublish
            // 
            this.cmdPublish.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdPublish.Location = new System.Drawing.Point(47, 51);
            this.cmdPublish.Name = "cmdPublish";
            this.cmdPublish.Size = new System.Drawing.Size(31, 26);
            this.cmdPublish.TabIndex = 13;
            this.cmdPublish.Text = "pu";
            this.toolTip.SetToolTip(this.cmdPublish, "Publish file From to file to");
            this.cmdPublish.UseVisualStyleBackColor = true;
            this.cmdPublish.Click += new System.EventHandler(this.cmdPublish_Click);
            // 
            // cmdFileExists
            // 
            this.cmdFileExists.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdFileExists.Location = new System.Drawing.Point(7, 51);
            this.cmdFileExists.Name = "cmdFileExists";
            this.cmdFileExists.Size = new System.Drawing.Size(31, 26);
            this.cmdFileExists.TabIndex = 12;
            this.cmdFileExists.Text = "fe";
            this.toolTip.SetToolTip(this.cmdFileExists, "FileExists file from");
            this.cmdFileExists.UseVisualStyleBackColor = true;
            this.cmdFileExists.Click += new System.EventHandler(this.cmdFileExists_Click);
            // 
            // cmdValidateAccessability
            // 
            this.cmdValidateAccessability.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdValidateAccessability.Location = new System.Drawing.Point(84, 19);
            this.cmdValidateAccessability.Name = "cmdValidateAccessability";
            this.cmdValidateAccessability.Size = new System.Drawing.Size(31, 26);
            this.cmdValidateAccessability.TabIndex = 11;
            this.cmdValidateAccessability.Text = "va";
            this.toolTip.SetToolTip(this.cmdValidateAccessability, "Validate accessability");
            this.cmdValidateAccessability.UseVisualStyleBackColor = true;
            this.cmdValidateAccessability.Click += new System.EventHandler(this.cmdValidateAccessability_Click);
            // 
            // cmdValidateFileName
            // 
            this.cmdValidateFileName.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdValidateFileName.Location = new System.Drawing.Point(47, 19);
            this.cmdValidateFileName.Name = "cmdValidateFileName";
            this.cmdValidateFileName.Size = new System.Drawing.Size(31, 26);
            this.cmdValidateFileName.TabIndex = 10;
            this.cmdValidateFileName.Text = "vf";
            this.toolTip.SetToolTip(this.cmdValidateFileName, "Validate file name");
            this.cmdValidateFileName.UseVisualStyleBackColor = true;
            this.cmdValidateFileName.Click += new System.EventHandler(this.cmdValidateFileName_Click);
            // 
            // cmdPathExists
            // 
            this.cmdPathExists.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdPathExists.Location = new System.Drawing.Point(8, 19);
            this.cmdPathExists.Name = "cmdPathExists";
            this.cmdPathExists.Size = new System.Drawing.Size(31, 26);
            this.cmdPathExists.TabIndex = 9;
            this.cmdPathExists.Text = "pe";
            this.toolTip.SetToolTip(this.cmdPathExists, "Path exists File From");
            this.cmdPathExists.UseVisualStyleBackColor = true;
            this.cmdPathExists.Click += new System.EventHandler(this.cmdPathExists_Click);
            // 
            // chkOver
            // 
            this.chkOver.AutoSize = true;
            this.chkOver.Location = new System.Drawing.Point(7, 87);
            this.chkOver.Name = "chkOver";
            this.chkOver.Size = new System.Drawing.Size(71, 17);
            this.chkOver.TabIndex = 8;
            this.chkOver.Text = "Overwrite";
            this.chkOver.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(175, 74);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(37, 13);
            this.label17.TabIndex = 7;
            this.label17.Text = "Result";
            // 
            // txtResult
            // 
            this.txtResult.Location = new System.Drawing.Point(235, 71);
            this.txtResult.Name = "txtResult";
            this.txtResult.Size = new System.Drawing.Size(209, 20);
            this.txtResult.TabIndex = 6;
            // 
            // txtToFile
            // 
            this.txtToFile.Location = new System.Drawing.Point(450, 45);
            this.txtToFile.Name = "txtToFile";
            this.txtToFile.Size = new System.Drawing.Size(155, 20);
            this.txtToFile.TabIndex = 5;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(175, 48);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(35, 13);
            this.label16.TabIndex = 4;
            this.label16.Text = "File to";
            // 
            // txtToPath
            // 
            this.txtToPath.Location = new System.Drawing.Point(235, 45);
            this.txtToPath.Name = "txtToPath";
            this.txtToPath.Size = new System.Drawing.Size(209, 20);
            this.txtToPath.TabIndex = 3;
            // 
            // txtFromFile
            // 
            this.txtFromFile.Location = new System.Drawing.Point(450, 19);
            this.txtFromFile.Name = "txtFromFile";
            this.txtFromFile.Size = new System.Drawing.Size(155, 20);
            this.txtFromFile.TabIndex = 2;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(175, 22);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(46, 13);
            this.label15.TabIndex = 1;
            this.label15.Text = "File from";
            // 
            // txtFromPath
            // 
            this.txtFromPath.Location = new System.Drawing.Point(235, 19);
            this.txtFromPath.Name = "txtFromPath";
            this.txtFromPath.Size = new System.Drawing.Size(209, 20);
            this.txtFromPath.TabIndex = 0;

            this.toolTip.ToolTipTitle = "Publish file";

            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(638, 475);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.cmdBrowser);
            this.Controls.Add(this.cmdStartEnd);
            this.Controls.Add(this.txtCalcDuration);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.txtEnd);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.txtStart);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.cmdCalc);
            this.Controls.Add(this.txtRound);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtCeling);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txtFloor);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.txtTruncate);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.cmdClear);
            this.Controls.Add(this.chkMove);
            this.Controls.Add(this.txtDuration);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtNegate);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtSeconds);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtMinutes);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtHours);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtDays);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdSub);
            this.Controls.Add(this.cmdAdd);
            this.Controls.Add(this.txtTimeSpan3);
            this.Controls.Add(this.lblTimeSpan3);
            this.Controls.Add(this.txtTimeSpan2);
            this.Controls.Add(this.lblTimeSpan2);
            this.Controls.Add(this.txtTimeSpan1);
            this.Controls.Add(this.lblTimeSpan);
            this.Name = "frmMain";
            this.Text = "Calculate";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private Label lblTimeSpan;
        private TextBox txtTimeSpan1;
        private TextBox txtTimeSpan2;
        private Label lblTimeSpan2;
        private TextBox txtTimeSpan3;
        private Label lblTimeSpan3;
        private Button cmdAdd;
        private Button cmdSub;
        private TextBox txtDays;
        private Label label1;
        private TextBox txtHours;
        private Label label2;
        private TextBox txtMinutes;
        private Label label3;
        private TextBox txtSeconds;
        private Label label4;
        private TextBox txtNegate;
        private Label label5;
        private TextBox txtDuration;
        private Label label6;
        private CheckBox chkMove;
        private Button cmdClear;
        private TextBox txtRound;
        private Label label7;
        private TextBox txtCeling;
        private Label label8;
        private TextBox txtFloor;
        private Label label9;
        private TextBox txtTruncate;
        private Label label10;
        private TextBox txtValue;
        private Label label11;
        private Button cmdCalc;
        private Button cmdStartEnd;
        private TextBox txtCalcDuration;
        private Label label12;
        private TextBox txtEnd;
        private Label label13;
        private TextBox txtStart;
        private Label label14;
        private Button cmdBrowser;
        private ListView listView1;
        private GroupBox groupBox1;
        private TextBox txtToFile;
        private Label label16;
        private TextBox txtToPath;
        private TextBox txtFromFile;
        private Label label15;
        private TextBox txtFromPath;
        private CheckBox chkOver;
        private Label label17;
        private TextBox txtResult;
        private Button cmdPublish;
        private Button cmdFileExists;
        private Button cmdValidateAccessability;
        private Button cmdValidateFileName;
        private Button cmdPathExists;
        private ToolTip toolTip;
    }
}
