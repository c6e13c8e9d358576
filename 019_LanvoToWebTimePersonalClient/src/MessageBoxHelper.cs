/*
 * Shows modal message boxes for view models by filling a MessageBoxViewModel and opening a
 * MessageBoxWindow owned by the application's main window. Each public method picks one button
 * set; ShowMessageBox blocks until the window closes and returns the view model's Result.
 */
using M3.Presentation.ViewModel;
using System.Windows;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class MessageBoxHelper : IMessageBoxService
    {
        public MessageBoxResult ShowYesNo(ViewModel source, string text)
        {
            return ShowMessageBox(source, text, null, true, true);
        }

        public MessageBoxResult ShowOkCancel(ViewModel source, string text)
        {
            return ShowMessageBox(source, text, null, true, false);
        }

        public MessageBoxResult ShowOkCancel(ViewModel source, string text, string details)
        {
            return ShowMessageBox(source, text, details, true, false);
        }

        public void ShowOk(ViewModel source, string text)
        {
            ShowMessageBox(source, text, null, false, false);
        }

        public void ShowOk(ViewModel source, string text, string details)
        {
            ShowMessageBox(source, text, details, false, false);
        }

        MessageBoxResult ShowMessageBox(ViewModel source, string text, string details, bool showCancel, bool isYesNo)
        {
            var vm = new MessageBoxViewModel(source);
            vm.Message = text;
            vm.Details = details;
            // For yes/no boxes the showCancel flag plays no part.
            if (isYesNo) {
                vm.ShowYes = true;
                vm.ShowNo = true;
            }
            else {
                vm.ShowOk = true;
                vm.ShowCancel = showCancel;
            }

            var wnd = new MessageBoxWindow { Owner = Application.Current.MainWindow, DataContext = vm };
            // ShowDialog blocks until the window closes; the window closes itself once a button
            // sets a result.
            wnd.ShowDialog();
            // Closing the window without a button yields Cancel, the default of Result.
            return vm.Result;
        }
    }
}
