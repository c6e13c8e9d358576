/*
 * Builds workday-violation alerts for workpasses the caller may attest. GetQuery reads the
 * organizational units and resource memberships where the caller holds the Attest right and loads
 * violations for the view period. When the filter asks for include=attest and the period has
 * started, it also loads workpasses still missing attestation or self-attestation.
 * AlertEntityQuery merges these lists and checks the right again per row. It maps each row to a
 * WorkdayIntervalViolationAlert and, for Work alerts, adds the eligible attestants from an
 * employee list and a rights-group list, each loaded once and cached.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using AttestDuty = LanvoTo.Entities.AttestDuty;

namespace LanvoTo.WebTime.Bocif
{
    public class AlertEntityHandler : ManagedEntityHandler<object, WorkdayIntervalViolationAlert, ResourceFilter>
    {
        public override EntityQuery GetQuery()
        {
            AlertEntityQuery entityQuery = new AlertEntityQuery();

            List<int> units = QueryContext.Authorization.GetOrganizationalUnitsWithRight(RightsAttribute.Attest).ToList();
            List<int> resources = QueryContext.Authorization.GetPersonalResourceMembershipsWithRight(RightsAttribute.Attest).ToList();
            // True when an AllAlerts query is in the view filter; this decides whether rights are
            // preloaded and whether 101 or null is passed to the violation load.
            bool groupbyUnit = QueryContext.ViewFilter.TryGetQuery<object, object, ResourceFilter>(Resource.AllAlerts) != null;

            // With no Attest right anywhere, the empty query is returned. Otherwise violations are
            // loaded where the account date is in the view period, the status is AbsentWorkday or
            // Auto, and there is either no Final attest ledger row or the workpass is invalid. The
            // workpass must also lie in an authorized unit or membership; a condition is built
            // only for a list that has entries, and this check makes sure at least one does.
            if (units.Count > 0 || resources.Count > 0)
            {
                // Rights are preloaded only for unit-based rights in grouping mode, where the
                // per-row right check in GetResultsInternal would otherwise run for many rows.
                if (units.Count > 0 && groupbyUnit)
                    QueryContext.Authorization.PreloadAllRights(); // för snabbare behörighetsfiltrering

                // Ladda violations att sätta ihop alert av:
                entityQuery.WorkpassViolationQuery = QueryContext.Entities.Workpass.Load<WorkpassViolation>(
                    WorkpassViolation.Values,
                    o => o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) &
                         o.Status.In(WorkpassStatus.AbsentWorkday, WorkpassStatus.Auto) &
                         ((o.AttestLedgerOrNullByWorkPass.WithFilter(l => l.Type == AttestDuty.Final).Id.IsNull() | o.IsInvalid == true) &
                             ((units.Count > 0 ? GetResourceFromWorkpass(o).Oid_OUId.In(units) : null) |
                                 (resources.Count > 0 ? o.ResourceMembershipId.In(resources) : null)
                             )
                         ),
                    null,
                    groupbyUnit == false ? 101 : default(int?),
                    null,
                    WorkpassViolation.TypeFactory,
                    null);
            }
            else
                return EmptyQuery;

            // Both attest loads need the view period to have started (IncludeAttest) and the
            // filter parameter include set to exactly "attest"; otherwise those two queries stay
            // null.
            if (IncludeAttest() && Filter.HasParameters && Filter.Parameters.ContainsKey("include") && Filter.Parameters["include"] == "attest")
            {
                var viewPeriod = QueryContext.ViewPeriod;
                // A period that ends in the future has its end pulled back to midnight today. Only
                // viewPeriod.Start feeds the unit-history ValidAt checks below, while the
                // account-date range uses QueryContext.ViewPeriod.
                if (viewPeriod.End > DateTime.Now) viewPeriod.End = DateTime.Today;

                // Ladda ej attesteradeworkpasses:
                entityQuery.AttestViolationQuery = QueryContext.Entities.Workpass.Load<AttestViolation>(
                    AttestViolation.Values,
                    o => o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) &
                        ((o.AttestLedgerOrNullByWorkPass.WithFilter(l => l.Type.In(AttestDuty.Attestation)).Id.IsNull() &
                            GetResourceFromWorkpass(o).Oid_OU.OUHistoryByOid_OUId.ValidAt(viewPeriod.Start) &
                            GetResourceFromWorkpass(o).Oid_OU.OUHistoryByOid_OUId.IsAttest == 1) &
                            ((units.Count > 0 ? GetResourceFromWorkpass(o).Oid_OUId.In(units) : null) |
                                (resources.Count > 0 ? o.ResourceMembershipId.In(resources) : null))),
                    null,
                    default(int?),
                    null,
                    AttestViolation.TypeFactory,
                    null);

                // Ladda ej självattesteradeworkpasses:
                entityQuery.SelfAttestViolationQuery = QueryContext.Entities.Workpass.Load<SelfAttestViolation>(
                    SelfAttestViolation.Values,
                    o => o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) &
                        ((o.AttestLedgerOrNullByWorkPass.WithFilter(l => l.Type.In(AttestDuty.SelfAttest)).Id.IsNull() &
                            GetResourceFromWorkpass(o).Oid_OU.OUHistoryByOid_OUId.ValidAt(viewPeriod.Start) &
                            GetResourceFromWorkpass(o).Oid_OU.OUHistoryByOid_OUId.IsSelfAttest == 1) &
                            ((units.Count > 0 ? GetResourceFromWorkpass(o).Oid_OUId.In(units) : null) |
                                (resources.Count > 0 ? o.ResourceMembershipId.In(resources) : null)
                            )),
                    null,
                    default(int?),
                    null,
                    SelfAttestViolation.TypeFactory,
                    null);
            }

            // The attest and self-attest queries are null here unless the include branch ran;
            // GetResultsInternal checks for that.
            return entityQuery;
        }

        public bool IncludeAttest()
        {
            // A period starting later than now has nothing attestable yet, so the attest loads are
            // skipped.
            if (QueryContext.ViewPeriod.Start > DateTime.Now) return false;
            return true;
        }

        /// <summary>
        /// Finds the membership history row in force on the workpass's account date. A null From or
        /// To leaves that side open; From is inclusive and To exclusive, so a row ending on day 10
        /// does not cover a workpass dated day 10.
        /// </summary>
        public static Func<Workpass.Operands, LanvoTo.Entities.ResourceMembership.Operands> GetResourceFromWorkpass = o =>
            o.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.WithFilter(f =>
                (f.From.IsNull() | f.From <= o.AccountDate) &
                (f.To.IsNull() | f.To > o.AccountDate));

        public class AlertEntityQuery : EntityQuery
        {
            /// <summary>
            /// Filled on the first GetAttestants call and reused for every later row of the same
            /// query object, so the view filter steps are added only once.
            /// </summary>
            List<Employee> _empList = null;
            /// <summary>
            /// Holds only the rights groups that grant AttestAll; a permission counts toward
            /// attesting only if its rights group is one of these.
            /// </summary>
            List<RightsGroup> _rightGroups = null;

            public System.Collections.Generic.IEnumerable<WorkpassViolation> WorkpassViolationQuery { get; set; }
            public System.Collections.Generic.IEnumerable<AttestViolation> AttestViolationQuery { get; set; }
            public System.Collections.Generic.IEnumerable<SelfAttestViolation> SelfAttestViolationQuery { get; set; }

            protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<object, WorkdayIntervalViolationAlert>> GetResultsInternal()
            {
                // The base violations are materialized first so the converted attest rows can be
                // appended to the same list.
                List<WorkpassViolation> allResults = WorkpassViolationQuery.ToList();

                // Convert Attested
                if (AttestViolationQuery != null)
                {
                    // Workpasses without attestation become violations with the fixed text and
                    // High level; the self-attest list below is handled the same way.
                    allResults.AddRange(WorkpassViolation.ConvertToWorkpassViolation(AttestViolationQuery, "Saknar attest", WorkdayViolationLevel.High));
                }

                if (SelfAttestViolationQuery != null)
                {
                    allResults.AddRange(WorkpassViolation.ConvertToWorkpassViolation(SelfAttestViolationQuery, "Saknar självattest", WorkdayViolationLevel.High));
                }

                // A row is kept only if the caller holds Attest on that row's membership, which
                // checks again after the unit or membership filter in the load. The projection is
                // lazy, so GetAttestants runs only while results are enumerated.
                return allResults
                    .Where(workpass => Authorization.TryAssertResourceMembershipRight(workpass.ResourceMembershipId, RightsAttribute.Attest))
                    .Select(workpass => {
                    var alertType = workpass.AlertType;

                    // Each Specified flag is set to true so the paired value counts as present. An
                    // invalid workpass shows the localized invalid text instead of its own
                    // ErrorText.
                    return QueryResult(workpass, new WorkdayIntervalViolationAlert()
                    {
                        AlertType = workpass.AlertType,
                        Time = workpass.AccountDate,
                        Level = WorkdayViolationLevelToAlertLevel(workpass.ViolationLevel),
                        WorkdayInterval = new WorkdayInterval()
                        {
                            Time = workpass.AccountDate,
                            TimeSpecified = true,
                            Status = workpass.Status.ToWorkdayStatus(),
                            StatusSpecified = true,
                            ViolationDescription = workpass.IsInvalid ? Localization.GetText(Texts.WorkdayIntervalInvalid) : workpass.ErrorText,
                            ViolationLevel = workpass.ViolationLevel,
                            ViolationLevelSpecified = true
                        },
                        Resource = new ResourceMembership()
                        {
                            Id = IdentifierTransformations.ToIdentifierArray(workpass.ResourceMembershipId),
                            OrganizationalUnit = new OrganizationalUnit()
                            {
                                Id = IdentifierTransformations.ToIdentifierArray(workpass.OrganizationalUnitId)
                            },
                            Employment = new Employment()
                            {
                                Id = IdentifierTransformations.ToIdentifierArray(workpass.EmploymentId),
                                EmploymentNumber = workpass.EmploymentNo,
                                Employee = new Employee()
                                {
                                    Id = IdentifierTransformations.ToIdentifierArray(workpass.EmployeeId),
                                    Name = new EmployeeName()
                                    {
                                        FirstName = workpass.FirstName,
                                        MiddleName = workpass.MiddleName,
                                        LastName = workpass.LastName
                                    },
                                    Login = new EmployeeLogin()
                                    {
                                        LoginName = workpass.LoginName
                                    },
                                    ContactInformation = workpass.ContactInformation
                                }
                            }
                        },
                        Attestant = alertType == AlertType.Work ? GetAttestants(workpass.OrganizationalUnitId) : null
                    });
                });
            }

            /// <summary>
            /// Any level without its own case, including values added later, maps to Medium.
            /// </summary>
            AlertLevel WorkdayViolationLevelToAlertLevel(WorkdayViolationLevel level)
            {
                switch (level)
                {
                    case WorkdayViolationLevel.High:
                        return AlertLevel.High;
                    case WorkdayViolationLevel.Medium:
                        return AlertLevel.Medium;
                    case WorkdayViolationLevel.Low:
                        return AlertLevel.Low;
                    default:
                        return AlertLevel.Medium;
                }
            }

            /// <summary>
            /// Returns employees who hold a non-global permission on the given unit or on any
            /// subunit at any depth, and who also hold a permission whose rights group grants
            /// AttestAll. The two conditions are checked separately, so they may be met by
            /// different permissions of the same employee.
            /// </summary>
            Employee[] GetAttestants(int organisationalUnitId)
            {
                if (this._empList == null)
                {
                    // Adds an Employee step to the current view filter, scoped to permissions with
                    // subunits and detailed output, so that the following TryGetQuery can resolve
                    // it. This changes the shared view filter.
                    var employees = QueryContext.ViewFilter.Current.AddNext(Resource.Employee);
                    employees.AddFromString("permission;subunits=true/organizationalunit");
                    employees.EntityHandler.ApplyParameters(new string[] { "details=true" });
                    var q = QueryContext.ViewFilter.TryGetQuery(Resource.Employee);
                    // Sorts employees by last name with CompareTo, so the attestant arrays come
                    // out in last-name order.
                    this._empList = q.GetResourcesOrNull().ToList().OrderBy((a, b) => a.Name.LastName.CompareTo(b.Name.LastName));
                }

                if (this._rightGroups == null)
                {
                    // Adds a RightsGroup step in the same way, so that TryGetQuery can return the
                    // groups to filter on AttestAll.
                    var rightGroups = QueryContext.ViewFilter.Current.AddNext(Resource.RightsGroup);
                    var rq = QueryContext.ViewFilter.TryGetQuery(Resource.RightsGroup);
                    this._rightGroups = rq.GetResources().Where(o => o.Granted.Where(a => a == RightsAttribute.AttestAll).Any()).ToList();
                }

                // Example: an employee with a non-global permission on unit 5, whose subunit tree
                // includes unit 12, matches organisationalUnitId 12. It also needs some permission
                // whose rights id matches a cached AttestAll group.
                var t = this._empList.Where(o => o.Permissions.Any(ou =>
                        !ou.IsGlobal
                        && ou.OrganizationalUnit != null
                        && ((ou.OrganizationalUnit.Id.ToInternalId().Value == organisationalUnitId) ||
                            ou.OrganizationalUnit.SubUnits.Flatten(f => f.SubUnits).Any(su => su.Id.ToInternalId().Value == organisationalUnitId))) &&
                        o.Permissions.Any(p => p.Rights != null && this._rightGroups.Any(rg => rg.Id.ToInternalId().Value == p.Rights.Id.ToInternalId().Value))).ToList();

                return t.ToArray();
            }
        }
    }

    /// <summary>
    /// Returns no rows of its own. GetQuery above only checks whether an AllAlerts query exists in
    /// the view filter.
    /// </summary>
    public class AllAlertsEntityHandler : ManagedEntityHandler<object, object, ResourceFilter>
    {
        public override EntityQuery GetQuery()
        {
            return base.EmptyQuery;
        }
    }
}
