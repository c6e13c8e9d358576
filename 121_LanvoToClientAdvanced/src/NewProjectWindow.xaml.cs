using System.Windows;
using System.Windows.Controls;
using PRITANEX.Localization;
using M3.Presentation;
using LanvoTo.Client.Modules;
using Item = LanvoTo.Items.Item;
using PRITANEX.Shared.DateSet;
using LanvoTo.Client.Modules.ViewModels;
using M3.Windows;
using LanvoTo.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public partial class NewProjectWindow : Window
    {
        /// <summary>
        /// Code-behind for a window whose XAML declares no content, so it opens empty with only
        /// default window settings.
        /// </summary>
        public NewProjectWindow()
        {
            // InitializeComponent loads the paired XAML; removing it leaves the window unconnected
            // to its markup.
            InitializeComponent();
        }
    }
}
