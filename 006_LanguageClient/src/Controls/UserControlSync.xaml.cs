/*
 * Runs a two-stage synchronisation and shows text counts per language. The sync button starts the
 * ResourceMapper for sv-SE and en-GB. When the mapper completes, its mapped resources are stored
 * in Global and the OrmSync database sync starts. When that sync completes, the result count is
 * reported, the counts are redrawn and every tab of the enclosing TabControl is enabled. Both
 * stages append their progress messages to the status text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LanguageClient.Classes;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using System.Globalization;


namespace LanguageClient.Controls
{
    public partial class UserControlSync : UserControl
    {
        private ResourceMapper _mapper;
        private OrmSync _ormSync;

        private LanvoToDataContext _db;

        public UserControlSync()
        {
            InitializeComponent();
            _db = new LanvoToDataContext(new MsSqlDatabase(), Global.Instance.MasterConfiguration.DatabaseConnectionString);
            // The mapper and the ORM sync are given the same two culture names, so both stages
            // work on the same languages.
            _mapper = new ResourceMapper("..\\", new string[]{"sv-SE", "en-GB"});
            _mapper.FlowChanged += _mapper_FlowChanged;
            _mapper.FlowComplete += _mapper_FlowComplete;
            _ormSync = new OrmSync(Global.Instance.MasterConfiguration.DatabaseConnectionString, new string[]{"sv-SE", "en-GB"});
            _ormSync.FlowChanged += _ormSync_FlowChanged;
            _ormSync.FlowComplete += _ormSync_FlowComplete;

        }

        private void _ormSync_FlowComplete(object sender, FlowCompleteArgs e)
        {
            tbStatus.Text += "    Syncresult: " + _ormSync.LatestResult.SyncCount + " texts added to db!\n\n";
            ReadResources();

            // Walks up the visual tree to the nearest TabControl. The loop needs this control to
            // sit inside one, because without such an ancestor it would eventually pass null to
            // GetParent.
            var parent = VisualTreeHelper.GetParent(this);

            while (!(parent is TabControl))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            foreach (var tabItem in ((TabControl)parent).Items)
            {
                ((TabItem)tabItem).IsEnabled = true;
            }
        }

        private void _ormSync_FlowChanged(object sender, FlowChangeArgs e)
        {
            tbStatus.Text += "\n" + e.Message;

        }

        private void _mapper_FlowComplete(object sender, FlowCompleteArgs e)
        {
            Global.Instance.MappedResources = _mapper.MappedResources;
            _ormSync.SyncDatabaseAsync();
        }

        private void _mapper_FlowChanged(object sender, FlowChangeArgs e)
        {
            tbStatus.Text += "\n" + e.Message;
        }

        private void btnSync_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled and hidden so the mapper-then-sync chain cannot be started a
            // second time while it runs.
            btnSync.IsEnabled = false;
            btnSync.Visibility = Visibility.Hidden;
            tbStatus.Visibility = Visibility.Visible;
            _mapper.RunMapperAsync();
        }

        private void ReadResources()
        {
            spAssemblyResources.Children.Clear();
            spDatabaseResources.Children.Clear();
            var dbTexts = _db.Text.Load();
            var mappedTexts = Global.Instance.AllTexts;
            // Grouping by LanguageId and taking each group's first id gives the distinct ids,
            // compared case-sensitively. The counts below match case-insensitively, so ids "sv-SE"
            // and "SV-SE" would produce two lines, each counting the texts of both.
            List<string> langs = dbTexts.GroupBy(t => t.LanguageId).Select(grp => grp.First()).Select(e => e.LanguageId).ToList();

            foreach (var lang in langs)
            {
                var culture = new CultureInfo(lang);
                spDatabaseResources.Children.Add(new TextBlock() { Text = culture.DisplayName + " : " + dbTexts.Where(t => t.LanguageId.ToLower() == lang.ToLower()).Count() });
            }

            langs = mappedTexts.GroupBy(t => t.LanguageId).Select(grp => grp.First()).Select(e => e.LanguageId).ToList();
           
            foreach (var lang in langs)
            {
                var culture = new CultureInfo(lang);
                spAssemblyResources.Children.Add(new TextBlock() { Text = culture.DisplayName + " : " + mappedTexts.Where(t => t.LanguageId.ToLower() == lang.ToLower()).Count() });
            }
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // The counts are refreshed only after a mapping run has stored its resources in
            // Global.
            if (Global.Instance.MappedResources != null)
            {
                ReadResources();
            }

        }
    }
}
