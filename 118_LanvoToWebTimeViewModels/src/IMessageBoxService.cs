/*
 * Shows WPF message boxes tied to a source view model, in yes/no, ok/cancel and ok forms.
 */
using System.Windows;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    public interface IMessageBoxService
    {
        MessageBoxResult ShowYesNo( ViewModel source, string text );
        MessageBoxResult ShowOkCancel( ViewModel source, string text );
        /// <summary>
        /// Overloads taking details add a second text.
        /// </summary>
        MessageBoxResult ShowOkCancel( ViewModel source, string text, string details );
        void ShowOk( ViewModel source, string text );
        void ShowOk( ViewModel source, string text, string details );
    }
}
