/*
 * Maps the employee service onto the "employee" resource. Reads go through GetIdentifier, which
 * turns zero or one employee identifier into an optional path segment; creates, updates and
 * deletes pass the employee or its identifier to the base helpers. A read with an identifier
 * returns a one-item array, and a read without one returns the whole collection.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif.Client
{
    public class EmployeeClient : ResourceClient<Employee>, IEmployeeService
    {

        public EmployeeClient(HttpClient client) : base(client, "employee")
        {
        }

        #region IEmployeeService

        Employee IEmployeeService.CreateEmployee(OrganizationIdentifier oid, Identifier ouId, Employee employee, ViewPeriod period)
        {
            // The same object that was passed in is returned; ouId plays no part in the request.
            this.Post(oid, employee, period);
            return employee;
        }

        Employee[] IEmployeeService.GetEmployees(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIdentifiers, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        Employee[] IEmployeeService.GetEmployeesWithGroups(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIdentifiers, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        // GET /Application232/organization/1/employee?i=group
        Employee[] IEmployeeService.GetEmployeesWithInclude(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIds, ViewPeriod period, string include)
        {
            // Returns a one-item array for one identifier; with no identifiers GetIdentifier gives
            // null, and the whole employee collection is then read.
            string identifier = this.GetIdentifier(employeeIds);
            return identifier == null ? this.Get(oid, period, include) : new Employee[] { this.Get(oid, period, include, identifier) };
        }

        // GET /Application232/organization/1/employee?i=group
        Employee[] IEmployeeService.GetEmployeesWithInclude(OrganizationIdentifier oid, EmployeeIdentifier[] employeeIds, ViewPeriod period, string include, bool writeToEventLog)
        {
            string identifier = this.GetIdentifier(employeeIds);
            // When asked, the flag is sent as a matrix parameter on the resource name, e.g.
            // employee;writeToEventLog=true/5?t=now&i=group.
            Dictionary<string, string> parameters = (writeToEventLog ? new Dictionary<string, string> { { "writeToEventLog", "true" } } : null);
            // Without an identifier this uses GetAll, which also carries the parameters, so both
            // branches send the flag.
            return identifier == null ? this.GetAll(period, include, parameters) : new Employee[] { this.Get(oid, period, include, identifier, parameters) };
        }


        void IEmployeeService.UpdateEmployee(OrganizationIdentifier oid, Employee employee, ViewPeriod period)
        {
            // No identifier segment is added, so the PUT goes to the collection URI with only the
            // view period in the query.
            this.Put(oid, employee, period, null);
        }

        void IEmployeeService.DeleteEmployee(OrganizationIdentifier oid, Identifier employeeId, ViewPeriod period)
        {
            // Only the identifier is used, so the URI has no t= query, e.g. employee/42; an
            // identifier with a Source throws before any request.
            this.Delete(GetIdentifierString(employeeId));
        }

        /// <summary>
        /// Returns null for null or empty input so callers read the collection; more than one
        /// identifier, or a kind other than CurrentEmployee or Id, throws.
        /// </summary>
        private string GetIdentifier(EmployeeIdentifier[] ids)
        {
            if (ids == null || ids.Length == 0)
            {
                return null;
            }

            if (ids.Length > 1)
            {
                throw new NotImplementedException();
            }

            // A CurrentEmployee becomes the fixed path segment "!" and its value is not used.
            if (ids[0].ItemElementName == EmployeeIdentifierType.CurrentEmployee)
            {
                return "!";
            }
            else if (ids[0].ItemElementName == EmployeeIdentifierType.Id)
            {
                // For the Id kind the Identifier is held in Item, and it goes through the same
                // Source check as other identifiers.
                return this.GetIdentifierString(ids[0].Item as Identifier);
            }

            throw new NotSupportedException();
        }

        #endregion
    }
}
