/*
 * Declares the service contracts for the Bocif resources: one interface per resource kind with
 * create, read, update and delete operations, plus a generic IBocifService<T> whose items are
 * addressed by string identifiers. The declarations carry no implementation, shared state or
 * required call order, so each contract fixes only parameter and result shapes. Most methods take
 * an OrganizationIdentifier first and a ViewPeriod last, which scope every call to one
 * organization and one period. Reads usually accept an array of ids and return an array, while
 * updates and deletes return nothing.
 */
using System.Collections.Generic;
using System.Web.Services;
using System.IO.Compression;
using System.Web;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Account groups are read in bulk by an array of Identifier values; only creation hands an
	/// AccountGroup back, so update and delete callers get no result object.
	/// </summary>
	public interface IAccountGroupService
	{
		AccountGroup CreateAccountGroup(OrganizationIdentifier oid, AccountGroup accountGroup, ViewPeriod period);
		AccountGroup[] GetAccountGroups(OrganizationIdentifier oid, Identifier[] accountGroupIds, ViewPeriod period);
		void UpdateAccountGroup(OrganizationIdentifier oid, AccountGroup accountGroup, ViewPeriod period);
		/// <summary>
		/// The name that selects the entry to update is passed apart from the AccountGroup that
		/// carries the new values.
		/// </summary>
		void UpdateAccountGroupByName(OrganizationIdentifier oid, string nameEntryToUpdate, AccountGroup accountGroup, ViewPeriod period);
		void DeleteAccountGroup(OrganizationIdentifier oid, Identifier accountGroupId, ViewPeriod period);
	}

	/// <summary>
	/// Memberships are listed per organizational unit, given as one Identifier, rather than by
	/// membership ids; update and delete take the whole membership object instead of an id.
	/// </summary>
	public interface IAdministrationMembershipService
	{
		AdministrationMembership[] GetAdministrationMemberships(OrganizationIdentifier oid, Identifier organizationalUnit, ViewPeriod period);
		AdministrationMembership CreateAdministration(OrganizationIdentifier oid, AdministrationMembership membership, ViewPeriod period);
		void UpdateAdministrationMembership(OrganizationIdentifier oid, AdministrationMembership membership, ViewPeriod period);
		void DeleteAdministrationMembership(OrganizationIdentifier oid, AdministrationMembership membership, ViewPeriod period);
	}

	/// <summary>
	/// Alerts have only a read, with no id filter: the organization and the view period are the
	/// whole query.
	/// </summary>
	public interface IAlertService
	{
		Alert[] GetAlerts(OrganizationIdentifier oid, ViewPeriod period);
	}

	/// <summary>
	/// Generic contract over an item type T; items are addressed by a plain string identifier
	/// rather than an Identifier, and reads take an include string alongside the view period.
	/// </summary>
	public interface IBocifService<T>
	{
		T Get(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod, string include);
		T[] GetAll(OrganizationIdentifier organization, ViewPeriod viewPeriod, string include);

		/// <summary>
		/// Returns one T array per requested resource, keyed by the resource's Identifier; the
		/// serviceAuthorization flag and the free-form string-to-string parameters map travel with
		/// the request.
		/// </summary>
		Dictionary<Identifier, T[]> GetPerResource(OrganizationIdentifier organization, Identifier[] resourceIds, ViewPeriod viewPeriod, bool serviceAuthorization, Dictionary<string, string> parameters, string include);

		void Create(OrganizationIdentifier organization, T item, ViewPeriod viewPeriod);
		/// <summary>
		/// Same parameter list as Create, with a separate name.
		/// </summary>
		void CreateactivityProgress(OrganizationIdentifier organization, T item, ViewPeriod viewPeriod);
		/// <summary>
		/// The item and its string identifier are passed separately, so the identifier names the
		/// target apart from the item's own contents.
		/// </summary>
		void Update(OrganizationIdentifier organization, T item, string identifier, ViewPeriod viewPeriod);
		void Delete(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod);
	}

	/// <summary>
	/// Contracts are created from a whole Contract object and deleted by Identifier alone, while
	/// updates take the full object.
	/// </summary>
	public interface IContractService
	{
		Contract CreateContract(OrganizationIdentifier oid, Contract contract, ViewPeriod period);
		Contract[] GetContracts(OrganizationIdentifier oid, Identifier[] contractIds, ViewPeriod period);
		void UpdateContract(OrganizationIdentifier oid, Contract contract, ViewPeriod period);
		void DeleteContract(OrganizationIdentifier oid, Identifier contractId, ViewPeriod period);
	}

	/// <summary>
	/// Groups are created under a parent given as an OrganizationalUnitIdentifier; reads use
	/// EmployeeGroupIdentifier arrays, but delete takes a plain Identifier.
	/// </summary>
	public interface IEmployeeGroupService
	{
		EmployeeGroup CreateEmployeeGroup(OrganizationIdentifier oid, OrganizationalUnitIdentifier parent, EmployeeGroup employeeGroup, ViewPeriod period);
		EmployeeGroup[] GetEmployeeGroups(OrganizationIdentifier oid, EmployeeGroupIdentifier[] employeeGroupIds, ViewPeriod period);
		EmployeeGroup[] GetEmployeeGroupsWithInclude(OrganizationIdentifier oid, EmployeeGroupIdentifier[] employeeGroupIds, ViewPeriod period, string include);
		void UpdateEmployeeGroup(OrganizationIdentifier oid, EmployeeGroup employeeGroup, ViewPeriod period);
		void DeleteEmployeeGroup(OrganizationIdentifier oid, Identifier employeeGroupId, ViewPeriod period);
	}

	/// <summary>
	/// Employees are created under an organizational unit Identifier and read by EmployeeIdentifier
	/// arrays; the second GetEmployeesWithInclude overload adds only the writeToEventLog flag.
	/// </summary>
	public interface IEmployeeService
	{
		Employee CreateEmployee(OrganizationIdentifier oid, Identifier ouId, Employee employee, ViewPeriod period);
		Employee[] GetEmployees(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIdentifiers, ViewPeriod period);
		Employee[] GetEmployeesWithGroups(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIdentifiers, ViewPeriod period);
		Employee[] GetEmployeesWithInclude(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIds, ViewPeriod period, string include);
		Employee[] GetEmployeesWithInclude(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIds, ViewPeriod period, string include, bool writeToEventLog);
		void UpdateEmployee(OrganizationIdentifier oid, Employee employee, ViewPeriod period);
		void DeleteEmployee(OrganizationIdentifier oid, Identifier employeeId, ViewPeriod period);
	}

	/// <summary>
	/// Each read comes in a pair of overloads, the longer one adding an isPayrollRequest flag.
	/// </summary>
	public interface IEmploymentService
	{
		Employment CreateEmployment(OrganizationIdentifier oid, Employment employment, ViewPeriod period);
		Employment[] GetEmployments(OrganizationIdentifier oid, Identifier[] employmentIds, ViewPeriod period);
		Employment[] GetEmployments(OrganizationIdentifier oid, Identifier[] employmentIds, ViewPeriod period, bool isPayrollRequest);
		Employment[] GetEmploymentsWithInclude(OrganizationIdentifier oid, Identifier[] employmentIds, ViewPeriod period, string include);
		Employment[] GetEmploymentsWithInclude(OrganizationIdentifier oid, Identifier[] employmentIds, ViewPeriod period, string include, bool isPayrollRequest);
		void UpdateEmployment(OrganizationIdentifier oid, Employment employment, ViewPeriod period);
		void DeleteEmployment(OrganizationIdentifier oid, Identifier employmentId, ViewPeriod period);
	}

	/// <summary>
	/// Named periods can be read all at once, by Identifier or by name; CreateNamedPeriods takes an
	/// array and returns nothing, unlike the single CreateNamedPeriod.
	/// </summary>
	public interface INamedPeriodService
	{
		NamedPeriod[] GetNamedPeriods(OrganizationIdentifier oid, ViewPeriod period);
		NamedPeriod GetNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period);
		NamedPeriod GetNamedPeriodByName(OrganizationIdentifier oid, string name, ViewPeriod period);
		NamedPeriod CreateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period);
		void CreateNamedPeriods(OrganizationIdentifier oid, NamedPeriod[] namedPeriods, ViewPeriod period);
		void UpdateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period);
		void DeleteNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period);
	}

	/// <summary>
	/// Organizations are the top of the scope: GetOrganizations and CreateOrganization take no
	/// OrganizationIdentifier, and DeleteOrganization is the one delete here without a ViewPeriod.
	/// </summary>
	public interface IOrganizationService
	{
		Organization[] GetOrganizations(ViewPeriod period);
		Organization GetOrganization(OrganizationIdentifier oid, ViewPeriod period);
		Organization GetOrganizationWithInclude(OrganizationIdentifier oid, ViewPeriod period, string include);
		Organization CreateOrganization(Organization organization, ViewPeriod period);
		void UpdateOrganization(OrganizationIdentifier oid, Organization organization, ViewPeriod period);
		void DeleteOrganization(OrganizationIdentifier oid);
	}

	/// <summary>
	/// Units are created under a parent Identifier; the by-id reads come in three variants
	/// (NoInclude, plain, WithInclude), and descendants are read from a parent.
	/// </summary>
	public interface IOrganizationalUnitService
	{
		OrganizationalUnit CreateOrganizationalUnit(OrganizationIdentifier oid, Identifier parent, OrganizationalUnit ou, ViewPeriod period);
		OrganizationalUnit[] GetOrganizationalUnitsNoInclude(OrganizationIdentifier oid, Identifier[] ouids, ViewPeriod period);
		OrganizationalUnit[] GetOrganizationalUnits(OrganizationIdentifier oid, Identifier[] ouids, ViewPeriod period);
		OrganizationalUnit[] GetOrganizationalUnitsWithInclude(OrganizationIdentifier oid, Identifier[] ouids, ViewPeriod period, string include);
		OrganizationalUnit[] GetOrganizationalUnitDescendants(OrganizationIdentifier oid, Identifier parent, ViewPeriod period);
		OrganizationalUnit[] GetOrganizationalUnitDescendantsWithInclude(OrganizationIdentifier oid, Identifier parent, ViewPeriod period,string include);
		/// <summary>
		/// Update takes the unit's Identifier separately from the OrganizationalUnit carrying the
		/// new values.
		/// </summary>
		void UpdateOrganizationalUnit(OrganizationIdentifier oid, Identifier ouid, OrganizationalUnit ou, ViewPeriod period);
		void DeleteOrganizationalUnit(OrganizationIdentifier oid, Identifier ouid, ViewPeriod period);
	}

	/// <summary>
	/// Payroll systems are deleted by passing the whole PayrollSystem object rather than an id.
	/// </summary>
	public interface IPayrollService
	{
		PayrollSystem CreatePayrollSystem(OrganizationIdentifier oid, PayrollSystem payrollSystem, ViewPeriod period);
		PayrollSystem[] GetPayrollSystems(OrganizationIdentifier oid, Identifier[] payrollSystemIds, ViewPeriod period);
		void UpdatePayrollSystem(OrganizationIdentifier oid, PayrollSystem payrollSystem, ViewPeriod period);
		void DeletePayrollSystem(OrganizationIdentifier oid, PayrollSystem payrollSystem, ViewPeriod period);
	}

	/// <summary>
	/// Same shape as the payroll system contract, applied to payroll transactions.
	/// </summary>
	public interface IPayrollTransactionService
	{
		PayrollTransaction CreatePayrollTransaction(OrganizationIdentifier oid, PayrollTransaction payrollTransaction, ViewPeriod period);
		PayrollTransaction[] GetPayrollTransactions(OrganizationIdentifier oid, Identifier[] payrollTransactionIds, ViewPeriod period);
		void UpdatePayrollTransaction(OrganizationIdentifier oid, PayrollTransaction payrollTransaction, ViewPeriod period);
		void DeletePayrollTransaction(OrganizationIdentifier oid, PayrollTransaction payrollTransaction, ViewPeriod period);
	}

	public interface IPlannedScheduleService
	{
		PlannedSchedule CreatePlannedSchedule(OrganizationIdentifier oid, PlannedSchedule plannedSchedule, ViewPeriod period);
		PlannedSchedule[] GetPlannedSchedules(OrganizationIdentifier oid, Identifier[] plannedScheduleIds, ViewPeriod period);
		/// <summary>
		/// Unlike the other WithInclude reads, include comes before the ViewPeriod in this
		/// parameter list.
		/// </summary>
		PlannedSchedule[] GetPlannedSchedulesWithInclude(OrganizationIdentifier oid, Identifier[] plannedScheduleIds, string include, ViewPeriod period);
		void UpdatePlannedSchedule(OrganizationIdentifier oid, PlannedSchedule plannedSchedule, ViewPeriod period);
		void DeletePlannedSchedule(OrganizationIdentifier oid, PlannedSchedule plannedSchedule, ViewPeriod period);
	}

	public interface IRegistrationReasonService
	{
		RegistrationReasonGroup CreateReasonGroup(OrganizationIdentifier oid, RegistrationReasonGroup registrationReasonGroup, ViewPeriod period);
		/// <summary>
		/// The only read here that takes no ViewPeriod; groups are selected by a contract
		/// Identifier.
		/// </summary>
		RegistrationReasonGroup[] GetReasonGroups(OrganizationIdentifier oid, Identifier contract);
		void UpdateReasonGroup(OrganizationIdentifier oid, RegistrationReasonGroup group, ViewPeriod period);
		void UpdateReasonGroupByName(OrganizationIdentifier oid, string name, RegistrationReasonGroup group, ViewPeriod period);
		/// <summary>
		/// Bulk form of UpdateReasonGroup, taking an array of groups and returning nothing.
		/// </summary>
		void UpdateReasonGroups(OrganizationIdentifier oid, RegistrationReasonGroup[] groups, ViewPeriod period);
		void DeleteReasonGroupById(OrganizationIdentifier oid, Identifier id, ViewPeriod period);
		/// <summary>
		/// Deletion by name still carries a RegistrationReasonGroup argument as well as the name.
		/// </summary>
		void DeleteReasonGroupByName(OrganizationIdentifier oid, string name, RegistrationReasonGroup group, ViewPeriod period);
		void DeleteReasonGroup(OrganizationIdentifier oid, RegistrationReasonGroup group, ViewPeriod period);
	}
}
