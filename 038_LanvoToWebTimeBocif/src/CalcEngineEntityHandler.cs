/*
 * Converts between calc engine resources and stored calc engine entities. It loads an engine by id
 * or by name, creates, updates and deletes engines after checking global rights, and builds query
 * results. The engine type is stored as a type URI: writes look the type up by name and reads look
 * it up by URI, both in the calc engine cache. Create and update put the entity's id into the
 * filter before passing nested schedule interval type references to that resource's handler.
 * Results attach the references, fetched once and grouped in memory by engine id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using LanvoTo.Contracts;
using LanvoTo.Transformations;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    public class CalcEngineEntityHandler : ManagedEntityHandler<CalcEngineInstance, CalcEngine, NameIdResourceFilter>
    {
        /// <summary>
        /// Eager-loads the engine's interval subtype links, but only when an engine is loaded by
        /// id.
        /// </summary>
        private Include<CalcEngineInstance.Operands> include =
            new Include<CalcEngineInstance.Operands>(i => i.CalcEngine2IntervalSubTypeOrNullByCalcEngine);

        public CalcEngineEntityHandler()
        {
            // Lookup by name is skipped for a null or empty name (returns null); otherwise it
            // loads the single engine with exactly that name, or null when none matches.
            Loader = new EntityLoader
                     {
                         LoadById = id => QueryContext.Entities.CalcEngineInstance.LoadById(id, false, include),
                         LoadByOther = r => string.IsNullOrEmpty(r.Name)
                                                ? null
                                                : QueryContext.Entities.CalcEngineInstance.LoadSingleOrNull(
                                                    o => o.Name == r.Name)
                     };

            GetIdentifiers = resource => resource.Id;
        }

        /// <summary>
        /// Yields one key per identifier in Id plus one for a non-empty name; a resource with
        /// neither yields no keys.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(CalcEngine calcEngine)
        {
            if (calcEngine.Id != null)
            {
                foreach (var key in calcEngine.Id)
                {
                    yield return CacheKey("Id", key);
                }
            }

            if (!string.IsNullOrEmpty(calcEngine.Name))
            {
                yield return CacheKey("Name", calcEngine.Name);
            }
        }

        protected override CalcEngineInstance CreateEntity(CalcEngine calcEngine)
        {
            // The create right is checked before a new entity is even instantiated.
            Authorization.AssertGlobalRight(Right.CreateCalcEngine);
            var e = QueryContext.Entities.CalcEngineInstance.New();
            if (string.IsNullOrEmpty(calcEngine.Name))
                throw ValueMissingException.ForResource<CalcEngine>("Name");
            e.Name = calcEngine.Name;
            e.Settings = calcEngine.Settings;
            // Type is required and must match a cached engine type by exact name; a missing or
            // unknown type throws before Save, so nothing is stored.
            if (string.IsNullOrEmpty(calcEngine.Type))
                throw ValueMissingException.ForResource<Contract>("Type");

            var type = QueryContext.CalcEngineCache.GetCalcEngineTypes().Where(c => c.Name == calcEngine.Type)
                .FirstOrNull();
            if (type == null)
                throw new InvalidValueException(Localization.GetText(Texts.UnknownCalcEngineType));

            // The entity keeps the type's URI; GetResultsInternal maps it back to the name.
            e.CalcEngineType = type.Uri;

            // Saving first gives the entity its id, which the filter, the notification and the
            // reference creation below rely on.
            e.Save();

            Filter.Id.Set(e.Id);

            Notify.ResourceCreated(this, e.Id.Value);

            // References are optional; they are created only after the engine exists and its id is
            // in the filter.
            if (calcEngine.References != null)
                Resource.CalcEngineScheduleIntervalTypeReference.CreateCollection(calcEngine.References.ScheduleIntervalTypeReferences);

            return e;
        }

        protected override void UpdateEntity(CalcEngine resource, CalcEngineInstance entity)
        {
            // A null field in the resource means "leave unchanged"; Name and Settings are assigned
            // only when they differ, so resending current values changes nothing.
            if (resource.Name != null && resource.Name != entity.Name)
                entity.Name = resource.Name;
            if (resource.Settings != null && resource.Settings != entity.Settings)
                entity.Settings = resource.Settings;
            // Same name-to-URI lookup as on create; an unknown type name throws before anything is
            // saved.
            if (resource.Type != null)
            {
                var type = QueryContext.CalcEngineCache.GetCalcEngineTypes().Where(c => c.Name == resource.Type)
                    .FirstOrNull();
                if (type == null)
                    throw new InvalidValueException(Localization.GetText(Texts.UnknownCalcEngineType));

                entity.CalcEngineType = type.Uri;
            }

            Filter.Id.Set(entity.Id);

            if (resource.References != null)
            {
                Resource.CalcEngineScheduleIntervalTypeReference.UpdateCollection(resource.References.ScheduleIntervalTypeReferences);
            }

            // The edit right is demanded only when the entity reports pending changes, and only
            // then is the cached engine invalidated; the reference collection above is updated
            // before this check.
            if (entity.IsDirty())
            {
                Authorization.AssertGlobalRight(Right.EditCalcEngineSettings);
                QueryContext.CalcEngineCache.InvalidateCalcEngine(entity.Id.Value);
            }

            // The update notification is sent only when Save reports that it wrote something.
            if (entity.Save())
                Notify.ResourceUpdated(this, entity.Id.Value);
        }

        protected override void DeleteEntity(CalcEngine resourceToDelete, CalcEngineInstance entityToDelete)
        {
            Authorization.AssertGlobalRight(Right.DeleteCalcEngine);
            // The id is stored in the filter before deletion so it is still available for the
            // deletion notification.
            Filter.Id.Set(entityToDelete.Id.Value);
            entityToDelete.Delete();
            Notify.ResourceDeleted(this, Filter.Id.Value);
        }

        public override EntityQuery GetQuery()
        {
            var entityQuery = new CalcEngineEntityQuery();

            // With an engine id in the resource context only that engine is loaded; otherwise all
            // engines are loaded, sorted by name. Both branches return EmptyQuery without the view
            // right.
            if (ResourceContext.CalcEngineId != null)
            {
                if (!Authorization.TryAssertGlobalRight(Right.ViewCalcEngines))
                    return EmptyQuery;
                entityQuery.Query =
                    QueryContext.Entities.CalcEngineInstance.Load(
                        o => o.Id == ResourceContext.CalcEngineId.Value);
            }
            else
            {
                if (!Authorization.TryAssertGlobalRight(Right.ViewCalcEngines))
                    return EmptyQuery;
                entityQuery.Query =
                    QueryContext.Entities.CalcEngineInstance.Load(null, s => s.Name.Ascending() );
            }
            // This may be null, which GetResultsInternal treats as no references.
            entityQuery.ScheduleIntervalReferenceQuery = QueryContext.ViewFilter.TryGetQuery<CalcEngine2IntervalSubType, ScheduleIntervalTypeReference, ResourceFilter>(Resource.CalcEngineScheduleIntervalTypeReference);
            return entityQuery;
        }

        public class CalcEngineEntityQuery : EntityQuery
        {
            public IEnumerable<CalcEngineInstance> Query { get; set; }
            public EntityHandler<CalcEngine2IntervalSubType, ScheduleIntervalTypeReference, ResourceFilter>.EntityQuery ScheduleIntervalReferenceQuery { get; set; }

            protected override IEnumerable<KeyValuePair<CalcEngineInstance, CalcEngine>> GetResultsInternal()
            {
                // Engines are materialised, then every reference is fetched once and grouped by
                // CalcEngineId, so no query runs per engine.
                List<CalcEngineInstance> calcEngineInstances = Query.ToList();
                ListDictionary<int, ScheduleIntervalTypeReference> indexedReferences =
                    (ScheduleIntervalReferenceQuery != null
                        ? ScheduleIntervalReferenceQuery.GetResults()
                        : Enumerable.Empty<KeyValuePair<CalcEngine2IntervalSubType, ScheduleIntervalTypeReference>>()).ToListDictionaryByKey(c=>c.CalcEngineId);
                foreach (CalcEngineInstance calcEngineEntity in calcEngineInstances)
                {
                    // An engine whose stored URI no longer matches a cached type gets a null Type.
                    CalcEngineTypeIdentifier engineType =
                        QueryContext.CalcEngineCache.GetCalcEngineTypes().Where(
                            c => c.Uri == calcEngineEntity.CalcEngineType).
                            FirstOrNull();
                    CalcEngine resource = new CalcEngine
                    {
                        Id = calcEngineEntity.Id.ToIdentifierArray(),
                        Name = calcEngineEntity.Name,
                        Settings = calcEngineEntity.Settings,
                        Type = engineType != null ? engineType.Name : null,
                    };

                    // Engines without grouped references get a null array through the
                    // null-conditional.
                    CalcEngineReferenceCollection references = new CalcEngineReferenceCollection
                                                               {
                                                                   ScheduleIntervalTypeReferences = indexedReferences.TryGetValue2(calcEngineEntity.Id.Value)?.ToArray()
                                                               };
                    // References stay null unless at least one reference exists; a null or empty
                    // array both give null.
                    resource.References = references.ScheduleIntervalTypeReferences != null && references.ScheduleIntervalTypeReferences.Length > 0 ? references : null;
                    yield return QueryResult(calcEngineEntity, resource);
                }

            }
        }
    }
}
