/*
 * Maps planned schedule intervals to and from the ScheduleInterval resource, and loads, lists,
 * creates, updates and deletes them. GetQuery picks one entity query from the ids set on
 * ResourceContext and the view period on QueryContext. The nested ScheduleIntervalEntityQuery then
 * drops rows the caller may not read and builds one resource per remaining interval. Deletes
 * follow the same id precedence as GetQuery: a single interval id first, then a resource
 * membership id, else the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using System.Xml;
using LanvoTo.Bocif;

namespace LanvoTo.WebTime.Bocif
{
    public class ScheduleIntervalEntityHandler : ManagedEntityHandler<Entities.PlannedIntervals, Bocif.ScheduleInterval, IdentifierResourceFilter>
    {
        /// <summary>
        /// Sets the single-entity loader and the identifier mapping that the base handler uses to
        /// find and name an entity by its primary key.
        /// </summary>
        public ScheduleIntervalEntityHandler()
        {
            Loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.PlannedIntervals.Load(o => o.Id == id).FirstOrNull()
            };

            GetIdentifiers = e => e.Id.ToIdentifierArray();
        }

        /// <summary>
        /// Deletes in bulk by predicate instead of loading each entity first. A set
        /// ScheduleIntervalId wins over ResourceMembershipId, so only that one interval is removed
        /// even when a membership id is also present.
        /// </summary>
        protected override void DeleteEntities()
        {
            if (ResourceContext.ScheduleIntervalId.HasValue)
            {
                QueryContext.Entities.PlannedIntervals.Delete(o => o.Id == ResourceContext.ScheduleIntervalId.Value);
            }
            else if (ResourceContext.ResourceMembershipId != null)
            {
                QueryContext.Entities.PlannedIntervals.Delete(o => o.ResourceMembershipId ==
                    ResourceContext.ResourceMembershipId.Value);
            }
            else
            {
                base.DeleteEntities();
            }
        }

        /// <summary>
        /// Per-entity delete used by the base handler; the resource argument is not consulted.
        /// </summary>
        protected override void DeleteEntity(Bocif.ScheduleInterval resourceToDelete, Entities.PlannedIntervals entityToDelete)
        {
            entityToDelete.Delete();
        }

        /// <summary>
        /// Only the interval subtype is written back; start, end, employment, membership and
        /// substitution flags are left as stored.
        /// </summary>
        protected override void UpdateEntity(Bocif.ScheduleInterval resource, Entities.PlannedIntervals entity)
        {
            entity.IntervalSubTypeId = resource.Type.Id.ToInternalId().Value;
            entity.Save();
        }

        /// <summary>
        /// Branches are tried in a fixed order: interval id, resource membership, employment,
        /// organizational unit, whole unit tree, then every interval in the view period. The first
        /// match returns, so a request with both a membership id and an employment id is filtered
        /// by membership only.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            // With no interval id, both ends of the view period are needed for
            // PartiallyValidDuring, so the method returns null rather than a query.
            if (!ResourceContext.ScheduleIntervalId.HasValue && (!QueryContext.ViewPeriod.NullableStart.HasValue ||
                !QueryContext.ViewPeriod.NullableEnd.HasValue))
                return null;

            // Subtypes are loaded with their IntervalType so that the result mapping can read the
            // category name without a further lookup per row.
            var intervalSubTypeQuery = QueryContext.Entities.IntervalSubType.Load(null,
                i => i.IntervalType);
            Include<Entities.PlannedIntervals.Operands> include = null;
            // A lookup by id ignores the view period; rights are still checked per row later in
            // GetResultsInternal.
            if (ResourceContext.ScheduleIntervalId.HasValue)
            {
                return new ScheduleIntervalEntityQuery
                {
                    IntervalSubTypeQuery = intervalSubTypeQuery,
                    Query =
                        QueryContext.Entities.PlannedIntervals.Load(
                            o => o.Id == ResourceContext.ScheduleIntervalId.Value)
                };
            }

            if (ResourceContext.ResourceMembershipId.HasValue)
            {
                // If the caller lacks read access to the membership, EmptyQuery is returned and no
                // interval query is built at all.
                if (!Authorization.TryAssertResourceMembershipRight(ResourceContext.ResourceMembershipId.Value, Rights.Read))
                {
                    return EmptyQuery;
                }

                return new ScheduleIntervalEntityQuery
                {
                    IntervalSubTypeQuery = intervalSubTypeQuery,
                    Query =
                        QueryContext.Entities.PlannedIntervals.Load(o =>
                            (o.ResourceMembershipId.IsNull() | o.ResourceMembershipId ==
                            ResourceContext.ResourceMembershipId.Value) &
                            o.Oid_Employment.ResourceMembershipOIDByOid_EmploymentId.Id ==
                            ResourceContext.ResourceMembershipId.Value &
                            o.PartiallyValidDuring(QueryContext.ViewPeriod),
                            o => o.From.Ascending(), include)
                };
            }

            if (ResourceContext.EmploymentId.HasValue)
            {
                if (!Authorization.TryAssertEmploymentRight(ResourceContext.EmploymentId.Value, Rights.Read))
                {
                    return EmptyQuery;
                }

                return new ScheduleIntervalEntityQuery
                {
                    IntervalSubTypeQuery = intervalSubTypeQuery,
                    Query =
                        QueryContext.Entities.PlannedIntervals.Load(o =>
                            o.Oid_EmploymentId == ResourceContext.EmploymentId.Value &
                            o.PartiallyValidDuring(QueryContext.ViewPeriod),
                            o => o.From.Ascending(), include)
                };
            }

            // A single organizational unit matches through the interval's membership, which must
            // itself overlap the view period; Distinct by Id keeps one row per interval.
            if (ResourceContext.OrganizationalUnitId.HasValue && !ResourceContext.IsFullOrganizationalUnitTreeQuery)
            {
                return new ScheduleIntervalEntityQuery
                {
                    IntervalSubTypeQuery = intervalSubTypeQuery,
                    Query =
                        QueryContext.Entities.PlannedIntervals.Load(o =>
                            o.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId
                                .PartiallyValidDuring(QueryContext.ViewPeriod) &
                            o.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId ==
                            ResourceContext.OrganizationalUnitId.Value &
                            o.PartiallyValidDuring(QueryContext.ViewPeriod),
                            o => o.From.Ascending(), include).Distinct(o => o.Id)
                };
            }

            // For a full tree query the unit test becomes an In over the descendant ids held by
            // the organizational unit view filter.
            if (ResourceContext.OrganizationalUnitId.HasValue && ResourceContext.IsFullOrganizationalUnitTreeQuery)
            {
                return new ScheduleIntervalEntityQuery
                {
                    IntervalSubTypeQuery = intervalSubTypeQuery,
                    Query =
                        QueryContext.Entities.PlannedIntervals.Load(o =>
                            o.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.
                                PartiallyValidDuring(QueryContext.ViewPeriod) &
                            o.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId.
                                In(QueryContext.ViewFilter.GetFilter<Entities.OUOID, OrganizationalUnit,
                                    OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint) &
                            o.PartiallyValidDuring(QueryContext.ViewPeriod),
                            o => o.From.Ascending(), include).Distinct(o => o.Id)
                };
            }

            // The last branch has no narrowing id, so it can return intervals for many memberships
            // and employments; all rights are loaded up front before each row is checked.
            QueryContext.Authorization.PreloadAllRights();

            return new ScheduleIntervalEntityQuery
            {
                IntervalSubTypeQuery = intervalSubTypeQuery,
                Query =
                    QueryContext.Entities.PlannedIntervals.Load(o => o.PartiallyValidDuring(QueryContext.ViewPeriod),
                    o => o.From.Ascending(), include)
            };
        }

        /// <summary>
        /// Holds the interval and subtype sequences that GetQuery builds; they are read only when
        /// GetResultsInternal enumerates them.
        /// </summary>
        private class ScheduleIntervalEntityQuery : EntityQuery
        {
            public IEnumerable<Entities.PlannedIntervals> Query { get; set; }

            public IEnumerable<Entities.IntervalSubType> IntervalSubTypeQuery { get; set; }

            /// <summary>
            /// Each interval is kept only if the caller can read its membership, or its employment
            /// when the interval has no membership, and is then paired with a new resource.
            /// </summary>
            protected override IEnumerable<KeyValuePair<Entities.PlannedIntervals, Bocif.ScheduleInterval>> GetResultsInternal()
            {
                var standardTypes =
                    EnumCache.Get<Bocif.ScheduleStandardIntervalTypeEnumHandler>();
                // Indexes subtypes by Id once, so the name and category for each interval come
                // from a dictionary lookup rather than a scan.
                var intervalSubType = IntervalSubTypeQuery.IndexDistinct(i => i.Id);
                // Substitution flags mirror IsSwap and IsInvoluntary, and each Specified flag
                // equals its value, so a false flag is left out of the output. For example IsSwap
                // true and IsInvoluntary false gives voluntary true and specified, involuntary
                // false and unspecified; IsSwap false gives neither.
                return
                    Query.Where(
                        i =>
                        (i.ResourceMembershipId != null ?
                         Authorization.TryAssertResourceMembershipRight(i.ResourceMembershipId.Value, Rights.Read) :
                         Authorization.TryAssertEmploymentRight(i.Oid_EmploymentId, Rights.Read)))
                        .Select(
                            interval =>
                            QueryResult(interval, new Bocif.ScheduleInterval
                            {
                                Id = interval.Id.ToIdentifier(),
                                Start = interval.From,
                                End = interval.To,
                                Length = interval.Length.HasValue ? XmlConvert.ToString(interval.Length.Value) : null,
                                Type = new Bocif.ScheduleIntervalType
                                {
                                    Id = interval.IntervalSubTypeId.ToIdentifierArray(),
                                    Name = intervalSubType.GetValueOrNull(interval.IntervalSubTypeId).Name,
                                    Category =
                                        intervalSubType.GetValueOrNull(interval.IntervalSubTypeId).IntervalType.Name
                                },
                                StandardType = standardTypes.GetValue(interval.DefaultIntervalSubTypeId),
                                IsVoluntarySubstitution = interval.IsSwap && !interval.IsInvoluntary,
                                IsVoluntarySubstitutionSpecified = interval.IsSwap && !interval.IsInvoluntary,
                                IsInvoluntarySubstitution = interval.IsSwap && interval.IsInvoluntary,
                                IsInvoluntarySubstitutionSpecified = interval.IsSwap && interval.IsInvoluntary
                            }));
            }
        }

        /// <summary>
        /// Both a resource membership id and an employment id must be present, or
        /// ValueMissingException is thrown before anything is created.
        /// </summary>
        protected override Entities.PlannedIntervals CreateEntity(Bocif.ScheduleInterval resource)
        {
            if (resource.ResourceMembershipId == null || resource.EmploymentId == null)
            {
                throw new ValueMissingException("Id fattas.");
            }
            var standardTypes = EnumCache.Get<Bocif.ScheduleStandardIntervalTypeEnumHandler>();
            // The standard type value is mapped back to its stored id through the same enum cache
            // that GetResultsInternal reads from.
            var standardTypeId = standardTypes.GetId(resource.StandardType);
            var scheduleInterval = QueryContext.Entities.PlannedIntervals.New();
            scheduleInterval.From = resource.Start;
            scheduleInterval.To = resource.End;
            scheduleInterval.DefaultIntervalSubTypeId = standardTypeId;
            scheduleInterval.IntervalSubTypeId = resource.Type.Id.ToInternalId().Value;
            scheduleInterval.Oid_EmploymentId = resource.EmploymentId.ToInternalId().Value;
            scheduleInterval.ResourceMembershipId = resource.ResourceMembershipId.ToInternalId().Value;
            scheduleInterval.IsSwap = resource.IsVoluntarySubstitution;
            scheduleInterval.IsInvoluntary = resource.IsInvoluntarySubstitution;

            // The new interval is saved before it is returned, so the caller receives a persisted
            // entity.
            scheduleInterval.Save();
            return scheduleInterval;
        }
    }
}
