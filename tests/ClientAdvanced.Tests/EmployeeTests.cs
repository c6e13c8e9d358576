using System;
using System.Linq;
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// An employee hired and deleted, its master data, employment period and on-call period saved by 121's employee detail
    /// models against the server with a licence. The models are built from the detail's query as its load builds
    /// them: the load itself stops under Mono at the employments, whose model formats the weekly hours with 118's WPF
    /// converter (the membership model's schedule selector holds a WPF view too).
    /// </summary>
    [Collection("Signed in")]
    public class EmployeeTests : IClassFixture<LicensedServer>
    {
        static readonly ViewPeriod Since2026 = new ViewPeriod(new DateTime(2026, 1, 1), null);

        public EmployeeTests(LicensedServer server)
        {
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = "service", Password = server.Password });
        }

        // Hired as NewResourceModel sends it (the hire dialog's model holds a window and does not load under Mono): an
        // employment with a primary membership in a unit since 2026.
        static int Hire(string number)
        {
            var unit = BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now, null).FirstOrDefault(u => u.Name == "Personal");
            if (unit == null)
            {
                BocifModel.Current.GetOrganizationalUnitService().CreateOrganizationalUnit(OrganizationIdentifier.Default, null, new OrganizationalUnit { Name = "Personal", Subsidiary = new Subsidiary { Name = "AB", Orgnr = "556000-0000" } }, Since2026);
                unit = BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now, null).Single(u => u.Name == "Personal");
            }
            TreeTests.Hire("Anna", "Berg", number, unit.Id.ToInternalInt().Value);
            return BocifModel.Current.Employees.GetAll(ViewPeriod.Now).Single(e => e.EmployeeNumber == number).Id.ToInternalInt().Value;
        }

        // The employee as OrganizationEmployeeDetailViewModel asks for it.
        static Employee Load(int employeeId)
        {
            var identifier = new EmployeeIdentifier { ItemElementName = EmployeeIdentifierType.Id, Item = new Identifier { Value = employeeId.ToString() } };
            return BocifModel.Current.GetEmployeeService().GetEmployeesWithInclude(OrganizationIdentifier.Default, new[] { identifier }, ViewPeriod.Now, "employment/resourcemembership/organizationalunit|employeeimage", false).Single();
        }

        static void Save(EditableViewModel model, Action edit)
        {
            model.BeginEdit();
            edit();
            model.Save();
            LicensedServerTests.Wait(model);
            Assert.False(model.IsEditing);
        }

        // The employee hired is listed, and the call the delete command makes removes it.
        [Fact]
        public void HiredEmployee_IsListed_AndDeletedWithTheDeleteCommandsCall()
        {
            int id = Hire("2001");
            Assert.Equal("Berg", Load(id).Name.LastName);
            BocifModel.Current.GetEmployeeService().DeleteEmployee(OrganizationIdentifier.Default, ((int?)id).ToIdentifier(), ViewPeriod.Always);
            Assert.DoesNotContain(BocifModel.Current.Employees.GetAll(ViewPeriod.Always), e => e.EmployeeNumber == "2001");
        }

        // Names, signature, contact details and login saved by the detail's models are the employee's on the server.
        [Fact]
        public void MasterData_EditedAndSaved_AreTheEmployeesOnTheServer()
        {
            int id = Hire("2002");
            Employee loaded = Load(id);
            Identifier employeeId = loaded.Id.ToInternalIdentifier();
            var employee = new EmployeeViewModel(null, employeeId, loaded);
            Save(employee, () => { employee.LastName = "Ek"; employee.Signature = "AE"; });
            var contact = new EmployeeContactInformationViewModel(null, employeeId, loaded.ContactInformation);
            Save(contact, () => { contact.EMail = "anna@example.com"; contact.MobileTelephone = "070-1"; });
            var login = new EmployeeLoginViewModel(null, employeeId, loaded.Login);
            Save(login, () => { login.LoginName = "anna"; login.Password = login.PasswordConfirmation = "hemligt"; });

            Employee saved = Load(id);
            Assert.Equal(new[] { "Anna", "Ek", "AE", "anna" }, new[] { saved.Name.FirstName, saved.Name.LastName, saved.Signature, saved.Login.LoginName });
            Assert.Equal("anna@example.com", Assert.Single(saved.ContactInformation.Email));
            Assert.Equal("070-1", Assert.Single(saved.ContactInformation.TelephoneNumber).Number);
            Assert.Null(login.Password);
        }

        // The employment's end saved by the period model ends the primary membership too; the on-call period
        // saved with the employment is a membership on call in the primary unit.
        [Fact]
        public void EmploymentPeriodAndOnCall_Saved_AreTheEmploymentsMemberships()
        {
            int id = Hire("2003");
            Employee loaded = Load(id);
            var period = new EmployeePeriodViewModel(null, loaded.Id.ToInternalIdentifier(), loaded);
            Save(period, () => period.ToDate = new DateTime(2027, 6, 30));
            loaded = Load(id);
            Employment employment = loaded.Employments.Single();
            var onCall = new OnCallPeriodViewModel(null, loaded.Id.ToInternalIdentifier(), loaded, employment, employment.ResourceMemberships);
            Save(onCall, () => { onCall.IsActive = true; onCall.FromDate = new DateTime(2026, 12, 1); onCall.ToDate = new DateTime(2026, 12, 31); });

            employment = Load(id).Employments.Single();
            Assert.Equal(new DateTime(2027, 6, 30), employment.Deleted.Date);
            Assert.Equal(new DateTime(2027, 6, 30), employment.ResourceMemberships.Single(r => r.IsPrimary).Deleted.Date);
            var member = employment.ResourceMemberships.Single(r => r.IsOnCallEnabled);
            Assert.Equal("Personal", member.OrganizationalUnit.Name);
            Assert.Equal(new DateTime(2026, 12, 31), member.Deleted.Date);
        }

        // The login is saved only with the password typed twice alike.
        [Fact]
        public void Login_WithAPasswordNotConfirmed_CannotBeSaved()
        {
            var login = new EmployeeLoginViewModel(null, new Identifier { Value = "3" }, new EmployeeLogin { LoginName = "anna" });
            login.BeginEdit();
            login.Password = "hemligt";
            login.PasswordConfirmation = "hemlig";
            Assert.False(login.SaveCommand.CanExecute(null));
            login.PasswordConfirmation = "hemligt";
            Assert.True(login.SaveCommand.CanExecute(null));
        }
    }
}
