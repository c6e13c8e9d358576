/*
 * Wraps an Employee for a personnel ledger list and exposes its id, name parts and employee number
 * as read-only properties, all read from the wrapped object on every access.
 */
using PRITANEX.Localization;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public class PersonnelLedgerEmployeeListViewModel : ViewModel	
	{
        private Employee employee;

		public PersonnelLedgerEmployeeListViewModel(ViewModel parent, Employee employee)
            : base(parent, true)
		{
            this.employee = employee;
		}

        internal int? Id
		{
			get
			{
				// The employee's identifier is converted to a nullable int for lookups inside this
				// assembly.
				return employee.Id.ToInternalInt();
			}
		}

		public string LastName
		{
			get
			{
				return this.employee.Name.LastName;
			}
		}

		public string FirstNames
		{
			get
			{
				if (string.IsNullOrEmpty(this.employee.Name.MiddleName))
				{
					return this.employee.Name.FirstName;
				}
				// Example: MiddleName "B" and FirstName "A" give "B A".
				return this.employee.Name.MiddleName + ' ' + this.employee.Name.FirstName;
			}
		}

		public string Name
		{
			get
			{
				return "Dummie";
			}
		}

		public string EmployeeNumber
		{
			get
			{
                return this.employee.EmployeeNumber;
			}
		}
	}

}
