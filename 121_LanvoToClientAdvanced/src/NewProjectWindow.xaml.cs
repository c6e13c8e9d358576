/*
 * WPF window code-behind whose constructor just builds the layout declared in its XAML; it adds no
 * state or logic.
 */
using System.Windows;
using System.Windows.Controls;
using PRITANEX.Localization;
using M3.Presentation;
using PRITANEX.Shared.DateSet;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public partial class NewProjectWindow : Window
    {
        public NewProjectWindow()
        {
            InitializeComponent();
        }
    }
}
