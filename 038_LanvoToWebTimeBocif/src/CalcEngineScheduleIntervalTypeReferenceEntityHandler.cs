/*
 * Stores links between a calc engine and a schedule interval subtype, each carrying a numeric
 * value. Cache keys, creation and the single-engine query all depend on the engine id in
 * ResourceContext. Creating a link also creates or updates the referenced schedule interval type
 * through its own handler, and stores the returned id. Queries map each link back to a reference
 * whose category is the name of the subtype's parent interval type.
 */
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Transformations;
using LanvoTo.Entities;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    public class CalcEngineScheduleIntervalTypeReferenceEntityHandler :
        ManagedEntityHandler<CalcEngine2IntervalSubType, ScheduleIntervalTypeReference, ResourceFilter>
    {
        protected override IEnumerable<string> GetCacheKeys(ScheduleIntervalTypeReference resource)
        {
            // Keys are produced only when the context has an engine id, a value is specified and
            // an interval type is given. For example, engine 7, value 3 and an id with Source "S"
            // and Value "12" give "7$3$S$12".
            if (ResourceContext.CalcEngineId != null && resource.ValueSpecified && resource.ScheduleIntervalType != null)
            {
                if (resource.ScheduleIntervalType.Id != null)
                    foreach (var key in resource.ScheduleIntervalType.Id)
                    {
                        yield return CacheKey("CalcEngineId+Value+IntervalTypeId", ResourceContext.CalcEngineId + "$" + resource.Value + "$" + key.Source + "$" + key.Value);
                    }
                // The name and category key needs both parts; either one alone yields no key.
                if (resource.ScheduleIntervalType.Name != null && resource.ScheduleIntervalType.Category != null)
                {
                    yield return CacheKey("CalcEngineId+Value+IntervalNameCategory", ResourceContext.CalcEngineId + "$" + resource.Value + "$" + resource.ScheduleIntervalType.Name + "$" + resource.ScheduleIntervalType.Category);
                }
            }
        }

        protected override CalcEngine2IntervalSubType CreateEntity(ScheduleIntervalTypeReference resource)
        {
            // The edit right is checked before a new entity is instantiated.
            Authorization.AssertGlobalRight(Right.EditCalcEngineSettings);
            CalcEngine2IntervalSubType entity = QueryContext.Entities.CalcEngine2IntervalSubType.New();
            // The engine id comes only from the context, not the resource; without it creation
            // throws before anything is saved.
            if (ResourceContext.CalcEngineId == null) throw ValueMissingException.ForResource<ScheduleIntervalTypeReference>("CalcEngine");
            entity.CalcEngineId = ResourceContext.CalcEngineId.Value;
            if (resource.ScheduleIntervalType == null) throw ValueMissingException.ForResource<ScheduleIntervalTypeReference>("ScheduleIntervalType");
            // The interval type is written first, and its returned id becomes the link's subtype.
            entity.IntervalSubTypeId = Resource.ScheduleIntervalType.CreateOrUpdate(resource.ScheduleIntervalType);
            // An unspecified value is stored as 0.
            entity.Value = resource.ValueSpecified ? resource.Value : 0;
            entity.Save();
            return entity;
        }

        protected override void UpdateEntity(ScheduleIntervalTypeReference resource, CalcEngine2IntervalSubType entity)
        {
        }

        protected override void DeleteEntity(ScheduleIntervalTypeReference resourceToDelete, CalcEngine2IntervalSubType entityToDelete)
        {
            Authorization.AssertGlobalRight(Right.EditCalcEngineSettings);
            entityToDelete.Delete();
        }

        /// <summary>
        /// Loads the subtype and its parent interval type, whose names GetResultsInternal reads for
        /// Name and Category.
        /// </summary>
        private Include<CalcEngine2IntervalSubType.Operands> include =
            new Include<CalcEngine2IntervalSubType.Operands>(i => i.IntervalSubTypeOrNull & i.IntervalSubTypeOrNull.IntervalTypeOrNull);

        public override EntityQuery GetQuery()
        {
            // Without the view right no links are returned at all.
            if (!Authorization.TryAssertGlobalRight(Right.ViewCalcEngines))
            {
                return EmptyQuery;
            }
            CalcEngineScheduleIntervalTypeReferenceEntityQuery entityQuery = new CalcEngineScheduleIntervalTypeReferenceEntityQuery();
            // With an engine in context only its links load; otherwise links of every engine load.
            if (ResourceContext.CalcEngineId != null)
            {
                entityQuery.Query = QueryContext.Entities.CalcEngine2IntervalSubType.Load(
                    o => o.CalcEngineId == ResourceContext.CalcEngineId.Value, include);
            }

            else
            {
                entityQuery.Query = QueryContext.Entities.CalcEngine2IntervalSubType.Load(null, include);
            }

            return entityQuery;
        }

        public class CalcEngineScheduleIntervalTypeReferenceEntityQuery : EntityQuery
        {
            public IEnumerable<CalcEngine2IntervalSubType> Query { get; set; }

            protected override IEnumerable<KeyValuePair<CalcEngine2IntervalSubType, ScheduleIntervalTypeReference>> GetResultsInternal()
            {
                // Output always marks the value as specified, even when 0 was stored because none
                // was given on create.
                return Query.Select(
                    q => QueryResult(q, new ScheduleIntervalTypeReference
                                        {
                                            Value = q.Value, ValueSpecified = true,
                                            ScheduleIntervalType = new ScheduleIntervalType
                                                                    {
                                                                        Id = q.IntervalSubTypeId.ToIdentifierArray(),
                                                                        Name = q.IntervalSubType.Name,
                                                                        Category = q.IntervalSubType.IntervalType.Name,
                                                                    },
                                        }
                    ));
            }
        }
    }
}
