namespace ZenvoVo
{
    partial class ItemActionToolbar
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList icons;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ItemActionToolbar));
            this.icons = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // icons
            // 
            this.icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("icons.ImageStream")));
            this.icons.TransparentColor = System.Drawing.Color.Black;
            this.icons.Images.SetKeyName(0, "New");
            this.icons.Images.SetKeyName(1, "Delete");
            this.icons.Images.SetKeyName(2, "Copy");
            this.icons.Images.SetKeyName(3, "Save");
            this.icons.Images.SetKeyName(4, "Reload");
            this.icons.Images.SetKeyName(5, "Print");
            this.icons.Images.SetKeyName(6, "PrintPreview");
            this.icons.Images.SetKeyName(7, "Custom");
            // 
            // ItemActionToolbar
            // 
            this.Name = "ItemActionToolbar";
            this.ResumeLayout(false);
        }
    }
}
