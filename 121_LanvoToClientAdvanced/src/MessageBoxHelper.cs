/*
 * Shows modal message boxes for view models. Each public method calls ShowMessageBox with
 * different flags. ShowMessageBox fills a MessageBoxViewModel, opens a MessageBoxWindow owned by
 * the main window, blocks in ShowDialog until that window closes, and returns the view model's
 * Result.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.ViewModels;

    public class MessageBoxHelper : IMessageBoxService
    {
        public MessageBoxResult ShowYesNo(ViewModel source, string text)
        {
            return ShowMessageBox(source, text, null, true, true);
        }

        public MessageBoxResult ShowOkCancel(ViewModel source, string text)
        {
            return ShowMessageBox(source, text, null, true);
        }

        public MessageBoxResult ShowOkCancel(ViewModel source, string text, string details)
        {
            return ShowMessageBox(source, text, details, true);
        }

        public void ShowOk(ViewModel source, string text)
        {
            ShowMessageBox(source, text);
        }

        public void ShowOk(ViewModel source, string text, string details)
        {
            ShowMessageBox(source, text, details);
        }

        private MessageBoxResult ShowMessageBox(ViewModel source, string text, string details = null, bool showCancel = false, bool isYesNo = false)
        {
            var msgboxViewModel = new MessageBoxViewModel(source);
            msgboxViewModel.Message = text;
            msgboxViewModel.Details = details;

            // Yes/No mode shows only those two buttons and ignores showCancel, which ShowYesNo
            // passes as true; otherwise OK is always shown and Cancel follows showCancel.
            if (isYesNo)
            {
                msgboxViewModel.ShowYes = true;
                msgboxViewModel.ShowNo = true;
            }
            else
            {
                msgboxViewModel.ShowOk = true;
                msgboxViewModel.ShowCancel = showCancel;
            }

            var msgboxWindow = new MessageBoxWindow()
            {
                Owner = Application.Current.MainWindow,
                DataContext = msgboxViewModel
            };

            msgboxWindow.ShowDialog();

            // Read after the window has closed; if it closed without a button press, this is
            // Cancel.
            return msgboxViewModel.Result;
        }
    }
}
