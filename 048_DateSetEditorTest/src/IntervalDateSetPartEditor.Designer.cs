namespace DateSetEditorTest
{
    partial class IntervalDateSetPartEditor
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
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lengthUpDown = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.selectorUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.lengthUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectorUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // startDateTimePicker
            // 
            this.startDateTimePicker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.startDateTimePicker.Location = new System.Drawing.Point(6, 26);
            this.startDateTimePicker.Name = "startDateTimePicker";
            this.startDateTimePicker.Size = new System.Drawing.Size(256, 20);
            this.startDateTimePicker.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(259, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = SR.GetText("Text_FromAnIntervalStarting", new object[0]);
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 49);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 23);
            this.label2.TabIndex = 3;
            this.label2.Text = SR.GetText("Text_AndLength", new object[0]);
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lengthUpDown
            // 
            this.lengthUpDown.Location = new System.Drawing.Point(61, 52);
            this.lengthUpDown.Maximum = new decimal(new int[] {
            52,
            0,
            0,
            0});
            this.lengthUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.lengthUpDown.Name = "lengthUpDown";
            this.lengthUpDown.Size = new System.Drawing.Size(38, 20);
            this.lengthUpDown.TabIndex = 4;
            this.lengthUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.lengthUpDown.ValueChanged += new System.EventHandler(this.lengthUpDown_ValueChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(100, 49);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(97, 23);
            this.label3.TabIndex = 5;
            this.label3.Text = SR.GetText("Text_WeeksSelectWeek", new object[0]);
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // selectorUpDown
            // 
            this.selectorUpDown.Location = new System.Drawing.Point(194, 52);
            this.selectorUpDown.Maximum = new decimal(new int[] {
            52,
            0,
            0,
            0});
            this.selectorUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.selectorUpDown.Name = "selectorUpDown";
            this.selectorUpDown.Size = new System.Drawing.Size(38, 20);
            this.selectorUpDown.TabIndex = 6;
            this.selectorUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // IntervalDateSetPartEditor
            // 
            this.Controls.Add(this.selectorUpDown);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lengthUpDown);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.startDateTimePicker);
            this.Name = "IntervalDateSetPartEditor";
            this.Size = new System.Drawing.Size(265, 75);
            ((System.ComponentModel.ISupportInitialize)(this.lengthUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectorUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown lengthUpDown;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown selectorUpDown;
    }
}
