namespace AttendenceClient
{
    /// <summary>
    /// The sign-in window; ApplicationViewModel sets a LogonWindowViewModel as its DataContext.
    /// </summary>
    public partial class LogonWindow
    {
        public LogonWindow()
        {
            InitializeComponent();
        }
    }
}
