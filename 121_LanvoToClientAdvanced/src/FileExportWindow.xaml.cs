/*
 * Edits and stores one file export definition. Setting ExportType replaces CurrentViewModel with a
 * type-specific editor built by FileExportViewModel.FromFileExportType. The browse command writes
 * a chosen path into that editor. The save command serializes the editor's details, copies them
 * into a new FileExport and sends it to BocifModel.Current.FileExport through DoAsyncWork. A
 * successful save refreshes the parent list; a failed one shows the exception message.
 */
namespace LanvoTo.Client.Advanced
{
    using M3.Presentation.Chrome;
    using M3.Presentation.ViewModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using LanvoTo.Export.File;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;

    public partial class FileExportWindow : ChromelessWindow
    {
        public FileExportWindow()
        {
            this.InitializeComponent();
            // Sets the application's main window as owner, which ties this window to it.
            this.Owner = Application.Current.MainWindow;
        }
    }

    public class FileExportWindowViewModel : ViewModel
    {
        
        private ExportType _exportType;
        public ExportType ExportType
        {
            get { return this._exportType; }
            set
            {
                this._exportType = value;
                // Every assignment builds a new editor for the type, and both ExportType and
                // CurrentViewModel are announced so bound views switch to it.
                this.CurrentViewModel = FileExportViewModel.FromFileExportType(this, value);
                this.RaisePropertyChangedEvent("ExportType", "CurrentViewModel");
            }
        }

        private FileExportViewModel _currentViewModel;
        public FileExportViewModel CurrentViewModel
        {
            get { return this._currentViewModel; }
            set
            {
                this._currentViewModel = value;
                this.RaisePropertyChangedEvent("CurrentViewModel");
            }
        }

        public ICommand SaveCommand { get; set; }
        public ICommand SaveAsNewCommand { get; set; }
        public ICommand SaveWithWarningCommand { get; set; }

        public ICommand BrowseFilePathCommand { get; set; }

        public MessageBoxHelper MessageBox { get; set; }

        public FileExportWindowViewModel(ViewModel parent )
            : base(parent)
        {
            SaveCommand = new DelegateCommand(OnSaveCommand);
            BrowseFilePathCommand = new DelegateCommand(OnBrowseFilePathCommand);
            MessageBox = new MessageBoxHelper();
        }

        private void OnBrowseFilePathCommand()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();


            dialog.Filter = "Text file|*.txt|Data file|*.dat|All files|*.*";

            var result = dialog.ShowDialog();

            // Only a true dialog result changes FileName; cancelling or closing the dialog leaves
            // the previous name in place.
            if (result ?? false && result != null)
            {
                this.CurrentViewModel.FileName = dialog.FileName;
            }
        }


        private void OnSaveCommand()
        {
            // With no chosen type there is nothing to save, so a message is shown and nothing is
            // sent.
            if (this.CurrentViewModel == null || this.CurrentViewModel.FileExport == null)
            {
                this.MessageBox.ShowOk(this, "Välj typ av export.");
                return;
            }

            ((IFileExport)CurrentViewModel.FileExport).SerializeDetails();

            // SerializeDetails has already run on the editor's export, so the Details copied here
            // hold what it wrote. TypeSpecified is set together with Type so the type is marked as
            // supplied.
            var fileExport = new FileExport
            {
                Id = CurrentViewModel.FileExport.Id,
                Name = CurrentViewModel.FileExport.Name,
                Type = CurrentViewModel.ExportType,
                TypeSpecified = true,
                Details = CurrentViewModel.FileExport.Details
            };


            // A missing Id marks a definition not yet stored, so it is created; otherwise the
            // existing one is updated by id. The create answers with no id, so the newest export of
            // the name is read back and its id kept, and saving again updates it.
            if (fileExport.Id == null)
            {
                // The id read back is stored on the editor's FileExport rather than the local
                // copy, so the next save from this window takes the update branch.
                DoAsyncWork(
                    () => { BocifModel.Current.FileExport.Create(fileExport); return BocifModel.Current.FileExport.GetAll().Where(o => o.Name == fileExport.Name).Max(o => o.Id.ToInternalInt()).ToIdentifierArray(); },
                    id => { CurrentViewModel.FileExport.Id = id; OnSaveComplete(); }, null, OnSaveError
                    );
            }
            else
            {
                DoAsyncWork(
                    () => BocifModel.Current.FileExport.Update(fileExport, fileExport.Id.ToString()),
                    OnSaveComplete, OnSaveError);
            }
        }

        /// <summary>
        /// ParentModel must be a FileExportListViewModel; with any other parent this cast throws
        /// after a successful save.
        /// </summary>
        private void OnSaveComplete()
        {
            ((FileExportListViewModel)ParentModel).Refresh();
        }

        private void OnSaveError(System.Exception ex)
        {
            this.MessageBox.ShowOk(this, ex.Message);
        }
    }
}
