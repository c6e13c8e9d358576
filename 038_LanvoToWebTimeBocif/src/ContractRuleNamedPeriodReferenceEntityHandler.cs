/*
 * Reads and writes RalnerelInstance2NamedDateSet rows as NamedPeriodReference resources, so a
 * contract rule's named periods can be listed, created and removed. GetCacheKeys builds lookup
 * keys from the rule in ResourceContext, the value, and the period's ids or name. CreateEntity
 * resolves the period and saves a new row, and DeleteEntity removes one. GetQuery chooses which
 * rows to load and hands them to the nested query class, which turns each row into a resource.
 * Creating and deleting assert Contracts_Update, while reading without Contracts_Read returns an
 * empty result.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Links a contract rule to a named date period with a value; each link is one
    /// RalnerelInstance2NamedDateSet row.
    /// </summary>
    public class ContractRuleNamedPeriodReferenceEntityHandler
        : ManagedEntityHandler<RalnerelInstance2NamedDateSet, NamedPeriodReference, ResourceFilter>
    {

        protected override IEnumerable<string> GetCacheKeys(NamedPeriodReference resource)
        {
            // No keys are produced unless a rule is in context, the value was set and a period is
            // given, so such a resource has no key to be matched by.
            if (ResourceContext.ContractRuleId == null || !resource.ValueSpecified || resource.NamedPeriod == null) yield break;
            if (resource.NamedPeriod.Id != null)
            {
                foreach (var id in resource.NamedPeriod.Id)
                {
                    // One key is yielded per identifier of the period; for rule 7, value 3 and an
                    // id with source "A" and value "12", the key text is "7$3$A$12".
                    yield return CacheKey("ContractRuleId+Value+NamedPeriodId",
                        ResourceContext.ContractRuleId + "$" + resource.Value + "$" + id.Source + "$" + id.Value);
                }
            }
            // The name key comes in addition to any id keys, so a resource carrying both can match
            // on either.
            if (resource.NamedPeriod.Name != null)
            {
                yield return CacheKey("ContractRuleId+Value+NamedPeriodName",
                    ResourceContext.ContractRuleId + "$" + resource.Value + "$" + resource.NamedPeriod.Name);
            }
        }

        protected override RalnerelInstance2NamedDateSet CreateEntity(NamedPeriodReference resource)
        {
            Authorization.AssertGlobalRight(Rights.Contracts_Update);
            var entity = QueryContext.Entities.RalnerelInstance2NamedDateSet.New();
            // The rule is taken from the context, not from the resource; if it is absent, the
            // create stops before the period is touched.
            entity.RalnerelInstanceId = ResourceContext.ContractRuleId ?? throw ValueMissingException.ForResource<NamedPeriodReference>("ContractRule");
            // CreateOrUpdate on the supplied period returns the dataset id stored in this row, so
            // the period is written or resolved before the link itself is saved.
            entity.DatesetId = (resource.NamedPeriod ?? throw ValueMissingException.ForResource<NamedPeriodReference>("NamedPeriod")).CreateOrUpdate();
            // An unset value is stored as 0.
            entity.Value = resource.ValueSpecified ? resource.Value : 0;
            entity.Save();
            return entity;
        }

        protected override void UpdateEntity(NamedPeriodReference resource, RalnerelInstance2NamedDateSet entity)
        {
        }

        protected override void DeleteEntity(NamedPeriodReference resourceToDelete, RalnerelInstance2NamedDateSet entityToDelete)
        {
            Authorization.AssertGlobalRight(Rights.Contracts_Update);
            entityToDelete.Delete();
        }

        /// <summary>
        /// Names the related dataset so it is brought along with each loaded row, which the mapping
        /// reads for the period name.
        /// </summary>
        readonly Include<RalnerelInstance2NamedDateSet.Operands> include =
            new Include<RalnerelInstance2NamedDateSet.Operands>(
                i => i
                    .DatesetOrNull
            );

        public override EntityQuery GetQuery()
        {
            // A missing read right gives the empty query instead of throwing, unlike the create
            // and delete paths.
            if (!Authorization.TryAssertGlobalRight(Rights.Contracts_Read)) return EmptyQuery;
            var query = new ContractNamedPeriodReferenceEntityQuery();
            // A rule in context takes precedence over a contract; with neither, every row is
            // loaded.
            if (ResourceContext.ContractRuleId != null)
            {
                query.Query = QueryContext
                    .Entities
                    .RalnerelInstance2NamedDateSet
                    .Load(o => o.RalnerelInstanceId == ResourceContext.ContractRuleId.Value, include);
            }
            else if (ResourceContext.ContractId != null)
            {
                // Filters through the linked RalnerelInstance, so the links of all rules belonging
                // to that contract are returned.
                query.Query = QueryContext
                    .Entities
                    .RalnerelInstance2NamedDateSet
                    .Load(o => o.RalnerelInstanceOrNull.ContractId == ResourceContext.ContractId, include);
            }
            else
            {
                query.Query = QueryContext
                    .Entities
                    .RalnerelInstance2NamedDateSet
                    .Load(null, include);
            }
            return query;
        }

        public class ContractNamedPeriodReferenceEntityQuery
            : EntityQuery
        {
            public IEnumerable<RalnerelInstance2NamedDateSet> Query { get; set; }

            protected override IEnumerable<KeyValuePair<RalnerelInstance2NamedDateSet, NamedPeriodReference>> GetResultsInternal()
            {
                // Each row maps with ValueSpecified set to true and the dataset id as the period's
                // identifier, so read resources pass the first check in GetCacheKeys.
                return Query
                    .Select(q => QueryResult(
                        q,
                        new NamedPeriodReference
                        {
                            Value = q.Value,
                            ValueSpecified = true,
                            NamedPeriod = new NamedPeriod
                            {
                                Id = q.DatesetId.ToIdentifierArray(),
                                Name = q.Dateset.Name
                            }
                        })
                    );
            }
        }
    }
}
