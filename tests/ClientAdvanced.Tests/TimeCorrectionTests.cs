/*
 * Runs the time-correction flow against the LicensedServer fixture, with every call going through
 * the shared BocifModel.Current. The constructor signs in as the service user and, the first time
 * only, creates a unit, a contract, an account group, a time account and one employee with a
 * login, keeping her internal ids in static fields. The tests store registrations, notes and
 * manual transactions, recalculate the day through Calculated, and then read the day back through
 * the correction models. Other tests check the approval and attest lock, and the alert list. Each
 * test works on its own day, so the tests never share a workday of the one employee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// Time correction against the licensed server: one employee with a login and a membership, hired once.
    /// </summary>
    [Collection("Signed in")]
    public class TimeCorrectionTests : IClassFixture<LicensedServer>
    {
        /// <summary>
        /// The tests use Day, Day+2 and Day+3, and the clock-in test uses today, so each has a
        /// workday of its own.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 3, 2);
        /// <summary>
        /// These are static, so the hire runs once per process and not once per test instance. They
        /// hold internal ids as strings and stay null until Hire has run.
        /// </summary>
        static string s_employee, s_employment, s_membership;
        readonly LicensedServer server;

        public TimeCorrectionTests(LicensedServer server)
        {
            this.server = server;
            // xUnit builds a new instance for every test, and a test may leave the employee signed
            // in, so every test starts by signing in as the service user again.
            SignIn("service", server.Password);
            if (s_employee == null)
                Hire();
        }

        static void SignIn(string user, string password)
        {
            // All later calls go through BocifModel.Current, so each sign-in switches the user for
            // every server call that follows.
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = user, Password = password });
        }

        /// <summary>
        /// The order matters here. The unit is read back by name for its id, which the membership
        /// needs. The contract is read back for its id. The account group must exist before the
        /// account that names it as its Group. The employee is created last, with every
        /// RightsAttribute value granted, and then read back for the ids.
        /// </summary>
        static void Hire()
        {
            var units = BocifModel.Current.GetOrganizationalUnitService();
            units.CreateOrganizationalUnit(OrganizationIdentifier.Default, null, new OrganizationalUnit { Name = "Rättning", IsAttestUnit = true, IsAttestUnitSpecified = true, Subsidiary = new Subsidiary { Name = "R AB" } }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            // Single fails if a unit of this name already exists, which the once-only guard in the
            // constructor prevents within one process.
            OrganizationalUnit unit = BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now).Single(u => u.Name == "Rättning");
            BocifModel.Current.Contracts.Create(new Contract { Name = "Rättning", Type = "Basavtal" });
            BocifModel.Current.AccountGroups.Create(new AccountGroup { Name = "Manuellt", Domain = "Manuellt" });
            BocifModel.Current.Account.Create(new TimeAccount { Name = "Flex", Group = "Manuellt", Domain = "Manuellt", Resolution = TimeAccountResolution.Interval, ResolutionSpecified = true });
            BocifModel.Current.Employees.Create(new Employee
            {
                EmployeeNumber = "801",
                Name = new EmployeeName { FirstName = "Rut", LastName = "Rättning" },
                Login = new EmployeeLogin("rut", "Rut-801"),
                Employments = new[] { new Employment { EmploymentNumber = "801", Contract = new Contract { Id = BocifModel.Current.Contracts.GetAll().Single(c => c.Name == "Rättning").Id },
                    ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = unit.Id }, IsPrimary = true, IsPrimarySpecified = true, PlannedSchedule = new ResourcePlannedSchedule(),
                        PersonalRights = new PersonalRights { Item = new RightsGroup { Name = "Personlig", Granted = (RightsAttribute[])Enum.GetValues(typeof(RightsAttribute)) } } } } } }
            }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            // The include is needed so that Employments and their ResourceMemberships are filled
            // in; the three ids below index into them.
            Employee employee = BocifModel.Current.Employees.Get("@801", ViewPeriod.Now, "employment/resourcemembership");
            s_employee = employee.Id.ToInternalIdentifier().Value;
            s_employment = employee.Employments[0].Id.ToInternalIdentifier().Value;
            s_membership = employee.Employments[0].ResourceMemberships[0].Id.ToInternalIdentifier().Value;
        }

        // What OrganizationCorrectionViewModel.OnRefresh asks for of the employment (with project reporting licensed).
        internal const string ViewQuery = "contract|employee/costcentreregistration;getpreviousinside=true|employee/personnelledgerregistration;getpreviousinside=true" +
            "|plannedschedule/scheduleintervaltype+plannedscheduledetails|resourcemembership/organizationalunit/costcentre|resourcemembership/schedulesubstitution" +
            "|resourcemembership/plannedschedule/scheduleintervaltype+plannedscheduledetails|resourcemembership/workday/manualaccounttransaction/employee" +
            "|resourcemembership/workday/scheduleinterval+workdaynote|resourcemembership/workday/workdayinterval/registration+resultinginterval+workdayintervaladministration" +
            "|resourcemembership/workday/workdayinterval/accounttransaction/account/accountdomain|resourcemembership/workday/workdayinterval/accounttransaction/activity/project" +
            "|resourcemembership/workday/workdayinterval/accounttransaction/activity/activityItem|resourcemembership/workday/activityprogress;getpreviousinside=true/activity/activityItem" +
            "|resourcemembership/workday/activityprogress;getpreviousinside=true/activity/project";

        // The employee signed in clocks in through the plain in/out entry; the registration is hers on the server.
        [Fact]
        public void ClockIn_ForOneself_IsTheEmployeesRegistration()
        {
            // The registration view loads asynchronously, so its reasons can only be read after
            // Wait; exactly one plain in/out reason is expected.
            SignIn("rut", "Rut-801");
            var model = new RegistrationViewModel(null);
            LicensedServerTests.Wait(model);
            model.RegisterCommand.Execute(model.Reasons.OfType<InOutRegistrationReasonViewModel>().Single());
            LicensedServerTests.Wait(model);

            // Calculated is called without registering, so the only registration on today is the
            // clock-in; it is read as the service user.
            SignIn("service", server.Password);
            Registration registration = Calculated(DateTime.Today, false).WorkdayIntervals.SelectMany(i => i.Registrations).Single();
            Assert.Equal(RegistrationSourceType.Application, registration.Source.Type);
        }

        // A registration, a note and a manual transaction made as the correction view makes them (118's models) and
        // saved as it saves them (the employee's registrations, the primary membership's day) are read back by its query, with
        // the account balance, once the day is calculated.
        [Fact]
        public void CorrectedDay_IsReadBackIntoTheCorrectionModels()
        {
            var parent = new ViewModel();
            var period = new ViewPeriod(Day, Day.AddDays(1));
            // The registration is a plain entry at 08:00 on Day; it is saved on the employee,
            // while the note and the manual transaction are saved on the primary membership's
            // workday.
            var registration = new CorrectionRegistrationModel(parent, null, new Registration { Time = Day.AddHours(8), TimeSpecified = true, Type = RegistrationType.Entry, TypeSpecified = true });
            var note = new CorrectionNoteModel(parent, new WorkdayNote { Text = "Läkarbesök", Time = Day.AddHours(10), TimeSpecified = true });
            var account = AccountSelectorModelItem.Create(parent, BocifModel.Current.AccountGroups.GetAll("account").Where(g => g.Name == "Manuellt")).Single();
            var transaction = new CorrectionManualTransactionModel(parent, Day.AddHours(12), account) { AmountTimeSpan = TimeSpan.FromHours(1) };
            BocifModel.Current.Employees.Update(new Employee { Id = new[] { new Identifier { Value = s_employee } }, Registrations = new[] { registration.GetRegistration() } }, s_employee, period);
            BocifModel.Current.ResourceMemberships.Update(new ResourceMembership { Id = new[] { new Identifier { Value = s_membership } },
                Workdays = new[] { new Workday { Notes = new[] { note.GetNote() }, ManualTransactions = new[] { transaction.GetTransaction() } } } }, s_membership, period);

            // The result is discarded; the call only recalculates the day and waits until the
            // 08:00 registration shows up on it.
            Calculated(Day, false);
            Employment employment = BocifModel.Current.Employments.Get(s_employment, period, ViewQuery);
            var days = employment.ResourceMemberships.SelectMany(r => r.Workdays).ToList();
            Assert.Equal(Day.AddHours(8), days.SelectMany(w => w.WorkdayIntervals).SelectMany(i => i.Registrations).Single().Time);
            // Read-back data is wrapped in fresh correction models, checking that they convert
            // server objects back into the values that were saved.
            Assert.Equal("Läkarbesök", new CorrectionNoteModel(parent, days.SelectMany(w => w.Notes).Single()).Text);
            Assert.Equal(TimeSpan.FromHours(1), new CorrectionManualTransactionModel(parent, days.SelectMany(w => w.ManualTransactions).Single()).AmountTimeSpan);
            // Calculated, the manual hour is booked on its account, whose balance the view sums.
            Assert.Equal(TimeSpan.FromHours(1), CorrectionAccountTransactionViewModel.FromEmployment(employment, parent, false).OfType<CorrectionTimeAccountTransactionViewModel>().Single(t => t.Account.Name == "Flex").Total);
        }

        // The calculated day approved, then attested by its unit, through the fulfilments 118's administration models
        // give for it; the attested day is locked: a registration the correction view saves on it is refused.
        [Fact]
        public void ApprovedAndAttestedDay_IsLockedForCorrection()
        {
            // This day is used by no other test, so the approval and attest found on it come from
            // this test alone.
            DateTime day = Day.AddDays(2);
            // The first call registers 07:00 and recalculates, which gives the day approval to
            // fulfil. The second call only recalculates and reads the day again, this time for the
            // attest.
            Fulfill(Calculated(day, true), AdministrationType.Approval);
            Fulfill(Calculated(day, false), AdministrationType.Attest);
            // A third read is needed to see both fulfilments on the day's single interval.
            WorkdayIntervalAdministration administration = Calculated(day, false).WorkdayIntervals.Single().Administration;
            Assert.True(administration.Approval.IsFulfilled);
            Assert.True(administration.Attest.Single().IsFulfilled);
            // An exit at 16:00 on the attested day is expected to be refused with the server's
            // message, while the day keeps its data.
            var registration = new Registration { Time = day.AddHours(16), TimeSpecified = true, Type = RegistrationType.Exit, TypeSpecified = true };
            var e = Assert.Throws<LanvoTo.WebTime.Bocif.Client.BocifRequestException>(() => BocifModel.Current.Employees.Update(new Employee { Id = new[] { new Identifier { Value = s_employee } },
                Registrations = new[] { registration } }, s_employee, new ViewPeriod(day, day.AddDays(1))));
            Assert.StartsWith("Resource membership has attested workpass", e.Message);
        }

        // The calculated day of the attest unit, not yet attested, is listed by the alert dialog as missing attest for her.
        [Fact]
        public void CalculatedDay_IsListedAsMissingAttest()
        {
            // The day is registered and calculated but never approved or attested. Hire made the
            // unit an attest unit, so the day is due for attest.
            DateTime day = Day.AddDays(3);
            Calculated(day, true);
            var model = new AlertDialogViewModel(new ViewPeriod(day, day.AddDays(1)));
            // Right after construction nothing has loaded yet and the count is zero; the alerts
            // only appear after Wait.
            Assert.Equal(0, model.TotalCount);
            LicensedServerTests.Wait(model);
            AlertTypeViewModel type = model.AlertsByType.Single(t => t.Description == "Saknar attest");
            Assert.Equal(s_employee, type.Employees.Single().Employee.Id.ToInternalIdentifier().Value);
        }

        // The day's one open fulfilment of the type sent as AdministrationFulfillmentCommand sends it.
        static void Fulfill(Workday workday, AdministrationType type)
        {
            // Every interval is keyed by the membership's internal id. The levels, the
            // AdministrationViewModel and the single open fulfilment of the given type are built
            // as the view builds them, and the memberships derived from that fulfilment are then
            // saved, each one under its first id.
            var parent = new ViewModel();
            var intervals = workday.WorkdayIntervals.Select(i => new KeyValuePair<int, WorkdayInterval>(int.Parse(s_membership), i)).ToList();
            var levels = AdministrationLevels.FromWorkdayAdministration(parent, intervals.Select(i => i.Value.Administration));
            var fulfillment = new AdministrationViewModel(parent, intervals, levels, false, true).Status.Single(s => s.Type == type).Fullfillments.Single();
            foreach (ResourceMembership r in AdministrationViewModel.GetResourceWorkdayIntervalsFromFulfillment(fulfillment))
                BocifModel.Current.ResourceMemberships.Update(r, r.Id[0].Value, ViewPeriod.Now);
        }

        // A registration at 07:00 stored on the day if asked, the day recalculated (Employees.Update with recalculate), then the day as
        // the correction view reads it once calculated.
        static Workday Calculated(DateTime day, bool register)
        {
            // The period is one day long, so at most one workday is expected back.
            var period = new ViewPeriod(day, day.AddDays(1));
            // The 07:00 entry is added only when asked, because a day with no registration is
            // never returned below.
            if (register)
                BocifModel.Current.Employees.Update(new Employee { Id = new[] { new Identifier { Value = s_employee } }, Registrations = new[] { new Registration { Time = day.AddHours(7), TimeSpecified = true, Type = RegistrationType.Entry, TypeSpecified = true } } }, s_employee, period);
            // An update that carries only the id, with the recalculate parameter, makes the server
            // calculate the day again.
            BocifModel.Current.Employees.Update(new Employee { Id = new[] { new Identifier { Value = s_employee } } }, s_employee, period, new Dictionary<string, string> { { "recalculate", "true" } });
            // The loop polls up to 121 times, 500 ms apart (about a minute), and returns null
            // after that instead of throwing; a caller then fails on the null.
            for (int i = 0; ; i++)
            {
                // Only the workday whose intervals carry registrations is taken; SingleOrDefault
                // throws if two such workdays come back.
                Workday workday = BocifModel.Current.Employments.Get(s_employment, period, "resourcemembership/workday/workdayinterval/registration+resultinginterval+workdayintervaladministration")
                    .ResourceMemberships.SelectMany(r => r.Workdays).SingleOrDefault(w => w.WorkdayIntervals != null && w.WorkdayIntervals.Any(x => x.Registrations != null && x.Registrations.Any()));
                if (workday != null || i == 120)
                    return workday;
                Thread.Sleep(500);
            }
        }
    }
}
