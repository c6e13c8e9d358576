/*
 * Finds the session's own employee by asking the employee service for the current-employee
 * identifier, in the default organization and for the present period, and keeps only that
 * employee's internal id.
 */
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The rest of EmployeeLoginViewModel: the signed-in employee, whose credentials the session
    /// holds.
    /// </summary>
    public partial class EmployeeLoginViewModel
    {
        private SignedInEmployee CurrentEmployee
        {
            get
            {
                // The service is queried anew on every read of the property; nothing is cached.
                var employee = BocifModel.Current.GetEmployeeService().GetEmployeesWithInclude(
                    OrganizationIdentifier.Default,
                    new[] { new EmployeeIdentifier { ItemElementName = EmployeeIdentifierType.CurrentEmployee, Item = new object() } },
                    ViewPeriod.Now,
                    null).FirstOrDefault();
                // When no employee comes back, Id is null instead of an exception being thrown.
                return new SignedInEmployee { Id = employee != null ? employee.Id.ToInternalIdentifier() : null };
            }
        }

        private sealed class SignedInEmployee
        {
            public Identifier Id { get; set; }
        }
    }
}
