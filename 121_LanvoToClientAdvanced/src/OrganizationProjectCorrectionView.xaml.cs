namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The view its model is shown in (DataContext).
    /// </summary>
    public partial class OrganizationProjectCorrectionView : CategoryView
    {
        public OrganizationProjectCorrectionView()
        {
            InitializeComponent();
        }
    }
}
