namespace DateSetEditorTest
{
    partial class NamedDateSetPartEditor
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
            this.label1 = new System.Windows.Forms.Label();
            this.namedSetComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(1, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(117, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = SR.GetText("Text_PreviouslyNamedPeriod", new object[0]);
            // 
            // namedSetComboBox
            // 
            this.namedSetComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.namedSetComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.namedSetComboBox.FormattingEnabled = true;
            this.namedSetComboBox.Location = new System.Drawing.Point(3, 16);
            this.namedSetComboBox.Name = "namedSetComboBox";
            this.namedSetComboBox.Size = new System.Drawing.Size(221, 21);
            this.namedSetComboBox.TabIndex = 1;
            // 
            // NamedDateSetPartEditor
            // 
            this.Controls.Add(this.namedSetComboBox);
            this.Controls.Add(this.label1);
            this.Name = "NamedDateSetPartEditor";
            this.Size = new System.Drawing.Size(227, 44);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox namedSetComboBox;
    }
}
