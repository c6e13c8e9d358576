using System.ComponentModel;

namespace Regomatic
{
    /// <summary>
    /// The window over the Registrator; its settings are saved when the window closes.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            ((Registrator)DataContext).TrySaveSettings();
        }
    }
}
