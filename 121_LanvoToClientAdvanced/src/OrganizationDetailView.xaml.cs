namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The view its model is shown in (DataContext).
    /// </summary>
    public partial class OrganizationDetailView : CategoryView
    {
        public OrganizationDetailView()
        {
            InitializeComponent();
        }
    }
}
