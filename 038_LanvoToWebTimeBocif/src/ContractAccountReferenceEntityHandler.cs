/*
 * Maps links between a contract and an account (Contract2Account rows) to AccountReference
 * resources and back. GetQuery loads the links, limited to the contract in ResourceContext when
 * one is set, and eager-loads each link's account and account group. The nested query then turns
 * each row into a reference whose Item is a TimeAccount or a UnitAccount, depending on the
 * account's unit. CreateEntity takes the contract from the context, creates or updates the account
 * through Resource.Account, and saves the link with its value. Create and delete assert the
 * contract management right, while reading needs the contract view right.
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
    public class ContractAccountReferenceEntityHandler : ManagedEntityHandler<Contract2Account, AccountReference, ResourceFilter>
    {
        /// <summary>
        /// Eager-loads the account and its account group for every row, since GetResultsInternal
        /// reads both for each result.
        /// </summary>
        Include<Contract2Account.Operands> include = new Include<Contract2Account.Operands>(i =>
            i.AccountOrNull &
            i.AccountOrNull.AccountGroupOrNull);

        protected override IEnumerable<string> GetCacheKeys(AccountReference resource)
        {
            // Keys are produced only when the context holds a contract id and the value is
            // specified; otherwise the sequence is empty.
            if (ResourceContext.ContractId != null && resource.ValueSpecified)
            {
                if (resource.Item != null)
                {
                    var account = resource.Item;
                    // One key is produced per identifier. For contract 7, value 3 and an
                    // identifier with source X and value A1, the key text is 7$3$X$A1.
                    if (account.Id != null)
                    {
                        foreach (var identifier in account.Id)
                        {
                            yield return CacheKey("ContractId+Value+AccountId", ResourceContext.ContractId + "$" + resource.Value + "$" + identifier.Source + "$" + identifier.Value);
                        }
                    }
                    // The name-and-group key is yielded in addition to any identifier keys, but
                    // only when both parts are present.
                    if (account.Name != null && account.Group != null)
                    {
                        yield return CacheKey("ContractId+Value+AccountNameGroup", ResourceContext.ContractId + "$" + resource.Value + "$" + account.Name + "$" + account.Group);
                    }
                }
            }
        }

        protected override Contract2Account CreateEntity(AccountReference resource)
        {
            // The right is asserted before anything else, so a caller without it fails before any
            // entity is requested.
            Authorization.AssertGlobalRight(Right.ContractManagement);

            var entity = QueryContext.Entities.Contract2Account.New();
            // The contract comes only from the resource context, never from the resource itself.
            if (ResourceContext.ContractId == null)
            {
                throw ValueMissingException.ForResource<AccountReference>("Contract");
            }
            entity.ContractId = ResourceContext.ContractId.Value;
            if (resource.Item == null)
            {
                throw ValueMissingException.ForResource<AccountReference>("Account");
            }
            // The account is created or updated through the account resource, and the id that call
            // returns is stored on the link.
            entity.AccountId = Resource.Account.CreateOrUpdate(resource.Item);
            // A value that is not specified is stored as 0.
            entity.Value = resource.ValueSpecified ? resource.Value : 0;
            entity.Save();

            return entity;
        }

        protected override void UpdateEntity(AccountReference resource, Contract2Account entity)
        {
        }

        protected override void DeleteEntity(AccountReference resourceToDelete, Contract2Account entityToDelete)
        {
            Authorization.AssertGlobalRight(Right.ContractManagement);
            entityToDelete.Delete();
        }

        public override EntityQuery GetQuery()
        {
            // A caller without the view right gets an empty query instead of an exception.
            if (!Authorization.TryAssertGlobalRight(Right.ContractView))
            {
                return this.EmptyQuery;
            }

            var query = new ContractAccountReferenceEntityQuery();
            if (ResourceContext.ContractId != null)
            {
                query.Query = QueryContext.Entities.Contract2Account.Load(o => o.ContractId == ResourceContext.ContractId.Value, include);
            }
            else
            {
                query.Query = QueryContext.Entities.Contract2Account.Load(null, include);
            }
            return query;
        }

        /// <exclude />
        public class ContractAccountReferenceEntityQuery : EntityQuery
        {
            /// <exclude />
            public IEnumerable<Contract2Account> Query { get; set; }

            protected override IEnumerable<KeyValuePair<Contract2Account, AccountReference>> GetResultsInternal()
            {
                // The enum cache is fetched once per result call and reused for every row.
                var standardTypes = EnumCache.Get<StandardAccountTypeEnumHandler>(true);
                // Select is lazy, so rows are mapped only as the results are enumerated.
                return Query.Select(q =>
                {
                    var entity = q;
                    var resource = new AccountReference
                    {
                        Value = q.Value,
                        ValueSpecified = true
                    };

                    // Every unit other than Boolean becomes a TimeAccount. Its resolution is
                    // Minute for the Minute unit and Day for any other non-Boolean unit, and
                    // StandardType is 0 when the account has no default type.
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
                        // Boolean-unit accounts become a UnitAccount, which carries no resolution.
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
