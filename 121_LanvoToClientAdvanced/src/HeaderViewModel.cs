/*
 * Creates every child view model of the main window header in its constructor, each with this
 * header as parent, and exposes them as bindable properties whose setters raise change
 * notifications so a replaced child is picked up by the view. The alert list is also reached from
 * outside, by the global next-alert command through MainWindowModel.HeaderViewModel. The event log
 * command opens a fresh window each time it runs.
 */
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public class HeaderViewModel : ViewModel
    {
        /// <summary>
        /// Backing fields for the public properties; each is set once in the constructor and
        /// afterwards only through its setter.
        /// </summary>
        private AlertListViewModel alertViewModel;
        private RegistrationViewModel registrationViewModel;
        private SecurityViewModel securityViewModel;
        private SharedScheduleCollectionViewModel sharedSchedulesViewModel;
        private RightsGroupCollectionViewModel rightsGroupsViewModel;
        private ToggleHelpViewModel toggleHelpModel;
        private SearchViewModel searchViewModel;
        private DebugToolsViewModel debugViewModel;
        private AboutWindowViewModel aboutViewModel;
        private PreferencesViewModel preferencesViewModel;
        private RightsGroupReportsViewModel rightsGroupReportsViewModel;
        private LicenceWindowViewModel licenceViewModel;
        private MessageControlViewModel messageControlViewModel;

        public HeaderViewModel( ViewModel parent ) : base( parent )
        {
            // Creating the alert list registers its view-state handlers, so from here on period
            // changes and time corrections reload alerts.
            alertViewModel = new AlertListViewModel( this );
            registrationViewModel = new RegistrationViewModel( this );
            securityViewModel = new SecurityViewModel( this );
            sharedSchedulesViewModel = new SharedScheduleCollectionViewModel( this );
            rightsGroupsViewModel = new RightsGroupCollectionViewModel( this );
            toggleHelpModel = new ToggleHelpViewModel( this );
            searchViewModel = new SearchViewModel( this );
            debugViewModel = new DebugToolsViewModel( this );
            aboutViewModel = new AboutWindowViewModel( this );
            preferencesViewModel = new PreferencesViewModel( this );
            rightsGroupReportsViewModel = new RightsGroupReportsViewModel( this );
            licenceViewModel = new LicenceWindowViewModel( this );
            messageControlViewModel = new MessageControlViewModel( this, true );
            // Each run builds a new window with a new view model, so several event logs can be
            // open at once; making the main window its owner keeps the log above it and closes it
            // along with it.
            ShowEventLogCommand = new DelegateCommand( () => new EventLogWindow { Owner = System.Windows.Application.Current.MainWindow, DataContext = new EventLogWindowViewModel( this ) }.Show() );
        }

        public System.Windows.Input.ICommand ShowEventLogCommand { get; private set; }

        /// <summary>
        /// Each setter raises the property's own name as a string; the string must match the
        /// property name or bound views keep showing the old child. Replacing the alert list also
        /// changes what the global next-alert command targets.
        /// </summary>
        public AlertListViewModel AlertListViewModel { get { return alertViewModel; } set { alertViewModel = value; RaisePropertyChangedEvent( "AlertListViewModel" ); } }
        public RegistrationViewModel RegistrationViewModel { get { return registrationViewModel; } set { registrationViewModel = value; RaisePropertyChangedEvent( "RegistrationViewModel" ); } }
        
        /// <summary>
        /// Within this class the children are only created and handed out; their behaviour lives in
        /// their own types and in whatever binds to them.
        /// </summary>
        public SecurityViewModel SecurityViewModel 
        { 
            get { return securityViewModel; } 
            set 
            { 
                securityViewModel = value; 
                RaisePropertyChangedEvent( "SecurityViewModel" ); 
            } 
        }
        
        public SharedScheduleCollectionViewModel SharedSchedulesViewModel { 
            get { return sharedSchedulesViewModel; } 
            set 
            { 
                sharedSchedulesViewModel = value; 
                RaisePropertyChangedEvent( "SharedSchedulesViewModel" ); 
            }
        }

        public RightsGroupCollectionViewModel RightsGroupsViewModel
        {
            get { return rightsGroupsViewModel; }
            set
            {
                rightsGroupsViewModel = value;
                RaisePropertyChangedEvent( "RightsGroupsViewModel" );
            }
        }

        public ToggleHelpViewModel ToggleHelpViewModel
        {
            get { return toggleHelpModel; }
            set
            {
                toggleHelpModel = value;
                RaisePropertyChangedEvent( "ToggleHelpViewModel" );
            }
        }

        public SearchViewModel SearchViewModel
        {
            get { return searchViewModel; }
            set
            {
                searchViewModel = value;
                RaisePropertyChangedEvent( "SearchViewModel" );
            }
        }

        /// <summary>
        /// Setter and getter are written in the opposite order here, with the same effect as the
        /// other properties.
        /// </summary>
        public DebugToolsViewModel DebugToolsViewModel
        {
            set { debugViewModel = value; RaisePropertyChangedEvent( "DebugToolsViewModel" ); }
            get { return debugViewModel; }
        }

        public AboutWindowViewModel AboutWindowViewModel
        {
            set { aboutViewModel = value; RaisePropertyChangedEvent( "AboutWindowViewModel" ); }
            get { return aboutViewModel; }
        }

        public PreferencesViewModel PreferencesViewModel
        {
            set { preferencesViewModel = value; RaisePropertyChangedEvent( "PreferencesViewModel" ); }
            get { return preferencesViewModel; }
        }

        public RightsGroupReportsViewModel RightsGroupReportsViewModel
        {
            get { return rightsGroupReportsViewModel; }
            set
            {
                rightsGroupReportsViewModel = value;
                RaisePropertyChangedEvent("RightsGroupReportsViewModel");
            }
        }

        public LicenceWindowViewModel LicenceWindowViewModel
        {
            set { licenceViewModel = value; RaisePropertyChangedEvent( "LicenceWindowViewModel" ); }
            get { return licenceViewModel; }
        }

        public MessageControlViewModel MessageControlViewModel
        {
            set { messageControlViewModel = value; RaisePropertyChangedEvent( "MessageControlViewModel" ); }
            get { return messageControlViewModel; }
        }
    }
}
