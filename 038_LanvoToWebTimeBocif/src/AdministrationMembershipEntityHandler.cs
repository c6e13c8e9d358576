/*
 * Creates and reads links between an employee and an organizational unit that carry a duty, a
 * deputy flag and an optional validity period. Employee and unit ids come from the submitted
 * resource or, failing that, from the current view filter, which EmployeeId and
 * OrganizationalUnitId read. CreateEntity checks the caller's unit right before saving and logs an
 * event after a successful save. GetQuery builds a deferred load that the nested query class later
 * turns into resources, joined with employees and units from any sibling filters.
 */
namespace LanvoTo.WebTime.Bocif
{
    using System;
    using System.Collections.Generic;
    using LanvoTo.Entities;
    using LanvoTo.Transformations;
    using PRITANEX.Collections;

    public class AdministrationMembershipEntityHandler : ManagedEntityHandler<OUAdministrationMembership, AdministrationMembership, ResourceFilter>
    {
        public AdministrationMembershipEntityHandler()
        {
        }

        /// <summary>
        /// Read from the current QueryContext on each access, so the value depends on the view
        /// filter active at call time.
        /// </summary>
        public int? EmployeeId
        {
            get
            {
                EmployeeIdentifierResourceFilter filter =
                    QueryContext.ViewFilter.GetFilter(Resource.Employee);

                return filter.InternalIdentifier;
            }
        }

        public int? OrganizationalUnitId
        {
            get
            {
                OrganizationalUnitResourceFilter filter =
                    QueryContext.ViewFilter.GetFilter(Resource.OrganizationalUnit);

                return filter.InternalId;
            }
        }

        #region Overrides

        protected override OUAdministrationMembership CreateEntity(AdministrationMembership resource)
        {
            OUAdministrationMembership entity = QueryContext.Entities.OUAdministrationMembership.New();

            // A nested employee is created or updated first and its returned id is used. Otherwise
            // the id from the view filter is used, and with neither the create fails before
            // anything is saved.
            if (resource.Employee != null)
            {
                entity.Oid_EmpId = Resource.Employee.CreateOrUpdate(resource.Employee);
            }
            else if (EmployeeId != null)
            {
                entity.Oid_EmpId = EmployeeId.Value;
            }
            else
            {
                throw ValueMissingException.ForResource<AdministrationMembership>("Employee");
            }

            if (resource.OrganizationalUnit != null)
            {
                // Unlike the employee, a nested unit is not saved here. Only its identifier is
                // converted, and .Value requires that conversion to yield an internal id.
                entity.Oid_OUId = resource.OrganizationalUnit.Id.ToInternalId().Value;
            }
            else if (OrganizationalUnitId != null)
            {
                entity.Oid_OUId = OrganizationalUnitId.Value;
            }
            else
            {
                throw ValueMissingException.ForResource<AdministrationMembership>("OrganizationalUnit");
            }

            // An unspecified start or end is stored as null, which the history overlap checks
            // treat as open-ended.
            entity.From = resource.StartSpecified ? resource.Start : (DateTime?)null;
            entity.To = resource.EndSpecified ? resource.End : (DateTime?)null;
            if (!resource.DutySpecified)
            {
                throw ValueMissingException.ForResource<AdministrationMembership>("Duty");
            }

            entity.Type = resource.Duty.ToEntity();
            entity.IsDeputy = resource.IsDeputySpecified ? resource.IsDeputy : false;

            // Deputies need the right to administrate deputies on the unit, and ordinary members
            // need the right to approve time. The check comes after the entity is filled in and
            // before Save.
            Authorization.AssertOrganizationalUnitRight(
                entity.Oid_OUId,
                ((entity.IsDeputy) ? Rights.OrganizationAdministrateDeputies : Rights.OrganizationApproveTime));

            if (entity.Save())
            {
                // The log text uses the submitted unit's name when one was sent, and otherwise the
                // numeric unit id. The employee id is passed as the last argument.
                string ouName = resource.OrganizationalUnit != null
                                    ? resource.OrganizationalUnit.Name
                                    : entity.Oid_OUId.ToString();
                Resource.EventLog.LogEvent(
                    String.Format("Anställd har fått attest rätt på enhet {0}.", ouName),
                    EventType.OUSavePermissions,
                    entity.Oid_EmpId.ToString());
            }

            return entity;
        }

