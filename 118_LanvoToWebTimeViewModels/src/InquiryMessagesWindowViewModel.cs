/*
 * Drives a window for absence inquiries between employees: it lists the inquiries the logged-in
 * employee received and sent, composes and sends new ones, and can open a correction view for an
 * inquiry's sender. Calls to the BocifModel services run through DoAsyncWork, and a completion
 * callback starts each next step, so an absence interval is created before its message, and the
 * sender is looked up before navigation. Refresh reloads both lists at construction and on every
 * ResourceChanged notification. The view learns of changes only through explicit
 * RaisePropertyChangedEvent calls, since the properties are plain auto-properties.
 * NewInquiryCommand must run before sending or picking a receiver, because both read
 * NewInquiryMessageViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class InquiryMessagesWindowViewModel : ViewModel
    {
        /// <summary>
        /// The employee whose id filters the inquiry lists and whose first employment the new
        /// absence intervals are booked on.
        /// </summary>
        private Employee _loggedInEmployee;
        private IMessageBoxService _messageBox;

		/// <summary>
		/// allFunctions is only stored and announced to the view; nothing else in this class reads
		/// it.
		/// </summary>
		public InquiryMessagesWindowViewModel(ViewModel parent, Employee loggedInEmployee, bool allFunctions) :base(parent)
		{
			_loggedInEmployee = loggedInEmployee;
			_messageBox = ViewService.GetService<IMessageBoxService>();
            
            SendNewInquiryCommand = new DelegateCommand(OnSendNewInquiryCommand);
            NewInquiryCommand = new DelegateCommand(OnNewInquiryCommand);
            SelectRecieverCommand = new DelegateCommand<MessageEmployeeSearchResultViewModel>(OnSelectRecieverCommand);
            ShowSelectedInquiryCommand = new DelegateCommand<InternalMessageViewModel>(OnShowSelectedInquiryCommand);
            ShowSentSelectedInquiryCommand = new DelegateCommand<InternalMessageViewModel>(OnShowSentSelectedInquiryCommand);
            GoToCorrectionViewCommand = new DelegateCommand(OnGoToCorrectionViewCommand);
            DeleteMessageCommand = new DelegateCommand<InternalMessageViewModel>(OnDeleteMessageCommand);

            MessageSearchEmployeeViewModel = new MessageSearchEmployeeViewModel(this);
            AllFunctions = allFunctions;

            // The absence types offered in a new inquiry come from the first employment's planned
            // schedule. With no employments the list is left empty instead of null, so bindings
            // still get a list.
            if (loggedInEmployee.Employments != null && loggedInEmployee.Employments.Any())
            {
                var absenceTypes = loggedInEmployee.Employments.First().PlannedSchedule.Absence.Item.
                                   IntervalTypes;
                AbsenceTypes =
                    absenceTypes.Select(o => new MessageSheduleIntervalTypeViewModel(this, o)).ToList();
            }
            else
            {
                AbsenceTypes = new List<MessageSheduleIntervalTypeViewModel>();
            }
            
            RaisePropertyChangedEvent("AbsenceTypes", "AllFunctions");


            // The subscription is keyed by the employee id, and any ResourceChanged event reloads
            // every inquiry. Without notifications the lists load only once, by the Refresh below.
            if (BocifModel.Current.Notifications != null)
            {
                BocifModel.Current.Notifications.Subscribe("message", _loggedInEmployee.Id.ToString());
                BocifModel.Current.Notifications.ResourceChanged += Notifications_ResourceChanged;
            }
            Refresh();

         
        }

        /// <summary>
        /// Only read inquiries are deleted. An unread one shows a message instead, so it has to be
        /// opened first. The lists are not changed locally here.
        /// </summary>
        private void OnDeleteMessageCommand(InternalMessageViewModel SelectedInquiry)
        {

            if (!SelectedInquiry.IsUnRead)
            {
                DoAsyncWork(() => BocifModel.Current.Message.Delete(SelectedInquiry.Id.ToString()));
                return;
            }

            _messageBox.ShowOk(null, Localization.GetString("Text-InquiryDeleteMessage"));
        }

        /// <summary>
        /// Fetches the sender of the selected inquiry together with its employments and resource
        /// memberships, which OnGetEmployeeComplete needs to build the correction view target.
        /// SelectedInquiry must already be set.
        /// </summary>
        private void OnGoToCorrectionViewCommand()
        {
            DoAsyncWork(() => BocifModel.Current.Employees.Get(SelectedInquiry.From.Id.ToString(), "employment/resourcemembership"), OnGetEmployeeComplete);
        }

        private void OnGetEmployeeComplete(Employee emp)
        {
            // Without an employment in the response, the sender cannot be placed in an
            // organizational unit, so a no-permission message is shown instead.
            if (emp == null || emp.Employments == null || !emp.Employments.Any())
            {
                _messageBox.ShowOk(null, Localization.GetString("Text-InquiryNopermissiontoApprove"));
            }
            else
            {
                // Every id comes from the first employment and its primary resource membership.
                // The time shown is the start date parsed back out of the inquiry's text.
                ViewState.RaiseOnChanged(this, new MessageControlGoToCorrectionViewCommandMessage()
                                               {
                                                   OuId = emp.Employments.First().ResourceMemberships.First(o => o.IsPrimary).OrganizationalUnit.
                                                          Id.ToInternalInt().Value,
                                                   ResourceMembershipId = emp.Employments.First().ResourceMemberships.First(o=>o.IsPrimary).Id.ToInternalInt().Value,
                                                   EmploymentId = emp.Employments.First().Id.ToInternalInt().Value,
                                                   EmployeeId = emp.Id.ToInternalInt().Value,
                                                   Time = ExtractStartDate(SelectedInquiry.Content)
                                               });
                // The window closes only after the correction view has been asked to open, and
                // stops reloading on notifications then. The "message" subscription stays, as the
                // personal messages window subscribes the same one.
                if (BocifModel.Current.Notifications != null)
                    BocifModel.Current.Notifications.ResourceChanged -= Notifications_ResourceChanged;
                // CloseAction has to be set by the window's owner before this point.
                CloseAction.Invoke();
            }
        }

        /// <summary>
        /// Finds the "Start: " marker and parses the 16 characters after it, where 7 is the
        /// marker's length. The parse uses the current culture, so the text must match what
        /// FormatToMessageText wrote.
        /// </summary>
        private DateTime ExtractStartDate(string content)
        {
            int firstIndex = content.IndexOf("Start: ");
            var temp = content.Substring(firstIndex + 7, 16);

            return DateTime.Parse(temp);
        }

        private void OnNewInquiryCommand()
        {
            // Each call starts a fresh draft, with the logged-in employee as sender. Any receiver
            // or absence type chosen before is discarded.
            NewInquiryMessageViewModel = new InquiryMessageViewModel(this)
                                             {
                                                 From = new MessageEmployeeViewModel(this, _loggedInEmployee, DateTime.Now)
                                             };
            
            RaisePropertyChangedEvent("NewInquiryMessageViewModel");
        }

        private void OnSendNewInquiryCommand()
        {
            // The receiver and the absence type are the only checks done before sending. The dates
            // and times are taken as they stand.
            if (NewInquiryMessageViewModel.To == null)
            {
                _messageBox.ShowOk(this, Localization.GetString("Text-InquiryReceivermissing"));
                return;
            }
            if (NewInquiryMessageViewModel.AbsenceType == null)
            {
                _messageBox.ShowOk(this, Localization.GetString("Text-InquiryAbsenceTypeMissing"));
                return;
            }
            SendNewInquiry();
        }

        /// <summary>
        /// Sends the checked inquiry (apart from the checks' message texts, which are WPF resources).
        /// </summary>
        private void SendNewInquiry()
        {
            // The start and end combine a date with a time of day. For example, a date at midnight
            // plus a time of 08:30 gives 08:30 on that date. The substitution flags are set to
            // false and marked as specified, so they are sent explicitly.
            var interval = new ScheduleInterval
                               {
                                   EmploymentId =  _loggedInEmployee.Employments.First().Id.ToInternalIdentifier(),

                                   ResourceMembershipId = 
                                   _loggedInEmployee.Employments.First().ResourceMemberships.
                                       First(o => o.IsPrimary).Id.ToInternalIdentifier(),

                                       Start = NewInquiryMessageViewModel.StartDate.Add(NewInquiryMessageViewModel.StartTime),
                                       End = NewInquiryMessageViewModel.EndDate.Add(NewInquiryMessageViewModel.EndTime),
                                       StandardType = ScheduleStandardIntervalType.Absence,
                                       Type = new ScheduleIntervalType() { Id = NewInquiryMessageViewModel.AbsenceType.Id },
                                       IsInvoluntarySubstitution = false,
                                       IsInvoluntarySubstitutionSpecified = true,
                                       IsVoluntarySubstitution = false,
                                       IsVoluntarySubstitutionSpecified = true
                               };

            // The view period is the interval's own span. OnCreateIntervalComplete then creates
            // the message, so a message follows only a finished interval creation.
            DoAsyncWork(()=>BocifModel.Current.ScheduleInterval.Create(interval,new ViewPeriod(interval.Start, interval.End)), OnCreateIntervalComplete);
        }


        private void OnCreateIntervalComplete()
        {
            // The sender and receiver are sent as bare Employee objects carrying only their ids.
            // The category marks the message as an inquiry, which the onlyInquiry filter in
            // Refresh selects on.
            var message = new InternalMessage()
                              {
                                  From = new Employee() {Id = NewInquiryMessageViewModel.From.Id.ToIdentifierArray()},
                                  To = new Employee() {Id = NewInquiryMessageViewModel.To.Id.ToIdentifierArray()},
                                  Subject = "Inquiry",
                                  Content = NewInquiryMessageViewModel.FormatToMessageText(),
                                  Category = MessageCategory.Inquiry
                              };

            DoAsyncWork(() => BocifModel.Current.Message.Create(message));
        }

        /// <summary>
        /// The event arguments are ignored, so any change on the subscribed resource reloads both
        /// lists.
        /// </summary>
        internal void Notifications_ResourceChanged(object sender, ResourceChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            // The period is ViewPeriod.Always, so inquiries of any age are fetched, and the
            // onlyInquiry parameter limits the result to inquiries.
            DoAsyncWork(() => BocifModel.Current.Message.GetAll(ViewPeriod.Always, "employee;isMessageQuery=true", new Dictionary<string,string> {{"onlyInquiry","true"}}),
            OnGetMessagesComplete);
        }

        private void OnGetMessagesComplete(Message[] messages)
        {
            // Each message is cast to InternalMessage and sorted into lists by whether the
            // logged-in employee is its receiver or its sender. A message from an employee to
            // themselves lands in both lists. Both lists are ordered newest first by SentAt.
            RecievedInquirys = messages.Where(o => ((o as InternalMessage).To.Id.ToInternalInt() == _loggedInEmployee.Id.ToInternalInt().Value)).Select(
                o => new InternalMessageViewModel(this, o as InternalMessage,_loggedInEmployee.Id.ToInternalInt().Value)).OrderByDescending(o => o.SentAt).ToList();

            SentInquirys = messages.Where(o => ((o as InternalMessage).From.Id.ToInternalInt() == _loggedInEmployee.Id.ToInternalInt().Value)).Select(
                o => new InternalMessageViewModel(this, o as InternalMessage,_loggedInEmployee.Id.ToInternalInt().Value)).OrderByDescending(o => o.SentAt).ToList();


            RaisePropertyChangedEvent("RecievedInquirys","SentInquirys");
        }
        
        /// <summary>
        /// After a pick, the search box shows the chosen name and the result list is emptied, so
        /// the drop-down of matches disappears.
        /// </summary>
        private void OnSelectRecieverCommand(MessageEmployeeSearchResultViewModel employee)
        {
            NewInquiryMessageViewModel.To = new MessageEmployeeViewModel(this, employee.Employee, DateTime.Now);
            MessageSearchEmployeeViewModel.SearchText = NewInquiryMessageViewModel.To.Name;
            MessageSearchEmployeeViewModel.SearchResults.Clear();
        }

        /// <summary>
        /// Opening a received inquiry marks it as read, which also makes it deletable through
        /// OnDeleteMessageCommand.
        /// </summary>
        private void OnShowSelectedInquiryCommand(InternalMessageViewModel inquiry)
        {
            SelectedInquiry = inquiry;
            RaisePropertyChangedEvent("SelectedInquiry");
            
            MarkConversationAsRead(inquiry);
        }

        /// <summary>
        /// A sent inquiry is shown without a read update, because its status belongs to the
        /// receiver.
        /// </summary>
        private void OnShowSentSelectedInquiryCommand(InternalMessageViewModel inquiry)
        {
            SelectedInquiry = inquiry;
            RaisePropertyChangedEvent("SelectedInquiry");
        }

        private void MarkConversationAsRead(InternalMessageViewModel internalMessageViewModel)
        {
            
                // The status changes locally before the server update is sent, so the view shows
                // it as read at once.
                internalMessageViewModel.Status = MessageStatus.Read;

                DoAsyncWork(
                    () =>
                    BocifModel.Current.Message.Update(
                        new Message()
                        {
                            MessageId = internalMessageViewModel.Id.ToIdentifierArray().ToInternalIdentifier(),
                            Status =
                                MessageStatus
                                .Read
                        }, internalMessageViewModel.Id.ToString()));


                // Raised again so that bindings on SelectedInquiry pick up the changed status.
                RaisePropertyChangedEvent("SelectedInquiry");
        }

       
        /// <summary>
        /// Holds the receiver search used by OnSelectRecieverCommand.
        /// </summary>
        public MessageSearchEmployeeViewModel MessageSearchEmployeeViewModel { get; set; }

        public List<InternalMessageViewModel> RecievedInquirys { get; set; }
        public List<InternalMessageViewModel> SentInquirys { get; set; }

        public InquiryMessageViewModel NewInquiryMessageViewModel { get; set; }
        
        public InternalMessageViewModel SelectedInquiry { get; set; }

        public List<MessageSheduleIntervalTypeViewModel> AbsenceTypes { get; set; }

        /// <summary>
        /// Set by the view; invoked once the correction view has been requested.
        /// </summary>
        public Action CloseAction { get; set; }

        public bool AllFunctions { get; set; }


        #region ICommands

        public ICommand SendNewInquiryCommand { get; set; }

        public ICommand NewInquiryCommand { get; set; }

        public ICommand SelectRecieverCommand { get; set; }

        public ICommand ShowSelectedInquiryCommand { get; set; }

        public ICommand ShowSentSelectedInquiryCommand { get; set; }

        public ICommand GoToCorrectionViewCommand { get; set; }

        public ICommand DeleteMessageCommand { get; set; }

        #endregion
    }
}
