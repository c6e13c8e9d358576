/*
 * Builds the list of tool view models for the main selector and picks the logo shown at the top.
 * Settings and setup are added only when the user holds the tools tab read permission, the other
 * tools follow with the organization view last, and the organization view is made current.
 * CheckLogo swaps the built-in logo for a custom image, taken from a local file if one exists or
 * else fetched from the server and cached to that file.
 */
using System;
using System.Collections.ObjectModel;
using M3.Presentation.ViewModel;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime;
using LanvoTo.WebTime.DataModels;
using System.Linq;


namespace LanvoTo.Client.Advanced
{
    public class SelectorViewModel : ViewModel
    {
		ObservableCollection<ViewModel> _models;

		ViewModel _organizationModel;

		HelpViewModel _helpModel;

        ImageSource _logo;

        bool _showWebtimeLogo;

        public SelectorViewModel(ViewModel parent)
            : base( parent )
        {
			this._models = new ObservableCollection<ViewModel>();

            // First throws if no permission check for ToolsTab_Read exists, so that entry must be
            // in GlobalViewModel's list before this model is built.
            bool hasPermission =
                GlobalViewModel.Instance.PermissionChecks.First(o => o.RightsAttribute == RightsAttribute.ToolsTab_Read).HasPermission;

            if (hasPermission)
            {
                this._models.Add(new SettingsViewModel(this));
                this._models.Add(new SetupViewModel(this));
            }
			
            this._models.Add( new ItemViewModel( this ) );
            this._models.Add( new FileExportListViewModel( this ) );
            this._models.Add( new BulkActionViewModel( this ) );
            this._models.Add( new SchedulesListViewModel( this ) );

			// Kept in a field as well as in the list, so it can be made current below and returned
			// by GetOrganizationView.
			this._models.Add( this._organizationModel = new OrganizationViewModel( this ) );

            this._helpModel = new HelpViewModel(this);

            CheckLogo();
            
            // Sets the current item on the default collection view, which controls that follow the
            // current item will show as selected.
            CollectionViewSource.GetDefaultView(_models).MoveCurrentTo(_organizationModel);
        }

        #region Public Properties

        /// <summary>
        /// Bild på loggan som ska visas i toppen av programmet
        /// </summary>
        public ImageSource Logo
        {
            get { return _logo; }
        }

        /// <summary>
        /// Visa Zalnebex Lanvoto-loggan (i XAML)
        /// </summary>
        public bool ShowWebtimeLogo
        {
            get { return _showWebtimeLogo; }
        }

		public ViewModel GetOrganizationView
		{
			get { return _organizationModel; }
		}

        public ObservableCollection<ViewModel> Models
        {
            get { return this._models; }
            private set
            {
                this._models = value;
                this.RaisePropertyChangedEvent("Models");
            }
        }

        public HelpViewModel HelpViewModel
        {
            get { return _helpModel; }
        }
        #endregion

 
        /// <summary>
        /// Kollar om en anpassad logga finns, 
        /// i annat fall hämtas loggan från servern.
        /// </summary>
        private void CheckLogo()
        {
            // The built-in logo stays visible unless a custom image is loaded below.
            _showWebtimeLogo = true;

            // The custom logo is cached in the application's base directory, so later starts find
            // it without asking the server.
            var fileUri = AppDomain.CurrentDomain.BaseDirectory + "customlogo.png";

            if (File.Exists(fileUri))
            {
                _logo = new BitmapImage(new Uri(fileUri));
                _showWebtimeLogo = false;
                RaisePropertyChangedEvent("Logo", "ShowWebtimeLogo");
            }
            else
            {
                DoAsyncWork(() => BocifModel.Current.ApplicationLogo.Get("custom"), o =>
                                                                                        {
                                                                                            // A missing reply, a missing image or an empty byte
                                                                                            // array leaves the built-in logo in place.
                                                                                            if (o != null && o.Image != null && o.Image.Length > 0)
                                                                                            {
                                                                                                // The fetched bytes are written to the cache file
                                                                                                // and the image is loaded from that file, so later
                                                                                                // starts take the local branch.
                                                                                                File.WriteAllBytes(fileUri,o.Image);
                                                                                                if(File.Exists(fileUri))
                                                                                                {
                                                                                                    _logo = new BitmapImage(new Uri(fileUri));
                                                                                                    _showWebtimeLogo = false;
                                                                                                    RaisePropertyChangedEvent("Logo", "ShowWebtimeLogo");
                                                                                                }
                                                                                            }
                                                                                        });
            }
        }


    }
}
