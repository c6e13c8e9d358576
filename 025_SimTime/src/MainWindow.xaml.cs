namespace SimTime
{
    /// <summary>
    /// The list of simulation sessions (MainViewModel's SimulationControlViewModel).
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
