/*
 * Exercises the edit cycle of client view models. Unit basics revert on cancel and refuse to save
 * without a name or subsidiary. A contact model picks one address and one number of each kind. An
 * attestant list filters by duty and can undo rows added while editing. Every model is built from
 * data objects with a null first argument and an identifier, so no server takes part.
 */
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// Unit basics and master data: the edit life cycle of 121's editable models.
    /// </summary>
    public class EditTests
    {
        static OrganizationalUnitBasicsViewModel Basics()
        {
            // This name and this cost centre are the loaded values that the cancel test expects
            // back.
            var unit = new OrganizationalUnit
            {
                Id = new[] { new Identifier { Value = "7" } },
                Name = "Lager",
                Subsidiary = new Subsidiary { Name = "AB", Orgnr = "556000-0000" },
                CostCentre = new CostCentre { Name = "K1" },
                SubUnits = new OrganizationalUnit[0]
            };
            // The model is keyed by the unit's own identifier.
            return new OrganizationalUnitBasicsViewModel(null, unit.Id[0], unit);
        }

        [Fact]
        public void UnitBasics_EditedAndCancelled_ShowTheLoadedValuesAgain()
        {
            var basics = Basics();
            // Editing can start on a freshly loaded model.
            Assert.True(basics.BeginEditCommand.CanExecute(null));
            basics.BeginEdit();
            basics.Name = "Butik";
            basics.CostCentre = "K2";
            // With a non-empty name and a subsidiary, saving is offered while editing.
            Assert.True(basics.SaveCommand.CanExecute(null));
            // Cancel ends editing and restores both edited fields.
            basics.CancelEdit();
            Assert.False(basics.IsEditing);
            Assert.Equal("Lager", basics.Name);
            Assert.Equal("K1", basics.CostCentre);
        }

        [Fact]
        public void UnitBasics_WithoutNameOrSubsidiary_CannotBeSaved()
        {
            var basics = Basics();
            basics.BeginEdit();
            basics.Name = "";
            // An empty name alone makes the model invalid.
            Assert.False(basics.IsValid);
            Assert.False(basics.SaveCommand.CanExecute(null));
            // Save on an invalid model does nothing visible and leaves it in edit mode.
            basics.Save();
            Assert.True(basics.IsEditing);
            basics.Name = "Butik";
            // A missing subsidiary makes the model invalid even when it has a name.
            basics.Subsidiary = null;
            Assert.False(basics.IsValid);
            basics.Subsidiary = "AB";
            // With both required fields back, saving is offered again.
            Assert.True(basics.SaveCommand.CanExecute(null));
        }

        [Fact]
        public void UnitBasics_NullParent_KeepsTheParentShown()
        {
            var basics = Basics();
            var parent = basics.Parent;
            // Assigning null is ignored, so the same parent object stays in place.
            basics.Parent = null;
            Assert.Same(parent, basics.Parent);
        }

        [Fact]
        public void ContactInformation_TakesTheFirstAddressAndTheOfficeAndMobileNumbers()
        {
            // The contact has two addresses and four numbers, two of them Office; the Home number
            // is never shown.
            var contact = new ContactInformation
            {
                Email = new[] { "anna@example.com", "anna.b@example.com" },
                TelephoneNumber = new[]
                {
                    new TelephoneNumber { Type = TelephoneNumberType.Home, Number = "08-1" },
                    new TelephoneNumber { Type = TelephoneNumberType.Office, Number = "08-2" },
                    new TelephoneNumber { Type = TelephoneNumberType.Mobile, Number = "070-3" },
                    new TelephoneNumber { Type = TelephoneNumberType.Office, Number = "08-4" }
                }
            };
            var model = new EmployeeContactInformationViewModel(null, new Identifier { Value = "3" }, contact);
            // The first address in the list is taken.
            Assert.Equal("anna@example.com", model.EMail);
            // The first Office number wins over the later one.
            Assert.Equal("08-2", model.OfficeTelephone);
            Assert.Equal("070-3", model.MobileTelephone);
            var empty = new EmployeeContactInformationViewModel(null, new Identifier { Value = "3" }, new ContactInformation());
            // With no addresses or numbers the properties stay null rather than becoming empty
            // strings.
            Assert.Null(empty.EMail);
            Assert.Null(empty.OfficeTelephone);
        }

        [Fact]
        public void UnitAttestants_ListOnlyAttestants_AndAnEditWithAddedRowsCanBeCancelled()
        {
            var anna = new Employee { EmployeeNumber = "17", Name = new EmployeeName { FirstName = "Anna", LastName = "Berg", MiddleName = "Maria" } };
            var olle = new Employee { EmployeeNumber = "18", Name = new EmployeeName { FirstName = "Olle", LastName = "Ek" } };
            // There is one attestant membership and one access-control membership.
            var attestants = new OrganizationalUnitAttestantsViewModel(null, new Identifier { Value = "7" }, new[]
            {
                new AdministrationMembership { Duty = AdministrationDuty.Attestant, Employee = anna, IsDeputy = true },
                new AdministrationMembership { Duty = AdministrationDuty.AccessControl, Employee = olle }
            });
            // Only the attestant membership becomes a row.
            var row = Assert.Single(attestants);
            // The full name is the last name, a comma, then the first and middle names.
            Assert.Equal("Berg, Anna Maria", row.EmployeeFullName);
            var sent = row.GetAdministrationMembership();
            // Converting the row back sets IsDeputySpecified, so the deputy flag is sent along.
            Assert.True(sent.IsDeputySpecified && sent.IsDeputy);
            Assert.Equal("17", sent.Employee.EmployeeNumber);

            // Rows can be added only while the list is in edit mode.
            Assert.False(attestants.AddCommand.CanExecute(null));
            attestants.BeginEdit();
            attestants.AddCommand.Execute(null);
            Assert.Equal(2, attestants.Count);
            // BeginEdit on the list also puts the existing row into edit mode.
            Assert.True(row.IsEditing);
            row.IsDeputy = false;
            // Cancel drops the added row, restores the deputy flag and ends the row's edit.
            attestants.CancelEdit();
            Assert.Same(row, Assert.Single(attestants));
            Assert.True(row.IsDeputy);
            Assert.False(row.IsEditing);
        }
    }
}
