/*
 * Owns the WPF App object and decides which top-level window is shown. The constructor creates and
 * initializes the App, hooks its startup, exit and unhandled-exception events, initializes
 * localization and themes, registers the message-box and dialog services, and subscribes to
 * BocifModel.ModelChanged. Run then starts the App's dispatcher loop. On startup the logon window
 * is shown. Each later model change swaps in the main window when BocifModel.Current is set, or a
 * logon window when it is null. On exit the current model is disposed.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    using M3.Presentation.ViewModel;

    using LanvoTo.WebTime.DataModels;
    using LanvoTo.WebTime.ViewModels;

    public class ApplicationViewModel
        : ViewModel
    {
        #region Fields

        private App app;

        private LogonWindowModel logonWindowModel;

        private MainWindowModel mainWindowModel;

        #endregion

        #region Constructors and Destructors

        public ApplicationViewModel()
            : base(null)
        {
            this.app = new App();
            this.app.InitializeComponent();
            this.app.DispatcherUnhandledException += this.app_DispatcherUnhandledException;
            this.app.Startup += this.app_Startup;
            this.app.Exit += this.app_Exit;
            Localization.Initialize();
            Themes.Initialize();
            this.RegisterServices();
            BocifModel.ModelChanged += this.OnBocifModelChanged;
        }

        #endregion

        #region Public Methods and Operators

        public void Run()
        {
            this.app.Run();
        }

        #endregion

        #region Methods

        private void RegisterServices()
        {
            ViewService.RegisterService<IMessageBoxService>(new MessageBoxHelper());
            ViewService.RegisterService<IDialogService>(new DialogHelper());
        }

        private void app_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        private void app_Startup(object sender, StartupEventArgs e)
        {
            new DataGridContextHelper();
            // The static dispatcher is set here, before any window or LogonWindowModel is created
            // in this method.
            ViewModel.SetDispatcher(this.app.Dispatcher);
            this.logonWindowModel = new LogonWindowModel(this);
            this.app.MainWindow = new LogonWindow { DataContext = this.logonWindowModel };
            this.app.MainWindow.Show();
        }

        /// <summary>
        /// Releases the current model, if there is one, when the application shuts down.
        /// </summary>
        private void app_Exit(object sender, ExitEventArgs e)
        {
            if (BocifModel.Current != null)
            {
                BocifModel.Current.Dispose();
            }
        }

        private void OnBocifModelChanged(object sender, EventArgs args)
        {
            // ModelChanged may arrive on a thread other than the model dispatcher. In that case
            // the handler queues itself on that dispatcher without waiting and returns, so all
            // window work below runs there.
            if (this.ModelDispatcher != Dispatcher.CurrentDispatcher)
            {
                this.ModelDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.OnBocifModelChanged));
                return;
            }

            this.OnBocifModelChanged();
        }

        private void OnBocifModelChanged()
        {
            // With a current model, notifications are enabled only if the preference allows it.
            // Server text and global view state are then loaded before MainWindowModel is built,
            // and its window replaces the current one.
            if (BocifModel.Current != null)
            {
                if (ApplicationPreferences.Instance.EnableNotifications)
                {
                    BocifModel.Current.EnableNotifications();
                }

                Localization.LoadServerText();
                GlobalViewModel.Init();
                this.mainWindowModel = new MainWindowModel(this);
                this.SwitchWindow(new MainWindow { DataContext = this.mainWindowModel });
                return;
            }

            // Keeps the existing logon view model and creates one only when none exists yet.
            if (this.logonWindowModel == null)
            {
                this.logonWindowModel = new LogonWindowModel(this);
            }

            this.SwitchWindow(new LogonWindow { DataContext = this.logonWindowModel });
        }

        /// <summary>
        /// The new window is shown before the old one is closed, so at least one window stays open
        /// throughout. Closing first could end the application under WPF's default shutdown mode,
        /// which exits when the last window closes.
        /// </summary>
        private void SwitchWindow(Window newWindow)
        {
            Window oldWindow = this.app.MainWindow;
            this.app.MainWindow = newWindow;
            newWindow.Show();
            oldWindow.Close();
        }

        #endregion
    }
}
