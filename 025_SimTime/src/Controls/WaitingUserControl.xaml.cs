/*
 * Code-behind for a WPF user control that only loads its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SimTime.Controls
{
    /// <summary>
    /// Interaction logic for WaitingUserControl.xaml
    /// </summary>
    public partial class WaitingUserControl : UserControl
    {
        public WaitingUserControl()
        {
            InitializeComponent();
        }
    }
}
