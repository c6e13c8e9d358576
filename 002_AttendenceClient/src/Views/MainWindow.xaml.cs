namespace AttendenceClient
{
    /// <summary>
    /// The attendance board over MainWindowViewModel.Instance.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
