/*
 * Wraps an employee record as a read-only view model. It copies the first and last name, the
 * employee number and the internal id once at construction, so later reads never go back to the
 * source record.
 */
namespace Planner
{
	using System;

	using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.DataModels;

	public class EmployeeViewModel : ViewModel
	{
		string _firstName;
		string _lastname;
		string _employeeNumber;
		int _id;

		public EmployeeViewModel(ViewModel parent, LanvoTo.WebTime.Bocif.Employee employee)
			: base(parent)
		{
			this._firstName = employee.Name.FirstName;
			this._lastname = employee.Name.LastName;
			this._employeeNumber = employee.EmployeeNumber;
			this._id = employee.Id.ToInternalInt().Value;
		}

		/// <summary>
		/// Formats as last name, first name, then the number in parentheses; for example, last "L",
		/// first "F" and number "7" give "L, F (7)".
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0}, {1} ({2})", _lastname, _firstName, _employeeNumber);
		}

		public string EmployeeNumber
		{
			get { return _employeeNumber; }
		}

		public string FirstName
		{
			get { return _firstName; }
		}

		public string Lastname
		{
			get { return _lastname; }
		}

		public int Id
		{
			get { return _id; }
		}
	}
}
