/*
 * Creates, reads, updates and deletes import schedule intervals, scoped to the import system
 * chosen in the current view filter. ImportSystemId reads that filter on every access. The
 * natural-key lookup and the composite cache key both need that id, together with the interval
 * name and its schedule interval type's name and category. Create and delete require the global
 * write right, update asserts it only when something changed, and queries need the read right.
 * Query results attach each interval's type from a separately obtained type query that is indexed
 * by id.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using ImportScheduleIntervalEntity = LanvoTo.Entities.ImportScheduleInterval;
using ImportSystemEntity = LanvoTo.Entities.ImportSystem;
using IntervalSubTypeEntity = LanvoTo.Entities.IntervalSubType;


namespace LanvoTo.WebTime.Bocif
{
    public class ImportScheduleIntervalEntityHandler : ManagedEntityHandler<ImportScheduleIntervalEntity, ImportScheduleInterval, ResourceFilter>
    {
        /// <summary>
        /// Reads the view filter on every get, so each lambda that uses it sees the current filter
        /// state. The value is null when the filter carries no import system id.
        /// </summary>
        private static int? ImportSystemId
        {
            get
            {
                var importSystem = QueryContext.ViewFilter.GetFilter<ImportSystemEntity, ImportSystem, NameIdResourceFilter>(Resource.ImportSystem);
                return importSystem.Id;
            }
        }

        public ImportScheduleIntervalEntityHandler()
        {
            // An existing entity is found either by its Id or, failing that, by its natural key
            // under the filtered import system.
            Loader = new EntityLoader
            {
                LoadById = (id) =>
                    QueryContext.Entities.ImportScheduleInterval
                    .Load(o => o.Id == id)
                    .FirstOrNull(),
                LoadByOther = (r) =>
                    {
                        // If any part of the natural key is missing, no lookup is attempted and
                        // null means there is no match.
                        if (!hasParentIdAndName(r))
                            return null;

                        return QueryContext.Entities.ImportScheduleInterval
                            .Load(o =>
                                  o.IntervalSubType.Name == r.ScheduleIntervalType.Name &&
                                  o.IntervalSubType.IntervalType.Name == r.ScheduleIntervalType.Category &&
                                  o.ImportSystemId == ImportSystemId &&
                                  o.Name == r.Name)
                                  .FirstOrNull();
                    }
            };

            GetIdentifiers = (resource) => resource.Id;
        }

        /// <summary>
        /// LoadByOther and GetCacheKeys both use this check, so the natural-key lookup and its
        /// cache key are built under the same conditions.
        /// </summary>
        private static Func<ImportScheduleInterval, bool> hasParentIdAndName = (r) => ImportSystemId.HasValue && !string.IsNullOrEmpty(r.Name) &&
                r.ScheduleIntervalType != null &&
                !string.IsNullOrEmpty(r.ScheduleIntervalType.Name) &&
                !string.IsNullOrEmpty(r.ScheduleIntervalType.Category);

        /// <summary>
        /// Yields one key per identifier plus one natural-key entry. For example, import system 5,
        /// type "Daily", category "Shift" and name "Night" give "5#Daily#Shift#Night".
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(ImportScheduleInterval r)
        {
            if (r.Id != null)
            {
                foreach (var id in r.Id)
                    yield return CacheKey("Id", id);
            }

            if (hasParentIdAndName(r))
                yield return CacheKey("ImportId+ScheduleIntervalName+ScheduleIntervalCategory+Name", ImportSystemId.Value + "#" + r.ScheduleIntervalType.Name + "#" + r.ScheduleIntervalType.Category + "#" + r.Name);
        }

        protected override ImportScheduleIntervalEntity CreateEntity(ImportScheduleInterval resource)
        {
            Authorization.AssertGlobalRight(RightsValues.Write);

            var r = QueryContext.Entities.ImportScheduleInterval.New();
            // Creation needs an import system in the view filter, because the interval is bound to
            // it.
            if (!ImportSystemId.HasValue)
                throw ValueMissingException.ForResource<ImportScheduleInterval>("ImportSystem");
            r.ImportSystemId = ImportSystemId.Value;

            if (resource.ScheduleIntervalType == null)
                throw ValueMissingException.ForResource<ImportScheduleInterval>("ScheduleIntervalType");
            // The type is created or updated through its own handler first, and the value it
            // returns becomes the interval's foreign key.
            r.IntervalSubTypeId = Resource.ScheduleIntervalType.CreateOrUpdate(resource.ScheduleIntervalType);

            // Active starts as false, and only an explicit true enables it, so an unspecified flag
            // creates an inactive interval.
            r.Active = false;
            if (resource.IsActiveSpecified && resource.IsActive == true)
                r.Active = resource.IsActive;

            // The name is checked after the type step, so a missing name fails after the type has
            // already been created or updated.
            if (string.IsNullOrEmpty(resource.Name))
                throw ValueMissingException.ForResource<ImportScheduleInterval>("Name");
            r.Name = resource.Name;

            r.Description = resource.Description;

            r.Save();
            return r;
        }

        protected override void UpdateEntity(ImportScheduleInterval resource, ImportScheduleIntervalEntity entity)
        {
            // A null Description or Name means "keep the current value", so neither can be cleared
            // through an update.
            if (resource.Description != null && resource.Description != entity.Description)
                entity.Description = resource.Description;

            if (resource.Name != null && resource.Name != entity.Name)
                entity.Name = resource.Name;

            if (resource.IsActiveSpecified && resource.IsActive != entity.Active)
                entity.Active = resource.IsActive;

            if (resource.ScheduleIntervalType != null)
            {
                var r = Resource.ScheduleIntervalType.CreateOrUpdate(resource.ScheduleIntervalType);
                if (r != entity.IntervalSubTypeId)
                {
                    entity.IntervalSubTypeId = r;
                }
            }

            // The write right is needed only when a field actually changed, so an update that
            // changes nothing succeeds with read access; Save is still called either way.
            if (entity.IsDirty())
            {
                Authorization.AssertGlobalRight(RightsValues.Write);
            }

            entity.Save();
        }

        protected override void DeleteEntity(ImportScheduleInterval resourceToDelete, ImportScheduleIntervalEntity entityToDelete)
        {
            Authorization.AssertGlobalRight(RightsValues.Write);

            entityToDelete.Delete();
        }

        public class ImportScheduleIntervalEntityQuery : EntityQuery
        {
            public IEnumerable<ImportScheduleIntervalEntity> Query { get; set; }
            public EntityHandler<IntervalSubTypeEntity, ScheduleIntervalType, IdentifierResourceFilter>.EntityQuery ScheduleIntervalTypeQuery { get; set; }

            protected override IEnumerable<KeyValuePair<ImportScheduleIntervalEntity, ImportScheduleInterval>> GetResultsInternal()
            {
                // Materializing the intervals first means they are loaded once before the type
                // index is built.
                var results = Query.ToList();

                // Builds a lookup of types keyed by id, so each interval gets its type without a
                // query per row. An interval whose type id is absent from the lookup gets a null
                // ScheduleIntervalType.
                var types = ScheduleIntervalTypeQuery.GetIndexedDistinctResultsOrNull<int, IntervalSubTypeEntity, ScheduleIntervalType, IdentifierResourceFilter>(a =>
                    a.Id.Value);

                return results.Select(a =>
                    QueryResult(a, new ImportScheduleInterval
                    {
                        Id = a.Id.Value.ToIdentifierArray(),
                        IsActive = a.Active,
                        IsActiveSpecified = true,
                        Name = a.Name,
                        Description = a.Description,
                        ScheduleIntervalType = types.GetValueOrNull(a.IntervalSubTypeId),
                    })
                );
            }
        }

        public override EntityQuery GetQuery()
        {
            // A caller without the read right gets an empty result rather than an exception.
            if (!Authorization.TryAssertGlobalRight(RightsValues.Read))
                return EmptyQuery;

            var query = new ImportScheduleIntervalEntityQuery();

            // With an import system in the filter, only its intervals are loaded; otherwise every
            // interval is loaded.
            if (ImportSystemId.HasValue)
            {
                query.Query = QueryContext.Entities.ImportScheduleInterval.Load(o =>
                    o.ImportSystemId == ImportSystemId.Value);
            }
            else
            {
                query.Query = QueryContext.Entities.ImportScheduleInterval.Load();
            }

            query.ScheduleIntervalTypeQuery = QueryContext.ViewFilter.TryGetQuery<IntervalSubTypeEntity, ScheduleIntervalType, IdentifierResourceFilter>(
                    Resource.ScheduleIntervalType);
            return query;
        }
    }
}
