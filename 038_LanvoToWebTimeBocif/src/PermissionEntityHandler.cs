/*
 * Reads and writes permissions, each a role assignment that links either an employee or an
 * employee group to a rights group, either at one organizational unit or globally. Create takes
 * the unit, rights group and holder from the incoming permission, or else from the surrounding
 * resource context. It checks rights and saves a new assignment only when no assignment with the
 * same holder, unit and rights group exists, so repeated calls return the same id. Updates and
 * collection writes all go through Create. UpdateCollection first deletes the holder's current
 * assignments. GetQuery chooses which assignments to load from the view filters and context, and
 * PermissionEntityQuery turns each one into a Permission when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Web;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using LanvoTo.Transformations;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Rows are keyed by IOuRoleAssignment, so employee and employee-group assignments can come
    /// back in one result stream.
    /// </summary>
    public class PermissionEntityHandler : EntityHandler<IOuRoleAssignment, Permission, IdentifierResourceFilter>
    {
        /// <summary>
        /// Passed to every assignment load so each row's Role comes with it; GetResultsInternal
        /// reads Role.Name for every row it yields.
        /// </summary>
        private static Include<Employee2OURoleAssignment.Operands> empRoleInlcude = new Include<Employee2OURoleAssignment.Operands>(i => (EntityOperandsCollection)i.Role);
        private static Include<EmpGroup2OURoleAssignment.Operands> grpRoleInlcude = new Include<EmpGroup2OURoleAssignment.Operands>(i => (EntityOperandsCollection)i.Role);

        /// <summary>
        /// Returns the id of the matching assignment, whether it already existed or was just saved.
        /// </summary>
        public override int Create(Permission permission)
        {
            int? ouid = null;

            // A permission may not be both global and tied to a unit; the check applies only when
            // IsGlobal was actually specified.
            if (permission.IsGlobalSpecified && permission.IsGlobal && permission.OrganizationalUnit != null)
            {
                throw new InvalidValueException(Localization.GetText(Texts.PermissionCannotBeGlobalAndHaveUnit));
            }
            // An explicit unit wins over the context unit. Example: no unit on the permission and
            // context unit 7 gives ouid 7; if IsGlobal is also specified and true, the next step
            // resets it to null.
            if(permission.OrganizationalUnit != null)
            {
                ouid = permission.OrganizationalUnit.Id.ToInternalId().Value;
            }
            else if (ResourceContext.OrganizationalUnitId.HasValue)
            {
                ouid = ResourceContext.OrganizationalUnitId.Value;
            }

            // A null ouid means a global assignment. The lookup matches on null and the new row is
            // saved with a null unit.
            if (permission.IsGlobalSpecified && permission.IsGlobal)
            {
                ouid = null;
            }
            int? rightsid;
            // A supplied rights group is created or updated first and its id used. Otherwise the
            // context rights group is used, and with neither the call fails before any holder is
            // touched.
            if (permission.Rights != null)
            {
                rightsid = Resource.RightsGroup.CreateOrUpdate(permission.Rights);
            }
            else if (ResourceContext.RightsGroupId.HasValue)
            {
                rightsid = ResourceContext.RightsGroupId.Value;
            }
            else
            {
                throw ValueMissingException.ForResource<Permission>("RightsGroup");
            }

            // At most one of these casts succeeds. The group branch is tested first, so a context
            // EmployeeGroupId takes the group path even when Item is an Employee.
            EmployeeGroup grp = permission.Item as EmployeeGroup;
            Employee emp = permission.Item as Employee;

            int? empGrpId = ResourceContext.EmployeeGroupId;
            int? empId = ResourceContext.EmployeeId;


            if (grp != null || empGrpId.HasValue)
            {
                if (grp != null)
                {
                    empGrpId = Resource.EmployeeGroup.CreateOrUpdate(grp);
                }
                // An existing assignment with the same group, unit and rights group is returned as
                // is. No rights check, save or notification happens then.
                EmpGroup2OURoleAssignment role = QueryContext.Entities.EmpGroup2OURoleAssignment.LoadSingleOrNull(iwa => iwa.Oid_EmpGroupId == empGrpId & iwa.Oid_OUId == ouid & iwa.RoleId == rightsid);
                if (role == null)
                {
                    //RightRoleOperation 
                    if (ouid.HasValue)
                    {
                        // Two checks: the caller needs the role-operation right at the unit and
                        // must also be allowed to delegate this rights group there. Global
                        // assignments need the same pair at global level.
                        Authorization.AssertOrganizationalUnitRight(ouid.Value, RightsAttribute.RightRoleOperation);
                        Authorization.AssertOrganizationalUnitPermissionDelegation(ouid.Value, rightsid.Value);
                    }
                    else
                    {
                        Authorization.AssertGlobalRight(RightsAttribute.RightRoleOperation);
                        Authorization.AssertGlobalPermissionDelegation(rightsid.Value);
                    }

                    role = QueryContext.Entities.EmpGroup2OURoleAssignment.New();
                    role.Oid_EmpGroupId = empGrpId.Value;
                    role.Oid_OUId = ouid;
                    role.RoleId = rightsid.Value;
                    role.Save();


                    // The unit is notified only for unit-scoped rows. The group is always notified
                    // because its permission list changed.
                    if (ouid.HasValue)
                    {
                        Notify.SubResourceUpdated(
                                Resource.OrganizationalUnit,
                                ouid.Value,
                                this
                            );
                    }

                    Notify.SubResourceUpdated(
                        Resource.EmployeeGroup,
                        empGrpId.Value,
                        this
                    );
                }
                return role.Id.Value;
            }
            else if (emp != null || empId.HasValue)
            {
                if (emp != null)
                {
                    empId = Resource.Employee.CreateOrUpdate(emp);
                }
                // Same idempotent lookup as the group branch, keyed on employee id instead of
                // group id.
                Employee2OURoleAssignment role = QueryContext.Entities.Employee2OURoleAssignment.LoadSingleOrNull(iwb => iwb.Oid_EmpId == empId & iwb.Oid_OUId == ouid & iwb.RoleId == rightsid);
                if (role == null)
                {
                    // Role-operation right is tried at three levels in turn: on the employee, then
                    // on the unit (only when there is one), then globally. Access is refused only
                    // when all three fail.
                    if (!Authorization.TryAssertEmployeeRight(empId.Value, RightsAttribute.RightRoleOperation))
                    {
                        if (!ouid.HasValue || !Authorization.TryAssertOrganizationalUnitRight(ouid.Value, RightsAttribute.RightRoleOperation))
                        {
                            if (!Authorization.TryAssertGlobalRight(RightsAttribute.RightRoleOperation))
                            {
                                throw new UnauthorizedAccessException(Localization.GetText(Texts.MissingEmployeeRight_1, Localization.ExpandTerm(RightsAttribute.RightRoleOperation.ToString())));
                            }
                        }
                    }

                    // Delegation is checked whichever level granted the role-operation right.
                    if (ouid.HasValue)
                    {
                        Authorization.AssertOrganizationalUnitPermissionDelegation(ouid.Value, rightsid.Value);
                    }
                    else
                    {
                        Authorization.AssertGlobalPermissionDelegation(rightsid.Value);
                    }

                    role = QueryContext.Entities.Employee2OURoleAssignment.New();
                    role.Oid_EmpId = empId.Value;
                    role.Oid_OUId = ouid;
                    role.RoleId = rightsid.Value;
                    role.Save();

                    // Logs an information event naming the new role, tagged with the employee id.
                    // It reads role.Role.Name from the saved row.
                    Resource.EventLog.LogEvent(string.Format("Anställd har fått ny roll {0}.", role.Role.Name), EventType.Information, role.Oid_EmpId.ToString());

                    if (ouid.HasValue)
                    {
                        Notify.SubResourceUpdated(
                                Resource.OrganizationalUnit,
                                ouid.Value,
                                this
                            );
                    }

                    Notify.SubResourceUpdated(
                        Resource.Employee,
                        empId.Value,
                        this
                    );
                }
                return role.Id.Value;
            }
            else
            {
                // Reached when neither the item nor the context names an employee or an employee
                // group.
                throw new ArgumentException(Localization.GetText(Texts.EmployeeOrEmployeeGroupMustBeSpecifiedForPermissions));
            }

        }

        /// <summary>
        /// Both create and update go through Create, so an existing assignment is never changed. At
        /// most a new one with the given triple is added.
        /// </summary>
        public override int CreateOrUpdate(Permission permission)
        {
            return Create(permission);
        }

        public override int Update(Permission permission)
        {
            return Create(permission);
        }

        public override int Update(Permission resourceToUpdate, Permission resource)
        {
            return 0;
        }

        /// <summary>
        /// A null sequence does nothing. Each permission is created separately, so duplicates in
        /// the list resolve to the same assignment.
        /// </summary>
        public override void CreateCollection(IEnumerable<Permission> permissions)
        {
            if (permissions != null)
            {
                foreach (Permission permission in permissions)
                {
                    Create(permission);
                }
            }
        }

        /// <summary>
        /// Replaces the holder's permissions: every current assignment of the filtered employee, or
        /// else of the filtered group, is deleted, and then the supplied list is created.
        /// </summary>
        public override void UpdateCollection(IEnumerable<Permission> permissions)
        {
            if (permissions == null)
            {
                return;
            }

            // The employee id comes from the view filter path, not from the permissions
            // themselves. Permissions without an Item fall back to the ResourceContext holder
            // inside Create.
            int? empId = QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).InternalIdentifier;

            if (empId.HasValue)
            {
                foreach (Employee2OURoleAssignment role in QueryContext.Entities.Employee2OURoleAssignment.Load(
                    o => o.Oid_EmpId == empId.Value
                ))
                {
                    // Each assignment needs update right on the employee, on its unit, or
                    // globally. The first assignment that fails throws.
                    if (!Authorization.TryAssertEmployeeRight(empId.Value, RightsAttribute.RightRoleUpdate))
                    {
                        if (role.Oid_OUId == null || !Authorization.TryAssertOrganizationalUnitRight(role.Oid_OUId.Value, RightsAttribute.RightRoleUpdate))
                        {
                            if (!Authorization.TryAssertGlobalRight(RightsAttribute.RightRoleUpdate))
                            {
                                throw new UnauthorizedAccessException(Localization.GetText(Texts.MissingEmployeeRight_1, Localization.ExpandTerm(RightsAttribute.RightRoleUpdate.ToString())));
                            }
                        }
                    }
                    // Deleted before recreation, so a permission in the new list that matches a
                    // deleted one is saved again as a new row.
                    role.Delete();
                }
                CreateCollection(permissions);
            }
            else
            {
                int? empGroupId = QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.EmployeeGroup, EmployeeGroup, IdentifierResourceFilter>(Resource.EmployeeGroup).Id;

                if (empGroupId.HasValue)
                {
                    foreach (EmpGroup2OURoleAssignment role in QueryContext.Entities.EmpGroup2OURoleAssignment.Load(
                        o => o.Oid_EmpGroupId == empGroupId.Value
                    ))
                    {
                        // Group assignments use no employee-level fallback: unit-scoped rows need
                        // unit update right and global rows need global update right.
                        if (role.Oid_OUId != null)
                        {
                            Authorization.AssertOrganizationalUnitRight(role.Oid_OUId.Value, RightsAttribute.RightRoleUpdate);
                        }
                        else
                        {
                            Authorization.AssertGlobalRight(RightsAttribute.RightRoleUpdate);
                        }

                        role.Delete();
                    }
                    CreateCollection(permissions);
                }
                else
                {
                    // Neither an employee nor an employee group is on the view filter path.
                    throw new ArgumentException(Localization.GetText(Texts.EmployeeOrEmployeeGroupMustBeSpecifiedForPermissions));
                }
            }

        }

        /// <summary>
        /// Branch order matters: the first matching filter or context combination decides which
        /// assignments load. Each branch returns EmptyQuery when its read-right check fails.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            EmployeeIdentifierResourceFilter employeeFilter = (EmployeeIdentifierResourceFilter)QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
            IdentifierResourceFilter employeeGroupFilter = (IdentifierResourceFilter)QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.EmployeeGroup, EmployeeGroup, IdentifierResourceFilter>(Resource.EmployeeGroup);
            OrganizationalUnitResourceFilter ouFilter = (OrganizationalUnitResourceFilter)QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit);

            PermissionEntityQuery query = new PermissionEntityQuery();

            // Subunits are kept only when the "subunits" parameter is exactly the string "true";
            // anything else clears them in the results.
            if (Filter.HasParameters && Filter.Parameters.ContainsKey("subunits") && Filter.Parameters["subunits"] == "true")
            {
                query.IncludeSubunits = true;
            }
            else
            {
                query.IncludeSubunits = false;
            }


            // When the path is a unit followed by employee groups, this loads assignments of
            // groups that belong to that unit, matched by the group's own unit rather than the
            // assignment's unit.
            if (QueryContext.ViewFilter.PreviousIs<LanvoTo.Entities.EmployeeGroup, EmployeeGroup, IdentifierResourceFilter>(Resource.EmployeeGroup) && ouFilter.HasValue)
            {

                if (!Authorization.TryAssertOrganizationalUnitRight(ouFilter.InternalId.Value, RightsAttribute.RightRoleRead))
                {
                    return EmptyQuery;
                }
                query.EmployeeGroupQuery = QueryContext.Entities.EmpGroup2OURoleAssignment.Load(
                o => o.Oid_EmpGroupOrNull.Oid_OUId == ouFilter.InternalId.Value, grpRoleInlcude);

            }
            else if (ouFilter.InternalId.HasValue)
            {
                if (!Authorization.TryAssertOrganizationalUnitRight(ouFilter.InternalId.Value, RightsAttribute.RightRoleRead))
                {
                    return EmptyQuery;
                }
                query.EmployeeQuery = QueryContext.Entities.Employee2OURoleAssignment.Load(
                    o => o.Oid_OUId == ouFilter.InternalId.Value, empRoleInlcude);
                query.EmployeeGroupQuery = QueryContext.Entities.EmpGroup2OURoleAssignment.Load(
                o => o.Oid_OUId == ouFilter.InternalId.Value, grpRoleInlcude);

            }
            else if (employeeGroupFilter.HasValue)
            {
                if (!Authorization.TryAssertGlobalRight(RightsAttribute.RightRoleRead))
                {
                    return EmptyQuery;
                }
                query.EmployeeGroupQuery = QueryContext.Entities.EmpGroup2OURoleAssignment.Load(
                    o => o.Oid_EmpGroupId == employeeGroupFilter.Id.Value, grpRoleInlcude);
            }
            else if (employeeFilter.HasValue && QueryContext.ViewFilter.PreviousIs<LanvoTo.Entities.EmployeeGroup, EmployeeGroup, IdentifierResourceFilter>(Resource.EmployeeGroup))
            {
                if (!Authorization.TryAssertEmployeeRight(employeeFilter.InternalIdentifier.Value, RightsAttribute.RightRoleRead))
                {
                    return EmptyQuery;
                }
                query.EmployeeGroupQuery = QueryContext.Entities.EmpGroup2OURoleAssignment.Load(
                o => o.Oid_EmpGroupOrNull.EmployeeGroupMembershipOrNullByEmpGroupId.EmpId == employeeFilter.InternalIdentifier.Value, grpRoleInlcude);

            }
            else if (employeeFilter.HasValue && QueryContext.ViewFilter.PreviousIs<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee))
            {
                if (!Authorization.TryAssertEmployeeRight(employeeFilter.InternalIdentifier.Value, RightsAttribute.RightRoleRead))
                {
                    return EmptyQuery;
                }

                query.EmployeeQuery = QueryContext.Entities.Employee2OURoleAssignment.Load(
                    o => employeeFilter.Apply(o.Oid_Emp), empRoleInlcude);
            }
            else if (!employeeFilter.HasValue && QueryContext.ViewFilter.PreviousIs<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee))
            {
                if (Authorization.CurrentEmployeeId == null)
                {
                    if (Authorization.TryAssertGlobalRight(RightsAttribute.RightRoleRead))
                    {
                        query.EmployeeQuery = QueryContext.Entities.Employee2OURoleAssignment.Load(null, empRoleInlcude);
                    }
                    else
                    {
                        return EmptyQuery;
                    }
                }
                else if (Authorization.TryAssertGlobalRight(RightsAttribute.RightRoleRead))
                {
                    query.EmployeeQuery = QueryContext.Entities.Employee2OURoleAssignment.Load(null, empRoleInlcude);
                }

            }
            else if (ResourceContext.OrganizationalUnitId.HasValue)
            {
                if (!Authorization.TryAssertOrganizationalUnitRight(ResourceContext.OrganizationalUnitId.Value, RightsAttribute.RightRoleRead))
                {
                    return EmptyQuery;
                }
                query.EmployeeQuery = QueryContext.Entities.Employee2OURoleAssignment.Load(
                    o => o.Oid_OUId == ResourceContext.OrganizationalUnitId.Value, empRoleInlcude);
                query.EmployeeGroupQuery = QueryContext.Entities.EmpGroup2OURoleAssignment.Load(
                o => o.Oid_OUId == ResourceContext.OrganizationalUnitId.Value, grpRoleInlcude);
            }
            else if (ResourceContext.EmployeeGroupId.HasValue)
            {
                if (!Authorization.TryAssertGlobalRight(RightsAttribute.RightRoleRead))
                {
                    return EmptyQuery;
                }
                query.EmployeeGroupQuery = QueryContext.Entities.EmpGroup2OURoleAssignment.Load(
                    o => o.Oid_EmpGroupId == ResourceContext.EmployeeGroupId.Value, grpRoleInlcude);
            }
            else
            {
                if (!Authorization.TryAssertGlobalRight(RightsAttribute.RightRoleRead))
                {
                    return EmptyQuery;
                }
                query.EmployeeQuery = QueryContext.Entities.Employee2OURoleAssignment.Load(null, empRoleInlcude);
                query.EmployeeGroupQuery = QueryContext.Entities.EmpGroup2OURoleAssignment.Load(null, grpRoleInlcude);
            }



            // These member queries, which may be null, supply the employee, group and unit details
            // for each row. Without them rows carry only ids.
            query.EmployeeMemberQuery = QueryContext.ViewFilter.TryGetQuery<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
            query.EmployeeGroupMemberQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.EmployeeGroup, EmployeeGroup, IdentifierResourceFilter>(Resource.EmployeeGroup);
            query.OrganizationalUnitQuery = QueryContext.ViewFilter.TryGetQuery<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit);

            return query;
        }

        /// <summary>
        /// Holds the loaded assignments, the member queries and the subunit flag between GetQuery
        /// and enumeration.
        /// </summary>
        public class PermissionEntityQuery : EntityQuery
        {
            public IEnumerable<Employee2OURoleAssignment> EmployeeQuery
            {
                get;
                set;
            }
            public IEnumerable<EmpGroup2OURoleAssignment> EmployeeGroupQuery
            {
                get;
                set;
            }
            public EntityHandler<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery EmployeeMemberQuery
            {
                get;
                set;
            }

            public EntityHandler<LanvoTo.Entities.EmployeeGroup, EmployeeGroup, IdentifierResourceFilter>.EntityQuery EmployeeGroupMemberQuery
            {
                get;
                set;
            }

            public EntityHandler<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>.EntityQuery OrganizationalUnitQuery
            {
                get;
                set;
            }

            public bool IncludeSubunits
            {
                get;
                set;
            }

            /// <summary>
            /// Runs lazily as an iterator. It deduplicates assignments by Id, indexes employees and
            /// groups by id, and builds a unit tree. Employee rows are yielded first, then group
            /// rows.
            /// </summary>
            protected override IEnumerable<KeyValuePair<IOuRoleAssignment, Permission>> GetResultsInternal()
            {
                List<Employee2OURoleAssignment> employeeIds = EmployeeQuery.DistinctOrNull(i => i.Id).ToListOrNull();
                List<EmpGroup2OURoleAssignment> employeeGroupIds = EmployeeGroupQuery.DistinctOrNull(i => i.Id).ToListOrNull();
                // Saves lots of memory reduntant stringvalues
                IDictionary<int, Employee> employees = EmployeeMemberQuery == null ? null : EmployeeMemberQuery.GetIndexedDistinctResults<int>(e => e.Id.Value);
                IDictionary<int, EmployeeGroup> employeeGroups = EmployeeGroupMemberQuery == null ? null : EmployeeGroupMemberQuery.GetIndexedDistinctResults<int>(g => g.Id.Value);

                Tree<long, OrganizationalUnit> ous = OrganizationalUnitQuery == null ? null : OrganizationalUnitQuery.ToTree();

                if (employeeIds != null)
                {

                    foreach (Employee2OURoleAssignment empRole in employeeIds)
                    {
                        // Without an employee query the row gets a bare Employee carrying only its
                        // id. Otherwise the indexed employee is looked up by the assignment's
                        // employee id.
                        Employee empDTO = employees == null ? new Employee() { Id = empRole.Oid_EmpId.ToIdentifierArray() } : employees[empRole.Oid_EmpId];

                        // Null for global assignments and for units absent from the tree or when
                        // no tree was built.
                        OrganizationalUnit ouDTO = !empRole.Oid_OUId.HasValue ? null : ((ous != null && ous.ContainsKey(empRole.Oid_OUId.Value)) ? ous[empRole.Oid_OUId.Value] : null);

                        if (ouDTO != null && !IncludeSubunits)
                        {
                            // Clears SubUnits on the tree node itself, so every row sharing that
                            // unit sees it without children.
                            ouDTO.SubUnits = null;
                        }

                        // IsGlobal is always specified and derived from the missing unit. Example:
                        // Oid_OUId null gives IsGlobal true and OrganizationalUnit null.
                        yield return new KeyValuePair<IOuRoleAssignment, Permission>(empRole, new Permission()
                        {
                            Item = empDTO,
                            OrganizationalUnit = ouDTO,
                            Rights = new RightsGroup()
                            {
                                Id = empRole.RoleId.ToIdentifierArray(),
                                Name = empRole.Role.Name
                            },
                            IsGlobalSpecified = true,
                            IsGlobal = !empRole.Oid_OUId.HasValue
                        }
                        );
                    }
                }

                if (employeeGroupIds != null)
                {
                    foreach (EmpGroup2OURoleAssignment empRole in employeeGroupIds)
                    {

                        // Same id-only fallback as for employees, using the group id.
                        EmployeeGroup empDTO = employeeGroups == null ? new EmployeeGroup() { Id = empRole.Oid_EmpGroupId.ToIdentifierArray() } : employeeGroups[empRole.Oid_EmpGroupId];
                        // Unlike employee rows, the unit node is used as found, with its subunits
                        // left in place.
                        OrganizationalUnit ouDTO = ! empRole.Oid_OUId.HasValue || ous == null || !ous.ContainsKey(empRole.Oid_OUId.Value) ? null : ous[empRole.Oid_OUId.Value];

                        yield return new KeyValuePair<IOuRoleAssignment, Permission>(empRole, new Permission()
                        {
                            Item = empDTO,
                            OrganizationalUnit = ouDTO,
                            Rights = new RightsGroup()
                            {
                                Id = empRole.RoleId.ToIdentifierArray(),
                                Name = empRole.Role.Name
                            },
                            IsGlobalSpecified = true,
                            IsGlobal = !empRole.Oid_OUId.HasValue
                        }
                        );
                    }
                }

            }
        }
    }
}
