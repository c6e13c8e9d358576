/*
 * Backs the message box window: Message and Details hold the text, the Show flags choose the
 * visible buttons, and the commands set Result. Setting Result also turns HasResult true, which
 * the window watches to close itself; until then Result reads as Cancel.
 */
using System.Windows.Input;
using M3.Presentation.ViewModel;
using System.Windows;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class MessageBoxViewModel : ViewModel
    {
        public MessageBoxViewModel(ViewModel parent)
            : base(parent)
        {
            // Each command sets Result, which marks the box as answered and so lets the window
            // close.
            OkCommand = new DelegateCommand(() => Result = MessageBoxResult.OK);
            CancelCommand = new DelegateCommand(() => Result = MessageBoxResult.Cancel);
        }

        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        string message;
        public string Message 
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                RaisePropertyChangedEvent("Message");
            }
        }

        string details;
        public string Details 
        {
            get
            {
                return details;
            }
            set
            {
                details = value;
                // HasDetails is derived from details, so it is raised together with Details.
                RaisePropertyChangedEvent("Details", "HasDetails");
            }
        }

        public bool HasDetails
        {
            get 
            {
                // Null and empty text both count as no details.
                return !string.IsNullOrEmpty(details);
            }
        }

        MessageBoxResult result;
        bool hasResult;
        public MessageBoxResult Result 
        {
            get
            {
                // Reads Cancel until a value has been set, so an unanswered box reports Cancel.
                return hasResult ? result : MessageBoxResult.Cancel;
            }
            set
            {
                result = value;
                // Once set, hasResult never goes back to false, and setting a value again still
                // raises both events.
                hasResult = true;
                RaisePropertyChangedEvent("Result", "HasResult");
            }
        }

        bool showCancel;
        public bool ShowCancel 
        {
            get
            {
                return showCancel;
            }
            set
            {
                showCancel = value;
                RaisePropertyChangedEvent("ShowCancel");
            }
        }

        bool showOk;
        public bool ShowOk 
        {
            get
            {
                return showOk;
            }
            set
            {
                showOk = value;
                RaisePropertyChangedEvent("ShowOk");
            }
        }

        bool showYes;
        public bool ShowYes
        {
            get { return showYes; }
            set 
            {
                showYes = value;
                RaisePropertyChangedEvent("ShowYes");
            }
        }

        bool showNo;
        public bool ShowNo
        {
            get { return showNo; }
            set 
            {
                showNo = value;
                RaisePropertyChangedEvent("ShowNo");
            }
        }

        /// <summary>
        /// The window closes when this turns true.
        /// </summary>
        public bool HasResult
        {
            get { return hasResult; }
        }
    }
}
