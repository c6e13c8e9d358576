namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The view its model is shown in (DataContext).
    /// </summary>
    public partial class OnCallPlanningView : CategoryView
    {
        public OnCallPlanningView()
        {
            InitializeComponent();
        }
    }
}
