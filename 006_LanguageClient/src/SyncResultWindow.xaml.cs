/*
 * Runs resource mapping and then the database text sync in order, logging each step's progress in
 * tbLog. The mapper starts in the constructor and scans "..\" for sv-SE and en-GB. When it
 * completes, its MappedResources go into Global and the ORM sync starts for the same two cultures.
 * When the sync completes, the count of added texts is logged. The window then either closes or
 * shows its close button, depending on closeWhenDone.
 */
using System.Windows;
using LanguageClient.Classes;

namespace LanguageClient
{
    /// <summary>
    /// Interaction logic for SyncResultWindow.xaml
    /// </summary>
    public partial class SyncResultWindow : M3.Presentation.Chrome.ChromelessWindow
    {
        ResourceMapper _mapper;
        OrmSync _ormSync;
        bool _closeWhenDone;

        public SyncResultWindow(bool closeWhenDone)
        {
            InitializeComponent();
            _closeWhenDone = closeWhenDone;
            _mapper = new ResourceMapper(@"..\", new[] {"sv-SE", "en-GB"});
            _mapper.FlowChanged += _mapper_FlowChanged;
            _mapper.FlowComplete += _mapper_FlowComplete;

            _mapper.RunMapperAsync();

            // The sync is only created here; it does not start until the mapper's FlowComplete
            // handler calls SyncDatabaseAsync.
            _ormSync = new OrmSync(Global.Instance.MasterConfiguration.DatabaseConnectionString, new[] {"sv-SE", "en-GB"});
            _ormSync.FlowChanged += _ormSync_FlowChanged;
            _ormSync.FlowComplete += _ormSync_FlowComplete;
        }

        void _ormSync_FlowComplete(object sender, FlowCompleteArgs e)
        {
            tbLog.Text += string.Format("    Syncresult: {0} texts added to db!\n\n", _ormSync.LatestResult.SyncCount);

            if(_closeWhenDone)
            {
                Close();
            }

            buttonClose.Visibility = Visibility.Visible;
        }

        void _ormSync_FlowChanged(object sender, FlowChangeArgs e)
        {
            tbLog.Text += "\n" + e.Message;
        }

        void _mapper_FlowComplete(object sender, FlowCompleteArgs e)
        {
            // The mapped resources are published globally before the sync begins, so they are set
            // before the sync runs.
            Global.Instance.MappedResources = _mapper.MappedResources;

            _ormSync.SyncDatabaseAsync();
        }

        void _mapper_FlowChanged(object sender, FlowChangeArgs e)
        {
            tbLog.Text += "\n" + e.Message;
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
