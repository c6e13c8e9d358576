/*
 * WPF user control whose content is defined in XAML; the code-behind only loads it.
 */
using System.Windows;
using System.Windows.Controls;


namespace LanvoTo.WebTime.ViewModels
{
    public partial class MessageControl : UserControl
    {

        #region Constructors

        public MessageControl()
        {
            // Builds the XAML-declared elements, so named children exist only after this call.
            InitializeComponent();
        }
        #endregion
    }
}
