/*
 * Implements IDialogService by building DialogWindow instances owned by the application's main
 * window, with the given view model as DataContext and the given title. Callers get the window
 * back unshown and decide how to display it.
 */
using System.Windows;
using PRITANEX.Localization;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public class DialogHelper : IDialogService
    {
        public Window CreateDialog(ViewModel viewModel, string title)
        {
            return new DialogWindow
                       {
                           Owner = System.Windows.Application.Current.MainWindow,
                           DataContext = viewModel,
                           Title = title
                       };
        }

        /// <summary>
        /// Same as CreateDialog, but turns off sizing to content and starts at 480 by 400 with user
        /// resizing allowed.
        /// </summary>
        public Window CreateResizableDialog(ViewModel viewModel, string title)
        {
            return new DialogWindow
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = viewModel,
                Title = title,
                SizeToContent = SizeToContent.Manual,
                Width = 480,
                Height = 400,
                ResizeMode = ResizeMode.CanResize
            };
        }
    }
}
