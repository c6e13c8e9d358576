/*
 * Runs a personal-messages window: it loads the logged-in employee's personal messages, groups
 * them into conversations keyed by the other employee's id, and exposes commands to compose,
 * reply, open, close and delete. Every server call goes through DoAsyncWork on
 * BocifModel.Current.Message, so it runs in the background. Refresh reloads all messages, and
 * OnGetMessagesComplete rebuilds Conversations and reselects the open conversation by its
 * partner's id. When notifications are available, the constructor subscribes to "message" changes
 * for the employee. Delete notifications are removed from the open conversation in place, and any
 * other change triggers a full reload. Opening a conversation marks its unread received messages
 * as read, both locally and on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using System.Collections.ObjectModel;
using LanvoTo.WebTime.DataModels;
using System.Windows.Input;
using M3.Presentation;

namespace LanvoTo.WebTime.ViewModels
{
    public class PersonalMessagesWindowViewModel : ViewModel
    {
        /// <summary>
        /// The logged-in employee. Its Id is the notification subscription key, and its
        /// ToInternalInt value decides whether a message counts as sent or received.
        /// </summary>
        private Employee _loggedInEmployee;
        /// <summary>
        /// Draft behind the new-message form. NewMessageCommand replaces it with a fresh instance,
        /// and OnSelectRecieverCommand and OnSendNewMessageCommand dereference it, so it must be
        /// set first.
        /// </summary>
        private InternalMessageViewModel _newMessageViewModel;
        /// <summary>
        /// Draft for replying inside the open conversation. OnShowSelectedConversationCommand
        /// writes this field directly so it can raise one combined change notification.
        /// </summary>
        private InternalMessageViewModel _replyMessageViewModel;
        /// <summary>
        /// The open conversation; null means none is open.
        /// </summary>
        private ConversationViewModel _selectedConversationViewModel;
        private IMessageBoxService _messageBox;

        /// <summary>
        /// The setter raises no change notification, so code that replaces or edits this collection
        /// raises "Conversations" itself. It stays null until the first load completes.
        /// </summary>
        public ObservableCollection<ConversationViewModel> Conversations
        {
            get;
            set;
        }

        public InternalMessageViewModel NewMessageViewModel {
            get
            {
                return _newMessageViewModel;
            }
            set
            {
                _newMessageViewModel = value;
                RaisePropertyChangedEvent("NewMessageViewModel");
            }
        }

        public InternalMessageViewModel ReplyMessageViewModel {
            get
            {
                return _replyMessageViewModel;
            }
            set
            {
                _replyMessageViewModel = value;
                RaisePropertyChangedEvent("ReplyMessageViewModel");
            }
        }

        public ConversationViewModel SelectedConversationViewModel {
            get
            {
                return _selectedConversationViewModel;
            }
            set
            {
                _selectedConversationViewModel = value;
                RaisePropertyChangedEvent("SelectedConversationViewModel");
            }
        }

        /// <summary>
        /// Has no backing field, so any code that changes the open conversation's messages must
        /// raise "SelectedConversationMessages" explicitly. It returns an empty list when nothing
        /// is open, so bound lists show nothing instead of receiving null.
        /// </summary>
        public List<InternalMessageViewModel> SelectedConversationMessages
        {
            get
            {
                if (SelectedConversationViewModel == null)
                {
                    return new List<InternalMessageViewModel>();
                }

                return SelectedConversationViewModel.AllMessagesInDateOrder;
            }
        }

        public MessageSearchEmployeeViewModel MessageSearchEmployeeViewModel
        {
            get;
            set;
        }

        public ICommand NewMessageCommand { get; set; }
        public ICommand SendNewMessageCommand { get; set; }
        public ICommand SendReplyMessageCommand { get; set; }
        public ICommand ShowSelectedConversationCommand { get; set; }
        public ICommand CloseSelectedCoversationCommand { get; set; }
        public ICommand SelectRecieverCommand { get; set; }
        public ICommand DeleteMessageCommand { get; set; }
        public ICommand DeleteConversationCommand { get; set; }

        public PersonalMessagesWindowViewModel(ViewModel parent, Employee loggedInEmployee)
            : base(parent)
        {
            // The message box is used only to refuse deleting a conversation that still has unread
            // messages.
            _messageBox = ViewService.GetService<IMessageBoxService>();

            // Each invocation discards any previous draft and starts a blank one.
            NewMessageCommand = new DelegateCommand(() => NewMessageViewModel = new InternalMessageViewModel(this));
            SendNewMessageCommand = new DelegateCommand(OnSendNewMessageCommand);
            ShowSelectedConversationCommand = new DelegateCommand<ConversationViewModel>(OnShowSelectedConversationCommand);
            SendReplyMessageCommand = new DelegateCommand(OnSendReplyMessageCommand);
            SelectRecieverCommand = new DelegateCommand<MessageEmployeeSearchResultViewModel>(OnSelectRecieverCommand);
            // Closing only clears the selection; ReplyMessageViewModel keeps its draft until
            // another conversation is opened.
            CloseSelectedCoversationCommand = new DelegateCommand(() => SelectedConversationViewModel = null);
            DeleteMessageCommand = new DelegateCommand<InternalMessageViewModel>(OnDeleteMessageCommand);
            DeleteConversationCommand = new DelegateCommand<ConversationViewModel>(OnDeleteConversationCommand);

            MessageSearchEmployeeViewModel = new MessageSearchEmployeeViewModel(this);

            _loggedInEmployee = loggedInEmployee;

            // Without a notification channel there is no subscription, and the message list is
            // loaded only once, by the Refresh call below.
            if (BocifModel.Current.Notifications != null)
            {
                BocifModel.Current.Notifications.Subscribe("message", _loggedInEmployee.Id.ToString(), null);
                BocifModel.Current.Notifications.ResourceChanged += Notifications_ResourceChanged;
            }

            // The load is asynchronous, so Conversations is still null when the constructor
            // returns.
            Refresh();
        }

        /// <summary>
        /// Refuses the deletion while any received message is unread. Otherwise it deletes every
        /// message on the server in the background and removes the conversation from the list at
        /// once, without waiting for the server calls to finish.
        /// </summary>
        void OnDeleteConversationCommand(ConversationViewModel conversation)
        {
            if(conversation.HasUnReadMessages)
            {
                _messageBox.ShowOk(null, Localization.GetString("Text-InquiryDeleteMessage"));
                return;
            }

            // The message list is read here, on the calling thread, before the background loop
            // iterates it.
            var messages = conversation.AllMessagesInDateOrder;

            DoAsyncWork(() =>
                    {
                        foreach (var message in messages)
                        {
                            BocifModel.Current.Message.Delete(message.Id.ToString());
                        }
                    });
            Conversations.Remove(conversation);
            RaisePropertyChangedEvent("Conversations");
        }

        /// <summary>
        /// Only the server call is made here. The message leaves the open conversation when
        /// Notifications_ResourceChanged handles a matching "Delete" notification.
        /// </summary>
        void OnDeleteMessageCommand(InternalMessageViewModel message)
        {
            DoAsyncWork(() => BocifModel.Current.Message.Delete(message.Id.ToString()));
        }

        /// <summary>
        /// For "Delete" it parses e.Identifier as an int, and Convert.ToInt32 throws on non-numeric
        /// text. It then removes matching ids from the open conversation's sent and received lists.
        /// A delete is ignored when no conversation is open, and Conversations itself is not
        /// touched. Any other change type reloads everything.
        /// </summary>
        internal void Notifications_ResourceChanged(object sender, WebTime.Bocif.Client.ResourceChangedEventArgs e)
        {
            if (e.Type == "Delete")
            {
                if (SelectedConversationViewModel == null)
                {
                    return;
                }

                // The two lists are checked separately, and each removal raises its own change
                // notification for the derived message list.
                if (SelectedConversationViewModel.SentMessages.Any(o => o.Id == Convert.ToInt32(e.Identifier)))
                {
                    SelectedConversationViewModel.SentMessages.RemoveAll(o => o.Id == Convert.ToInt32(e.Identifier));
                    RaisePropertyChangedEvent("SelectedConversationMessages");
                }

                if (SelectedConversationViewModel.RecievedMessages.Any(o => o.Id == Convert.ToInt32(e.Identifier)))
                {
                    SelectedConversationViewModel.RecievedMessages.RemoveAll(o => o.Id == Convert.ToInt32(e.Identifier));
                    RaisePropertyChangedEvent("SelectedConversationMessages");
                }
                return;
            }
            Refresh();
        }

        void Refresh()
        {
            // Requests all of the employee's messages over ViewPeriod.Always with
            // onlyPersonal=true; the result array is handed to OnGetMessagesComplete.
            DoAsyncWork(() => BocifModel.Current.Message.GetAll(ViewPeriod.Always, "employee;isMessageQuery=true", new Dictionary<string, string> { { "onlyPersonal", "true" } }), OnGetMessagesComplete);
        }

        /// <summary>
        /// A null or empty result gives an empty collection. Otherwise a new collection is built,
        /// so bindings see a replaced instance rather than in-place edits.
        /// </summary>
        void OnGetMessagesComplete(Message[] messages)
        {
            if (messages == null || !messages.Any())
            {
                Conversations = new ObservableCollection<ConversationViewModel>();
            }
            else
            {
                // Every returned Message is cast to InternalMessage, which throws if one is of
                // another type, and is wrapped together with the logged-in id before grouping.
                Conversations = new ObservableCollection<ConversationViewModel>(BuildConversations(messages.Select(o => new InternalMessageViewModel(this, (InternalMessage)o, _loggedInEmployee.Id.ToInternalInt().Value)).ToList()));

                if (SelectedConversationViewModel != null && Conversations.Any())
                {
                    // No match is found when the open conversation's partner no longer appears in the
                    // reloaded messages, for example after all its messages were deleted. The
                    // conversation is then closed.
                    var conversation = Conversations.FirstOrDefault(o => o.OtherPart.Id == SelectedConversationViewModel.OtherPart.Id);
                    // Marking the reloaded conversation as read means messages that arrive while
                    // it is open are flagged read straight away.
                    if (conversation != null)
                    {
                        MarkConversationAsRead(conversation);
                    }
                    SelectedConversationViewModel = conversation;
                }
            }

            // All three properties may have changed, so one call announces them together.
            RaisePropertyChangedEvent("Conversations", "SelectedConversationViewModel", "SelectedConversationMessages");
        }

        /// <summary>
        /// Picking a search result makes it the recipient, copies its name into the search box and
        /// clears the results list. NewMessageViewModel must already exist, which means
        /// NewMessageCommand has to run first.
        /// </summary>
        void OnSelectRecieverCommand(MessageEmployeeSearchResultViewModel employee)
        {
            NewMessageViewModel.To = new MessageEmployeeViewModel(this, employee.Employee, DateTime.Now);
            MessageSearchEmployeeViewModel.SearchText = NewMessageViewModel.To.Name;
            MessageSearchEmployeeViewModel.SearchResults.Clear();
        }

        /// <summary>
        /// Groups messages under the id of the other party. With logged-in id 5, a message from 7
        /// to 5 goes to key 7 as received, and one from 5 to 7 goes to key 7 as sent. A message
        /// from 5 to 5 matches no branch and is dropped. A message from 8 to 9 is filed under 8 as
        /// received, because the sender is checked first. The order of the result follows the
        /// dictionary's enumeration and is not sorted.
        /// </summary>
        List<ConversationViewModel> BuildConversations(List<InternalMessageViewModel> messages)
        {
            Dictionary<int, ConversationViewModel> conversations = new Dictionary<int, ConversationViewModel>();
            int loggedInEmployeeId = _loggedInEmployee.Id.ToInternalInt().Value;

            foreach (var message in messages)
            {
                if (message.From.Id != loggedInEmployeeId && conversations.ContainsKey(message.From.Id) == false)
                {
                    conversations.Add(message.From.Id, new ConversationViewModel(this));
                    conversations[message.From.Id].RecievedMessages.Add(message);
                }
                else if (message.From.Id != loggedInEmployeeId && conversations.ContainsKey(message.From.Id))
                {
                    conversations[message.From.Id].RecievedMessages.Add(message);
                }
                else if (message.To.Id != loggedInEmployeeId && conversations.ContainsKey(message.To.Id) == false)
                {
                    conversations.Add(message.To.Id, new ConversationViewModel(this));
                    conversations[message.To.Id].SentMessages.Add(message);
                }
                else if (message.To.Id != loggedInEmployeeId && conversations.ContainsKey(message.To.Id))
                {
                    conversations[message.To.Id].SentMessages.Add(message);
                }
            }
            return conversations.Values.ToList();
        }

        /// <summary>
        /// Builds the outgoing message from the reply draft, whose Category is set to Personal when
        /// the conversation is opened. Nothing is added locally; the reply appears only after a
        /// reload.
        /// </summary>
        void OnSendReplyMessageCommand()
        {
            InternalMessage newMessage = new InternalMessage()
            {
                From = _loggedInEmployee,
                To = new Employee { Id = ReplyMessageViewModel.To.Id.ToIdentifierArray() },
                Subject = ReplyMessageViewModel.Subject,
                Content = ReplyMessageViewModel.Content,
                Category = ReplyMessageViewModel.Category
            };

            // The content is cleared right away, after it has been copied into newMessage. The
            // subject stays for the next reply in the same conversation.
            ReplyMessageViewModel.Content = "";

            DoAsyncWork(() => BocifModel.Current.Message.Create(newMessage));
        }

        void OnShowSelectedConversationCommand(ConversationViewModel conversation)
        {
            SelectedConversationViewModel = conversation;
            // Assigned through the field so that a single RaisePropertyChangedEvent covers both
            // the messages and the reply draft.
            _replyMessageViewModel = new InternalMessageViewModel(this)
            {
                To = conversation.OtherPart,
                Category = MessageCategory.Personal
            };
            RaisePropertyChangedEvent("SelectedConversationMessages", "ReplyMessageViewModel");
            MarkConversationAsRead(conversation);
        }

        /// <summary>
        /// Each unread received message is flipped to Read locally first, so the UI updates at
        /// once, and then gets its own background update request.
        /// </summary>
        void MarkConversationAsRead(ConversationViewModel conversation)
        {
            foreach (var message in conversation.RecievedMessages.Where(o => o.Status == MessageStatus.UnRead))
            {
                message.Status = MessageStatus.Read;
                // The update carries only the message id and the new status.
                DoAsyncWork(() => BocifModel.Current.Message.Update(new Message() { MessageId = message.Id.ToIdentifierArray().ToInternalIdentifier(), Status = MessageStatus.Read }, message.Id.ToString()));
            }

            // Refreshes HasUnReadMessages, which the delete-conversation guard reads.
            conversation.RaiseHasUnReadMessagesChanged();
            RaisePropertyChangedEvent("SelectedConversationMessages", "SelectedConversationViewModel");
        }

        /// <summary>
        /// Does nothing until a recipient has been chosen. The category is always Personal, and the
        /// draft is not cleared after sending.
        /// </summary>
        void OnSendNewMessageCommand()
        {
            if (NewMessageViewModel.To == null)
            {
                return;
            }

            InternalMessage newMessage = new InternalMessage()
            {
                From = _loggedInEmployee,
                To = new Employee { Id = NewMessageViewModel.To.Id.ToIdentifierArray() },
                Subject = NewMessageViewModel.Subject,
                Content = NewMessageViewModel.Content,
                Category = MessageCategory.Personal
            };

            DoAsyncWork(() => BocifModel.Current.Message.Create(newMessage));
        }
    }
}
