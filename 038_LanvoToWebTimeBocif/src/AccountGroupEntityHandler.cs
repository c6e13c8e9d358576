/*
 * Maps account groups between stored entities and their resource form, handling lookup, create,
 * update, delete and read queries for a ManagedEntityHandler. Lookups and queries are scoped by a
 * parent group id taken from the view filter at level 1, by the account domain or group held in
 * ResourceContext, or by request parameters. Create and update both reject a group that holds
 * accounts and subgroups at once. They then save the entity, cache its identifiers, point
 * Filter.Id at it and hand the nested accounts and subgroups to those resources' own handlers.
 * Delete removes the group's accounts and its account-group collection under the same Filter.Id
 * before deleting the group itself, and reads build an AccountGroupEntityQuery that turns each
 * entity into a resource.
 */
using PRITANEX.Shared.Orm;
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo.Transformations;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// The handler is parameterised on the stored AccountGroup entity, the AccountGroup resource
    /// and an identifier filter, so the base class can resolve resources by their Id arrays.
    /// </summary>
    public class AccountGroupEntityHandler : ManagedEntityHandler<
        LanvoTo.Entities.AccountGroup,
        AccountGroup,
        IdentifierResourceFilter>
    {
        /// <summary>
        /// Shared by both loader lookups so that each group loaded through them also brings its
        /// AccountOrNullByAccountGroup navigation.
        /// </summary>
        private Include<LanvoTo.Entities.AccountGroup.Operands> include = new Include<Entities.AccountGroup.Operands>(i => i.AccountOrNullByAccountGroup);

        public AccountGroupEntityHandler()
        {
            // The loader is tried by id first. LoadByOther is the fallback for a resource that
            // carries only a name.
            Loader = new EntityLoader
            {
                LoadById = id =>
                    QueryContext.Entities.AccountGroup.Load(o => o.Id == id, include).FirstOrNull(),
                
                // If not found based on filter, look for the matching Parent Type
                LoadByOther = r =>
                    {
                        // The filter at level 1 of the view filter holds the parent group when the
                        // request is addressed beneath another group, and null otherwise.
                        IdentifierResourceFilter parentFilter = QueryContext.ViewFilter.GetFilterAt<LanvoTo.Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(Resource.AccountGroup, 1);

                        // With a parent id known, the name is matched among that parent's
                        // children, so the same name under two different parents resolves to
                        // different groups.
                        if (!string.IsNullOrEmpty(r.Name) && parentFilter != null && parentFilter.Id.HasValue)
                        {
                            return QueryContext.Entities.AccountGroup.Load(o =>
                                o.Name == r.Name & o.ParentId == parentFilter.Id.Value, include).FirstOrNull();
                        }
                        else if (!string.IsNullOrEmpty(r.Name) && parentFilter != null && ResourceContext.AccountDomainId != null)
                        {
                            // Without a parent id, the name is matched only among top-level groups
                            // (ParentId null) of the context's account domain.
                            return QueryContext.Entities.AccountGroup.Load(o =>
                                o.Name == r.Name & o.ParentId.IsNull () & o.AccountDomainId == ResourceContext.AccountDomainId.Value, include).FirstOrNull();
                        }
                        else if (!string.IsNullOrEmpty(r.Name))
                        {
                            // With a name but no account domain in context, there is nothing to
                            // scope the search by, so the lookup falls through to null.
                            if (ResourceContext.AccountDomainId.HasValue)
                            {
                                return QueryContext.Entities.AccountGroup.Load(o =>
                                    o.Name == r.Name & o.ParentId.IsNull () & o.AccountDomainId == ResourceContext.AccountDomainId.Value, include).FirstOrNull();
                            }
                        }
                        // Reached when the name is null or empty, or when neither a parent id nor
                        // a context domain is available.
                        return null;
                    }
            };


            // A resource's identifiers are its Id array, which is also what GetCacheKeys turns
            // into cache keys.
            GetIdentifiers = resource => resource.Id;
        }

        /// <summary>
        /// Yields one "Id" cache key per identifier, so a resource with two identifiers can be
        /// found in the cache under either one. A null Id yields no keys.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(AccountGroup resource)
        {
            if (resource.Id == null)
                yield break;

            foreach (Identifier i in resource.Id)
                yield return CacheKey("Id", i);
        }

        /// <summary>
        /// Creation needs the global Create right. It validates the name and the leaf rule, then
        /// resolves the account domain and the parent before it saves anything.
        /// </summary>
        protected override Entities.AccountGroup CreateEntity(AccountGroup resource)
        {
            Authorization.AssertGlobalRight(RightsAttribute.Create);

            // The name of an Account Group must be unique
            if (QueryContext.Entities.AccountGroup.Load(o => o.Name == resource.Name).Any())
            {
                // The existence check matches the name against every stored group, whatever its
                // domain or parent. It runs before the empty-name check below.
                throw new ResourceAlreadyExistsException("AccountGroup " + resource.Name + " already exists.");
            }

            Entities.AccountGroup entity = QueryContext.Entities.AccountGroup.New();

            if (string.IsNullOrEmpty (resource.Name))
            {
				throw ValueMissingException.ForResource<AccountGroup>("Name");
    		}

            // The leaf check runs before anything is written, so a group holding both accounts
            // and subgroups is refused without its domain, the group or either collection.
            AssertLeafNodeForAccountAssignment(resource);

            // The account domain is chosen in priority order: the domain in ResourceContext, then
            // the reserved time account domain, then any other named domain. With none of these,
            // creation fails.
            if (ResourceContext.AccountDomainId != null)
            {
                entity.AccountDomainId = ResourceContext.AccountDomainId.Value;
            } 
            else if (!string.IsNullOrEmpty(resource.Domain) &&
                        // the reserved time account domain is stored in its own Account Domain
                        resource.Domain.Equals(AccountDomain.ReservedTimeAccountDomain))
            {
                // Allocate AccountGroup based on resource.Domain
                var root = new AccountGroup();

                // The reserved domain is created or updated together with a fresh, empty root
                // group object.
                var accountDomain = new AccountDomain { Name = resource.Domain, RootAccountGroup = root };     
                var accDomId = Resource.AccountDomain.CreateOrUpdate (accountDomain);
                entity.AccountDomainId = accDomId;

                // This reads root.Name after CreateOrUpdate has received root. A match with the
                // reserved name makes the new group top level; otherwise root is saved through
                // Update and its returned id becomes the parent.
                if (root.Name == AccountDomain.ReservedTimeAccountDomain)
                {
                    entity.ParentId = null;
                }
                else
                {
                    var rootGroupAccId = Resource.AccountGroup.Update (root);
                    entity.ParentId = rootGroupAccId;
                }
            }
            else if (!string.IsNullOrEmpty(resource.Domain))
            {
                // resource.Domain is used last after ResourceContext and the reserved time account domain
                var accountDomain = new AccountDomain { Name = resource.Domain };     
                var accDomId = Resource.AccountDomain.CreateOrUpdate (accountDomain);
                entity.AccountDomainId = accDomId;
            }
            else
            {
                // Reached when there is no context domain and resource.Domain is null or empty.
                throw ValueMissingException.ForResource<AccountGroup>("AccountDomain");
            }

            // A parent id from the view filter is applied last, so it overrides a ParentId set in
            // the reserved-domain branch.
            IdentifierResourceFilter parentFilter = QueryContext.ViewFilter.GetFilterAt<LanvoTo.Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(Resource.AccountGroup, 1);

            if (parentFilter != null && parentFilter.Id != null)
            {
                entity.ParentId = parentFilter.Id.Value;
            }

            entity.Name = resource.Name;
            // The save must come before the steps that follow, since the identifiers, cache keys,
            // Filter.Id and the notification all read entity.Id.
            entity.Save();


            resource.Id = IdentifierTransformations.ToIdentifierArray(entity.Id);
            StoreInCache(resource, entity);

            // Filter.Id is pointed at the new group before the nested accounts and subgroups are
            // created after it.
            Filter.Id.Set(entity.Id);
            Notify.ResourceCreated<LanvoTo.Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(this, entity.Id.Value);

            Resource.Account.CreateCollection(resource.Items);
            Resource.AccountGroup.CreateCollection(resource.SubGroups);

            Resource.EventLog.LogEvent(
                string.Format(
                    "Kontogrupp {0} skapad.", entity.Name), EventType.Create);

            return entity;
        }

        /// <summary>
        /// The Write right is demanded only when the entity actually changed, so a resource sent
        /// back unchanged passes without that right.
        /// </summary>
        protected override void UpdateEntity(AccountGroup resource, Entities.AccountGroup entity)
        {
            AssertLeafNodeForAccountAssignment(resource);

            // A null or empty name leaves the stored name as it is. The event is logged before the
            // assignment so that the message can still show the old name next to the new one.
            if (!string.IsNullOrEmpty(resource.Name) && resource.Name != entity.Name)
            {
                Resource.EventLog.LogEvent(
                    string.Format(
                        "Kontogrupp {0} har bytt namn till {1}.", entity.Name, resource.Name), EventType.Change);
                entity.Name = resource.Name;
            }

            if (entity.IsDirty ())
            {
                Authorization.AssertGlobalRight(RightsAttribute.Write);
            }

            // Listeners are notified only when Save returns true, and the cache and Filter.Id are
            // refreshed either way.
            if (entity.Save())
            {
                Notify.ResourceUpdated<LanvoTo.Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(this, entity.Id.Value);
            }

            resource.Id = IdentifierTransformations.ToIdentifierArray(entity.Id);
            StoreInCache(resource, entity);

            Filter.Id.Set(entity.Id);

            // The nested collections are updated after Filter.Id points at this group, just as in
            // CreateEntity.
            Resource.Account.UpdateCollection(resource.Items);
            Resource.AccountGroup.UpdateCollection(resource.SubGroups);
        }

        /// <summary>
        /// Null and empty arrays both count as absent. For example, two Items with a null SubGroups
        /// passes, while one Item with one SubGroup throws.
        /// </summary>
        private void AssertLeafNodeForAccountAssignment(AccountGroup resource)
        {
            // An account group may hold either accounts or sub groups, not both
            if (resource.Items != null && resource.Items.Length > 0 && resource.SubGroups != null && resource.SubGroups.Length > 0)
            {
                throw new ArgumentException("En kontogrupp får inte innehålla både kontogrupper och konton.");
            }
        }

        /// <summary>
        /// Removes the group's accounts and its account-group collection, then the group, then logs
        /// the deletion and notifies listeners.
        /// </summary>
        protected override void DeleteEntity(AccountGroup resourceToDelete, Entities.AccountGroup entity)
        {
            Filter.Id.Set(entity.Id);
            Authorization.AssertGlobalRight(RightsAttribute.Delete);
            
            // Delete accounts that is child of this group!
            QueryContext.Entities.Account.Delete(o => o.AccountGroupId == entity.Id.Value);

            // Filter.Id is set to this group again before the collection delete, which runs under
            // the current filter.
            Filter.Id.Set(entity.Id);
            // InternalDeleteCollection is called so the base collection delete runs, instead of
            // the DeleteEntities path of the override below.
            Resource.AccountGroup.InternalDeleteCollection ();

            entity.Delete();

            Resource.EventLog.LogEvent(
                string.Format(
                    "Kontogrupp {0} raderat.", entity.Name), EventType.Delete);

            // The notification takes its id from Filter.Id, so it depends on Filter.Id still
            // holding this group's id after the nested delete.
            Notify.ResourceDeleted<LanvoTo.Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(this, Filter.Id.Value);
        }

        /// <summary>
        /// Exposes the base DeleteCollection, which the public override below replaces with
        /// DeleteEntities.
        /// </summary>
        public void InternalDeleteCollection()
        {
            base.DeleteCollection();
        }

        public override void DeleteCollection()
        {
            DeleteEntities();
        }


        /// <summary>
        /// Picks exactly one entity source by priority: parent id, context domain, context group,
        /// the project-exclusion parameter, and finally every group.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            // Without the Read right, the query comes back empty and no exception is thrown.
            if (!Authorization.TryAssertGlobalRight(RightsAttribute.Read))
                return EmptyQuery;

            var returnQuery = new AccountGroupEntityQuery();
            // if SubAccountGroup is present (full query, aka one that will get every sub-level, each level, from
            // the top node
            returnQuery.IsFullTreeQuery = QueryContext.ViewFilter.TryGetQuery<object, AccountGroup, ResourceFilter>(Resource.SubAccountGroup).GetResourceArrayOrNull() != null;

			// The parameter counts only when its value is exactly the string "true".
			var excludeProjectAccounts = Filter.Parameters != null &&
				Filter.Parameters.ContainsKey("excludeprojectaccounts") &&
				Filter.Parameters["excludeprojectaccounts"] == "true";


            IdentifierResourceFilter parentFilter = QueryContext.ViewFilter.GetFilterAt<LanvoTo.Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(Resource.AccountGroup, 1);


            // With a parent in the filter, only that parent's direct children are returned.
            if (parentFilter != null && parentFilter.Id.HasValue)
            {
                returnQuery.Query = QueryContext.Entities.AccountGroup.Load(o => o.ParentId == parentFilter.Id.Value);
            }
            else if (ResourceContext.AccountDomainId != null)
            {
                returnQuery.Query = QueryContext.Entities.AccountGroup.Load(o => o.AccountDomainId == ResourceContext.AccountDomainId.Value);
            }
            else if (ResourceContext.AccountGroupId != null && !returnQuery.IsFullTreeQuery)
            {
                // Outside a full tree query, a context group id yields just that one group.
                returnQuery.Query = QueryContext.Entities.AccountGroup.Load(o => o.Id == ResourceContext.AccountGroupId.Value);
            }
            else if (ResourceContext.AccountGroupId != null)
            {
                // For a full tree query, the context group's domain is looked up, and every group
                // in that domain is returned so that all levels are present.
                int domainId = QueryContext.Entities.AccountGroup.Load(o => o.Id == ResourceContext.AccountGroupId.Value).FirstOrNull().AccountDomainId;
                returnQuery.Query = QueryContext.Entities.AccountGroup.Load(o => o.AccountDomainId == domainId);
            }
			else if (excludeProjectAccounts)
			{
				var standardAccountTypeEnumHandler = EnumCache.Get<StandardAccountTypeEnumHandler>(true);
				int projectTypeId = standardAccountTypeEnumHandler.GetId(StandardAccountType.Project);

				// Groups are kept when their linked account's default type is not the project
				// type. Distinct by Id leaves one row per group.
				returnQuery.Query = (QueryContext.Entities.AccountGroup.Load(o => o.AccountOrNullByAccountGroup.DefaultAccountTypeId != projectTypeId)).Distinct(i => i.Id);
			}
            else
            {
                // Only this fallback sorts by name and includes AccountDomainOrNull.
                returnQuery.Query = QueryContext.Entities.AccountGroup.Load(null, sort: s => s.Name.Ascending (), include: i => i.AccountDomainOrNull);
            }

            // Both nested queries come from TryGetQuery and can be null when the request does not
            // include those resources.
            returnQuery.AccountGroupSubGroup = QueryContext.ViewFilter.TryGetQuery<object, AccountGroup, ResourceFilter>( Resource.SubAccountGroup );

            returnQuery.AccountQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Account, Account, NameIdResourceFilter>(Resource.Account);

            return returnQuery;
        }

        /// <summary>
        /// Holds the chosen entity sequence and the nested queries, and turns each entity into a
        /// resource only when the results are enumerated.
        /// </summary>
        public class AccountGroupEntityQuery : EntityQuery
        {
            /// <summary>
            /// Set by GetQuery when a sub-account-group query is present. It decides whether a
            /// context group id yields that group alone or its whole domain.
            /// </summary>
            public bool IsFullTreeQuery { get; set; }
            public IEnumerable<LanvoTo.Entities.AccountGroup> Query { get; set; }
            public ManagedEntityHandler<LanvoTo.Entities.Account, Account, NameIdResourceFilter>.EntityQuery AccountQuery { get; set; }
            public ManagedEntityHandler<object, AccountGroup, ResourceFilter>.EntityQuery
                AccountGroupSubGroup { get; set; } 

            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.AccountGroup, AccountGroup>> GetResultsInternal()
            {
                // Accounts are fetched once and grouped by AccountGroupId, so each group gets its
                // items without a query per group. A group with no accounts gets an empty array;
                // without the account include there is no account query and the items are left out.
                IListDictionary<int, Account> accounts = AccountQuery?.GetResults().ToListDictionary (
                    k => k.AccountGroupId);

                // The iterator is lazy, so the grouped account fetch above runs on the first
                // enumeration step, before the first group is produced.
                foreach (LanvoTo.Entities.AccountGroup e in Query)
                {
                    yield return new KeyValuePair<LanvoTo.Entities.AccountGroup, AccountGroup>(e, new AccountGroup
                    {
                        Id = IdentifierTransformations.ToIdentifierArray(e.Id),
                        Name = e.Name,
                        Domain = e.AccountDomain.Name,
                        Items = accounts.GetArrayOrEmpty (e.Id.Value)
                    });
                }
            }
        }
    }
}
