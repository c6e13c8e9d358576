/*
 * Maps links between a contract rule and an account (RalnerelInstance2Account rows) to
 * AccountReference resources and back. CreateEntity takes the rule id from ResourceContext,
 * creates or updates the account through Resource.Account, and saves the link with its value.
 * GetQuery picks its filter from the context: by rule, else by the rule's contract, else none. The
 * nested query turns each loaded row into a reference holding a TimeAccount or a UnitAccount.
 * Writing needs the contract management right, and reading needs the contract view right.
 */
namespace LanvoTo.WebTime.Bocif
{
    using System;
    using System.Collections.Generic;
    using PRITANEX.Collections;
    using PRITANEX.Shared.Orm;
    using LanvoTo.Entities;
    using LanvoTo.Transformations;

    /// <exclude />
    public class ContractRuleAccountReferenceEntityHandler : ManagedEntityHandler<RalnerelInstance2Account, AccountReference, ResourceFilter>
    {
        /// <summary>
        /// Eager-loads the account and its account group, because every result reads the account's
        /// fields and its group name.
        /// </summary>
        Include<RalnerelInstance2Account.Operands> include = new Include<RalnerelInstance2Account.Operands>(i =>
            i.AccountOrNull &
            i.AccountOrNull.AccountGroupOrNull);

        protected override IEnumerable<string> GetCacheKeys(AccountReference resource)
        {
            // Cache keys need both a rule id in the context and a specified value; without either,
            // nothing is yielded.
            if (ResourceContext.ContractRuleId != null && resource.ValueSpecified)
            {
                if (resource.Item != null)
                {
                    var account = resource.Item;
                    if (account.Id != null)
                    {
                        // Each identifier gives its own key. For rule 5, value 2 and an identifier
                        // with source S and value B, the key text is 5$2$S$B.
                        foreach (var identifier in account.Id)
                        {
                            yield return CacheKey("ContractRuleId+Value+AccountId", ResourceContext.ContractRuleId + "$" + resource.Value + "$" + identifier.Source + "$" + identifier.Value);
                        }
                    }
                    // This key is added alongside the identifier keys, and only when both name and
                    // group are set.
                    if (account.Name != null && account.Group != null)
                    {
                        yield return CacheKey("ContractRuleId+Value+AccountNameGroup", ResourceContext.ContractRuleId + "$" + resource.Value + "$" + account.Name + "$" + account.Group);
                    }
                }
            }
        }

        protected override RalnerelInstance2Account CreateEntity(AccountReference resource)
        {
            // The management right is checked first, before a new entity is requested.
            Authorization.AssertGlobalRight(Right.ContractManagement);

            var entity = QueryContext.Entities.RalnerelInstance2Account.New();
            // The link's rule is taken only from the context, so a request without a rule id is
            // rejected.
            if (ResourceContext.ContractRuleId == null)
            {
                throw ValueMissingException.ForResource<AccountReference>("ContractRule");
            }
            entity.RalnerelInstanceId = ResourceContext.ContractRuleId.Value;
            if (resource.Item == null)
            {
                throw ValueMissingException.ForResource<AccountReference>("Account");
            }
            // The account is created or updated through the account resource, and the resulting id
            // is linked.
            entity.AccountId = Resource.Account.CreateOrUpdate(resource.Item);
            // An unspecified value is saved as 0.
            entity.Value = resource.ValueSpecified ? resource.Value : 0;
            entity.Save();

            return entity;
        }

        protected override void UpdateEntity(AccountReference resource, RalnerelInstance2Account entity)
        {
        }

        protected override void DeleteEntity(AccountReference resourceToDelete, RalnerelInstance2Account entityToDelete)
        {
            Authorization.AssertGlobalRight(Right.ContractManagement);
            entityToDelete.Delete();
        }

        public override EntityQuery GetQuery()
        {
            // Without the view right, the handler returns an empty query rather than throwing.
            if (!Authorization.TryAssertGlobalRight(Right.ContractView))
            {
                return this.EmptyQuery;
            }

            var query = new ContractRuleAccountReferenceEntityQuery();
            if (ResourceContext.ContractRuleId != null)
            {
                // A rule id in the context takes precedence over a contract id.
                query.Query = QueryContext.Entities.RalnerelInstance2Account.Load(o => o.RalnerelInstanceId == ResourceContext.ContractRuleId.Value, include);
            }
            else if(ResourceContext.ContractId != null)
            {
                // With only a contract id, the filter goes through each link's rule to that rule's
                // contract.
                query.Query = QueryContext.Entities.RalnerelInstance2Account.Load(o => o.RalnerelInstanceOrNull.ContractId == ResourceContext.ContractId, include);
            }
            else
            {
                // With neither id, every link is loaded.
                query.Query = QueryContext.Entities.RalnerelInstance2Account.Load(null, include);
            }
            return query;
        }

        /// <exclude />
        public class ContractRuleAccountReferenceEntityQuery : EntityQuery
        {
            /// <exclude />
            public IEnumerable<RalnerelInstance2Account> Query { get; set; }

            protected override IEnumerable<KeyValuePair<RalnerelInstance2Account, AccountReference>> GetResultsInternal()
            {
                // The standard-type enum cache is fetched once and shared by all rows of this
                // result set.
                var standardTypes = EnumCache.Get<StandardAccountTypeEnumHandler>(true);
                return Query.Select(q =>
                {
                    var entity = q;
                    var resource = new AccountReference
                    {
                        Value = q.Value,
                        ValueSpecified = true
                    };

                    // Non-Boolean units map to a TimeAccount, with Minute resolution for the
                    // Minute unit and Day for any other. A missing default account type gives a
                    // StandardType of 0.
                    if (q.Account.Unit != AccountUnit.Boolean)
                    {
                        resource.Item = new TimeAccount
                        {
                            Id = IdentifierTransformations.ToIdentifierArray(q.Account.Id),
                            Name = q.Account.Name,
                            Group = q.Account.AccountGroup.Name,
                            StandardType = q.Account.DefaultAccountTypeId == null ? 0 : standardTypes.GetValue((int)q.Account.DefaultAccountTypeId.Value),
                            StandardTypeSpecified = true,
                            IsPrivileged = q.Account.IsPrivileged,
                            IsPrivilegedSpecified = true,
                            ResolutionSpecified = true,
                            Resolution = q.Account.Unit == AccountUnit.Minute ? TimeAccountResolution.Minute : TimeAccountResolution.Day
                        };
                    }
                    else
                    {
                        // Boolean-unit accounts map to a UnitAccount, which has no resolution.
                        resource.Item = new UnitAccount
                        {
                            Id = IdentifierTransformations.ToIdentifierArray(q.Account.Id),
                            Name = q.Account.Name,
                            Group = q.Account.AccountGroup.Name,
                            StandardType = q.Account.DefaultAccountTypeId == null ? 0 : standardTypes.GetValue((int)q.Account.DefaultAccountTypeId.Value),
                            StandardTypeSpecified = true,
                            IsPrivileged = q.Account.IsPrivileged,
                            IsPrivilegedSpecified = true
                        };
                    }
                    return QueryResult(entity, resource);
                });
            }
        }
    }
}
