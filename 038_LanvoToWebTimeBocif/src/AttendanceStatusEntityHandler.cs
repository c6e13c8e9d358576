/*
 * Looks up each employment's current attendance status and any expected next change, for one of
 * five scopes taken from ResourceContext: one employment, one resource membership, one
 * organizational unit, a unit with its descendants, or everything. GetQuery checks edit rights for
 * the first two scopes and returns EmptyQuery if they are denied. It then asks WorkpassCalculator
 * to prepare the period at the current time and sets up two loads on the returned
 * AttendanceStatusEntityQuery: planned interval rows and interval subtypes. GetResultsInternal
 * reads both, indexes the subtypes by id, keeps only employments the user may edit, and builds one
 * AttendanceStatus per kept row.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif {
    /// <summary>
    /// Result key; its EmploymentId is filled from column 0 of each loaded planned interval row.
    /// </summary>
    public class AttendanceStatusKey {
        public int EmploymentId { get; set; }
    }

    public class AttendanceStatusEntityHandler : ManagedEntityHandler<AttendanceStatusKey, AttendanceStatus, ResourceFilter> {
        /// <summary>
        /// Only one branch below runs, in the order written, so an employment id takes precedence
        /// over a membership id, and a membership id over an organizational unit.
        /// </summary>
        public override EntityQuery GetQuery() {
            // The same instant is used for the rights checks and as both ends of the period, so
            // the calculation targets the present moment only.
            var now = DateTime.Now;

            var entityQuery = new AttendanceStatusEntityQuery();
            var period = new ViewPeriod(now, now);
            // Stays null in the final fallback branch, so the planned interval load is given no
            // predicate there.
            PRITANEX.Shared.Orm.Predicate<PlannedIntervalPeriod.Operands> predicate = null;

            if (ResourceContext.EmploymentId.HasValue) {
                // When the right is denied, the method returns before any period calculation or
                // load takes place.
                if (!Authorization.TryAssertEmploymentRightAt(ResourceContext.EmploymentId.Value, RightsAttribute.Edit, now)) {
                    return EmptyQuery;
                }

                WorkpassCalculator.EnsurePeriodForEmployment(ResourceContext.EmploymentId.Value, period);
                predicate = o => o.Oid_EmploymentId == ResourceContext.EmploymentId.Value;
            } else if (ResourceContext.ResourceMembershipId.HasValue) {
                if (!Authorization.TryAssertResourceMembershipRightAt(ResourceContext.ResourceMembershipId.Value, RightsAttribute.Edit, now)) {
                    return EmptyQuery;
                }

                WorkpassCalculator.EnsurePeriodForResourceMembership(ResourceContext.ResourceMembershipId.Value, period);
                predicate = o => o.Oid_EmploymentOrNull.ResourceMembershipOIDOrNullByOid_EmploymentId.Id == ResourceContext.ResourceMembershipId.Value;
            } else if (ResourceContext.OrganizationalUnitId.HasValue && !ResourceContext.IsFullOrganizationalUnitTreeQuery) {
                WorkpassCalculator.EnsurePeriodForOrganizationalUnit(ResourceContext.OrganizationalUnitId.Value, period);
                predicate = o => o.Oid_EmploymentOrNull.ResourceMembershipOIDOrNullByOid_EmploymentId.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value;
            } else if (ResourceContext.OrganizationalUnitId.HasValue && ResourceContext.IsFullOrganizationalUnitTreeQuery) {
                // Loads all rights at once for the broad scopes, where GetResultsInternal then
                // checks every returned employment row one by one.
                QueryContext.Authorization.PreloadAllRights();
                WorkpassCalculator.EnsurePeriodForOrganizationalUnitDescendants(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint, period);

                // The same DescendantHint is read again into a local, which the predicate lambda
                // captures.
                var descendantHint = QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint;
                predicate = o => o.Oid_EmploymentOrNull.ResourceMembershipOIDOrNullByOid_EmploymentId.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId.In(descendantHint);
            } else {
                QueryContext.Authorization.PreloadAllRights();
                WorkpassCalculator.EnsurePeriod(period, false);
            }

            // The column order in EntityValues fixes the row indices: Oid_EmploymentId is d[0] and
            // so on through ExpectedAttendanceIntervalId at d[5]. Reordering the columns breaks
            // the casts in the factory.
            entityQuery.Query = QueryContext.Entities.PlannedIntervalPeriod.Load(
                new EntityValues<PlannedIntervalPeriod.Operands>(v =>
                    v.Oid_EmploymentId |
                    v.CurrentAttendanceStatus |
                    v.CurrentAttendanceIntervalId |
                    v.ExpectedAttendanceChange |
                    v.ExpectedAttendanceStatus |
                    v.ExpectedAttendanceIntervalId),
                predicate, default(Sort<PlannedIntervalPeriod.Operands>), null, null,
                new TypeFactory<AttendanceResult>(d => new AttendanceResult {
                    Key = new AttendanceStatusKey {
                        EmploymentId = (int)d[0]
                    },
                    CurrentStatus = (Availability)d[1],
                    CurrentIntervalId = (int?)d[2],
                    ChangeTime = (DateTime?)d[3],
                    ExpectedStatus = (Availability)d[4],
                    ExpectedIntervalId = (int?)d[5]
                }), null);

            // Loads every interval subtype without a predicate: d[0] is the id, d[1] the subtype
            // name and d[2] the parent interval type's name, which is stored as Category.
            entityQuery.IntervalTypes = QueryContext.Entities.IntervalSubType.Load(
                new EntityValues<IntervalSubType.Operands>(v => v.Id | v.Name | v.IntervalTypeOrNull.Name),
                null, default(Sort<IntervalSubType.Operands>), null, null,
                new TypeFactory<IntervalTypeResult>(d => new IntervalTypeResult {
                    Id = (int)d[0],
                    Type = new ScheduleIntervalType {
                        Id = ((int)d[0]).ToIdentifierArray(),
                        Name = (string)d[1],
                        Category = (string)d[2]
                    }
                }), null);

            return entityQuery;
        }

        /// <summary>
        /// Holds the two pending loads that GetQuery sets up and turns them into keyed results when
        /// results are requested.
        /// </summary>
        private class AttendanceStatusEntityQuery : EntityQuery {
            public IEnumerable<AttendanceResult> Query { get; set; }
            public IEnumerable<IntervalTypeResult> IntervalTypes { get; set; }

            /// <summary>
            /// The clock is read again here, so the edit check uses the time the results are
            /// produced, not the time GetQuery ran.
            /// </summary>
            protected override IEnumerable<KeyValuePair<AttendanceStatusKey, AttendanceStatus>> GetResultsInternal() {
                // Materialises the planned interval rows once before they are filtered and
                // projected.
                var list = Query.ToList();
                // Builds a map from subtype id to ScheduleIntervalType, which is used to resolve
                // both the current and the expected interval id.
                var intervalTypes = IntervalTypes
                    .IndexDistinct(k => k.Id, v => v.Type);

                var now = DateTime.Now;
                return from a in list
                       where Authorization.TryAssertEmploymentRightAt(a.Key.EmploymentId, RightsAttribute.Edit, now)
                       select QueryResult(a.Key, new AttendanceStatus {
                           Availability = a.CurrentStatus,
                           IntervalType = intervalTypes.GetValueOrNull(a.CurrentIntervalId),
                           ExpectedChange = (!a.ChangeTime.HasValue ? null : new AttendanceStatusChange {
                               TimeOfChange = a.ChangeTime.Value,
                               Availability = a.ExpectedStatus,
                               IntervalType = intervalTypes.GetValueOrNull(a.ExpectedIntervalId)
                           })
                       });
            }
        }

        /// <summary>
        /// One planned interval row as produced by the factory in GetQuery; the Expected fields are
        /// used only when ChangeTime is set.
        /// </summary>
        private class AttendanceResult {
            public AttendanceStatusKey Key { get; set; }
            public Availability CurrentStatus { get; set; }
            public int? CurrentIntervalId { get; set; }
            public DateTime? ChangeTime { get; set; }
            public Availability ExpectedStatus { get; set; }
            public int? ExpectedIntervalId { get; set; }
        }

        /// <summary>
        /// Pairs a subtype id with its ScheduleIntervalType so the types can be indexed by id.
        /// </summary>
        private class IntervalTypeResult {
            public int Id { get; set; }
            public ScheduleIntervalType Type { get; set; }
        }
    }
}
