using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// View for the standard file export settings
    /// </summary>
    public partial class LandeNiaExportView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LandeNiaExportView()
        {
            // InitializeComponent loads the XAML layout; this view declares no fields or logic, so
            // all content comes from elsewhere.
            InitializeComponent();
        }
    }
}
