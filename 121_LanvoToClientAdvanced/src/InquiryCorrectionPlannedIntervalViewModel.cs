/*
 * Wraps one planned schedule interval that awaits an inquiry decision and exposes its times,
 * lengths and type for display. It also offers approve and deny commands, gated by permission
 * flags read once at construction. Both commands run on DoAsyncWork: they remove the interval and
 * send the employee an inquiry-category message listing start, end, type and the entered comment.
 * Approval also writes the same span and type back as absence on the employment's planned
 * schedule. Afterwards a TimeCorrectionUpdate change is raised so that listening views reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using System.Windows.Input;
using System.Xml;
using System.Text;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public class InquiryCorrectionPlannedIntervalViewModel : M3.Presentation.ViewModel.ViewModel
    {
        public InquiryCorrectionPlannedIntervalViewModel(M3.Presentation.ViewModel.ViewModel parent, ScheduleInterval interval, Int32 employeeId, Int32 employmentId)
            : base(parent)
        {
            // Permissions are evaluated only here, so later changes to the global permission list
            // do not update the two flags.
            SetPermissions(GlobalViewModel.Instance.PermissionChecks);
            _interval = interval;
            _employeeId = employeeId;
            _employmentId = employmentId;
            // Starts empty, so the message's comment line ends blank unless the view sets a
            // comment before a command runs.
            this.InquiryComment = string.Empty;
            this.ApproveInquiryCommand = new M3.Presentation.ViewModel.DelegateCommand(OnApproveInquiryCommand);
            this.DenyInquiryCommand = new M3.Presentation.ViewModel.DelegateCommand(OnDenyInquiryCommand);
        }

        void SetPermissions(List<PermissionCheck> permission)
        {
            // Only checks whose HasPermission is true count. The flags are only ever set to true
            // here, never reset.
            var l = permission.Where(o => o.HasPermission).ToList();
            if (l.Any(o => o.RightsAttribute == RightsAttribute.Inquiry_Approve))
            {
                this.HasInquiryApprovePermission = true;
            }
            if (l.Any(o => o.RightsAttribute == RightsAttribute.Inquiry_Deny))
            {
                this.HasInquiryDenyPermission = true;
            }
        }

        int _employeeId;
        int _employmentId;
        ScheduleInterval _interval;

        void OnDenyInquiryCommand()
        {
            // The first delegate does the server work and the second runs afterwards to notify
            // views.
            DoAsyncWork(() =>
            {
                var loggedIn = GlobalViewModel.Instance.LoggedInEmployee;
                var message = new InternalMessage(loggedIn, new Employee { Id = _employeeId.ToIdentifierArray() }, null);
                message.Subject = "Nekad förfrågan";
                message.Category = MessageCategory.Inquiry;

                StringBuilder content = new StringBuilder();
                content.AppendLine("Hej, följande förfrågan har blivit nekad.");
                content.AppendLine("Från: " + loggedIn.Name.Format());
                content.AppendLine("Start: " + this.Start.ToString("yyyy-MM-dd HH:mm"));
                content.AppendLine("Slut: " + this.End.ToString("yyyy-MM-dd HH:mm"));
                content.AppendLine("Typ: " + _interval.Type.Name);
                content.AppendLine("Kommentar: " + this.InquiryComment);

                message.Content = content.ToString();

                // The interval is deleted before the message is sent.
                BocifModel.Current.ScheduleInterval.Delete(_interval.Id.ToString());

                // No message is sent when the employee decides on their own inquiry, since sender
                // and recipient would be the same person.
                if (loggedIn.Id.ToInternalInt().Value != _employeeId)
                    BocifModel.Current.Message.Create(message);
            },
            () =>
            {
                // The null sender and null payload broadcast a general time-correction change
                // rather than one tied to this interval.
                M3.Presentation.ViewModel.ViewState.RaiseOnChanged(null, new TimeCorrectionUpdate(null));
            });
        }

        void OnApproveInquiryCommand()
        {
            DoAsyncWork(() =>
            {
                var loggedIn = GlobalViewModel.Instance.LoggedInEmployee;
                var message = new InternalMessage(loggedIn, new Employee { Id = _employeeId.ToIdentifierArray() }, null);
                message.Subject = "Godkänd förfrågan";
                message.Category = MessageCategory.Inquiry;

                StringBuilder content = new StringBuilder();
                content.AppendLine("Hej, följande förfrågan har blivit godkänd.");
                content.AppendLine("Från: " + loggedIn.Name.Format());
                content.AppendLine("Start: " + this.Start.ToString("yyyy-MM-dd HH:mm"));
                content.AppendLine("Slut: " + this.End.ToString("yyyy-MM-dd HH:mm"));
                content.AppendLine("Typ: " + _interval.Type.Name);
                content.AppendLine("Kommentar: " + this.InquiryComment);

                message.Content = content.ToString();

                // This changes the wrapped interval itself, so Type, TypeKey and StackKey report
                // Absence from now on.
                _interval.StandardType = ScheduleStandardIntervalType.Absence;
                // The employment carries only its id and one absence interval copied from the
                // inquiry's start, end and type. The update is limited to a ViewPeriod spanning
                // exactly that interval.
                var employment = new Employment
                {
                    Id = _employmentId.ToIdentifierArray(),
                    PlannedSchedule = new EmploymentPlannedSchedule
                    {
                        Absence = new ScheduleCollection { Item = new HourlySchedule { Intervals = new[] { new HourlyScheduleInterval { Start = _interval.Start, End = _interval.End, Item = _interval.Type } } } }
                    }
                };

                // The planned interval is removed before the absence is written, so the span is
                // not held twice.
                BocifModel.Current.ScheduleInterval.Delete(_interval.Id.Value);
                BocifModel.Current.Employments.Update(employment, employment.Id.ToString(), new ViewPeriod(_interval.Start, _interval.End));

                if (loggedIn.Id.ToInternalInt().Value != _employeeId)
                    BocifModel.Current.Message.Create(message);
            },
            () =>
            {
                M3.Presentation.ViewModel.ViewState.RaiseOnChanged(null, new TimeCorrectionUpdate(null));
            });
        }

        /// <summary>
        /// Gives the same value as TypeKey, because both cast StandardType to int.
        /// </summary>
        public int StackKey { get { return (int)Type; } }

        public DateTime Start { get { return _interval.Start; } }
        public DateTime End { get { return _interval.End; } }

        public string Name { get { return _interval.Type.Name; } }
        public string Category { get { return _interval.Type.Category; } }

        /// <summary>
        /// Length is an XML duration string. For example, 08:00–17:00 with Length "PT8H" gives 8
        /// hours here and 1 hour of BreakLength. With an empty Length the whole span counts and the
        /// break is zero.
        /// </summary>
        public TimeSpan IntervalLength { get { return string.IsNullOrEmpty(_interval.Length) ? _interval.End - _interval.Start : XmlConvert.ToTimeSpan(_interval.Length); } }
        public TimeSpan BreakLength { get { return (_interval.End - _interval.Start) - this.IntervalLength; } }

        public ScheduleStandardIntervalType Type { get { return _interval.StandardType; } }
        public int TypeKey { get { return (int)_interval.StandardType; } }

        public string InquiryComment { get; set; }

        public bool HasInquiryApprovePermission { get; set; }
        public bool HasInquiryDenyPermission { get; set; }
        /// <summary>
        /// True when either the approve or the deny permission is held.
        /// </summary>
        public bool HasAnyDenyPermission { get { return this.HasInquiryApprovePermission || this.HasInquiryDenyPermission; } }

        public ICommand ApproveInquiryCommand { get; set; }
        public ICommand DenyInquiryCommand { get; set; }
    }
}
