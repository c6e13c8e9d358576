/*
 * Builds WPF windows for a view model and title, in fixed or resizable form.
 */
using System.Windows;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    public interface IDialogService
    {
        Window CreateDialog( ViewModel viewModel, string title );
        Window CreateResizableDialog( ViewModel viewModel, string title );
    }
}
