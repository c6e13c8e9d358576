using System.Windows;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The window its model is shown in (DataContext).
    /// </summary>
    public partial class DialogWindow : Window
    {
        public DialogWindow()
        {
            InitializeComponent();
        }
    }
}
