namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The view its model is shown in (DataContext).
    /// </summary>
    public partial class OrganizationProjectView : CategoryView
    {
        public OrganizationProjectView()
        {
            InitializeComponent();
        }
    }
}