        /// <summary>
        /// This query requires one of <see cref="OrganizationalUnitId"/> or <see cref="EmployeeId"/>
        /// </summary>
        public override EntityQuery GetQuery()
        {
            // A unit id in the filter takes precedence over an employee id. If the
            // view-permissions check fails, Query stays null and the employee and unit subqueries
            // are not attached.
            AdministrationMembershipEntityQuery query = new AdministrationMembershipEntityQuery();
            if (OrganizationalUnitId != null)
            {
                if (Authorization.TryAssertOrganizationalUnitRight(
                    OrganizationalUnitId.Value,
                    Rights.OrganizationViewPermissions))
                {
                    query.Query = QueryContext.Entities.OUAdministrationMembership
                        .Load(o =>
                            o.Oid_OUId == OrganizationalUnitId.Value &
                            o.PartiallyValidDuring(QueryContext.ViewPeriod));
                }
            }
            else if (EmployeeId != null)
            {
                if (Authorization.TryAssertEmployeeRight(
                    EmployeeId.Value,
                    Rights.OrganizationViewPermissions))
                {
                    query.Query = QueryContext.Entities.OUAdministrationMembership
                        .Load(o =>
                            o.Oid_EmpId == EmployeeId.Value &
                            o.PartiallyValidDuring(QueryContext.ViewPeriod));
                }
            }
            else
            {
                throw new System.NotSupportedException();
            }

            if (query.Query != null)
            {
                // These subqueries come from the view filter when it holds employees or units, and
                // they let each result carry the full related resource.
                query.EmployeeQuery = QueryContext.ViewFilter.TryGetQuery(Resource.Employee);
                query.OrganizationalUnitQuery = QueryContext.ViewFilter.TryGetQuery(Resource.OrganizationalUnit);
            }

            return query;
        }

        #endregion

        #region Helper classes

        #region AdministrationMembershipEntityQuery

        public class AdministrationMembershipEntityQuery : EntityQuery
        {
            public IEnumerable<OUAdministrationMembership> Query { get; set; }
            public EntityHandler<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery EmployeeQuery { get; set; }
            public EntityHandler<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>.EntityQuery OrganizationalUnitQuery { get; set; }

            /// <summary>
            /// Loads the memberships, indexes the employees and units from the subqueries by id,
            /// and builds one resource per membership. A null From or To becomes MinValue or
            /// MaxValue with its Specified flag false, mirroring CreateEntity. An employee or unit
            /// missing from its index is left null.
            /// </summary>
            protected override IEnumerable<KeyValuePair<OUAdministrationMembership, AdministrationMembership>> GetResultsInternal()
            {
                var memberships = Query.ToListOrEmpty();

                var employees = EmployeeQuery.GetIndexedDistinctResultsOrNull(emp => emp.Id.Value);

                var ous = OrganizationalUnitQuery.GetIndexedDistinctResultsOrNull(ou => ou.Id.Value);

                return memberships.Select(
                    m => QueryResult(
                        m,
                        new AdministrationMembership
                        {
                            Duty = m.Type.ToResource(),
                            DutySpecified = true,
                            Start = m.From ?? DateTime.MinValue,
                            StartSpecified = m.From != null,
                            End = m.To ?? DateTime.MaxValue,
                            EndSpecified = m.To != null,
                            IsDeputy = m.IsDeputy,
                            IsDeputySpecified = true,
                            Employee = employees.GetValueOrNull(m.Oid_EmpId),
                            OrganizationalUnit = ous.GetValueOrNull(m.Oid_OUId),
                        }));
            }
        }

        #endregion

        #endregion
    }
}
