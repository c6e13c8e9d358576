/*
 * Maps ContractRule resources to and from RalnerelInstance entities for create, update, delete and
 * query, scoped by the contract id held in ResourceContext. The constructor sets up two lookups:
 * by identifier, or by contract plus name. GetCacheKeys produces cache keys that follow the same
 * two lookups. Create and update resolve the type name against the contract cache's rule types and
 * store that type's Uri, set Filter.Id, and then pass the reference collections and intervals to
 * the sub-resource handlers. Delete removes the link rows before the instance itself. Every write
 * invalidates the contract cache and notifies the parent Contract resource.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Handles rule instances that belong to a contract, together with their named-period,
    /// schedule-interval-type, account and registration-reason references and their interval rules.
    /// </summary>
    public class ContractRuleEntityHandler : ManagedEntityHandler<RalnerelInstance, ContractRule, IdentifierResourceFilter>
    {
        public ContractRuleEntityHandler()
        {
            // LoadById returns the first instance with a matching Id, or null. LoadByOther returns
            // null without querying when there is no contract id in context or the name is empty,
            // so such a rule can only be found by id.
            Loader = new EntityLoader
                {
                    LoadById = id => QueryContext.Entities.RalnerelInstance.Load(o => o.Id == id).FirstOrNull(),
                    LoadByOther = r => ResourceContext.ContractId == null || string.IsNullOrEmpty(r.Name)
                        ? null
                        : QueryContext.Entities.RalnerelInstance.Load(o => o.ContractId == ResourceContext.ContractId.Value && o.Name == r.Name).FirstOrNull()
                };
            GetIdentifiers = r => r.Id;
        }

        /// <summary>
        /// The keys match the two Loader lookups: one "Id" key per identifier, and one
        /// "Contract+Name" key only when both the contract id and the name are present.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(ContractRule resource)
        {
            if (resource.Id != null)
            {
                foreach (Identifier id in resource.Id)
                {
                    yield return CacheKey("Id", id);
                }
            }
            if (ResourceContext.ContractId.HasValue && !string.IsNullOrEmpty(resource.Name))
            {
                // For contract 7 and name "Overtime" the key value is "7#Overtime".
                yield return CacheKey("Contract+Name", ResourceContext.ContractId.Value + "#" + resource.Name);
            }
        }

        protected override RalnerelInstance CreateEntity(ContractRule resource)
        {
            // The edit right is checked before anything is created or validated.
            Authorization.AssertGlobalRight(RightsAttribute.EditContractRule);

            // The entity is created before validation, but every check below throws before Save,
            // so a rejected resource is never stored.
            RalnerelInstance ralnerelInstance = QueryContext.Entities.RalnerelInstance.New();

            // A contract is required because ContractId is copied from the context and not from
            // the resource.
            if (ResourceContext.ContractId == null)
            {
                throw ValueMissingException.ForResource<ContractRule>("Contract");
            }
            ralnerelInstance.ContractId = ResourceContext.ContractId.Value;
            // An empty name leaves the entity's Name unset.
            if (!string.IsNullOrEmpty(resource.Name))
            {
                ralnerelInstance.Name = resource.Name;
            }
            // Options are copied as given, including null.
            ralnerelInstance.Config = resource.Options;
            if (string.IsNullOrEmpty(resource.Type))
            {
                throw ValueMissingException.ForResource<ContractRule>("Type");
            }
            // The type is matched by name, and the first match wins. Only its Uri is stored, and
            // GetResultsInternal maps the Uri back to the name when reading.
            var ruleType = QueryContext.ContractCache.GetRuleTypes().Where(r => r.Name == resource.Type).FirstOrNull();
            if (ruleType == null)
            {
                throw new InvalidValueException(Localization.GetText(Texts.UnknownContractRuleType));
            }
            ralnerelInstance.UriConfig = ruleType.Uri;
            // A rule is active only when the flag is both specified and true. For example,
            // IsActive true with IsActiveSpecified false gives an inactive rule.
            if (resource.IsActiveSpecified && resource.IsActive)
            {
                ralnerelInstance.IsActive = true;
            }
            else
            {
                ralnerelInstance.IsActive = false;
            }

            // Save comes first so that Id has a value for Filter.Id and the creation notice. The
            // child collections are created only after Filter.Id holds the new id.
            ralnerelInstance.Save();
            Filter.Id.Set(ralnerelInstance.Id);
            Notify.ResourceCreated(this, ralnerelInstance.Id.Value);

            // References are optional, but RuleInterval is always passed on, even when it is null.
            if (resource.References != null)
            {
                Resource.ContractRuleNamedPeriodReference.CreateCollection(resource.References.NamedPeriodReferences);
                Resource.ContractRuleScheduleIntervalTypeReference.CreateCollection(resource.References.ScheduleIntervalTypeReferences);
                Resource.ContractRuleAccountReference.CreateCollection(resource.References.AccountReferences);
                Resource.ContractRuleRegistrationReasonReference.CreateCollection(resource.References.RegistrationReasonReferences);
            }

            Resource.ContractRuleInterval.CreateCollection(resource.RuleInterval);

            // The cache is invalidated after every child row is written, and then the parent
            // Contract is told that a sub-resource changed.
            QueryContext.ContractCache.InvalidateContract(ralnerelInstance.ContractId);
            Notify.SubResourceUpdated(Resource.Contract, ralnerelInstance.ContractId, this);

            return ralnerelInstance;
        }

        protected override void UpdateEntity(ContractRule resource, RalnerelInstance entity)
        {
            Authorization.AssertGlobalRight(RightsAttribute.EditContractRule);

            // A null name means keep the current one. An empty string is not null, so unlike
            // create it does overwrite the name.
            if (resource.Name != null && resource.Name != entity.Name)
            {
                entity.Name = resource.Name;
            }

            // A null Type keeps the current Uri. An unknown type throws before Save, so earlier
            // in-memory changes such as a new name are not saved.
            if (resource.Type != null)
            {
                var ruleType = QueryContext.ContractCache.GetRuleTypes().Where(r => r.Name == resource.Type).FirstOrNull();
                if (ruleType == null)
                {
                    throw new InvalidValueException(Localization.GetText(Texts.UnknownContractRuleType));
                }
                if (ruleType.Uri != entity.UriConfig)
                {
                    entity.UriConfig = ruleType.Uri;
                }
            }

            // A null Options value keeps the stored config, so an update cannot clear it.
            if (resource.Options != null && resource.Options != entity.Config)
            {
                entity.Config = resource.Options;
            }

            // The active flag changes only when IsActiveSpecified is set. Otherwise the stored
            // value is kept.
            if (resource.IsActiveSpecified && resource.IsActive != entity.IsActive)
            {
                entity.IsActive = resource.IsActive;
            }

            // Filter.Id is set before the child collections are updated, in the same order as in
            // create.
            Filter.Id.Set(entity.Id);
            Notify.ResourceUpdated(this, entity.Id.Value);

            if (resource.References != null)
            {
                Resource.ContractRuleNamedPeriodReference.UpdateCollection(resource.References.NamedPeriodReferences);
                Resource.ContractRuleScheduleIntervalTypeReference.UpdateCollection(resource.References.ScheduleIntervalTypeReferences);
                Resource.ContractRuleAccountReference.UpdateCollection(resource.References.AccountReferences);
                Resource.ContractRuleRegistrationReasonReference.UpdateCollection(resource.References.RegistrationReasonReferences);
            }

            Resource.ContractRuleInterval.UpdateCollection(resource.RuleInterval);

            QueryContext.ContractCache.InvalidateContract(entity.ContractId);
            Notify.SubResourceUpdated(Resource.Contract, entity.ContractId, this);

            // The entity is saved last, after the child updates, the cache invalidation and the
            // notifications.
            entity.Save();
        }

        protected override void DeleteEntity(ContractRule resourceToDelete, RalnerelInstance entityToDelete)
        {
            Authorization.AssertGlobalRight(RightsAttribute.EditContractRule);

            // Filter.Id also supplies the id for the deletion notice after the entity is gone.
            Filter.Id.Set(entityToDelete.Id.Value);

            // All link rows and interval rules that point at this instance are removed before the
            // instance itself.
            QueryContext.Entities.RalnerelInstance2NamedDateSet.Delete(o => o.RalnerelInstanceId == entityToDelete.Id.Value);
            QueryContext.Entities.RalnerelInstance2IntervalSubType.Delete(o => o.RalnerelInstanceId == entityToDelete.Id.Value);
            QueryContext.Entities.RalnerelInstance2Account.Delete(o => o.RalnerelInstanceId == entityToDelete.Id.Value);
            QueryContext.Entities.RalnerelInstance2RegistrationReason.Delete(o => o.RalnerelInstanceId == entityToDelete.Id.Value);
            QueryContext.Entities.RalnerelIntervalRule.Delete(r => r.RalnerelInstanceId == entityToDelete.Id.Value);

            entityToDelete.Delete();

            Notify.ResourceDeleted(this, Filter.Id.Value);
            // ContractId is read from the in-memory entity after its deletion, to invalidate and
            // notify the owning contract.
            QueryContext.ContractCache.InvalidateContract(entityToDelete.ContractId);
            Notify.SubResourceUpdated(Resource.Contract, entityToDelete.ContractId, this);
        }

        public override EntityHandler<RalnerelInstance, ContractRule, IdentifierResourceFilter>.EntityQuery GetQuery()
        {
            // A caller without the read right gets EmptyQuery instead of an exception.
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.ReadContractRule))
            {
                return EmptyQuery;
            }

            // With a contract in context only that contract's rules are loaded. Otherwise a null
            // predicate loads every rule. Both are sorted by name. The child queries come from
            // ViewFilter.TryGetQuery.
            ContractRuleEntityQuery session = new ContractRuleEntityQuery
                {
                    Query = ResourceContext.ContractId.HasValue
                        ? QueryContext.Entities.RalnerelInstance.Load(o => o.ContractId == ResourceContext.ContractId.Value,
                                                                  s => s.Name.Ascending())
                        : QueryContext.Entities.RalnerelInstance.Load((PRITANEX.Shared.Orm.Predicate<RalnerelInstance.Operands>)null, s => s.Name.Ascending()),
                    NamedPeriodReferenceQuery = QueryContext.ViewFilter.TryGetQuery<RalnerelInstance2NamedDateSet, NamedPeriodReference, ResourceFilter>(Resource.ContractRuleNamedPeriodReference),
                    ScheduleIntervalReferenceQuery = QueryContext.ViewFilter.TryGetQuery<RalnerelInstance2IntervalSubType, ScheduleIntervalTypeReference, ResourceFilter>(Resource.ContractRuleScheduleIntervalTypeReference),
                    AccountReferenceQuery = QueryContext.ViewFilter.TryGetQuery<RalnerelInstance2Account, AccountReference, ResourceFilter>(Resource.ContractRuleAccountReference),
                    RegistrationReasonReferenceQuery = QueryContext.ViewFilter.TryGetQuery<RalnerelInstance2RegistrationReason, RegistrationReasonReference, ResourceFilter>(Resource.ContractRuleRegistrationReasonReference),
                    RuleIntervalQuery = QueryContext.ViewFilter.TryGetQuery<RalnerelIntervalRule, ContractRuleInterval, ResourceFilter>(Resource.ContractRuleInterval)
                };
            return session;
        }

        /// <summary>
        /// Holds the main instance query and one query per child kind. Results are joined in memory
        /// by RalnerelInstanceId.
        /// </summary>
        public class ContractRuleEntityQuery : EntityHandler<RalnerelInstance, ContractRule, IdentifierResourceFilter>.EntityQuery
        {
            public IEnumerable<RalnerelInstance> Query { get; set; }
            public EntityHandler<RalnerelInstance2NamedDateSet, NamedPeriodReference, ResourceFilter>.EntityQuery NamedPeriodReferenceQuery { get; set; }
            public EntityHandler<RalnerelInstance2IntervalSubType, ScheduleIntervalTypeReference, ResourceFilter>.EntityQuery ScheduleIntervalReferenceQuery { get; set; }
            public EntityHandler<RalnerelInstance2Account, AccountReference, ResourceFilter>.EntityQuery AccountReferenceQuery { get; set; }
            public EntityHandler<RalnerelInstance2RegistrationReason, RegistrationReasonReference, ResourceFilter>.EntityQuery RegistrationReasonReferenceQuery { get; set; }
            public EntityHandler<RalnerelIntervalRule, ContractRuleInterval, ResourceFilter>.EntityQuery RuleIntervalQuery { get; set; }

            #region Base Overrides

            protected override IEnumerable<KeyValuePair<RalnerelInstance, ContractRule>> GetResultsInternal()
            {
                // The instances are materialised once into a list before the child results are
                // indexed.
                List<RalnerelInstance> ralnerelInstances = Query.ToList();

                // Each child query's results are grouped by owning instance id, so building each
                // resource needs only dictionary lookups.
                ListDictionary<int, NamedPeriodReference> namedPeriodReferences = NamedPeriodReferenceQuery.GetIndexedResultsOrNull((RalnerelInstance2NamedDateSet n) => n.RalnerelInstanceId);
                ListDictionary<int, ScheduleIntervalTypeReference> scheduleIntervalReferences = ScheduleIntervalReferenceQuery.GetIndexedResultsOrNull((RalnerelInstance2IntervalSubType r) => r.RalnerelInstanceId);
                ListDictionary<int, AccountReference> accountReferences = AccountReferenceQuery.GetIndexedResultsOrNull((RalnerelInstance2Account r) => r.RalnerelInstanceId);
                ListDictionary<int, RegistrationReasonReference> registrationReferences = RegistrationReasonReferenceQuery.GetIndexedResultsOrNull((RalnerelInstance2RegistrationReason r) => r.RalnerelInstanceId);
                ListDictionary<int, ContractRuleInterval> ruleIntervals = RuleIntervalQuery.GetIndexedResultsOrNull((RalnerelIntervalRule r) => r.RalnerelInstanceId);

                foreach (var ralnerelInstance in ralnerelInstances)
                {
                    // The rule type is found by Uri. A Uri with no cached type gives a null Type
                    // instead of an error.
                    var ruleType = QueryContext.ContractCache.GetRuleTypes().Where(r => r.Uri == ralnerelInstance.UriConfig).FirstOrNull();
                    // References is built only when the named-period index exists. GetArrayOrEmpty
                    // gives an instance with no rows an empty array. IsActiveSpecified is always
                    // true, so a resource that is read and then sent back to update keeps its
                    // active flag.
                    var resource = new ContractRule
                        {
                            Id = ralnerelInstance.Id.Value.ToIdentifierArray(),
                            Name = ralnerelInstance.Name,
                            Options = ralnerelInstance.Config,
                            Type = ruleType == null ? null : ruleType.Name,
                            References = namedPeriodReferences == null ? null : new ContractReferenceCollection()
                                {
                                    NamedPeriodReferences = namedPeriodReferences.GetArrayOrEmpty(ralnerelInstance.Id.Value),
                                    ScheduleIntervalTypeReferences = scheduleIntervalReferences.GetArrayOrEmpty(ralnerelInstance.Id.Value),
                                    AccountReferences = accountReferences.GetArrayOrEmpty(ralnerelInstance.Id.Value),
                                    RegistrationReasonReferences = registrationReferences.GetArrayOrEmpty(ralnerelInstance.Id.Value)
                                },
                            RuleInterval = ruleIntervals.GetArrayOrEmpty(ralnerelInstance.Id.Value),
                            IsActive = ralnerelInstance.IsActive,
                            IsActiveSpecified = true
                        };
                    // Pairs are yielded one at a time as the list is walked, each entity with the
                    // resource built from it.
                    yield return new KeyValuePair<RalnerelInstance, ContractRule>(ralnerelInstance, resource);
                }
            }
            #endregion
        }
    }
}
