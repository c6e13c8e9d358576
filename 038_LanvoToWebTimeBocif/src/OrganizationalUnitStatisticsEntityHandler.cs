/*
 * Computes, for each organizational unit, counts of resources, primary resources, employee groups,
 * terminals and sub-units. GetQuery preloads rights and builds four row sources, which it stores
 * on a StatisticsQuery. The first source lists resource memberships valid in the view period; the
 * other three count employee groups, terminals and sub-unit history rows per unit.
 * GetResultsInternal joins the four sources on the unit id, counts only resources the caller may
 * view, and yields one statistics object per unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;
using entity = LanvoTo.Entities.OUOID;

namespace LanvoTo.WebTime.Bocif
{
    public class OrganizationalUnitStatisticsEntityHandler : ManagedEntityHandler<OrganizationalUnitKey, OrganizationalUnitStatistics, ResourceFilter>
    {
        /// <summary>
        /// Holds the four row sources that GetQuery assigns. All four must be set before results
        /// are read, since GetResultsInternal enumerates each of them.
        /// </summary>
        public class StatisticsQuery : EntityQuery
        {
            public IEnumerable<OuResourceChild> ResourceCountQuery { get; set; }
            public IEnumerable<OuChildCount> EmployeeGroupCountQuery { get; set; }
            public IEnumerable<OuChildCount> TerminalCountQuery { get; set; }
            public IEnumerable<OuChildCount> SubUnitCountQuery { get; set; }

            protected override IEnumerable<KeyValuePair<OrganizationalUnitKey, OrganizationalUnitStatistics>> GetResultsInternal()
            {
                // Gathers membership rows under their unit id, so a unit with several resources
                // keeps all of its rows.
                var resM = new ListDictionary<int, OuResourceChild>();
                foreach (var rm in ResourceCountQuery)
                    resM.Add(rm.Ou, rm);

                // ToDictionary throws on a repeated Ou, so each count source is grouped by unit id
                // in GetQuery to give one row per unit.
                var egCnt = EmployeeGroupCountQuery.ToDictionary(k => k.Ou, v => v.Count);
                var termCnt = TerminalCountQuery.ToDictionary(k => k.Ou, v => v.Count);
                var subUnits = SubUnitCountQuery.ToDictionary(k => k.Ou, v => v.Count);

                // The sub-unit counts are grouped over every unit row, so their keys are all units.
                foreach (var o in subUnits.Keys)
                {
                    // rs holds this unit's membership rows, and EmptyIfNull below makes a unit
                    // without any count zero resources.
                    var rs = resM.TryGetValue2(o);

                    // Each row is checked for VIEWRESOURCE, so resources the caller cannot view
                    // are left out of both counts. Example: rows R1 primary, R2 primary and R3
                    // non-primary, with R2 not viewable, give ResourceCount 2 and
                    // PrimaryResourceCount 1.
                    var resCount = rs.EmptyIfNull().Count(r => Authorization.TryAssertResourceMembershipRight(r.ResourceId, RightsAttribute.VIEWRESOURCE));
                    var primaryResources = rs.EmptyIfNull().Count(r => r.IsPrimary && Authorization.TryAssertResourceMembershipRight(r.ResourceId, RightsAttribute.VIEWRESOURCE));


                    var res = new OrganizationalUnitStatistics();
                    res.PrimaryResourceCount = primaryResources;
                    res.ResourceCount = resCount;
                    // A unit missing from a count source keeps the default 0 that TryGetValue
                    // writes to the out variable.
                    egCnt.TryGetValue(o, out int egcount);
                    res.EmployeeGroupCount = egcount;
                    termCnt.TryGetValue(o, out int termcount);
                    res.TerminalCount = termcount;
                    subUnits.TryGetValue(o, out int subcount);
                    res.SubUnitCount = subcount;
                    // All five flags are set, so zero counts are still marked as specified.
                    res.ResourceCountSpecified = res.PrimaryResourceCountSpecified = res.EmployeeGroupCountSpecified = res.TerminalCountSpecified = res.SubUnitCountSpecified = true;
                    yield return new KeyValuePair<OrganizationalUnitKey, OrganizationalUnitStatistics>(new OrganizationalUnitKey { Id = o }, res);
                }
            }
        }

        /// <summary>
        /// One row per unit-resource membership, which feeds the per-unit resource counts.
        /// </summary>
        public struct OuResourceChild
        {
            public int Ou;
            public int ResourceId;
            public bool IsPrimary;
        }

        /// <summary>
        /// One grouped count row for a single unit.
        /// </summary>
        public struct OuChildCount
        {
            public int Ou;
            public int Count;
        }

        public override EntityQuery GetQuery()
        {
            // Rights are loaded here, before GetResultsInternal checks VIEWRESOURCE once for each
            // membership row.
            QueryContext.Authorization.PreloadAllRights();

            var q = new StatisticsQuery();

            var o = entity.Op;

            // Selects the unit id, membership id and IsPrimary, and the factory reads them as
            // d[0], d[1] and d[2] in that order. Only memberships partly valid in
            // QueryContext.ViewPeriod and with a non-null membership id are kept.
            q.ResourceCountQuery = QueryContext.Entities.OUOID.Load(v => v.Id | v.ResourceMembershipOrNullByOid_OUId.Oid_ResourceMembershipId | v.ResourceMembershipOrNullByOid_OUId.IsPrimary,
                                        p => p.ResourceMembershipOrNullByOid_OUId.PartiallyValidDuring(QueryContext.ViewPeriod) & p.ResourceMembershipOrNullByOid_OUId.Oid_ResourceMembershipId.IsNotNull(),
                                        null, null, new EntityValues<entity.Operands>(g => g.Id | g.ResourceMembershipOrNullByOid_OUId.Oid_ResourceMembershipId | g.ResourceMembershipOrNullByOid_OUId.IsPrimary),
                                        d => new OuResourceChild { Ou = (int)d[0], ResourceId = (int)d[1], IsPrimary = (bool)d[2] });

            // Counts employee groups per unit, grouped on the unit id so each unit gives one
            // OuChildCount row. The terminal query below has the same shape.
            q.EmployeeGroupCountQuery = QueryContext.Entities.Load(o.Id | o.EmployeeGroupOrNullByOid_OUId.Id.Count(),
                                        group: o.Id,
                                        factory: d => new OuChildCount { Ou = (int)d[0], Count = (int)d[1] });

            q.TerminalCountQuery = QueryContext.Entities.Load(o.Id | o.TerminalOrNullByOid_OUId.Id.Count(),
                                        group: o.Id,
                                        factory: d => new OuChildCount { Ou = (int)d[0], Count = (int)d[1] });

            // Sub-units are counted through OU history rows whose parent is this unit, keeping
            // only rows partly valid in the view period.
            q.SubUnitCountQuery = QueryContext.Entities.Load(o.Id | o.OUHistoryOrNullByOid_parent.WithFilter(m => m.PartiallyValidDuring(QueryContext.ViewPeriod)).Id.Count(),
                                        group: o.Id,
                                        factory: d => new OuChildCount { Ou = (int)d[0], Count = (int)d[1] });

            return q;
        }
    }
}
