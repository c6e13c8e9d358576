/*
 * Closes the message box window as soon as its view model reports HasResult as true, subscribing
 * whenever a new data context is set.
 */
using System.Windows;
using M3.Presentation.ViewModel;
using System.ComponentModel;

namespace LanvoTo.WebTime.PersonalClient
{
    public partial class MessageBoxWindow : System.Windows.Window
    {
        public MessageBoxWindow()
        {
            InitializeComponent();

            DataContextChanged += MessageBoxWindow_DataContextChanged;
        }

        void MessageBoxWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = e.NewValue as INotifyPropertyChanged;
            // Only a true value closes the window; false is ignored.
            vm.OnPropertyChanged<bool>("HasResult", r => { if (r) Close(); });
        }
    }
}
