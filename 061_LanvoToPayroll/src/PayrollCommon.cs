using System;
using System.Collections.Generic;

namespace LanvoTo.Payroll {
	/// <summary>
	/// Interface for class managing payroll manager instances for multiple systsems.
	/// </summary>
	public interface IPayrollManager
	{
		/// <summary>
		/// Gets a list of available payroll systems that
		/// are supported by this manager.
		/// </summary>
		/// <returns>List of types.</returns>
		PayrollSystemTypeIdentifier[] GetTypes();
	}

	/// <summary>
	/// Describes an IPayrollSystemControl instance.
	/// </summary>
	[Serializable]
	public class PayrollSystemTypeIdentifier {

		/// <summary>
		/// Gets or sets the human-readable name of this payroll system plugin.
		/// </summary>
		public string Name {
			// Name is only for display and carries no uniqueness rule; the public setter lets a
			// plugin fill the identifier after construction.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the unique (Assembly style) URI of this payroll system plugin.
		/// </summary>
		public string Uri {
			// Uri is the member documented as unique, so plugins should be told apart by it rather
			// than by Name.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the version of this payroll system plugin.
		/// </summary>
		public string Version {
			// Version is a free string; nothing in these contracts parses or compares it.
			get;
			set;
		}
	}

	/// <summary>
	/// Pairs one unit with whether its sub-units count as well; the public fields have no
	/// constructor, so a new entry starts with a null unit and IncludeSubUnits false.
	/// </summary>
	public class OrganizationalUnitEntry {
		public LanvoTo.WebTime.Bocif.OrganizationalUnit OrganizationalUnit;
		/// <summary>
		/// False limits the entry to the unit itself.
		/// </summary>
		public bool IncludeSubUnits;
	}

	/// <summary>
	/// Defines the responsibility for a payroll system plugin.
	/// </summary>
	public interface IPayrollSystemControl {
		/// <summary>
		/// Gets the unique name of this payroll system plugin.
		/// </summary>
		/// <returns>Name</returns>
		PayrollSystemTypeIdentifier GetIdentifier();

		/// <summary>
		/// Creates a specific instance of the payroll system to work on.
		/// </summary>
		/// <param name="payrollSystem">Database access entry of the instance to
		/// create a runtime controller for.</param>
		/// <returns>Payroll System instance.</returns>
		IPayrollSystem CreatePayrollSystem(
			LanvoTo.WebTime.Bocif.PayrollSystem payrollSystem);

		/// <summary>
		/// Creates the selection form used to select employees to be included
		/// in a payroll action.
		/// </summary>
		/// <param name="payrollSystem">Database access entry of the instance to
		/// create a runtime controller for.</param>
		void CreatePayrollEditor(
			LanvoTo.WebTime.Bocif.PayrollSystem payrollSystem);
	}

	/// <summary>
	/// Represents a set of actions for running and checking progress of
	/// a payroll action.
	/// </summary>
	public interface IPayrollSystem {

		/// <summary>
		/// Gets the salary period for this payroll action.
		/// </summary>
		LanvoTo.WebTime.Bocif.ViewPeriod SalaryPeriod {
			// PayrollAction takes its own period argument, and this contract does not tie that
			// argument to this property.
			get;
		}

		/// <summary>
		/// Gets the selected organizational units to work on for this payroll action.
		/// </summary>
		LanvoTo.WebTime.Bocif.Identifier[] OUId {
			// Holds identifiers only, while OrganizationalUnitList also carries the sub-unit flag;
			// the contract does not say how the two relate.
			get;
		}

		/// <summary>
		/// Gets the list of organizational units to include.
		/// </summary>
		OrganizationalUnitEntry[] OrganizationalUnitList {
			get;
		}

		/// <summary>
		/// Runs a payroll action based on the specified parameters.
		/// </summary>
		/// <param name="ids">EmployeeId to filter on for the action.</param>
		/// <param name="salaryPeriod">Salary period to export the specified employees for.</param>
		/// <returns>Human readable description of the operation.  This is a user message.</returns>
		string PayrollAction(LanvoTo.WebTime.Bocif.Identifier[] ids, LanvoTo.WebTime.Bocif.ViewPeriod salaryPeriod);
	}
}
