/*
 * Root view model of the main window: builds the notification, header, selector, footer and global
 * command children in that order, exposes them with change notification, and settles pending
 * organization changes when the window closes.
 */
namespace LanvoTo.Client.Advanced
{
    using System.ComponentModel;
    using M3.Presentation.ViewModel;

    public class MainWindowModel : ViewModel
    {
        private NotificationViewModel notificationViewModel;
        private HeaderViewModel headerViewModel;
        private SelectorViewModel selectorViewModel;
        private FooterViewModel footerViewModel;
        private GlobalCommandViewModel globalCommands;

        public MainWindowModel(ViewModel parent) : base(parent)
        {
            // The global commands are built last and hold this object, reaching the header,
            // selector and footer only when a command runs.
            this.NotificationViewModel = new NotificationViewModel(this);
            this.HeaderViewModel = new HeaderViewModel(this);
            this.SelectorViewModel = new SelectorViewModel(this);
            this.FooterViewModel = new FooterViewModel(this);
            this.GlobalCommandViewModel = new GlobalCommandViewModel(this);
        }

        /// <summary>
        /// Matches a Window.Closing handler; GetOrganizationView must return an
        /// OrganizationViewModel or the cast throws, and closing is never cancelled here since e is
        /// left untouched.
        /// </summary>
        public void OnClosing(object sender, CancelEventArgs e)
        {
            var vm = (OrganizationViewModel)this.SelectorViewModel.GetOrganizationView;
            vm.ResolvePendingChanges(null, null);
        }

        public NotificationViewModel NotificationViewModel
        {
            get { return this.notificationViewModel; }
            set
            {
                this.notificationViewModel = value;
                this.RaisePropertyChangedEvent("NotificationViewModel");
            }
        }

        /// <summary>
        /// Header, selector and footer have private setters, so only the constructor assigns them;
        /// the notification and global command children stay settable from outside.
        /// </summary>
        public HeaderViewModel HeaderViewModel
        {
            get { return this.headerViewModel; }
            private set
            {
                this.headerViewModel = value;
                this.RaisePropertyChangedEvent("HeaderViewModel");
            }
        }

        public SelectorViewModel SelectorViewModel
        {
            get { return this.selectorViewModel; }
            private set
            {
                this.selectorViewModel = value;
                this.RaisePropertyChangedEvent("SelectorViewModel");
            }
        }

        public FooterViewModel FooterViewModel
        {
            get { return this.footerViewModel; }
            private set
            {
                this.footerViewModel = value;
                this.RaisePropertyChangedEvent("FooterViewModel");
            }
        }

        public GlobalCommandViewModel GlobalCommandViewModel
        {
            get { return this.globalCommands; }
            set
            {
                this.globalCommands = value;
                this.RaisePropertyChangedEvent("GlobalCommandViewModel");
            }
        }
    }
}
