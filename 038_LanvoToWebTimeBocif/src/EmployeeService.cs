/*
 * Provides employee reads, creation, update and deletion through the Resource.Employee handler,
 * each inside a QueryContext for the organization and view period. The read entry points differ
 * only in the include path string they pass to one GetEmployeesWithInclude overload. That overload
 * can set a writeToEventLog parameter, then for each identifier adds a filtered employee node,
 * expands it, collects the results and clears the view filter. GetFilter turns an identifier into
 * a filter expression according to the kind of value it carries. Writes run in a database
 * transaction, committing the context before the database.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.Transformations;


namespace LanvoTo.WebTime.Bocif
{
    public class EmployeeService : BocifService, IEmployeeService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IEmployeeService";

        public EmployeeService() : base(ServiceUri) 
        {
        }

        public Employee[] GetEmployees(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIds, ViewPeriod period)
        {
            // This default expansion covers each employment's contract and unit membership, plus
            // the units named by the employee's permissions.
            return GetEmployeesWithInclude(oid, employeeIds, period,
                "employment/contract|employment/resourcemembership/organizationalunit|permission/organizationalunit");
        }

        public Employee[] GetEmployeesWithGroups(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIds, ViewPeriod period)
        {
            // It extends the default string with the employee's groups, their units and their
            // permissions, so each employee also carries group data.
            return GetEmployeesWithInclude(oid, employeeIds, period,
                "employment/contract|employment/resourcemembership/organizationalunit|permission/organizationalunit" +
                "|employeegroup/organizationalunit|employeegroup/permission|employeegroup/permission/organizationalunit");
        }

        public Employee[] GetEmployeesWithInclude(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIds,
            ViewPeriod period, string include)
        {
            // Event logging is off unless the five-argument overload is called with true.
            return GetEmployeesWithInclude(oid, employeeIds, period, include, false);
        }

        public Employee[] GetEmployeesWithInclude(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIds,
            ViewPeriod period, string include, bool writeToEventLog)
        {
            Employee[] result;
            using (QueryContext.Create(this, oid, period, "IEmployeeService.GetEmployeesWithInclude"))
            {
                List<Employee> employees = new List<Employee>();
                using(QueryContext.Entities.Database.BeginBatch())
                {
                    if (writeToEventLog)
                    {
                        // The parameter is set once, before any query runs, so it applies to every
                        // identifier in the loop. With false it is simply absent.
                        QueryContext.Parameters.Add("writeToEventLog", "true");
                    }

                    // One query runs per identifier, so an identifier may add several employees,
                    // none, or repeats of an earlier identifier's results.
                    foreach (var identifier in employeeIds)
                    {
                        QueryContext.ViewFilter.Root.AddNext(Resource.Employee, f => GetFilter(f, identifier)).AddFromString(include);
                        employees.AddRange(QueryContext.ViewFilter.TryGetQuery(Resource.Employee).GetResources());
                        // Clearing empties the filter tree so the next identifier's node starts
                        // fresh.
                        QueryContext.ViewFilter.Clear();
                    }
                }
                result = employees.ToArray();
            }
            return result;
        }

        public static ResourceFilterExpression GetFilter(EmployeeIdentifierResourceFilter filter, EmployeeIdentifier identifier)
        {
            // ItemElementName says how to read the untyped Item. Each case casts Item to the type
            // its kind implies, so a mismatched Item throws InvalidCastException.
            switch (identifier.ItemElementName)
            {
                case EmployeeIdentifierType.Id:
                    // An Identifier mapping to internal id 17 filters on InternalIdentifier == 17.
                    // One with no internal id is matched by its Identifier value instead.
                    System.Nullable<int> internalId = ((Identifier)identifier.Item).ToInternalId();
                    if (internalId.HasValue)
                    {
                        return filter.InternalIdentifier == internalId.Value;
                    }
                    else
                    {
                        return filter.Identifier == (Identifier)identifier.Item;
                    }                    
                case EmployeeIdentifierType.EmployeeNumber:
                    return filter.EmployeeNumber == (string)identifier.Item;
                case EmployeeIdentifierType.Identification:
                    return filter.Identification == (String)identifier.Item;
                case EmployeeIdentifierType.Name:
                    return filter.Name == (String)identifier.Item;
                case EmployeeIdentifierType.Current:
                    // This case sets only the UseCurrentEmployee flag; Item is not read.
                    return filter.UseCurrentEmployee == true;
            }
            throw new NotImplementedException();
        }

        public void UpdateEmployee(OrganizationIdentifier oid, Employee employee, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IEmployeeService.UpdateEmployee"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.Employee.Update(employee);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public Employee CreateEmployee(OrganizationIdentifier oid, Identifier ouId, Employee employee, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IEmployeeService).Name + ".CreateEmployee"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The employee is created under the given unit's node, so its handler runs in that unit's scope.
                if (!object.ReferenceEquals(ouId, null))
                    QueryContext.ViewFilter.Current = QueryContext.ViewFilter.Root.AddNext(Resource.OrganizationalUnit, f => f.InternalId == ouId.ToInternalId());
                // ReferenceEquals sidesteps any == overload on Identifier. With a null ouId no
                // unit node is added and Current stays as the context left it. The handler is
                // fetched only after Current is set.
                var handler = Resource.Employee;
                int id = handler.Create(employee);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
                // Returning inside the using blocks still disposes the transaction and then the
                // context. Only the new id is sent back.
                return new Employee { Id = id.ToIdentifierArray() };
            }
        }

        public void DeleteEmployee(OrganizationIdentifier oid, Identifier employeeId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IEmployeeService).Name + ".DeleteEmployee"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The bare identifier goes to the shared delete helper, as in the group service.
                ServiceResourceCalls.DeleteByIdentifier(Resource.Employee, employeeId);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
