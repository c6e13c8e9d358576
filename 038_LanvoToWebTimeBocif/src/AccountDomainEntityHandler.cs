using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Remoting;
using LanvoTo.Bocif.Server;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Handler for account domains that keeps each domain's root account group named after the
    /// domain and logs every create, rename and delete to the event log.
    /// </summary>
    public class AccountDomainEntityHandler : ManagedEntityHandler<LanvoTo.Entities.AccountDomain, Bocif.AccountDomain, NameIdResourceFilter>
    {
        #region Load configuration
        private Include<LanvoTo.Entities.AccountDomain.Operands> include = new Include<LanvoTo.Entities.AccountDomain.Operands>(i => i.AccountGroupOrNullByAccountDomain);
        #endregion

        #region Constructor
        public AccountDomainEntityHandler()
        {
            Loader = new EntityLoader()
            {
                LoadById = (id) => QueryContext.Entities.AccountDomain.Load(o => o.Id == id, include).FirstOrNull(),
                LoadByOther = (r) =>
                {
                    // A lookup by name is made only for a non-empty name; otherwise no existing
                    // entity is matched.
                    if (!string.IsNullOrEmpty(r.Name))
                    {
                        return QueryContext.Entities.AccountDomain.LoadSingleOrNull(o => o.Name == r.Name);
                    }
                    else
                    {
                        return null;
                    }
                }
            };

            GetIdentifiers = (Bocif.AccountDomain resource) => resource.Id;
        }
        #endregion

        #region Internal methods

        #region Create(resource)
        protected override LanvoTo.Entities.AccountDomain CreateEntity(Bocif.AccountDomain resource)
        {
            Authorization.AssertGlobalRight(Rights.AccountDomainsCreate);

            var entity = QueryContext.Entities.AccountDomain.New();

            // Name is required because both the domain and its root group take it.
            if (string.IsNullOrEmpty(resource.Name))
            {
                throw ValueMissingException.ForResource<Bocif.AccountDomain>("Name");
            }

            entity.Name = resource.Name;
            entity.AllowMultipleAccountAssignmentsToActivityFromDomain = false;

            if (resource.RootAccountGroup == null)
            {
                resource.RootAccountGroup = new AccountGroup();
            }

            // The root group always takes the domain's name, which is what the listing uses to
            // recognise it as the root.
            resource.RootAccountGroup.Name = resource.RootAccountGroup.Domain = resource.Name;

            if (resource.AllowMultipleAccountAssignmentsToActivityFromDomainSpecified)
            {
                entity.AllowMultipleAccountAssignmentsToActivityFromDomain = resource.AllowMultipleAccountAssignmentsToActivityFromDomain;
            }
            else
            {
                // The flag defaults to false when the resource does not specify it.
                entity.AllowMultipleAccountAssignmentsToActivityFromDomain = false;
            }
            // An unspecified concept level leaves the new domain without one.
            if (resource.ConceptLevelSpecified)
            {
                entity.ConceptLevel = resource.ConceptLevel;
            }

            entity.Save();

            Filter.Id.Set(entity.Id);

            Notify.ResourceCreated(this, entity.Id.Value);

            // The root group is created only after the domain has been saved and its id set in the
            // filter.
            Resource.AccountGroup.Create(resource.RootAccountGroup);

            Resource.EventLog.LogEvent(string.Format("Kontodomän {0} skapad.", entity.Name), Event.AdministrationCategory);

            return entity;
        }
        #endregion

        #region Update(resource, entity)
        protected override void UpdateEntity(Bocif.AccountDomain resource, LanvoTo.Entities.AccountDomain entity)
        {
            // Update the name.
            if (!string.IsNullOrEmpty(resource.Name) && resource.Name != entity.Name)
            {
                Resource.EventLog.LogEvent(string.Format("Kontodomän {0} har bytt namn till {1}.", entity.Name, resource.Name), Event.ModifyCategory);
                entity.Name = resource.Name;
            }

            if (resource.AllowMultipleAccountAssignmentsToActivityFromDomainSpecified && resource.AllowMultipleAccountAssignmentsToActivityFromDomain != entity.AllowMultipleAccountAssignmentsToActivityFromDomain)
            {
                entity.AllowMultipleAccountAssignmentsToActivityFromDomain = resource.AllowMultipleAccountAssignmentsToActivityFromDomain;
            }
            // An update that leaves ConceptLevel unspecified clears it. For example, a domain at
            // level 2 updated with only a new name ends up with no level.
            if (resource.ConceptLevelSpecified && resource.ConceptLevel != entity.ConceptLevel)
            {
                entity.ConceptLevel = resource.ConceptLevel;
            }
            else if (!resource.ConceptLevelSpecified)
            {
                entity.ConceptLevel = null;
            }
            // Authorize
            if (entity.IsDirty())
            {
                Authorization.AssertGlobalRight(Rights.AccountDomainsModify);
            }

            // Save if any change
            if (entity.Save())
            {
                Notify.ResourceUpdated(this, entity.Id.Value);
            }

            Filter.Id.Set(entity.Id);

            if (resource.RootAccountGroup != null)
            {
                // The root group's name and domain follow resource.Name, not entity.Name, so they
                // stay in step with the rename above.
                resource.RootAccountGroup.Domain = resource.RootAccountGroup.Name = resource.Name;
                // The group with this reserved name is never pushed to the account group handler.
                if(resource.RootAccountGroup.Name != "ReservedAccountDomain - WebtimeTimeAccounts")
                {
                    Resource.AccountGroup.Update(resource.RootAccountGroup);
                }
            }
        }
        #endregion

        #region Delete(resourceToDelete, entity)
        protected override void DeleteEntity(Bocif.AccountDomain resourceToDelete, LanvoTo.Entities.AccountDomain entity)
        {
            Filter.Id.Set(entity.Id);
            Authorization.AssertGlobalRight(Rights.AccountDomainsDelete);

            // The account groups are deleted before the domain entity itself.
            Resource.AccountGroup.InternalDeleteCollection();
            entity.Delete();

            Resource.EventLog.LogEvent(string.Format("Kontodomän {0} raderad.", entity.Name), Event.DeletionCategory);

            // The id comes from the filter, set before the delete, rather than from the deleted
            // entity.
            Notify.ResourceDeleted(this, Filter.Id.Value);
        }
        #endregion

        #region GetQuery()
        public override EntityQuery GetQuery()
        {
            // Callers without the read right get an empty result rather than an error.
            if (!Authorization.TryAssertGlobalRight(Rights.AccountDomainsRead))
            {
                return EmptyQuery;
            }

            var accountDomainQuery = new AccountDomainEntityQuery();
            
            // A name in the view filter takes precedence over the account domain id in the
            // resource context.
            if (QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.AccountDomain, Bocif.AccountDomain, NameIdResourceFilter>(Resource.AccountDomain).Name.HasValue)
            {
                var domainName = QueryContext.ViewFilter.GetFilter<LanvoTo.Entities.AccountDomain, Bocif.AccountDomain, NameIdResourceFilter>(Resource.AccountDomain).Name.Value;
                accountDomainQuery.Query = QueryContext.Entities.AccountDomain.Load(o => o.Name == domainName, s => s.Name.Ascending());
            }
            else
            {
                if (ResourceContext.AccountDomainId.HasValue)
                {
                    accountDomainQuery.Query = QueryContext.Entities.AccountDomain.Load(o => o.Id == ResourceContext.AccountDomainId.Value, s => s.Name.Ascending());
                }
                else
                {
                    accountDomainQuery.Query = QueryContext.Entities.AccountDomain.Load(null, s => s.Name.Ascending());
                }
            }

            // Include account groups?
            accountDomainQuery.AccountGroupQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.AccountGroup, Bocif.AccountGroup, IdentifierResourceFilter>(Resource.AccountGroup);

            return accountDomainQuery;
        }
        #endregion
        #endregion

        #region Query class

        public class AccountDomainEntityQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.AccountDomain> Query { get; set; }
            public EntityHandler<LanvoTo.Entities.AccountGroup, Bocif.AccountGroup, IdentifierResourceFilter>.EntityQuery AccountGroupQuery { get; set; }

            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.AccountDomain, Bocif.AccountDomain>> GetResultsInternal()
            {
                // A missing query yields no domains instead of failing.
                var accountDomains = Query == null ? new List<LanvoTo.Entities.AccountDomain>() : Query.ToList();
                // Groups are keyed by their domain id, with -1 for groups without a domain, so
                // those never match a loaded domain.
                var groupsPerAccountDomain = AccountGroupQuery == null ? new ListDictionary<int, Bocif.AccountGroup>() : AccountGroupQuery.GetResultsInternal().Select(f => f.Value).ToListDictionary(k => k.Domain.GetIdOrNegativeOne());

                foreach (var accountDomain in accountDomains)
                {
                    Bocif.AccountGroup[] rootGroup;

                    if (groupsPerAccountDomain.HasItems(accountDomain.Id.Value))
                    {
                        // Among the groups keyed to this domain, only those named like the domain
                        // count as its root.
                        rootGroup = groupsPerAccountDomain[accountDomain.Id.Value].Where(a => a.Name == accountDomain.Name).ToArray();
                        if (rootGroup.Length == 0)
                        {
                            // No group carries the domain's name, so a root group is built in
                            // memory; it is not saved.
                            rootGroup = AddRootAccountGroup(accountDomain.ToResource());
                        }
                        else if(rootGroup.Length > 1)
                        {
                            // With duplicate root names only the first is kept, so exactly one
                            // root group is returned.
                            rootGroup = new Bocif.AccountGroup[] { rootGroup[0] };
                        }
                        else if(!IfRootAccountGroupExist(accountDomain.ToResource()))
                        {
                            rootGroup = AddRootAccountGroup(accountDomain.ToResource());
                        }
                    }
                    else
                    {
                        rootGroup = AddRootAccountGroup(accountDomain.ToResource());
                    }
                        
                    var resource = accountDomain.ToResource(includeDescendants: false);
                    resource.Groups = rootGroup;

                    yield return new KeyValuePair<LanvoTo.Entities.AccountDomain,Bocif.AccountDomain>(accountDomain, resource);
                }
            }
            /// <summary>
            /// True only when the resource holds exactly one group and that group carries the
            /// domain's name.
            /// </summary>
            private bool IfRootAccountGroupExist(Bocif.AccountDomain resource)
            {
                if(resource.Groups != null && resource.Groups.Length == 1 && resource.Groups[0].Name == resource.Name)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Builds a root group without an Id that wraps the domain's existing groups as its
            /// subgroups.
            /// </summary>
            private Bocif.AccountGroup[] AddRootAccountGroup(Bocif.AccountDomain resource)
            {
                return new Bocif.AccountGroup[]
                        {
                            new Bocif.AccountGroup()
                            {
                                Name = resource.Name,
                                Domain = resource.Name,
                                SubGroups = resource.Groups
                            }
                        };
            }
            
        }

        public static Dictionary<int, Bocif.AccountDomain> CurrentAccountDomainsWithConceptLevel()
        {
            List<LanvoTo.Entities.AccountDomain> accountDomains = QueryContext.Entities.AccountDomain.Load(d => d.ConceptLevel.IsNotNull(), i => i.AccountGroupOrNullByAccountDomain).ToList();

            // When no domain has a concept level, an empty dictionary is returned without loading
            // any groups or accounts.
            if(accountDomains.Count == 0)
            {
                return new Dictionary<int, Bocif.AccountDomain>();
            }

            var accountGroups = QueryContext.Entities.AccountGroup.Load(g => g.AccountDomainId.In(accountDomains.Select(d => d.Id.Value).ToList().ToArray()), i => i.AccountDomainOrNull).ToList();
            var accounts = QueryContext.Entities.Account.Load(a => a.AccountGroup.AccountDomainId.In(accountDomains.Select(d => d.Id.Value).ToList().ToArray())).ToList();

            var accountDomainCollection = new Dictionary<int,Bocif.AccountDomain>();

            foreach (var accountDomain in accountDomains)
            {
                // Concept level is the dictionary key, so it must be unique among domains that
                // have one; a second domain with the same level makes Add throw and the whole call
                // fails.
                accountDomainCollection.Add(accountDomain.ConceptLevel.Value,CurrentAccountDomainToResource(accountDomain, accountGroups, accounts));
            }

            return accountDomainCollection;
        }

        private static Bocif.AccountDomain CurrentAccountDomainToResource(LanvoTo.Entities.AccountDomain accountDomainEntity, IEnumerable<LanvoTo.Entities.AccountGroup> accountGroups, IEnumerable<LanvoTo.Entities.Account> accounts)
        {
            var standardTypes = EnumCache.Get<StandardAccountTypeEnumHandler>(true);

            // The first group of the domain is taken as its root without matching on name, so a
            // domain with several groups gets whichever one the load order puts first.
            var accountGroup =
                accountGroups
                    .Where(g => g.AccountDomainId == accountDomainEntity.Id)
                    .Select(
                        g => new Bocif.AccountGroup
                        {
                            Id = g.Id.ToIdentifierArray(),
                            Name = g.Name,
                            Domain = g.AccountDomain.Name
                        })
                    .FirstOrNull();

            // A domain without groups gets a placeholder root group with no Id and no Items, named
            // after the domain.
            if (accountGroup == null)
            {
                accountGroup = new Bocif.AccountGroup
                {
                    Name = accountDomainEntity.Name,
                    Domain = accountDomainEntity.Name
                };
            }
            else
            {
                // Custom-unit accounts become UnitAccount; every other unit becomes TimeAccount
                // with Day resolution for Day and Minute for everything else.
                accountGroup.Items = accounts
                        .Where(a => a.AccountGroupId == accountGroup.Id.ToInternalId())
                        .Select(
                            a => a.Unit == AccountUnit.Custom
                                ? (Bocif.Account)new Bocif.UnitAccount()
                                {
                                    Id = a.Id.ToIdentifierArray(),
                                    Name = a.Name,
                                    Description = a.Description,
                                    Domain = accountDomainEntity.Name,
                                    Group = accountGroup.Name,
                                    GroupDetails = new Bocif.AccountGroup()
                                    {
                                        Id = accountGroup.Id
                                    },
                                    IsPrivileged = a.IsPrivileged,
                                    IsPrivilegedSpecified = true,
                                    LockedByAttest = a.LockedByAttest,
                                    LockedByAttestSpecified = true,
                                    StandardType = a.DefaultAccountTypeId.HasValue ? standardTypes.GetValue(a.DefaultAccountTypeId.Value) : StandardAccountType.Undefined,
                                    StandardTypeSpecified = true,
                                }
                                : new Bocif.TimeAccount
                                {
                                    Id = a.Id.ToIdentifierArray(),
                                    Name = a.Name,
                                    Description = a.Description,
                                    Domain = accountDomainEntity.Name,
                                    Group = accountGroup.Name,
                                    GroupDetails = new Bocif.AccountGroup()
                                    {
                                        Id = accountGroup.Id
                                    },
                                    IsPrivileged = a.IsPrivileged,
                                    IsPrivilegedSpecified = true,
                                    LockedByAttest = a.LockedByAttest,
                                    LockedByAttestSpecified = true,
                                    Resolution = a.Unit == AccountUnit.Day ? Bocif.TimeAccountResolution.Day : Bocif.TimeAccountResolution.Minute,
                                    ResolutionSpecified = true,
                                    StandardType = a.DefaultAccountTypeId.HasValue ? standardTypes.GetValue(a.DefaultAccountTypeId.Value) : Bocif.StandardAccountType.Undefined,
                                    StandardTypeSpecified = true
                                })
                        .ToList()
                        .ToArray();
            }

            var resource = new Bocif.AccountDomain
            {
                Name = accountDomainEntity.Name,
                AllowMultipleAccountAssignmentsToActivityFromDomain = accountDomainEntity.AllowMultipleAccountAssignmentsToActivityFromDomain,
                AllowMultipleAccountAssignmentsToActivityFromDomainSpecified = true,
                ConceptLevel = accountDomainEntity.ConceptLevel.HasValue ? accountDomainEntity.ConceptLevel.Value : 0,
                ConceptLevelSpecified = accountDomainEntity.ConceptLevel.HasValue,
                RootAccountGroup = accountGroup,
                Id = accountDomainEntity.Id.ToIdentifierArray()
            };

            return resource;
        }
        #endregion
    }
}
