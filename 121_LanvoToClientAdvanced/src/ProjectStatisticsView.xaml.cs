/*
 * Statistics view based on CategoryView; the constructor only loads its XAML-declared layout.
 */
namespace LanvoTo.Client.Advanced
{
    public partial class ProjectStatisticsView : CategoryView
    {
        #region Constructor/Destructor

        public ProjectStatisticsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
