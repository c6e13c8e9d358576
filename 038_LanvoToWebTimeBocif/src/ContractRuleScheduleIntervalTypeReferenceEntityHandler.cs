/*
 * Reads and writes RalnerelInstance2IntervalSubType rows as ScheduleIntervalTypeReference
 * resources, linking a contract rule to an interval subtype with a value. GetCacheKeys derives
 * lookup keys from the rule in ResourceContext, the value, and either the type's ids or its name
 * and category. CreateEntity resolves the interval type and saves a new row, and DeleteEntity
 * removes one. GetQuery selects the rows and the nested query class maps each one back to a
 * resource, reporting the subtype's name and its parent interval type's name as the category.
 * Reading without Contracts_Read returns an empty result, while writes require Contracts_Update.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Links a contract rule to a schedule interval subtype with a value; each link is one
    /// RalnerelInstance2IntervalSubType row.
    /// </summary>
    public class ContractRuleScheduleIntervalTypeReferenceEntityHandler
        : ManagedEntityHandler<RalnerelInstance2IntervalSubType, ScheduleIntervalTypeReference, ResourceFilter>
    {

        protected override IEnumerable<string> GetCacheKeys(ScheduleIntervalTypeReference resource)
        {
            // Without a rule in context, a set value and an interval type, nothing is yielded.
            if (ResourceContext.ContractRuleId == null || !resource.ValueSpecified || resource.ScheduleIntervalType == null) yield break;
            if (resource.ScheduleIntervalType.Id != null)
            {
                foreach (var id in resource.ScheduleIntervalType.Id)
                {
                    // One key is yielded per identifier; rule 7, value 2 and an id with source "A"
                    // and value "5" give "7$2$A$5".
                    yield return CacheKey("ContractRuleId+Value+IntervalTypeId",
                        ResourceContext.ContractRuleId + "$" + resource.Value + "$" + id.Source + "$" + id.Value);
                }
            }
            // A name alone is not enough for this key; both name and category must be present,
            // because a subtype name is paired with its parent type's name.
            if (resource.ScheduleIntervalType.Name != null && resource.ScheduleIntervalType.Category != null)
            {
                yield return CacheKey("ContractRuleId+Value+IntervalNameCategory",
                    ResourceContext.ContractRuleId + "$" + resource.Value + "$" + resource.ScheduleIntervalType.Name + "$" + resource.ScheduleIntervalType.Category);
            }
        }

        protected override RalnerelInstance2IntervalSubType CreateEntity(ScheduleIntervalTypeReference resource)
        {
            Authorization.AssertGlobalRight(Rights.Contracts_Update);
            var entity = QueryContext.Entities.RalnerelInstance2IntervalSubType.New();
            // The rule id comes only from the context; when it is missing, the create throws
            // before the interval type is resolved.
            entity.RalnerelInstanceId = ResourceContext.ContractRuleId ?? throw ValueMissingException.ForResource<ScheduleIntervalTypeReference>("ContractRule");
            // CreateOrUpdate on the supplied interval type returns the subtype id stored here, so
            // the type exists before the link row is saved.
            entity.IntervalSubTypeId = (resource.ScheduleIntervalType ?? throw ValueMissingException.ForResource<ScheduleIntervalTypeReference>("ScheduleIntervalType")).CreateOrUpdate();
            // An unset value is stored as 0.
            entity.Value = resource.ValueSpecified ? resource.Value : 0;
            entity.Save();
            return entity;
        }

        protected override void UpdateEntity(ScheduleIntervalTypeReference resource, RalnerelInstance2IntervalSubType entity)
        {
        }

        protected override void DeleteEntity(ScheduleIntervalTypeReference resourceToDelete, RalnerelInstance2IntervalSubType entityToDelete)
        {
            Authorization.AssertGlobalRight(Rights.Contracts_Update);
            entityToDelete.Delete();
        }

        /// <summary>
        /// Brings along the subtype and its parent interval type with each row, both of which the
        /// mapping reads for name and category.
        /// </summary>
        readonly Include<RalnerelInstance2IntervalSubType.Operands> include =
            new Include<RalnerelInstance2IntervalSubType.Operands>(
                i => i
                    .IntervalSubTypeOrNull
                    & i.IntervalSubTypeOrNull.IntervalTypeOrNull
            );

        public override EntityQuery GetQuery()
        {
            // Lacking the read right yields the empty query rather than an exception.
            if (!Authorization.TryAssertGlobalRight(Rights.Contracts_Read)) return EmptyQuery;
            var query = new ContractRuleScheduleIntervalTypeReferenceEntityQuery();
            // A rule in context is preferred; otherwise a contract narrows the rows through the
            // linked RalnerelInstance, and with neither all rows are loaded.
            if (ResourceContext.ContractRuleId != null)
            {
                query.Query = QueryContext
                    .Entities
                    .RalnerelInstance2IntervalSubType
                    .Load(o => o.RalnerelInstanceId == ResourceContext.ContractRuleId.Value, include);
            }
            else if (ResourceContext.ContractId != null)
            {
                query.Query = QueryContext
                    .Entities
                    .RalnerelInstance2IntervalSubType
                    .Load(o => o.RalnerelInstanceOrNull.ContractId == ResourceContext.ContractId, include);
            }
            else
            {
                query.Query = QueryContext
                    .Entities
                    .RalnerelInstance2IntervalSubType
                    .Load(null, include);
            }
            return query;
        }

        public class ContractRuleScheduleIntervalTypeReferenceEntityQuery
            : EntityQuery
        {
            public IEnumerable<RalnerelInstance2IntervalSubType> Query { get; set; }

            protected override IEnumerable<KeyValuePair<RalnerelInstance2IntervalSubType, ScheduleIntervalTypeReference>> GetResultsInternal()
            {
                // Each row becomes a resource with ValueSpecified true, its subtype id as
                // identifier, the subtype name, and the parent type's name as Category, matching
                // the two key shapes in GetCacheKeys.
                return Query
                    .Select(q => QueryResult(
                        q,
                        new ScheduleIntervalTypeReference
                        {
                            Value = q.Value,
                            ValueSpecified = true,
                            ScheduleIntervalType = new ScheduleIntervalType
                            {
                                Id = q.IntervalSubTypeId.ToIdentifierArray(),
                                Name = q.IntervalSubType.Name,
                                Category = q.IntervalSubType.IntervalType.Name
                            }
                        })
                    );
            }
        }
    }
}
