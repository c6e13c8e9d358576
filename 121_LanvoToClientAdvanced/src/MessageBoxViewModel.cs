/*
 * Holds the text, visible buttons and outcome of one message box. The window binds its buttons to
 * the commands, and each command sets Result. Setting Result raises HasResult, which
 * MessageBoxWindow watches so it can close itself.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using System.Windows.Input;
    using M3.Presentation.ViewModel;

    public class MessageBoxViewModel : ViewModel
    {
        public MessageBoxViewModel(ViewModel parent)
            : base(parent)
        {
            OkCommand = new DelegateCommand(() => Result = MessageBoxResult.OK);
            CancelCommand = new DelegateCommand(() => Result = MessageBoxResult.Cancel);
        }

        public ICommand OkCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        #region Properties

        private string message;
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                this.RaisePropertyChangedEvent("Message");
            }
        }

        private string details;
        public string Details
        {
            get { return details; }
            set
            {
                details = value;
                // HasDetails is derived from details, so it is announced together with Details.
                RaisePropertyChangedEvent("Details", "HasDetails");
            }
        }

        public bool HasDetails
        {
            get { return !string.IsNullOrEmpty(details); }
        }

        /// <summary>
        /// hasResult separates "no choice yet" from a chosen result; until Result is set it reads
        /// as Cancel, so a box closed without a button press reports Cancel.
        /// </summary>
        private MessageBoxResult result;
        private bool hasResult = false;
        public MessageBoxResult Result
        {
            get { return hasResult ? result : MessageBoxResult.Cancel; }
            set
            {
                // hasResult never returns to false, so a second press changes only the value.
                result = value;
                hasResult = true;
                RaisePropertyChangedEvent("Result", "HasResult");
            }
        }

        private bool showCancel;
        public bool ShowCancel
        {
            get { return showCancel; }
            set
            {
                showCancel = value;
                this.RaisePropertyChangedEvent("ShowCancel");
            }
        }

        private bool showOk;
        public bool ShowOk
        {
            get { return showOk; }
            set
            {
                showOk = value;
                this.RaisePropertyChangedEvent("ShowOk");
            }
        }

        private bool showYes;
        public bool ShowYes
        {
            get { return showYes; }
            set
            {
                showYes = value;
                this.RaisePropertyChangedEvent("ShowYes");
            }
        }

        private bool showNo;
        public bool ShowNo
        {
            get { return showNo; }
            set
            {
                showNo = value;
                this.RaisePropertyChangedEvent("ShowNo");
            }
        }

        #endregion

        public bool HasResult
        {
            get { return hasResult; }
        }
    }
}
