/*
 * Reads and writes Contract2IntervalSubType rows as ScheduleIntervalTypeReference resources,
 * attaching interval subtypes with a value directly to a contract rather than to a contract rule.
 * GetCacheKeys forms lookup keys from the contract in ResourceContext, the value, and the type's
 * ids or its name with category. CreateEntity resolves the interval type and saves a row, and
 * DeleteEntity removes one. GetQuery loads either the current contract's rows or all rows, and the
 * nested query class maps each row back to a resource. Writes assert Contracts_Update, and reads
 * without Contracts_Read return nothing.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ContractScheduleIntervalTypeReferenceEntityHandler
        : ManagedEntityHandler<Contract2IntervalSubType, ScheduleIntervalTypeReference, ResourceFilter>
    {

        protected override IEnumerable<string> GetCacheKeys(ScheduleIntervalTypeReference resource)
        {
            // Keys need a contract in context, a set value and an interval type; otherwise none
            // are yielded.
            if (ResourceContext.ContractId == null || !resource.ValueSpecified || resource.ScheduleIntervalType == null) yield break;
            if (resource.ScheduleIntervalType.Id != null)
            {
                foreach (var id in resource.ScheduleIntervalType.Id)
                {
                    // One key per identifier; contract 4, value 1 and an id with source "A" and
                    // value "9" give "4$1$A$9".
                    yield return CacheKey("ContractId+Value+IntervalTypeId",
                        ResourceContext.ContractId + "$" + resource.Value + "$" + id.Source + "$" + id.Value);
                }
            }
            // Name and category must both be present, since a subtype name is identified together
            // with its parent type's name.
            if (resource.ScheduleIntervalType.Name != null && resource.ScheduleIntervalType.Category != null)
            {
                yield return CacheKey("ContractId+Value+IntervalNameCategory",
                    ResourceContext.ContractId + "$" + resource.Value + "$" + resource.ScheduleIntervalType.Name + "$" + resource.ScheduleIntervalType.Category);
            }
        }

        protected override Contract2IntervalSubType CreateEntity(ScheduleIntervalTypeReference resource)
        {
            Authorization.AssertGlobalRight(Rights.Contracts_Update);
            var entity = QueryContext.Entities.Contract2IntervalSubType.New();
            // The contract id comes from the context alone; a missing contract throws before the
            // interval type is resolved.
            entity.ContractId = ResourceContext.ContractId ?? throw ValueMissingException.ForResource<ScheduleIntervalTypeReference>("Contract");
            // The id returned by CreateOrUpdate on the supplied interval type links the row, so
            // the type is resolved or written first.
            entity.IntervalSubTypeId = (resource.ScheduleIntervalType ?? throw ValueMissingException.ForResource<ScheduleIntervalTypeReference>("ScheduleIntervalType")).CreateOrUpdate();
            // An unset value is stored as 0.
            entity.Value = resource.ValueSpecified ? resource.Value : 0;
            entity.Save();
            return entity;
        }

        protected override void UpdateEntity(ScheduleIntervalTypeReference resource, Contract2IntervalSubType entity)
        {
        }

        protected override void DeleteEntity(ScheduleIntervalTypeReference resourceToDelete, Contract2IntervalSubType entityToDelete)
        {
            Authorization.AssertGlobalRight(Rights.Contracts_Update);
            entityToDelete.Delete();
        }

        /// <summary>
        /// Brings along the subtype and its parent interval type with each row, since the mapping
        /// reads both names.
        /// </summary>
        readonly Include<Contract2IntervalSubType.Operands> include =
            new Include<Contract2IntervalSubType.Operands>(
                i => i
                    .IntervalSubTypeOrNull
                    & i.IntervalSubTypeOrNull.IntervalTypeOrNull
            );

        public override EntityQuery GetQuery()
        {
            // No read right means the empty query, not an exception.
            if (!Authorization.TryAssertGlobalRight(Rights.Contracts_Read)) return EmptyQuery;
            var query = new ContractScheduleIntervalTypeReferenceEntityQuery();
            // Only a contract in context filters the rows; without one, every contract's links are
            // loaded.
            if (ResourceContext.ContractId != null)
            {
                query.Query = QueryContext
                    .Entities
                    .Contract2IntervalSubType
                    .Load(o => o.ContractId == ResourceContext.ContractId.Value, include);
            }
            else
            {
                query.Query = QueryContext
                    .Entities
                    .Contract2IntervalSubType
                    .Load(null, include);
            }
            return query;
        }

        public class ContractScheduleIntervalTypeReferenceEntityQuery
            : EntityQuery
        {
            public IEnumerable<Contract2IntervalSubType> Query { get; set; }

            protected override IEnumerable<KeyValuePair<Contract2IntervalSubType, ScheduleIntervalTypeReference>> GetResultsInternal()
            {
                // Rows map with ValueSpecified true, the subtype id as identifier, and the parent
                // type's name as Category, so read resources produce the same keys as
                // GetCacheKeys.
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
