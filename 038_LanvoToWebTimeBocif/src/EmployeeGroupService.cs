/*
 * Provides create, read, update and delete for employee groups through the Resource.EmployeeGroup
 * handler, each inside a QueryContext for the organization and view period. Reads go through
 * GetEmployeeGroupsWithInclude. For each identifier it adds a root node filtered by GetFilter,
 * expands it with an include path string, collects the results and clears the view filter. Writes
 * run in a database transaction and commit the context before the database, and creation first
 * ties the group to its parent unit.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class EmployeeGroupService : BocifService, IEmployeeGroupService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IEmployeeGroupService";

        public EmployeeGroupService() : base(ServiceUri)
        {
        }

        public EmployeeGroup CreateEmployeeGroup(OrganizationIdentifier oid, OrganizationalUnitIdentifier parent, 
            EmployeeGroup employeeGroup, ViewPeriod period)
        {
            int result;
            using (QueryContext.Create(this, oid, period, "IEmployeeGroupService.CreateEmployeeGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The caller's object is modified: any OrganizationalUnit it carried is replaced
                // by one holding only the parent's internal id.
                employeeGroup.OrganizationalUnit = new OrganizationalUnit
                {
                    Id = parent.Item.ToInternalId().ToIdentifierArray()
                };
                result = Resource.EmployeeGroup.Create(employeeGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
            // Only the generated id is sent back, not the stored group.
            return new EmployeeGroup { Id = result.ToIdentifierArray() };
        }

        public EmployeeGroup[] GetEmployeeGroups(OrganizationIdentifier oid, EmployeeGroupIdentifier[] employeeGroupIds,
            ViewPeriod period)
        {
            // This is the default expansion passed to AddFromString. Callers who need other
            // related data call GetEmployeeGroupsWithInclude directly.
            const string include = "Employee|Permission/OrganizationalUnit";

            return GetEmployeeGroupsWithInclude(oid, employeeGroupIds, period, include);
        }

        public EmployeeGroup[] GetEmployeeGroupsWithInclude(OrganizationIdentifier oid,
            EmployeeGroupIdentifier[] employeeGroupIds, ViewPeriod period, string include)
        {
            EmployeeGroup[] result;
            using (QueryContext.Create(this, oid, period, "IEmployeeGroupService.GetEmployeeGroupsWithInclude"))
            {
                List<EmployeeGroup> employeeGroups = new List<EmployeeGroup>();
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    // Each identifier gets its own query. An empty array yields an empty result, a
                    // null array throws on foreach, and a repeated identifier is queried again and
                    // its groups appended again.
                    foreach (var identifier in employeeGroupIds)
                    {
                        QueryContext.ViewFilter.Root.AddNext(Resource.EmployeeGroup,
                            f => GetFilter(f, identifier)).AddFromString(include);
                        employeeGroups.AddRange(QueryContext.ViewFilter.TryGetQuery(Resource.EmployeeGroup).GetResources());
                        // Clearing empties the filter tree, so the next identifier's node is not
                        // added beside this one's.
                        QueryContext.ViewFilter.Clear();
                    }
                }
                result = employeeGroups.ToArray();
            }
            return result;
        }

        private static ResourceFilterExpression GetFilter(IdentifierResourceFilter filter, EmployeeGroupIdentifier identifier)
        {
            if (identifier.Item != null)
            {
                // The == builds a ResourceFilterExpression for the query rather than a bool,
                // matching the group's Id against the identifier's internal id.
                return filter.Id == identifier.Item.ToInternalId();                
            }
            throw new NotImplementedException();
        }

        public void UpdateEmployeeGroup(OrganizationIdentifier oid, EmployeeGroup employeeGroup, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IEmployeeGroupService.UpdateEmployeeGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.EmployeeGroup.Update(employeeGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void DeleteEmployeeGroup(OrganizationIdentifier oid, Identifier employeeGroupId, ViewPeriod period)
        {
            // typeof(...).Name gives "IEmployeeGroupService.DeleteEmployeeGroup", the same form as
            // the literal names used by the other methods.
            using (QueryContext.Create(this, oid, period, typeof(IEmployeeGroupService).Name + ".DeleteEmployeeGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The bare identifier goes to the shared helper instead of being wrapped in an
                // entity, as DeleteContract does.
                ServiceResourceCalls.DeleteByIdentifier(Resource.EmployeeGroup, employeeGroupId);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
