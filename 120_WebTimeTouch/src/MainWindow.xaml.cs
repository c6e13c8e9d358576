namespace WebTimeTouch
{
    /// <summary>
    /// The terminal's window over the TouchViewModel (TextKeypad reads it as the main window's DataContext).
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            SourceInitialized += (s, e) => ((TouchViewModel)DataContext).SourceInitializedCommand.Execute(null);
        }
    }
}
