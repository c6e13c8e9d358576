/*
 * Closes the message box window once its data context reports HasResult as true.
 */
namespace LanvoTo.Client.Advanced
{
    using System.ComponentModel;
    using System.Windows;
    using M3.Presentation.ViewModel;

    public partial class MessageBoxWindow : Window
    {
        public MessageBoxWindow()
        {
            InitializeComponent();

            DataContextChanged += MessageBoxWindow_DataContextChanged;
        }

        private void MessageBoxWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = e.NewValue as INotifyPropertyChanged;
            // The handler is registered each time the data context changes, so it follows
            // whichever view model is attached.
            vm.OnPropertyChanged<bool>("HasResult", r => { if (r) Close(); });
        }
    }
}
