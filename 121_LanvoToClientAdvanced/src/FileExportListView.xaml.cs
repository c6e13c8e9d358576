using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// View listing the file exports
    /// </summary>
    public partial class FileExportListView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FileExportListView()
        {
            // InitializeComponent loads the XAML and creates IcFileExports; the field is null
            // before this call returns.
            InitializeComponent();
        }
    }
}
