using PRITANEX.Localization;

namespace DateSetEditorTest
{
	partial class DateListEditor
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateListEditor));
			this.dateSetList = new System.Windows.Forms.ListView();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.addSplitButton = new System.Windows.Forms.ToolStripSplitButton();
			this.removeButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.pasteToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.cutToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// dateSetList
			// 
			this.dateSetList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dateSetList.HideSelection = false;
			this.dateSetList.Location = new System.Drawing.Point(0, 0);
			this.dateSetList.Name = "dateSetList";
			this.dateSetList.ShowGroups = false;
			this.dateSetList.Size = new System.Drawing.Size(191, 184);
			this.dateSetList.TabIndex = 0;
			this.dateSetList.UseCompatibleStateImageBehavior = false;
			this.dateSetList.View = System.Windows.Forms.View.List;
			this.dateSetList.DoubleClick += new System.EventHandler(this.dateSetList_DoubleClick);
			// 
			// toolStrip
			// 
			this.toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addSplitButton,
            this.removeButton,
            this.toolStripSeparator1,
            this.pasteToolStripButton,
            this.copyToolStripButton,
            this.cutToolStripButton});
			this.toolStrip.Location = new System.Drawing.Point(0, 184);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(191, 25);
			this.toolStrip.Stretch = true;
			this.toolStrip.TabIndex = 1;
			this.toolStrip.Text = "toolStrip";
			// 
			// addSplitButton
			// 
			this.addSplitButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.addSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.addSplitButton.Image = ((System.Drawing.Image)(resources.GetObject("addSplitButton.Image")));
			this.addSplitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.addSplitButton.Name = "addSplitButton";
			this.addSplitButton.Size = new System.Drawing.Size(32, 22);
			this.addSplitButton.Text = SR.GetText("Text_Add");
			this.addSplitButton.ButtonClick += new System.EventHandler(this.addSplitButton_Click);
			// 
			// removeButton
			// 
			this.removeButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.removeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.removeButton.Image = ((System.Drawing.Image)(resources.GetObject("removeButton.Image")));
			this.removeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.removeButton.Name = "removeButton";
			this.removeButton.Size = new System.Drawing.Size(23, 22);
			this.removeButton.Text = SR.GetText("Text_Remove");
			this.removeButton.ToolTipText = SR.GetText("Text_Remove");
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// pasteToolStripButton
			// 
			this.pasteToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.pasteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pasteToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("pasteToolStripButton.Image")));
			this.pasteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.pasteToolStripButton.Name = "pasteToolStripButton";
			this.pasteToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.pasteToolStripButton.Text = SR.GetText("Text_Paste");
			this.pasteToolStripButton.Click += new System.EventHandler(this.pasteToolStripButton_Click);
			// 
			// copyToolStripButton
			// 
			this.copyToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.copyToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripButton.Image")));
			this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.copyToolStripButton.Name = "copyToolStripButton";
			this.copyToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.copyToolStripButton.Text = SR.GetText("Text_Copy");
			this.copyToolStripButton.Click += new System.EventHandler(this.copyToolStripButton_Click);
			// 
			// cutToolStripButton
			// 
			this.cutToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.cutToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.cutToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("cutToolStripButton.Image")));
			this.cutToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.cutToolStripButton.Name = "cutToolStripButton";
			this.cutToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.cutToolStripButton.Text = SR.GetText("Text_Cut");
			this.cutToolStripButton.Click += new System.EventHandler(this.cutToolStripButton_Click);
			// 
			// DateListEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dateSetList);
			this.Controls.Add(this.toolStrip);
			this.Name = "DateListEditor";
			this.Size = new System.Drawing.Size(191, 209);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ListView dateSetList;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripSplitButton addSplitButton;
		private System.Windows.Forms.ToolStripButton removeButton;
		private System.Windows.Forms.ToolStripButton cutToolStripButton;
		private System.Windows.Forms.ToolStripButton copyToolStripButton;
		private System.Windows.Forms.ToolStripButton pasteToolStripButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
	}
}
