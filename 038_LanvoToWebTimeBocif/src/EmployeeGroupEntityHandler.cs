/*
 * Maps stored employee groups to and from EmployeeGroup resources and keeps their external
 * identifiers and employee memberships in step. The constructor wires loaders by internal and
 * external id and a handler that reads, finds, deletes and creates external-id rows for a given
 * external system. CreateEntity and UpdateEntity take the organizational unit from the resource or
 * else the ambient context, check unit rights, save, set the filter id, send a notification and
 * pass permissions on; creation also syncs memberships. GetQuery picks one load predicate from the
 * view-filter chain and returns an EmployeeGroupEntityQuery. When enumerated, that query skips
 * groups the caller may not read and builds resources from related employee and permission
 * queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using EmployeeGroupEntity = LanvoTo.Entities.EmployeeGroup;


namespace LanvoTo.WebTime.Bocif
{
    public class EmployeeGroupEntityHandler : ManagedEntityHandler<EmployeeGroupEntity, EmployeeGroup, IdentifierResourceFilter>
    {
        /// <summary>
        /// Shared by both loaders so that each loaded group comes with its external-id row and that
        /// row's external system in the same load.
        /// </summary>
        private Include<EmployeeGroupEntity.Operands> include = new Include<EmployeeGroupEntity.Operands>(
            i => i.EmployeeGroupExternalIdOrNullByEmployeeGroup & i.EmployeeGroupExternalIdOrNullByEmployeeGroup.ExternalSystemOrNull
            );

        public EmployeeGroupEntityHandler()
        {
            // LoadById yields null when no group matches the id, because FirstOrNull is used;
            // LoadByExternalId may return several groups for a list of ids.
            Loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.EmployeeGroup.Load(o => o.Id == id, include).FirstOrNull(),
                LoadByExternalId = ids => QueryContext.Entities.EmployeeGroup.Load(o => o.EmployeeGroupExternalIdOrNullByEmployeeGroup.ExternalIdentifierIn(ids), include)
            };

            GetIdentifiers = resource => resource.Id;
            // External ids are scoped per external system: Load and Delete filter on the system
            // id, and Current reports each id with its system's name as Source.
            ExternalIdentifiers = new ExternalIdentifierHandler
            {
                Current = entity => entity.EmployeeGroupExternalIdByEmployeeGroup.Select(
                    e => new Identifier { Value = e.ExternalId, Source = e.ExternalSystem.Name }),
                Load = (id, system) => QueryContext.Entities.EmployeeGroupExternalId.LoadSingleOrNull(o => o.ExternalId == id & o.ExternalSystemId == system),
                Delete = (entity, system) => QueryContext.Entities.EmployeeGroupExternalId.Delete(o => o.EmployeeGroupId == entity.Id.Value & o.ExternalSystemId == system),
                Create = (entity, id, system) =>
                {
                    var external = entity.EmployeeGroupExternalIdByEmployeeGroup.New();
                    external.ExternalSystem = system;
                    external.ExternalId = id;
                    // The group's Id must already have a value here, so Create only works for a
                    // saved group.
                    external.EmployeeGroupId = entity.Id.Value;
                    external.Save();
                },
            };
        }

        /// <summary>
        /// Yields one cache key under "Id" per identifier on the resource; a resource with two
        /// identifiers gives two keys, and one with no Id gives none.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(EmployeeGroup employeeGroup)
        {
            if (employeeGroup.Id == null)
                yield break;

            foreach (Identifier empGroup in employeeGroup.Id)
                yield return CacheKey("Id", empGroup);
        }

        protected override EmployeeGroupEntity CreateEntity(EmployeeGroup resource)
        {
            var employeeGroup = QueryContext.Entities.EmployeeGroup.New(i => i.EmployeeGroupExternalIdByEmployeeGroup);

            employeeGroup.Name = resource.Name;

            // The unit is resolved in order: the resource's own unit, then the context unit, else
            // a ValueMissingException naming OrganizationalUnit. For example, a resource with no
            // unit under context unit 7 gets Oid_OUId 7.
            if (resource.OrganizationalUnit != null)
                employeeGroup.Oid_OUId = resource.OrganizationalUnit.Id.ToInternalId().Value;

            else if (ResourceContext.OrganizationalUnitId.HasValue)
                employeeGroup.Oid_OUId = ResourceContext.OrganizationalUnitId.Value;
            else throw ValueMissingException.ForResource<EmployeeGroup>("OrganizationalUnit");

            // The create right is checked before Save, so the group is stored only after this
            // assertion returns.
            Authorization.AssertOrganizationalUnitRight(employeeGroup.Oid_OUId, RightsAttribute.Create);
            
            employeeGroup.Save();

            Resource.EventLog.LogEvent(string.Format("Grupp {0} skapad.", employeeGroup.Name), EventType.Edition);

            Filter.Id.Set(employeeGroup.Id);

            // Membership rows reference the group's id, so the sync has to run after Save has
            // assigned it.
            CreateUpdateEmployeeGroupMembership(resource, employeeGroup);

            Filter.Id.TryAssign(employeeGroup.Id.Value);

            Notify.ResourceCreated<EmployeeGroupEntity, EmployeeGroup, IdentifierResourceFilter>(this, employeeGroup.Id.Value);

            Resource.Permission.UpdateCollection(resource.Permissions);

            return employeeGroup;
        }

        /// <summary>
        /// Brings the group's memberships in line with resource.Employees. A null list leaves
        /// memberships untouched, while an empty list deletes them all. For example, existing
        /// members {1, 2} and resource employees resolving to {2, 3} add a row for 3 and delete the
        /// row for 1.
        /// </summary>
        private void CreateUpdateEmployeeGroupMembership(EmployeeGroup resource, EmployeeGroupEntity employeeGroup)
        {
            if (resource.Employees == null)
                return;

            // Existing memberships are keyed by employee id, so lookup and removal below go by the
            // id returned from the employee create-or-update.
            var employeeGroupMembership = QueryContext.Entities.EmployeeGroupMembership.Load(o => o.EmpGroupId == employeeGroup.Id.Value).IndexDistinct(m => m.EmpId);

            foreach (var empParams in resource.Employees)
            {
                Authorization.AssertOrganizationalUnitRight(employeeGroup.Oid_OUId, RightsAttribute.ReadUpdateCreate);

                var empId = Resource.Employee.CreateOrUpdate(empParams);                            // about to be created or updated

                // Adds a row only for employees with no existing membership; an employee listed
                // twice is added once, because the first pass saves the row and the map never held
                // it.
                if (employeeGroupMembership == null || !(employeeGroupMembership.ContainsKey(empId)))
                {
                    var newEmpGroupMembership = QueryContext.Entities.EmployeeGroupMembership.New();
                    newEmpGroupMembership.EmpId = empId;
                    newEmpGroupMembership.EmpGroupId = employeeGroup.Id.Value;
                    newEmpGroupMembership.Save();
                }

                if (employeeGroupMembership != null)                                                // check all errants on not being deleted
                    employeeGroupMembership.Remove(empId);
            }

            if (employeeGroupMembership != null)
            {
                // Whatever is left in the map matched no employee in the resource, so each
                // leftover membership is deleted after a delete-right check.
                foreach (var del in employeeGroupMembership.Values)
                {
                    Authorization.AssertOrganizationalUnitRight(employeeGroup.Oid_OUId, RightsAttribute.Delete);
                    del.Delete();
                }
            }
        }

        /// <summary>
        /// A null or empty name keeps the stored name, so an update cannot clear it. The unit
        /// changes only when the resource or the context supplies a different one.
        /// </summary>
        protected override void UpdateEntity(EmployeeGroup resource, EmployeeGroupEntity entity)
        {
            if (!string.IsNullOrEmpty(resource.Name) && resource.Name != entity.Name)
                entity.Name = resource.Name;

            // The old unit is kept so the change can also be checked against the unit the group is
            // leaving.
            var previousUnitId = entity.Oid_OUId;

            if (resource.OrganizationalUnit != null)
            {
                var id = resource.OrganizationalUnit.Id.ToInternalId().Value;
                if (id != entity.Oid_OUId)
                    entity.Oid_OUId = id;
            }
            else if (ResourceContext.OrganizationalUnitId.HasValue &&
                     ResourceContext.OrganizationalUnitId.Value != entity.Oid_OUId)
                entity.Oid_OUId = ResourceContext.OrganizationalUnitId.Value;

            // Update rights are checked only when a field actually changed, and for a changed unit
            // they are checked against both the previous and the new unit.
            if (entity.IsDirty())
                Authorization.AssertOrganizationalUnitRight(entity.Oid_OUId, RightsAttribute.Update);

            if (entity.Oid_OUId != previousUnitId)
                Authorization.AssertOrganizationalUnitRight(previousUnitId, RightsAttribute.Update);

            // Saving happens only after all right checks above have returned.
            entity.Save();

            Filter.Id.Set(entity.Id);

            Notify.ResourceUpdated<EmployeeGroupEntity, EmployeeGroup, IdentifierResourceFilter>(this, entity.Id.Value);

            Resource.Permission.UpdateCollection(resource.Permissions);
        }

        public override int Update(EmployeeGroup resourceToUpdate, EmployeeGroup resource)
        {
            return base.Update(resourceToUpdate, resource);
        }

        public class EmployeeGroupEntityQuery : EntityHandler<EmployeeGroupEntity, EmployeeGroup, IdentifierResourceFilter>.EntityQuery
        {
            /// <summary>
            /// The source groups to turn into resources; GetQuery always sets it.
            /// </summary>
            public IEnumerable<EmployeeGroupEntity> Query { get; set; }
            public bool HasMembers { get; set; }

            public EntityHandler<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery EmployeeQuery { get; set; }
            public EntityHandler<IOuRoleAssignment, Permission, IdentifierResourceFilter>.EntityQuery PermissionQuery { get; set; }

            /// <summary>
            /// Related resources are read once up front and indexed by id, and each group is then
            /// matched against those indexes.
            /// </summary>
            protected override IEnumerable<KeyValuePair<EmployeeGroupEntity, EmployeeGroup>> GetResultsInternal()
            {
                // Employees are indexed by internal id. Without an employee query in the view the
                // index is null, and every resource then has Employees left null rather than
                // empty.
                var employees = EmployeeQuery == null ? null : EmployeeQuery.GetIndexedDistinctResults(k => k.Id.Value);
                // Permissions are grouped by employee-group id; assignments that are not
                // employee-group assignments are grouped under long.MaxValue instead of a group
                // id.
                var permissions = PermissionQuery == null ? null : PermissionQuery.GetIndexedResults(k => k is EmpGroup2OURoleAssignment ? ((EmpGroup2OURoleAssignment)k).Oid_EmpGroupId : long.MaxValue);

                foreach (var employeeGroup in Query.ToList())
                {
                    // The Try form reports the missing read right as false, so an unreadable group
                    // is skipped instead of failing the whole result.
                    if (!Authorization.TryAssertOrganizationalUnitRight(employeeGroup.Oid_OUId, RightsAttribute.Read))
                        continue;
                    List<Employee> empList = null;
                    // Membership rows whose employee is absent from the employee query result are
                    // left out of the list.
                    if (employees != null)
                        empList = employeeGroup.EmployeeGroupMembershipByEmpGroupId.Where(m => employees.ContainsKey(m.EmpId)).Select(m => employees[m.EmpId]).ToList();

                    var bocif = new EmployeeGroup
                    {
                        Id = employeeGroup.Id.Value.ToIdentifierArray(),
                        Name = employeeGroup.Name,
                        Employees = empList == null ? null : empList.ToArray(),
                        Permissions = permissions.GetArrayOrEmpty(employeeGroup.Id.Value)
                    };

                    yield return new KeyValuePair<EmployeeGroupEntity, EmployeeGroup>(employeeGroup, bocif);
                }
            }
        }

        /// <summary>
        /// Chooses a single load predicate by precedence and attaches the related employee and
        /// permission queries when the view requests them.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            var query = new EmployeeGroupEntityQuery();
            // Stays null unless employees are requested, so membership rows are loaded only when
            // they will be used.
            Include<EmployeeGroupEntity.Operands> include = null;

            query.EmployeeQuery = QueryContext.ViewFilter.TryGetQuery<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
            query.PermissionQuery = QueryContext.ViewFilter.TryGetQuery<IOuRoleAssignment, Permission, IdentifierResourceFilter>(Resource.Permission);

            if (query.EmployeeQuery != null)
                include = i => i.EmployeeGroupMembershipOrNullByEmpGroupId;

            var employeeFilter = QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);

            var ouFilter = QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit);
            var rightsGroupFilter = QueryContext.ViewFilter.GetFilter<Role, RightsGroup, NameIdResourceFilter>(Resource.RightsGroup);

            // A group lookup reached from permissions with an employee filter set is rejected.
            if (QueryContext.ViewFilter.PreviousIs<IOuRoleAssignment, Permission, IdentifierResourceFilter>(Resource.Permission) && employeeFilter.InternalIdentifier.HasValue)
                throw new NotSupportedException();
            
            // Precedence: coming from permissions, filter by the unit and then by the rights group
            // of the group's role assignments. Coming from employees, filter by membership; coming
            // from a unit, filter by owning unit. Otherwise use this resource's own id filter,
            // then the context unit, and finally a null predicate over all groups.
            if (QueryContext.ViewFilter.PreviousIs<IOuRoleAssignment, Permission, IdentifierResourceFilter>(Resource.Permission) && ouFilter.InternalId.HasValue)
                query.Query = QueryContext.Entities.EmployeeGroup.Load(o => o.EmpGroup2OURoleAssignmentOrNullByOid_EmpGroupId.Oid_OUId == ouFilter.InternalId.Value, include);
            else if (QueryContext.ViewFilter.PreviousIs<IOuRoleAssignment, Permission, IdentifierResourceFilter>(Resource.Permission) && rightsGroupFilter.Id.HasValue)
                query.Query = QueryContext.Entities.EmployeeGroup.Load(o => o.EmpGroup2OURoleAssignmentOrNullByOid_EmpGroupId.RoleId == rightsGroupFilter.Id.Value, include);
            else if (QueryContext.ViewFilter.PreviousIs<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee) && employeeFilter.InternalIdentifier.HasValue)
                query.Query = QueryContext.Entities.EmployeeGroup.Load(o => o.EmployeeGroupMembershipOrNullByEmpGroupId.EmpId == employeeFilter.InternalIdentifier.Value, include);
            else if (QueryContext.ViewFilter.PreviousIs<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit) && ouFilter.InternalId.HasValue)
                query.Query = QueryContext.Entities.EmployeeGroup.Load(o => o.Oid_OUId == ouFilter.InternalId.Value, include);
            else if (Filter.Id.HasValue)
                query.Query = QueryContext.Entities.EmployeeGroup.Load(o => o.Id == Filter.Id.Value, include);
            else if (ResourceContext.OrganizationalUnitId.HasValue)
                query.Query = QueryContext.Entities.EmployeeGroup.Load(o => o.Oid_OUId == ResourceContext.OrganizationalUnitId.Value, include);
            else
                query.Query = QueryContext.Entities.EmployeeGroup.Load((PRITANEX.Shared.Orm.Predicate<EmployeeGroupEntity.Operands>)null, include);

            return query;
        }
    }
}
