/*
 * Reads and writes on-call periods, each of which ties a resource membership to a schedule for a
 * From–To span. GetQuery picks the stored periods, and OnCallEntityQuery turns each one into a
 * contract resource, taking its schedule from the planned-schedule query in the view filter.
 * Creating a period first deletes, trims or splits the same membership's overlapping periods, then
 * saves the new one unless no schedule is given. It then invalidates workpasses for that span.
 * Filter.Id is set before each Notify call, so every notification carries the id of the entity
 * just touched.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Bocif;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    public class OnCallEntityHandler :
        ManagedEntityHandler<Entities.OnCall, OnCall, IdentifierResourceFilter>
    {
        #region Constructors

        /// <summary>
        /// LoadById returns null through FirstOrNull when no on-call has the id. GetIdentifiers
        /// reads the resource's own Id.
        /// </summary>
        public OnCallEntityHandler()
        {
            Loader = new EntityLoader
            {
                LoadById = id => QueryContext.Entities.OnCall.Load(
                    o => o.Id == id).FirstOrNull()
            };
            GetIdentifiers = resource => resource.Id;
        }

        #endregion

        #region ManagedEntityHandler<OnCall,OnCall,IdentifierResourceFilter> Members

        public override EntityQuery GetQuery()
        {
            var query = new OnCallEntityQuery();
            // With an id (OnCall/<id>) that on-call is loaded, whatever the view period. With a
            // resource membership in the view filter, only that membership's periods are
            // listed; otherwise every membership's. Either way a period is chosen by its start
            // falling in the view period, so one that starts earlier but runs into it is left out.
            if (Filter.Id.HasValue)
            {
                query.Query = QueryContext.Entities.OnCall.Load(o => o.Id == Filter.Id.Value);
            }
            else if (QueryContext.ViewFilter.GetFilter<Entities.ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id != null)
            {
                query.Query = QueryContext.Entities.OnCall.Load(
                    o => o.ResourceMembershipOId == QueryContext.ViewFilter.GetFilter<Entities.ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id.Value &
                         o.From.InDateTimeRange(QueryContext.ViewPeriod));
            }
            else
            {
                query.Query = QueryContext.Entities.OnCall.Load(
                    o => o.From.InDateTimeRange(QueryContext.ViewPeriod));
            }
            // The planned-schedule query comes from the view filter, so results can fill in each
            // period's schedule by id.
            query.PlannedScheduleQuery =
                QueryContext.ViewFilter.TryGetQuery<Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(Resource.PlannedSchedule);
            return query;
        }

        protected override Entities.OnCall CreateEntity(OnCall resource)
        {
            bool effected = false;
            // The overlap test is strict. An existing 08–12 period is not loaded for a new 12–16
            // period, so periods that only touch stay as they are.
            var queryResult = QueryContext.Entities.OnCall.Load(o => o.ResourceMembershipOId == resource.ResourceMembership.Id.ToInternalId().Value &
                o.From < resource.To & o.To > resource.From);

            foreach (var found in queryResult)
            {
                // If an existing period already spans the whole new range with the same schedule,
                // the request changes nothing. It is reported as an error and null is returned.
                if (found.From <= resource.From && found.To >= resource.To && resource.Schedule != null)
                {
                    if (found.ScheduleId == resource.Schedule.Item.Id.ToInternalId().Value)
                    {
                        //True no change where made.
                        Notify.ResourceError<Entities.OnCall, OnCall, IdentifierResourceFilter>(this, 0, new Exception("No change where made"));
                        return null;
                    }
                }

                // The branches are tried in order, and each loaded period overlaps the new range.
                // For example, an existing 10–11 period is deleted by a new 09–12 one.
                if (found.From >= resource.From && found.To <= resource.To) //Delete found entity
                {
                    DeleteEntity(null, found);
                    effected = true;
                }
                else if (found.From < resource.From & found.To <= resource.To) //Shorten end
                {
                    // An existing 08–10 period under a new 09–12 one becomes 08–09. UpdateEntity
                    // gets a null resource, so it saves the values set here.
                    found.To = resource.From;
                    UpdateEntity(null, found);
                    effected = true;
                }
                else if (found.From >= resource.From & found.To > resource.To)//Shorten start
                {
                    // An existing 10–14 period under a new 09–12 one becomes 12–14.
                    found.From = resource.To;
                    UpdateEntity(null, found);
                    effected = true;
                }
                else if (found.From < resource.From & found.To > resource.To)//Split 
                {
                    // The old end is kept before To is overwritten. An existing 08–16 period split
                    // by a new 10–12 one leaves 08–10 and adds a 12–16 period with the same
                    // schedule and membership.
                    var endTime = found.To;
                    found.To = resource.From;
                    UpdateEntity(null, found);
                    var added = QueryContext.Entities.OnCall.New();
                    added.ScheduleId = found.ScheduleId;
                    added.ResourceMembershipOId = found.ResourceMembershipOId;
                    added.From = resource.To;
                    added.To = endTime;
                    added.Save();
                    Filter.Id.Set(added.Id);
                    Notify.ResourceCreated<Entities.OnCall, OnCall, IdentifierResourceFilter>(this, Filter.Id.Value);
                    effected = true;
                }
            }
            // With no schedule, the request only clears the range, so no new period is created.
            // Workpasses are invalidated only when some period was actually changed.
            if (resource.Schedule == null)
            {
                if (effected)
                {
                    WorkpassCalculator.InvalidatePeriodForResourceMembership(resource.ResourceMembership.Id.ToInternalId().Value, new ViewPeriod(resource.From, resource.To), InvalidWorkpassPolicy.Throw);
                }
                else
                {
                    Notify.ResourceError<Entities.OnCall, OnCall, IdentifierResourceFilter>(this, 0, new Exception("No change where made"));
                }
                return null;
            }
            // The new period is saved last, so Filter.Id ends up on it.
            var newEntity = QueryContext.Entities.OnCall.New();
            newEntity.ScheduleId = resource.Schedule.Item.Id.ToInternalId().Value;
            newEntity.ResourceMembershipOId = resource.ResourceMembership.Id.ToInternalId().Value;
            newEntity.From = resource.From;
            newEntity.To = resource.To;
            newEntity.Save();
            Filter.Id.Set(newEntity.Id);
            Notify.ResourceCreated<Entities.OnCall, OnCall, IdentifierResourceFilter>(this, Filter.Id.Value);
            WorkpassCalculator.InvalidatePeriodForResourceMembership(resource.ResourceMembership.Id.ToInternalId().Value, new ViewPeriod(resource.From, resource.To), InvalidWorkpassPolicy.Throw);
            return newEntity;
        }

        /// <summary>
        /// A null resource means the caller has already changed the entity, and it is only saved.
        /// Otherwise only From and To are copied; schedule and membership stay as they are.
        /// </summary>
        protected override void UpdateEntity(OnCall resource, Entities.OnCall entity)
        {
            if (resource != null && entity.From != resource.From)
            {
                entity.From = resource.From;
            }
            if (resource != null && entity.To != resource.To)
            {
                entity.To = resource.To;
            }
            entity.Save();
            Filter.Id.Set(entity.Id);
            Notify.ResourceUpdated<Entities.OnCall, OnCall, IdentifierResourceFilter>(this, Filter.Id.Value);
        }

        protected override void DeleteEntity(OnCall resourceToDelete, Entities.OnCall entityToDelete)
        {
            // The id is placed in Filter.Id before Delete, so the notification can still report
            // it. Only the entity argument is read here.
            Filter.Id.Set(entityToDelete.Id);
            entityToDelete.Delete();
            Notify.ResourceDeleted<Entities.OnCall, OnCall, IdentifierResourceFilter>(this, Filter.Id.Value);
        }

        #endregion

        #region Operations Classes

        /// <summary>
        /// Carries the two queries built by GetQuery. Results are produced lazily when enumerated.
        /// </summary>
        public class OnCallEntityQuery : EntityQuery
        {
            public IEnumerable<Entities.OnCall> Query { get; set; }

            public EntityHandler<Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>.EntityQuery PlannedScheduleQuery { get; set; }

            protected override IEnumerable<KeyValuePair<Entities.OnCall, OnCall>> GetResultsInternal()
            {
                // Planned schedules are indexed once by internal id, so each period looks up its
                // schedule rather than searching again.
                var plannedSchedules = PlannedScheduleQuery.GetIndexedDistinctResultsOrNull<int, Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(s => s.Id.Value);
                foreach (var entity in Query)
                {
                    var onCall = entity;
                    // GetValueOrNull leaves Schedule.Item null when the period's schedule is not
                    // among the planned schedules.
                    var resource = new OnCall
                    {
                        ResourceMembership = new ResourceMembership
                        {
                            Id = entity.ResourceMembershipOId.ToIdentifierArray()
                        },
                        Schedule = new ScheduleCollection
                        {
                            Item = plannedSchedules.GetValueOrNull(entity.ScheduleId)
                        },
                        From = entity.From,
                        To = entity.To,
                        Id =  entity.Id.ToIdentifierArray()
                    };
                    yield return new KeyValuePair<Entities.OnCall, OnCall>(onCall, resource);
                }
            }

        }

        #endregion
    }

    /// <summary>
    /// This handler always returns EmptyQuery, so listing it yields no results.
    /// </summary>
    public class OrganizationalUnitEffectiveRightsEntityHandler :
        ManagedEntityHandler<OrganizationalUnitKey, Object, ResourceFilter>
    {
        public override EntityHandler<OrganizationalUnitKey, Object, ResourceFilter>.EntityQuery GetQuery()
        {
            return EmptyQuery;
        }
    }
}
