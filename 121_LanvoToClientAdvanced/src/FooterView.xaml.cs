namespace LanvoTo.Client.Advanced {
    /// <summary>
    /// Interaction logic for FooterView.xaml
    /// </summary>
    public partial class FooterView
    {
        /// <summary>
        /// Layout comes from the markup file; code adds no behaviour.
        /// </summary>
        public FooterView() {
            // Must run first; named elements are null until it returns.
            InitializeComponent();
        }
    }
}
