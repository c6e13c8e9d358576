using System.Windows.Controls;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.ViewModels.Project;

namespace LanvoTo.Client.Advanced
{
    public partial class OrganizationCorrectionView
    {
        public OrganizationCorrectionView()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Header and footer hide their horizontal scrollbars and follow the body through this
        /// handler.
        /// </summary>
        private void SvBody_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Vertical scrolls also raise this; the unchanged horizontal offset is simply
            // reapplied.
            SvHeader.ScrollToHorizontalOffset(e.HorizontalOffset);
            SvFooter.ScrollToHorizontalOffset(e.HorizontalOffset);
        }
    }
}
