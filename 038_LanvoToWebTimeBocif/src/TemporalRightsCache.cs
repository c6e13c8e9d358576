/*
 * Builds and caches time-bounded authorization rights for one login name. The constructor loads
 * organizational unit history, role attributes granted to the login directly or through groups,
 * and self-role attributes per resource membership. From these it builds a root rights object, a
 * parent history per unit and personal rights per membership. Unit rights are computed on request
 * by walking parent periods up to the root. Membership, employment and employee rights are loaded
 * lazily: a cache miss runs CacheTemporalRights, which fills the shared cache dictionary for every
 * membership, employment and employee it returns, and the caller then narrows the result to the
 * requested period. Replacing a unit's parent history clears that cache.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Collections;
using PRITANEX.Shared.Converters;
using PRITANEX.Shared.Orm;
using PRITANEX.Logger;

using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif {
    public class TemporalRightsCache : IAuthorizationProvider, IDisposable {
        public enum CacheType {
            OrganizationalUnit,
            ResourceMembership,
            PrimaryResourceMembership,
            Employment,
            Employee
        }

        /// <summary>
        /// Value key that pairs a CacheType with an id, so membership, employment and employee ids
        /// share one dictionary without clashing; Equals and GetHashCode are overridden so equal
        /// pairs find the same entry.
        /// </summary>
        private struct CacheKey {
            public CacheType Type;
            public int Id;

            public static CacheKey ForResourceMembership(int id) {
                return new CacheKey {
                    Type = CacheType.ResourceMembership,
                    Id = id
                };
            }

            public static CacheKey ForPrimaryResourceMembershipByEmployment(int employmentId) {
                return new CacheKey {
                    Type = CacheType.PrimaryResourceMembership,
                    Id = employmentId
                };
            }

            public static CacheKey ForEmployment(int id) {
                return new CacheKey {
                    Type = CacheType.Employment,
                    Id = id
                };
            }

            public static CacheKey ForEmployee(int id) {
                return new CacheKey {
                    Type = CacheType.Employee,
                    Id = id
                };
            }

            /// <summary>
            /// Folds both fields into the hash, so keys that differ only in type or only in id
            /// usually land in different buckets; lookups stay correct because Equals compares both
            /// fields.
            /// </summary>
            public override int GetHashCode() {
                var hash = -1047578147;

                hash *= -1521134295 + (int)Type;
                hash *= -1521134295 + Id;

                return hash;
            }

            /// <summary>
            /// A boxed CacheKey matches only when both type and id are equal; null or any other
            /// type returns false.
            /// </summary>
            public override bool Equals(object obj) {
                if(!(obj is CacheKey))
                    return false;

                return ((CacheKey)obj).Type == Type && ((CacheKey)obj).Id == Id;
            }

            /// <summary>
            /// The enum part prints as its name, so ForEmployment(42) gives "Employment:42".
            /// </summary>
            public override string ToString() {
                return string.Format("{0}:{1}", Type, Id);
            }
        }

        /// <summary>
        /// One row of the membership query in CacheTemporalRights, that is one unit assignment of a
        /// membership; null From or To means open-ended and is widened to DateTime.MinValue or
        /// MaxValue before use.
        /// </summary>
        private class ResourceDetail {
            public int OuId;
            public int ResourceMembershipId;
            public int EmploymentId;
            public int EmployeeId;
            /// <summary>
            /// Read from RoleMaskId and, when set, limits the unit rights of this row alone.
            /// </summary>
            public int? DelegatedMaskId;
            /// <summary>
            /// Read from RoleMaskFromPrimaryId and used to carry rights between the primary and
            /// secondary memberships of one employment.
            /// </summary>
            public int? PrimaryOrSecondaryMaskId;
            public bool IsPrimary;
            public DateTime? From;
            public DateTime? To;
        }

        private static readonly Log log = LogHandler.CreateLogger("auth.cache");
        /// <summary>
        /// Converts the integer From and To of the personal membership query back into DateTime
        /// values.
        /// </summary>
        private static readonly NullableDateTimeConverter dateTimeConverter = new NullableDateTimeConverter();

        private string loginName;
        private int employeeId;
        /// <summary>
        /// Every unit id that appears in the unit history, each holding its own rights and its list
        /// of parent periods.
        /// </summary>
        private Dictionary<int, TemporalUnitRights> units;
        /// <summary>
        /// First personal entry with non-empty effective rights, used as a fallback by
        /// GetPersonalRights; null when none has any.
        /// </summary>
        private TemporalRights primaryPersonalRights;
        /// <summary>
        /// Keyed by the login's resource membership ids; built once in CacheOuTree.
        /// </summary>
        private Dictionary<int, TemporalRights> personal;
        /// <summary>
        /// Stays null until the first GetRightsGroup call, which creates it and then memoizes each
        /// loaded role.
        /// </summary>
        private Dictionary<int, TemporalRights> rightGroups;

        /// <summary>
        /// Filled by CacheTemporalRights and emptied by CreateOrUpdateOrganizationalUnit; the
        /// lookup methods below read it.
        /// </summary>
        private Dictionary<CacheKey, TemporalRightsSet> cache;

        /// <summary>
        /// Rights from role assignments that name no unit; it stands as the parent of any unit
        /// period whose parent id is null.
        /// </summary>
        private TemporalRights root;

        /// <summary>
        /// Counts lookups that had to run a query; it is only ever incremented.
        /// </summary>
        private int cacheMisses = 0;
        private bool isPreloaded = false;

        /// <summary>
        /// All loads run here, so the instance is ready for use as soon as it is constructed.
        /// </summary>
        public TemporalRightsCache(string loginName) {
            this.loginName = loginName;

            CacheOuTree();
        }

        private void CacheOuTree() {
            // Every load below runs inside one BeginBatch scope, which is disposed when the block
            // ends.
            using (QueryContext.Entities.Database.BeginBatch()) {
                var history = QueryContext.Entities.OUHistory.Load(
                    v => v.Oid_OUId | v.Oid_parentId | v.From | v.To,
                    null, null, null, null,
                    d => new { Id = (int)d[0], Parent = (int?)d[1], From = (DateTime?)d[2], To = (DateTime?)d[3] });

                // Role attributes assigned to the login's employee per unit; a null unit means the
                // assignment is not tied to a unit.
                var employeeAttributes = QueryContext.Entities.Employee2OURoleAssignment.Load(
                    v => v.Oid_OUId | v.Role.RoleGrantedAttributeByRoleId.AttributeId | v.Role.RoleGrantedAttributeByRoleId.Denied,
                    o => o.Oid_Emp.LoginName == loginName,
                    null, null, null,
                    d => new { Ou = (int?)d[0], Attribute = (int)d[1], Denied = (bool)d[2] });

                // The same attributes, reached through the employee groups the login belongs to.
                var groupAttributes = QueryContext.Entities.EmpGroup2OURoleAssignment.Load(
                    v => v.Oid_OUId | v.Role.RoleGrantedAttributeByRoleId.AttributeId | v.Role.RoleGrantedAttributeByRoleId.Denied,
                    o => o.Oid_EmpGroup.EmployeeGroupMembershipByEmpGroupId.Emp.LoginName == loginName,
                    null, null, null,
                    d => new { Ou = (int?)d[0], Attribute = (int)d[1], Denied = (bool)d[2] });

                // Grouped by membership id, attribute and denied flag; From is the minimum with
                // null taken as 0 and To the maximum with null taken as Int32.MaxValue, so these
                // two values mark open ends.
                var resources = QueryContext.Entities.ResourceMembershipOID.Load(
                    v => v.Id | v.ResourceMembershipOrNullByOid_ResourceMembershipId.From.Coalesce(LiteralOperand.AsConstant(0)).Min() | v.ResourceMembershipOrNullByOid_ResourceMembershipId.To.Coalesce(LiteralOperand.AsConstant(Int32.MaxValue)).Max() | v.SelfRoleOrNull.RoleGrantedAttributeOrNullByRoleId.AttributeId | v.SelfRoleOrNull.RoleGrantedAttributeOrNullByRoleId.Denied,
                    o => o.Oid_EmploymentOrNull.EmpOrNull.LoginName == loginName,
                    null, null,
                    g => g.Id | g.SelfRoleOrNull.RoleGrantedAttributeOrNullByRoleId.AttributeId | g.SelfRoleOrNull.RoleGrantedAttributeOrNullByRoleId.Denied,
                    d => new { Id = (int)d[0], From = (int?)d[1], To = (int?)d[2], Attribute = (int?)d[3], Denied = (bool?)d[4] });

                // Reads at most one employee id for the login.
                var employeeIds = QueryContext.Entities.EmployeeOID.Load(v => v.Id, o => o.LoginName == loginName, null, 1, null, i => (int)i[0]);

                var historyList = history.ToList();

                // Rows with no unit are keyed by Int64.MaxValue, a value no int unit id can reach,
                // so global assignments get a key of their own.
                var attributes = employeeAttributes.Append(groupAttributes).Index(v => v.Ou ?? Int64.MaxValue);
                var resourceIndex = resources.Index(p => p.Id);

                this.employeeId = employeeIds.FirstOrNull();
                // Builds the granted rights (denied false) or the denied rights (denied true) for
                // a unit key; a key with no assignments yields Rights.Empty.
                var createUnitRights = (Func<long, bool, Rights>)((ou, denied) =>
                    attributes.ContainsKey(ou) ? Rights.Create(attributes[ou], a => a.Denied == denied, a => a.Attribute) : Rights.Empty
                );

                // Root rights have no period bounds and take only the assignments stored under the
                // Int64.MaxValue key.
                root = new TemporalRights(null, null, createUnitRights(Int64.MaxValue, false), createUnitRights(Int64.MaxValue, true));
                units = new Dictionary<int, TemporalUnitRights>();
                // One TemporalUnitRights is created the first time a unit id is seen, and each
                // history row then adds one parent period; a unit with two rows under different
                // parents ends up with two entries in Parents.
                foreach (var unit in historyList) {
                    TemporalUnitRights rights;

                    if (!units.TryGetValue(unit.Id, out rights))
                        units[unit.Id] = rights = new TemporalUnitRights(createUnitRights(unit.Id, false), createUnitRights(unit.Id, true));

                    rights.AddHistory(unit.Parent, unit.From, unit.To);
                }

                // The marker values 0 and Int32.MaxValue are turned back into null, open-ended
                // bounds; rows without an attribute contribute nothing, and Denied is read only
                // after Attribute.HasValue has been checked.
                personal = resourceIndex.IndexDistinct(
                    p => p.Key,
                    v => new TemporalRights(
                        v.Value.FirstOrNull().From == 0 ? null : (DateTime?)dateTimeConverter.ConvertFromEntity(v.Value.FirstOrNull().From),
                        v.Value.FirstOrNull().To == Int32.MaxValue ? null : (DateTime?)dateTimeConverter.ConvertFromEntity(v.Value.FirstOrNull().To),
                        Rights.Create(v.Value, p => p.Attribute.HasValue && !p.Denied.Value, p => p.Attribute),
                        Rights.Create(v.Value, p => p.Attribute.HasValue && p.Denied.Value, p => p.Attribute)
                    )
                );

                // The pick depends on the order in which personal enumerates its values.
                primaryPersonalRights = personal.Values.Where(r => !r.Effective.IsEmpty).FirstOrNull();

                // The rights cache starts empty and is filled only on demand.
                cache = new Dictionary<CacheKey, TemporalRightsSet>();
            }
        }

        /// <summary>
        /// Wraps the shared root in a new set on every call.
        /// </summary>
        public TemporalRightsSet GetGlobalRights() {
            return new TemporalRightsSet(root);
        }

        /// <summary>
        /// Returns the membership's own personal rights when they are non-empty, otherwise the
        /// primary fallback, otherwise null; an id that is not in personal also returns null.
        /// </summary>
        private TemporalRightsSet GetPersonalRights(int resourceMemberhshipId) {
            TemporalRights result;
            if (personal.TryGetValue(resourceMemberhshipId, out result)) {
                if (!result.Effective.IsEmpty)
                    return new TemporalRightsSet(result);

                // Fall back to the primary personal rights when the membership has none of its own
                if (primaryPersonalRights != null)
                    return new TemporalRightsSet(primaryPersonalRights);

                return null;
            }

            return null;
        }

        /// <summary>
        /// Walks up the unit tree. For each parent period, a null parent contributes the global
        /// rights cut to that period, and any other parent contributes its own recursive result for
        /// that period; these are unioned, then summed with this unit's own rights cut to from..to.
        /// The path stack holds the units on the current chain, used to detect cycles.
        /// </summary>
        private TemporalRightsSet GetOrganizationalUnitRights(int ouid, Stack<int> path, DateTime from, DateTime to) {
            if (path == null) {
                path = new Stack<int>();
            } else if (path.Contains(ouid)) {
                // For example, unit A under B with B under A: asking for A pushes A, then B, then
                // meets A again and throws.
                throw new CircularDependencyException("Circular reference in organizational unit tree.");
            }

            try {
                // The push here and the pop in finally keep the stack equal to the current chain,
                // even when an exception occurs, so two parents that share an ancestor are not
                // mistaken for a cycle.
                path.Push(ouid);

                // The dictionary indexer throws KeyNotFoundException for a unit id that was never
                // loaded or added.
                var ou = units[ouid];
                var inherited = TemporalRightsSet.Union(ou.Parents.Select(p => p.ParentId == null ? GetGlobalRights().Intersect(p.From, p.To) :
                        GetOrganizationalUnitRights(p.ParentId.Value, path, p.From, p.To)), null, ouid);

                var result = inherited.Sum(new TemporalRightsSet(ou.Rights.Intersect(from, to)));

                return result;
            } finally {
                path.Pop();
            }
        }

        /// <summary>
        /// Loads the membership rows matching the predicate and groups them by membership,
        /// employment and employee. It then writes cache entries for each of those memberships, for
        /// their employments, and for the employees seen in this load.
        /// </summary>
        private void CacheTemporalRights(PRITANEX.Shared.Orm.Predicate<LanvoTo.Entities.ResourceMembership.Operands> predicate) {
            var memberships = QueryContext.Entities.ResourceMembership.LoadDirect(
                v => v.Oid_OUId | v.Oid_ResourceMembershipId | v.Oid_ResourceMembershipOrNull.Oid_EmploymentId | v.Oid_ResourceMembershipOrNull.Oid_EmploymentOrNull.EmpId | v.RoleMaskId | v.RoleMaskFromPrimaryId | v.IsPrimary | v.From | v.To,
                predicate, null, null, null,
                d => new ResourceDetail {
                    OuId = (int)d[0],
                    ResourceMembershipId = (int)d[1],
                    EmploymentId = (int)d[2],
                    EmployeeId = (int)d[3],
                    DelegatedMaskId = (int?)d[4],
                    PrimaryOrSecondaryMaskId = (int?)d[5],
                    IsPrimary = (bool)d[6],
                    From = (DateTime?)d[7],
                    To = (DateTime?)d[8]
                })
                .Index(r => new { r.ResourceMembershipId, r.EmploymentId, r.EmployeeId });

            // For each unit row, rights are computed as unit rights over the row's period, cut by
            // the delegated mask when there is one, plus personal rights; the rows of a membership
            // are then unioned. The results are indexed by employment so that all memberships of
            // an employment are handled together.
            var controlled = memberships.Select(resource => {
                var inherited = new List<TemporalRightsSet>();

                foreach (var v in resource.Value) {
                    // Null row bounds become the widest possible period.
                    var ouRights = GetOrganizationalUnitRights(v.OuId, null, v.From ?? DateTime.MinValue, v.To ?? DateTime.MaxValue);

                    var delegatedUnitRights = v.DelegatedMaskId == null ? ouRights : ouRights.Mask(GetRightsGroup(v.DelegatedMaskId.Value).Effective);
                    var personalRights = GetPersonalRights(resource.Key.ResourceMembershipId);

                    var retval = delegatedUnitRights.Sum(personalRights);

                    inherited.Add(retval);
                }

                // IsPrimary comes from the first row, and the mask id from the first row that has
                // one.
                return new {
                    Resource = resource.Key,
                    Rights = TemporalRightsSet.Union(inherited, resource.Value.First().EmploymentId, null),
                    IsPrimary = resource.Value.First().IsPrimary,
                    PrimaryOrSecondaryMaskId = resource.Value.Select(r => r.PrimaryOrSecondaryMaskId).Where(m => m.HasValue).FirstOrNull()
                };
            }).Index(r => r.Resource.EmploymentId);

            // Collects the employment sets of each employee across the loop, so an employee's
            // entry is rebuilt as each further employment is processed.
            var employeeRights = new Dictionary<int, List<TemporalRightsSet>>();
            foreach (var employment in controlled) {
                // The first membership flagged primary counts as the primary one; every other
                // membership is secondary.
                var primary = employment.Value.Where(r => r.IsPrimary).FirstOrNull();
                var secondary = employment.Value.Where(r => !r.IsPrimary);

                var todo = new List<TemporalRightsSet>();

                if (primary != null) {
                    var rightsSetPrimary = primary.Rights;

                    // If the primary membership has a RoleMask it should apply to all its resources
                    if (primary.PrimaryOrSecondaryMaskId != null) {
                        var mask = GetRightsGroup(primary.PrimaryOrSecondaryMaskId.Value);
                        // The secondary memberships' rights, cut by the primary's mask, are
                        // unioned into the primary's set.
                        var remove = TemporalRightsSet.Union(secondary.Select(r => r.Rights), employment.Key, null).Mask(mask.Effective);
                        rightsSetPrimary = TemporalRightsSet.Union(rightsSetPrimary, remove, employment.Key, null);
                    }

                    todo.Add(rightsSetPrimary);

                    cache[CacheKey.ForResourceMembership(primary.Resource.ResourceMembershipId)] = rightsSetPrimary;
                }

                foreach (var resource in secondary) {
                    var rightsSet = resource.Rights;

                    // If the primary membership has a RoleMask we need to take that into account
                    if (primary != null && resource.PrimaryOrSecondaryMaskId != null) {
                        var mask = GetRightsGroup(resource.PrimaryOrSecondaryMaskId.Value);
                        // The primary's rights, cut by this secondary membership's own mask id,
                        // are added to it; this happens only when a primary exists.
                        rightsSet = TemporalRightsSet.Union(rightsSet, primary.Rights.Mask(mask.Effective), employment.Key, null);
                    }

                    todo.Add(rightsSet);

                    cache[CacheKey.ForResourceMembership(resource.Resource.ResourceMembershipId)] = rightsSet;
                }

                // The employee entry holds the union of all of the employee's employments in this load.
                var empId = employment.Value.First().Resource.EmployeeId;
                // The employment entry is the union of all its membership sets built above.
                var employmentRights = cache[CacheKey.ForEmployment(employment.Key)]
                    = TemporalRightsSet.Union(todo, employment.Key, null);
                List<TemporalRightsSet> sets;
                if (!employeeRights.TryGetValue(empId, out sets))
                    employeeRights[empId] = sets = new List<TemporalRightsSet>();
                sets.Add(employmentRights);
                // With only one employment so far there can be no gap, so its set is stored as it
                // is.
                if (sets.Count == 1) {
                    cache[CacheKey.ForEmployee(empId)] = employmentRights;
                    continue;
                }
                // Union refuses gaps, and employments may leave gaps between them, so each gap
                // is filled with a period that holds no rights.
                var filled = new List<TemporalRightsSet>(sets);
                // Every period of every employment set, ordered by its start.
                var periods = sets.SelectMany(s => s).OrderBy((a, b) => a.From.CompareTo(b.From));
                // reached points at the period with the latest end seen so far. For example, with
                // periods 1–5, 2–9 and 12–15: at 2–9 there is no gap and reached moves to it; at
                // 12–15 the start 12 is past 9, so an empty period 9–12 is added.
                for (int i = 1, reached = 0; i < periods.Count; i++) {
                    if (periods[i].From > periods[reached].To)
                        filled.Add(new TemporalRightsSet(new TemporalRights(periods[reached].To, periods[i].From, Rights.Empty, Rights.Empty)));
                    if (periods[i].To > periods[reached].To)
                        reached = i;
                }
                cache[CacheKey.ForEmployee(empId)] = TemporalRightsSet.Union(filled, employment.Key, null);
            }
        }

        /// <summary>
        /// On a miss it loads every membership of the employment that owns this membership, since
        /// the primary and secondary masks need those memberships together. A second lookup follows
        /// because the load may return no rows; in that case the result is Empty and the next call
        /// queries again.
        /// </summary>
        private TemporalRightsSet GetResourceMembershipRights(int resourceMembershipId, DateTime from, DateTime to) {
            var key = CacheKey.ForResourceMembership(resourceMembershipId);

            if (!cache.ContainsKey(key)) {
                cacheMisses++;
                CacheTemporalRights(o => ((EntityOperands)o.Oid_ResourceMembershipOrNull.Oid_EmploymentOrNull.ResourceMembershipOIDByOid_EmploymentId).Id == resourceMembershipId);
            }

            TemporalRightsSet result;

            if (cache.TryGetValue(key, out result))
                return result.Intersect(from, to);

            return TemporalRightsSet.Empty;
        }

        /// <summary>
        /// On a miss it loads every membership of the employment; an employment with no rows gives
        /// Empty.
        /// </summary>
        private TemporalRightsSet GetEmploymentRights(int employmentId, DateTime from, DateTime to) {
            var key = CacheKey.ForEmployment(employmentId);

            if (!cache.ContainsKey(key)) {
                cacheMisses++;
                CacheTemporalRights(o => o.Oid_ResourceMembershipOrNull.Oid_EmploymentId == employmentId);
            }

            TemporalRightsSet result;

            if (cache.TryGetValue(key, out result))
                return result.Intersect(from, to);

            return TemporalRightsSet.Empty;
        }

        /// <summary>
        /// On a miss it loads every membership of every employment of the employee, so the union
        /// built for the employee covers all of them.
        /// </summary>
        private TemporalRightsSet GetEmployeeRights(int employeeId, DateTime from, DateTime to) {
            var key = CacheKey.ForEmployee(employeeId);

            if (!cache.ContainsKey(key)) {
                cacheMisses++;
                CacheTemporalRights(o => o.Oid_ResourceMembershipOrNull.Oid_EmploymentOrNull.EmpId == employeeId);
            }

            TemporalRightsSet result;

            if (cache.TryGetValue(key, out result))
                return result.Intersect(from, to);

            return TemporalRightsSet.Empty;
        }

        /// <summary>
        /// Runs CacheTemporalRights once with a predicate that yields null; the flag stops any
        /// repeat load.
        /// </summary>
        public void PreloadAllRights() {
            if (!isPreloaded) {
                CacheTemporalRights(o => null);
                isPreloaded = true;
            }
        }

        /// <summary>
        /// Returns the root's effective rights and ignores the period.
        /// </summary>
        public EffectiveRights GetEffectiveGlobalRights(ViewPeriod period) {
            return (EffectiveRights)root.Effective;
        }

        /// <summary>
        /// A null start or end of the view period is treated as open.
        /// </summary>
        public EffectiveRights GetEffectiveOrganizationalUnitRights(int organizationalUnitId, ViewPeriod period) {
            return GetOrganizationalUnitRights(organizationalUnitId, null, period.NullableStart ?? DateTime.MinValue, period.NullableEnd ?? DateTime.MaxValue).EffectiveRights;
        }

        public EffectiveRights GetEffectiveResourceMembershipRights(int resourceMembershipId, ViewPeriod period) {
            return GetResourceMembershipRights(resourceMembershipId, period.NullableStart ?? DateTime.MinValue, period.NullableEnd ?? DateTime.MaxValue).EffectiveRights;
        }

        public EffectiveRights GetEffectiveEmploymentRights(int employmentId, ViewPeriod period) {
            return GetEmploymentRights(employmentId, period.NullableStart ?? DateTime.MinValue, period.NullableEnd ?? DateTime.MaxValue).EffectiveRights;
        }

        public EffectiveRights GetEffectiveEmployeeRights(int employeeId, ViewPeriod period) {
            return GetEmployeeRights(employeeId, period.NullableStart ?? DateTime.MinValue, period.NullableEnd ?? DateTime.MaxValue).EffectiveRights;
        }

        /// <summary>
        /// True when the global rights cover the role's rights; nothing is changed.
        /// </summary>
        public bool TryDelegateGlobalPermission(int rightsGroup) {
            return GetGlobalRights().IsSupersetOf(GetRightsGroup(rightsGroup));
        }

        /// <summary>
        /// Compares against the unit's rights over the whole time range.
        /// </summary>
        public bool TryDelegateOrganizationalUnitPermission(int organizationalUnitId, int rightsGroup) {
            return GetOrganizationalUnitRights(organizationalUnitId, null, DateTime.MinValue, DateTime.MaxValue)
                .IsSupersetOf(GetRightsGroup(rightsGroup));
        }

        /// <summary>
        /// Loads the role's attributes once per id, granted from non-denied rows and denied from
        /// denied rows, with no period bounds, and then memoizes the result.
        /// </summary>
        private TemporalRights GetRightsGroup(int rightsGroup) {
            TemporalRights result;
            if (rightGroups == null || !rightGroups.TryGetValue(rightsGroup, out result)) {
                if (rightGroups == null) {
                    rightGroups = new Dictionary<int, TemporalRights>();
                }

                var role = QueryContext.Entities.RoleGrantedAttribute
                    .LoadDirect(v => v.AttributeId | v.Denied, o => o.RoleId == rightsGroup, null, null, null,
                        d => new { Attribute = (int)d[0], Denied = (bool)d[1] })
                    .ToList();

                rightGroups[rightsGroup] = result = new TemporalRights(null, null, Rights.Create(role, a => !a.Denied, a => a.Attribute),
                    Rights.Create(role, a => a.Denied, a => a.Attribute));
            }

            return result;
        }
        
        /// <summary>
        /// Wraps the employee id read in the constructor.
        /// </summary>
        public int? GetCurrentEmployeeId() {
            return employeeId;
        }

        /// <summary>
        /// Each unit is tested against the current view period, and each test walks that unit's
        /// ancestors.
        /// </summary>
        public IEnumerable<int> GetOrganizationalUnitsWithRight(RightsAttribute attribute) {
            return units.Keys.Where(u => GetEffectiveOrganizationalUnitRights(u, QueryContext.ViewPeriod)[attribute]);
        }

        /// <summary>
        /// Each membership tested may trigger a load into the cache.
        /// </summary>
        public IEnumerable<int> GetPersonalResourceMembershipsWithRight(RightsAttribute attribute) {
            return personal.Keys.Where(p => GetEffectiveResourceMembershipRights(p, QueryContext.ViewPeriod)[attribute]);
        }

        /// <summary>
        /// Adds a unit with no rights of its own and one open-ended parent period; an id that
        /// already exists makes Dictionary.Add throw, and the cache is left as it is.
        /// </summary>
        public void AddOrganizationalUnit(int id, int? parentId) {
            var u = new TemporalUnitRights(Rights.Empty, Rights.Empty);
            u.AddHistory(parentId, null, null);
            units.Add(id, u);
        }

        /// <summary>
        /// A null key in parentHistory makes the root the parent for that period; an existing unit
        /// keeps its own rights.
        /// </summary>
        public void CreateOrUpdateOrganizationalUnit(int id, IEnumerable<KeyValuePair<int?, ViewPeriod>> parentHistory) {
            TemporalUnitRights unit;

            if (units.TryGetValue(id, out unit)) {
                // Remove the existing history for the unit to ensure no security holes are created.
                unit.ClearHistory();
            } else {
                // Create the unit if it doesn't exist.
                units[id] = unit = new TemporalUnitRights(Rights.Empty, Rights.Empty);
            }

            // Add the new history
            foreach (var history in parentHistory) {
                unit.AddHistory(history.Key, history.Value.NullableStart, history.Value.NullableEnd);
            }

            // Clear the cache - since this can change the inherited rights for any unit.
            // Can't just clear the cached rights for the affected resources, since they
            // have not been guaranteed to be part of the cached result.
            cache.Clear();
        }

        /// <summary>
        /// Holds nothing that needs releasing, so it does nothing.
        /// </summary>
        public void Dispose() {
        }

        /// <summary>
        /// Holds a unit's own rights and its parent periods. The From and To of its rights grow to
        /// span all added periods: adding periods 3–5 and 1–4 gives 1–5. ClearHistory empties
        /// Parents only and keeps that span.
        /// </summary>
        public class TemporalUnitRights {
            public TemporalRights Rights { get; set; }
            public List<HistoricUnit> Parents { get; private set; }

            public TemporalUnitRights(Rights granted, Rights denied) {
                // Starting with From at MaxValue and To at MinValue lets the first AddHistory set
                // both bounds.
                Rights = new TemporalRights(DateTime.MaxValue, DateTime.MinValue, granted, denied);
                Parents = new List<HistoricUnit>();
            }

            public void AddHistory(int? parentId, DateTime? from, DateTime? to) {
                var historic = new HistoricUnit {
                    ParentId = parentId,
                    From = from ?? DateTime.MinValue,
                    To = to ?? DateTime.MaxValue
                };

                Parents.Add(historic);

                if (historic.From < Rights.From)
                    Rights.From = historic.From;
                if (historic.To > Rights.To)
                    Rights.To = historic.To;
            }

            public void ClearHistory() {
                Parents.Clear();
            }
        }

        /// <summary>
        /// One parent period of a unit; a null ParentId means the root, and open bounds are held as
        /// DateTime.MinValue or MaxValue.
        /// </summary>
        public class HistoricUnit {
            public int? ParentId { get; set; }
            public DateTime From { get; set; }
            public DateTime To { get; set; }
        }
    }
}
