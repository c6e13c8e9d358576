/*
 * A WPF user control whose content comes entirely from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Planner
{
    public partial class UcWaiting : UserControl
    {
        public UcWaiting()
        {
            InitializeComponent();
        }
    }
}
