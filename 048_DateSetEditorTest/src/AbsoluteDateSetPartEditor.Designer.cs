namespace DateSetEditorTest
{
	partial class AbsoluteDateSetPartEditor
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
			this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.timeOfDay = new TimeOfDay();
			this.SuspendLayout();
			// 
			// dateTimePicker
			// 
			this.dateTimePicker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.dateTimePicker.Location = new System.Drawing.Point(3, 3);
			this.dateTimePicker.Name = "dateTimePicker";
			this.dateTimePicker.Size = new System.Drawing.Size(231, 20);
			this.dateTimePicker.TabIndex = 1;
			// 
			// timeOfDay
			// 
			this.timeOfDay.Location = new System.Drawing.Point(0, 26);
			this.timeOfDay.Name = "timeOfDay";
			this.timeOfDay.Size = new System.Drawing.Size(238, 25);
			this.timeOfDay.TabIndex = 2;
			// 
			// AbsoluteDateSetPartEditor
			// 
			this.Controls.Add(this.timeOfDay);
			this.Controls.Add(this.dateTimePicker);
			this.Name = "AbsoluteDateSetPartEditor";
			this.Size = new System.Drawing.Size(237, 55);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.DateTimePicker dateTimePicker;
		private TimeOfDay timeOfDay;
	}
}
