/*
 * Declares the schedule editor window, which loads its markup and takes the application's main
 * window as its owner.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using System.Windows.Controls;
    using M3.Presentation.Chrome;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;

    public partial class ScheduleEditorWindow : ChromelessWindow
    {
        public ScheduleEditorWindow()
        {
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }
    }
}
