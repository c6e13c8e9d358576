using System.Linq;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// The message bar of the clients (019, 121): the signed-in employee's unread personal and
    /// inquiry messages, and their windows' view models opened on request (inquiries only with
    /// allFunctions).
    /// </summary>
    public class MessageControlViewModel : ViewModel
    {
        private readonly bool allFunctions;

        public MessageControlViewModel(ViewModel parent, bool allFunctions)
            : base(parent)
        {
            this.allFunctions = allFunctions;
            RefreshCommand = new DelegateCommand(Refresh);
            OpenPersonalMessagesCommand = new DelegateCommand(() =>
            {
                // The window opened before is replaced and stops reloading on notifications; the
                // "message" subscription stays, as the new one subscribes the same.
                if (PersonalMessages != null && BocifModel.Current.Notifications != null)
                    BocifModel.Current.Notifications.ResourceChanged -= PersonalMessages.Notifications_ResourceChanged;
                PersonalMessages = new PersonalMessagesWindowViewModel(this, GlobalViewModel.Instance.LoggedInEmployee);
                RaisePropertyChangedEvent("PersonalMessages");
            });
            OpenInquiryMessagesCommand = new DelegateCommand(() =>
            {
                if (InquiryMessages != null && BocifModel.Current.Notifications != null)
                    BocifModel.Current.Notifications.ResourceChanged -= InquiryMessages.Notifications_ResourceChanged;
                InquiryMessages = new InquiryMessagesWindowViewModel(this, GlobalViewModel.Instance.LoggedInEmployee, this.allFunctions) { CloseAction = () => { InquiryMessages = null; RaisePropertyChangedEvent("InquiryMessages"); } };
                RaisePropertyChangedEvent("InquiryMessages");
            }, () => this.allFunctions);
            Refresh();
        }

        public void Refresh()
        {
            DoAsyncWork(() => BocifModel.Current.MyMessagesStatus.GetAll().FirstOrDefault(), status =>
            {
                Status = status;
                RaisePropertyChangedEvent("Status", "UnreadMessages");
            });
        }

        public MyMessagesStatus Status { get; private set; }

        /// <summary>
        /// Unread personal messages, and inquiries where the control shows them.
        /// </summary>
        public int UnreadMessages
        {
            get
            {
                if (Status == null)
                    return 0;
                return Status.NumberOfUnReadPersonalMessages + (allFunctions ? Status.NumberOfUnReadInquiryMessages : 0);
            }
        }

        public PersonalMessagesWindowViewModel PersonalMessages { get; private set; }

        public InquiryMessagesWindowViewModel InquiryMessages { get; private set; }

        public ICommand RefreshCommand { get; private set; }

        public ICommand OpenPersonalMessagesCommand { get; private set; }

        public ICommand OpenInquiryMessagesCommand { get; private set; }
    }
}
