/*
 * View derived from CategoryView that builds its XAML-declared content on construction.
 */
using System.Windows;
using System.Windows.Controls;

using M3.Presentation;
using PRITANEX.Localization;
using LanvoTo.WebTime.ViewModels;
using PRITANEX.Shared.DateSet;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
    public partial class OrganizationOnCallPlanView : CategoryView
    {
        public OrganizationOnCallPlanView()
        {
            // Creates the markup-defined controls; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
