/*
 * Program entry point on an STA thread: it turns on Windows Forms visual styles, then hands
 * control to ApplicationViewModel, which builds the WPF application and runs it until exit.
 */
namespace LanvoTo.Client.Advanced
{
    using System;

    public partial class App
    {
        #region Constructors and Destructors

        public App()
        {
        }

        #endregion

        #region Methods

        [STAThread]
        private static void Main()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            ApplicationViewModel applicationViewModel = new ApplicationViewModel();
            applicationViewModel.Run();
        }

        #endregion
    }
}
