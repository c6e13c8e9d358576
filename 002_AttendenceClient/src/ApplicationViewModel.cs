/*
 * Owns the App instance and swaps the application's main window between the logon and attendance
 * views. The constructor wires the startup, exit, unhandled-exception and model-changed handlers
 * before Run starts the dispatcher loop. Startup registers the dispatcher with the view-model base
 * and opens the logon window. On each model change, the handler is marshalled onto the model
 * dispatcher. It shows the main window if a current model exists and a logon window otherwise.
 * Exit disposes any current model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using M3.Presentation.ViewModel;
using AttendenceClient.ViewModels;
using LanvoTo.WebTime.DataModels;
using System.Deployment.Application;


namespace AttendenceClient
{
    public class ApplicationViewModel : ViewModel
    {
        private App app;
        private LogonWindowViewModel logonWindowModel;

        public ApplicationViewModel()
            : base((ViewModel)null)
        {
            app = new App();
            // Loads what App.xaml declares; it runs before Run so those resources are in place for
            // the first window.
            app.InitializeComponent();
            app.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(app_DispatcherUnhandledException);
            app.Startup += new System.Windows.StartupEventHandler(app_Startup);
            app.Exit += new ExitEventHandler(app_Exit);



            BocifModel.ModelChanged += new ModelChangedEventHandler(OnBocifModelChanged);
        }


        void app_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string ErrorMsg = e.Exception.Message;
            string InnerMsg = "";
            if (e.Exception.InnerException != null)
            {
                InnerMsg = e.Exception.InnerException.Message;
            }
            // e.Handled is left false, so after the box closes WPF still treats the exception as
            // unhandled.
            MessageBox.Show("Ex: " + ErrorMsg + " Inner: " + InnerMsg + System.Environment.NewLine + "Stack" + e.Exception.StackTrace, "Error");
        }

        private void app_Startup(object sender, StartupEventArgs e)
        {
            ViewModel.SetDispatcher(app.Dispatcher);

            // Always create a new LogonWindowViewModel, so that the application may start over.
            logonWindowModel = new LogonWindowViewModel(this);

            // Open the logon window.
            app.MainWindow = new LogonWindow() { DataContext = logonWindowModel };
            app.MainWindow.Show();
        }

        private void app_Exit(object sender, ExitEventArgs e)
        {
            if (BocifModel.Current != null)
            {
                BocifModel.Current.Dispose();
            }
        }

        public void Run()
        {
            app.Run();
        }

        private void OnBocifModelChanged(object sender, EventArgs args)
        {
            // Dispatcher.CurrentDispatcher belongs to the calling thread; when it differs, the
            // switch is queued asynchronously on the model dispatcher so windows are created on
            // that thread.
            if (ModelDispatcher != System.Windows.Threading.Dispatcher.CurrentDispatcher)
                ModelDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(OnBocifModelChanged));
            else
                OnBocifModelChanged();
        }

        private void OnBocifModelChanged()
        {
            if (BocifModel.Current != null)
                // The Attendance window.
                SwitchWindow(new MainWindow());

            else
            {
                // Create a new LogonWindowViewModel, if not already done.
                if (logonWindowModel == null)
                    logonWindowModel = new LogonWindowViewModel(this);

                SwitchWindow(new LogonWindow() { DataContext = logonWindowModel });
            }
        }

        /// <summary>
        /// The new window is shown before the old one closes, so at least one window stays open
        /// throughout the swap.
        /// </summary>
        private void SwitchWindow(Window newWindow)
        {
            Window oldWindow = app.MainWindow;

            app.MainWindow = newWindow;
            newWindow.Show();

            oldWindow.Close();
        }
    }
}
