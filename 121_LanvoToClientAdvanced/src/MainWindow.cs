/*
 * Main chromeless window. Once loaded, it can switch its rendering to software only, as the
 * application preferences ask, and it routes its Closing event to the MainWindowModel held as
 * DataContext.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using M3.Presentation.Chrome;
using M3.Presentation.ViewModel;

using LanvoTo.Transformations;
using LanvoTo.WebTime;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public partial class MainWindow : ChromelessWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        void OnLoaded(object sender, EventArgs e)
        {
            if (ApplicationPreferences.Instance.ForceSoftwareRender)
            {
                // Done on Loaded because the window's HwndSource exists only once the window has
                // been shown.
                HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }

            // DataContext must already be a MainWindowModel at this point, or the cast throws.
            this.Closing += ((MainWindowModel)this.DataContext).OnClosing;
        }



    }
}
