/*
 * Runs the message control's inquiry flow against a licensed server. The test first creates a
 * unit, a contract whose absence rule offers vacation, and two employees with logins. It then
 * signs in as the sender, picks the receiver through the employee search, fills in a four-hour
 * vacation inquiry and sends it. Finally it reads the stored absence interval back from the
 * sender's primary membership and compares the inquiry text shown in the sender's sent list and
 * the receiver's received list. Each sign-in replaces global model state, and the shared xUnit
 * collection keeps this class from running in parallel with other classes in that collection.
 */
using System;
using System.Linq;
using System.Reflection;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The message control's inquiry window (118's models, as the header's control opens it), against the licensed server:
    /// two employees with logins of one unit, whose contract's absence rule offers vacation; the sender's global right lists the
    /// interval types (the server gives her planned schedule's absence types only then).
    /// </summary>
    [Collection("Signed in")]
    public class MessageJobsTests : IClassFixture<LicensedServer>
    {
        /// <summary>
        /// This is the inquiry's single day; its times are hour offsets from this midnight.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 5, 4);
        public MessageJobsTests(LicensedServer server)
        {
            // Hire runs under this service sign-in, before the test switches to an employee.
            SignIn("service", server.Password);
        }

        static void SignIn(string user, string password)
        {
            // Create replaces the model that BocifModel.Current returns, so every later call runs
            // as this user; Init is then called again on each sign-in.
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = user, Password = password });
            GlobalViewModel.Init();
        }

        static void Hire()
        {
            BocifModel.Current.GetOrganizationalUnitService().CreateOrganizationalUnit(OrganizationIdentifier.Default, null, new OrganizationalUnit { Name = "Post", Subsidiary = new Subsidiary { Name = "P AB" } }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            // The unit's id is found again by name, so a second unit with this name would make
            // Single throw.
            var unit = BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now).Single(u => u.Name == "Post").Id;
            // The rule's header names subtype 1 for improper absence, and the references define
            // entry 1, so the two numbers must agree.
            BocifModel.Current.Contracts.Create(new Contract { Name = "Post", Type = "Basavtal", Rules = new[] { new ContractRule { Name = "Frånvaro", Type = "regel för Frånvaro", IsActive = true, IsActiveSpecified = true,
                Options = "<AbsenceRuleConfiguration><Header><IntervalSubTypeIdImproperAbsence>1</IntervalSubTypeIdImproperAbsence></Header></AbsenceRuleConfiguration>",
                References = new ContractReferenceCollection { ScheduleIntervalTypeReferences = new[] { new ScheduleIntervalTypeReference(1, true, new ScheduleIntervalType { Name = "Otillåten frånvaro", Category = "Frånvaro" }) } },
                RuleInterval = new[] { new ContractRuleInterval { ScheduleInterval = new ScheduleIntervalType { Name = "Semester", Category = "Frånvaro" }, ScheduleStandardInterval = ScheduleStandardIntervalType.Vacation, ScheduleStandardIntervalSpecified = true,
                    Item = new TimeAccount { Name = "Semester", Group = "Frånvaro", Domain = "Frånvaro", Resolution = TimeAccountResolution.Interval, ResolutionSpecified = true } } } } } });
            // Only the id is carried, so the employments point at the stored contract rather than
            // a new one.
            var contract = new Contract { Id = BocifModel.Current.Contracts.GetAll().Single(c => c.Name == "Post").Id };
            // A global right to manage the schedule interval list, handed to the sender alone by
            // the condition below.
            var types = new[] { new Permission { IsGlobal = true, IsGlobalSpecified = true, Rights = new RightsGroup { Name = "Frånvarotyper", Granted = new[] { RightsAttribute.ManageScheduleIntervalList } } } };
            // Each pair holds a first name and an employee number. The employment number, login
            // name and password are derived from these, and they match the later sign-ins.
            foreach (var name in new[] { new[] { "Cilla", "3701" }, new[] { "Dan", "3702" } })
                BocifModel.Current.Employees.Create(new Employee { EmployeeNumber = name[1], Permissions = name[0] == "Cilla" ? types : null, Name = new EmployeeName { FirstName = name[0], LastName = "Post" }, Login = new EmployeeLogin(name[0].ToLower(), name[0] + "-" + name[1]),
                    Employments = new[] { new Employment { EmploymentNumber = name[1], Contract = contract, ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = unit }, IsPrimary = true, IsPrimarySpecified = true,
                        PlannedSchedule = new ResourcePlannedSchedule(), PersonalRights = new PersonalRights { Item = new RightsGroup { Name = "Personlig", Granted = (RightsAttribute[])Enum.GetValues(typeof(RightsAttribute)) } } } } } } }, new ViewPeriod(new DateTime(2026, 1, 1), null));
        }

        // The signed-in employee's inquiry window as the header's message control opens it.
        static InquiryMessagesWindowViewModel InquiryWindow()
        {
            // The control is waited on before its command runs, and then the inquiry models it
            // opens are waited on too.
            var control = new MessageControlViewModel(null, true);
            LicensedServerTests.Wait(control);
            control.OpenInquiryMessagesCommand.Execute(null);
            LicensedServerTests.Wait(control.InquiryMessages);
            return control.InquiryMessages;
        }

        // Cilla sends Dan a vacation inquiry for 08:00-12:00 (the receiver picked from the window's search): the absence interval
        // is on her primary membership, Dan's window lists it received and hers lists it sent.
        [Fact]
        public void Inquiry_Sent_IsStoredAndListedByBoth()
        {
            Hire();
            SignIn("cilla", "Cilla-3701");
            var sender = InquiryWindow();
            sender.NewInquiryCommand.Execute(null);
            sender.MessageSearchEmployeeViewModel.SearchText = "Dan";
            LicensedServerTests.Wait(sender.MessageSearchEmployeeViewModel);
            // Single requires the search to find exactly one employee for the receiver.
            sender.SelectRecieverCommand.Execute(sender.MessageSearchEmployeeViewModel.SearchResults.Single());
            var inquiry = sender.NewInquiryMessageViewModel;
            // The offered type comes from the contract's rule interval that Hire created.
            inquiry.AbsenceType = sender.AbsenceTypes.Single(t => t.Name == "Semester");
            // The same start and end date with hours 8 and 12 gives a 08:00-12:00 inquiry.
            inquiry.StartDate = inquiry.EndDate = Day;
            inquiry.StartTime = TimeSpan.FromHours(8);
            inquiry.EndTime = TimeSpan.FromHours(12);
            // What the send command does once receiver and type are there (its checks' texts are WPF resources, not under Mono).
            typeof(InquiryMessagesWindowViewModel).GetMethod("SendNewInquiry", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sender, null);
            LicensedServerTests.Wait(sender);

            // The sender is the logged-in employee, so the interval is looked for on her primary
            // membership.
            var membership = GlobalViewModel.Instance.LoggedInEmployee.Employments[0].ResourceMemberships.Single(r => r.IsPrimary);
            // One day is fetched with its workdays and their schedule intervals; a day without
            // intervals can have a null Schedule, hence the empty fallback.
            var stored = BocifModel.Current.ResourceMemberships.Get(membership.Id.ToInternalIdentifier().Value, new ViewPeriod(Day, Day.AddDays(1)), "workday/scheduleinterval").Workdays
                .SelectMany(w => w.Schedule ?? new ScheduleInterval[0]).Single(i => i.StandardType == ScheduleStandardIntervalType.Absence);
            Assert.Equal(new[] { Day.AddHours(8), Day.AddHours(12) }, new[] { stored.Start, stored.End });
            // Reopening the window loads it again, and the sent list must hold only this inquiry,
            // with the text the model formats.
            Assert.Equal(inquiry.FormatToMessageText(), Assert.Single(InquiryWindow().SentInquirys).Content);

            SignIn("dan", "Dan-3702");
            // The receiver's window lists exactly one received inquiry.
            var received = Assert.Single(InquiryWindow().RecievedInquirys);
            Assert.Equal(inquiry.FormatToMessageText(), received.Content);
            // The receiver has not opened it yet, so it is marked unread.
            Assert.True(received.IsUnRead);
        }
    }
}
