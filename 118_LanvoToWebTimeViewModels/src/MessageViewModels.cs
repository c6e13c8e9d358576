using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// One side of a message: the employee's internal id and formatted name, and when.
    /// </summary>
    public class MessageEmployeeViewModel : ViewModel
    {
        public MessageEmployeeViewModel(ViewModel parent, Employee employee, DateTime time)
            : base(parent)
        {
            Employee = employee;
            Id = employee.Id.ToInternalInt() ?? 0;
            Name = employee.Name != null ? employee.Name.Format() : employee.EmployeeNumber;
            Time = time;
        }

        public Employee Employee { get; private set; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public DateTime Time { get; private set; }
    }

    /// <summary>
    /// A message between two employees, as the signed-in employee sees it.
    /// </summary>
    public class InternalMessageViewModel : ViewModel
    {
        private MessageStatus status;
        private string content;

        /// <summary>
        /// A new message being written.
        /// </summary>
        public InternalMessageViewModel(ViewModel parent)
            : base(parent)
        {
            Category = MessageCategory.Personal;
            SentAt = DateTime.Now;
        }

        public InternalMessageViewModel(ViewModel parent, InternalMessage message, int loggedInEmployeeId)
            : base(parent)
        {
            Id = message.MessageId != null ? new[] { message.MessageId }.ToInternalInt() ?? 0 : 0;
            Subject = message.Subject;
            Content = message.Content;
            Category = message.Category;
            SentAt = message.SentAt;
            status = message.Status;
            if (message.From != null)
                From = new MessageEmployeeViewModel(this, message.From, message.SentAt);
            if (message.To != null)
                To = new MessageEmployeeViewModel(this, message.To, message.SentAt);
        }

        public int Id { get; private set; }
        public MessageEmployeeViewModel From { get; set; }
        public MessageEmployeeViewModel To { get; set; }
        public string Subject { get; set; }
        public string Content { get { return content; } set { content = value; RaisePropertyChangedEvent("Content"); } }
        public MessageCategory Category { get; set; }
        public DateTime SentAt { get; private set; }

        public MessageStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                RaisePropertyChangedEvent("Status", "IsUnRead");
            }
        }

        public bool IsUnRead
        {
            get { return status == MessageStatus.UnRead; }
        }
    }

    /// <summary>
    /// The messages exchanged with one other employee.
    /// </summary>
    public class ConversationViewModel : ViewModel
    {
        public ConversationViewModel(ViewModel parent)
            : base(parent)
        {
            RecievedMessages = new List<InternalMessageViewModel>();
            SentMessages = new List<InternalMessageViewModel>();
        }

        public List<InternalMessageViewModel> RecievedMessages { get; private set; }
        public List<InternalMessageViewModel> SentMessages { get; private set; }

        public List<InternalMessageViewModel> AllMessagesInDateOrder
        {
            get { return RecievedMessages.Concat(SentMessages).OrderBy(m => m.SentAt).ToList(); }
        }

        /// <summary>
        /// The other employee: the sender of a received message, else the receiver of a sent one.
        /// </summary>
        public MessageEmployeeViewModel OtherPart
        {
            get
            {
                var received = RecievedMessages.FirstOrDefault();
                if (received != null)
                    return received.From;
                var sent = SentMessages.FirstOrDefault();
                return sent != null ? sent.To : null;
            }
        }

        public bool HasUnReadMessages
        {
            get { return RecievedMessages.Any(m => m.IsUnRead); }
        }

        /// <summary>
        /// Announces HasUnReadMessages once its received messages' status changed.
        /// </summary>
        public void RaiseHasUnReadMessagesChanged()
        {
            RaisePropertyChangedEvent("HasUnReadMessages");
        }
    }

    /// <summary>
    /// An absence inquiry being written: the absence type and period go into the message text.
    /// </summary>
    public class InquiryMessageViewModel : ViewModel
    {
        public InquiryMessageViewModel(ViewModel parent)
            : base(parent)
        {
            StartDate = DateTime.Today;
            EndDate = DateTime.Today;
        }

        public MessageEmployeeViewModel From { get; set; }
        public MessageEmployeeViewModel To { get; set; }
        public MessageSheduleIntervalTypeViewModel AbsenceType { get; set; }
        public DateTime StartDate { get; set; }
        public TimeSpan StartTime { get; set; }
        public DateTime EndDate { get; set; }
        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// "Start: " and "End: " are each followed by a 16-character "yyyy-MM-dd HH:mm" time,
        /// which InquiryMessagesWindowViewModel reads back.
        /// </summary>
        public string FormatToMessageText()
        {
            const string format = "yyyy-MM-dd HH:mm";
            var text = (AbsenceType != null ? AbsenceType.Name : string.Empty) + Environment.NewLine
                + "Start: " + StartDate.Add(StartTime).ToString(format, CultureInfo.InvariantCulture) + Environment.NewLine
                + "End: " + EndDate.Add(EndTime).ToString(format, CultureInfo.InvariantCulture);
            return text;
        }
    }

    /// <summary>
    /// An absence type offered in an inquiry.
    /// </summary>
    public class MessageSheduleIntervalTypeViewModel : ViewModel
    {
        public MessageSheduleIntervalTypeViewModel(ViewModel parent, ScheduleIntervalType type)
            : base(parent)
        {
            Type = type;
        }

        public ScheduleIntervalType Type { get; private set; }

        public Identifier[] Id
        {
            get { return Type.Id; }
        }

        public string Name
        {
            get { return Type.Name; }
        }
    }

    /// <summary>
    /// An employee found by the receiver search.
    /// </summary>
    public class MessageEmployeeSearchResultViewModel : ViewModel
    {
        public MessageEmployeeSearchResultViewModel(ViewModel parent, Employee employee)
            : base(parent)
        {
            Employee = employee;
        }

        public Employee Employee { get; private set; }

        public string Name
        {
            get { return Employee.Name != null ? Employee.Name.Format() : Employee.EmployeeNumber; }
        }
    }

    /// <summary>
    /// Finds receivers by name: the employees are read from the server once (as a message query, so
    /// all of them, not only those the user's rights reach), then each search text filters them
    /// (case-insensitive, any part of the name).
    /// </summary>
    public class MessageSearchEmployeeViewModel : ViewModel
    {
        private string searchText;
        private Employee[] employees;

        public MessageSearchEmployeeViewModel(ViewModel parent)
            : base(parent)
        {
            SearchResults = new ObservableCollection<MessageEmployeeSearchResultViewModel>();
        }

        public ObservableCollection<MessageEmployeeSearchResultViewModel> SearchResults { get; private set; }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                RaisePropertyChangedEvent("SearchText");
                Search(value);
            }
        }

        private void Search(string text)
        {
            SearchResults.Clear();
            if (string.IsNullOrEmpty(text))
                return;
            if (employees == null)
                DoAsyncWork(() => BocifModel.Current.Employees.GetAll(ViewPeriod.Now, null, new Dictionary<string, string> { { "isMessageQuery", "true" } }), e =>
                {
                    employees = e ?? new Employee[0];
                    if (text == searchText)
                        Fill(text);
                });
            else
                Fill(text);
        }

        private void Fill(string text)
        {
            SearchResults.Clear();
            foreach (var employee in employees.Where(e => e.Name != null && e.Name.Format().IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                SearchResults.Add(new MessageEmployeeSearchResultViewModel(this, employee));
        }
    }

    /// <summary>
    /// Asks the correction view to open an inquiry's employee at the inquired time.
    /// </summary>
    public class MessageControlGoToCorrectionViewCommandMessage
    {
        public int OuId { get; set; }
        public int ResourceMembershipId { get; set; }
        public int EmploymentId { get; set; }
        public int EmployeeId { get; set; }
        public DateTime Time { get; set; }
    }
}
