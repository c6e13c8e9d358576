/*
 * Shows the saved file exports as a dictionary of numeric id to name and opens export windows to
 * create, edit or delete them. The constructor wires the three commands, subscribes to file-export
 * change notifications and starts the first load. Every resource-changed notification reloads the
 * whole list through Refresh. Open and delete do their service calls through DoAsyncWork, and
 * delete does not touch the list itself; the list changes only when a notification arrives or
 * Refresh runs.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRITANEX.Localization;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;

    public class FileExportListViewModel : ViewModel
    {
        public FileExportListViewModel(ViewModel parent)
            : base(parent)
        {
            OpenFileExportCommand = new DelegateCommand<int>(OnOpenFileExportCommand);
            NewFileExportCommand = new DelegateCommand(OnNewFileExportCommand);
            DeleteFileExportCommand = new DelegateCommand<int>(OnDeleteFileExportCommand);

            //Subscribe to notifications about changes in the exports
            BocifModel.Current.Notifications.Subscribe(BocifModel.Current.FileExport);
            // Any notification, whatever resource it names, leads to a full reload rather than a
            // per-item update.
            BocifModel.Current.Notifications.ResourceChanged += Notifications_ResourceChanged;

            // The list starts out null and is filled only when this background load completes.
            Refresh();
        }

        private void OnDeleteFileExportCommand(int id)
        {
            DoAsyncWork(() =>
            {
                BocifModel.Current.FileExport.Delete(id.ToString());
            });
        }

        private void Notifications_ResourceChanged(object sender, LanvoTo.WebTime.Bocif.Client.ResourceChangedEventArgs e)
        {
            //Data was changed, refresh the list
            Refresh();
        }

        /// <summary>
        /// Starts a new export based on the new export view model by opening the FileExportWindow
        /// </summary>
        private void OnNewFileExportCommand()
        {
            // A new export always starts as an Employee export, and no CurrentViewModel is set on
            // the window model here.
            var viewModel = new FileExportWindowViewModel(this) { ExportType = ExportType.Employee };
            var window = new FileExportWindow() { DataContext = viewModel };
            window.Show();
        }

        private void OnOpenFileExportCommand(int id)
        {
            DoAsyncWork(
                () => BocifModel.Current.FileExport.Get(id.ToString()), 
                (FileExport fileExport) =>
                {
                    // The window view model is created first so it can be the parent of the
                    // type-specific view model built on the next line.
                    var viewModel = new FileExportWindowViewModel(this);
                    var fileExportViewModel = FileExportViewModel.FromFileExport(viewModel, fileExport);
                    // The window's ExportType is copied from the concrete view model, which
                    // FromFileExport chose from the fetched export's Type.
                    viewModel.ExportType = fileExportViewModel.ExportType;
                    viewModel.CurrentViewModel = fileExportViewModel;
                    var window = new FileExportWindow() { DataContext = viewModel };
                    window.Show();
                });
        }

        /// <summary>
        /// Update the list of file exports with all available file exports
        /// </summary>
        public void Refresh()
        {
            DoAsyncWork(
                () => BocifModel.Current.FileExport.GetAll(),
                (FileExport[] result) =>
                {
                    // ToDictionary throws if two exports share the same internal id.
                    FileExports = result.ToDictionary(o => o.Id.ToInternalInt().Value, o => o.Name);
                    // The property setter does not notify on its own, so bindings are told here
                    // after the replacement.
                    RaisePropertyChangedEvent("FileExports");
                });
        }

        #region Public Properties

        public string Name
        {
            // A fixed display name, the same for every instance.
            get { return "Filexporter"; }
        }

        public Dictionary<int, String> FileExports { get; set; }
        public System.Windows.Input.ICommand OpenFileExportCommand { get; set; }
        public System.Windows.Input.ICommand NewFileExportCommand { get; set; }
        public System.Windows.Input.ICommand DeleteFileExportCommand { get; set; }

        #endregion
    }
}
