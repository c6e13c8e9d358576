/*
 * Maps account resources of the Bocif interface to stored account entities and back, for create,
 * update, delete, lookup and listing. The constructor wires loaders, identifier extraction and
 * external-identifier storage, which the base handler calls to find an existing entity for an
 * incoming resource. CreateEntity, UpdateEntity and DeleteEntity check rights, write through the
 * query context, log an event and notify both the account and its account group. GetQuery chooses
 * a source query from the current view context, and AccountEntityQuery turns each loaded entity
 * into either a unit account or a time account.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using LanvoTo.Transformations;
using LanvoTo.Entities;
using System.Data;
using System.Collections;
using System.Xml;
namespace LanvoTo.WebTime.Bocif
{
  /// <summary>
  /// Bocifhanterare för Account-resursen.
  /// </summary>
  public class AccountEntityHandler
    : ManagedEntityHandler<LanvoTo.Entities.Account, Bocif.Account, NameIdResourceFilter>
  {
    /// <summary>
    /// Eager-load spec shared by every account load here: the external ids, each id's external
    /// system, and the account group. Current reads ExternalSystem.Name and listing reads the
    /// group, so dropping a member would force lazy loads.
    /// </summary>
    Include<LanvoTo.Entities.Account.Operands> include = new Include<LanvoTo.Entities.Account.Operands>(i => i.AccountExternalIdOrNullByAccount & i.AccountExternalIdOrNullByAccount.ExternalSystemOrNull & i.AccountGroupOrNull);

    /// <summary>
    /// Skapar en instans av <see cref="AccountEntityHandler"/>.
    /// </summary>
    public AccountEntityHandler()
    {
      // LoadByOther resolves a resource without ids by name. It tries name plus group name first,
      // then name plus the context group id, and returns null when neither pair is present so the
      // base treats the resource as unmatched.
      Loader = new EntityLoader
      {
        LoadById = id => QueryContext.Entities.Account.Load(o => o.Id == id, include).FirstOrNull(),
        LoadByExternalId = ids => QueryContext.Entities.Account.Load(o => o.AccountExternalIdOrNullByAccount.ExternalIdentifierIn(ids), include),
        LoadByOther = r =>
        {
          if (!String.IsNullOrEmpty(r.Name) && !String.IsNullOrEmpty(r.Group))
            return QueryContext.Entities.Account.Load(o => o.Name == r.Name & o.AccountGroup.Name == r.Group, include).FirstOrNull();
          else if (!String.IsNullOrEmpty(r.Name) && ResourceContext.AccountGroupId != null)
            return QueryContext.Entities.Account.Load(o => o.Name == r.Name & o.AccountGroupId == ResourceContext.AccountGroupId.Value, include).FirstOrNull();
          else
            return null;
        }
      };

      // The identifiers of a resource are exactly its Id array, which may be null.
      GetIdentifiers = resource =>
        resource.Id;

      // The entity's external ids are stored as separate rows keyed by account id and external
      // system. The base handler reads, loads, deletes and creates them through these four
      // delegates.
      ExternalIdentifiers = new ExternalIdentifierHandler
      {
        Current = entity => entity.AccountExternalIdByAccount.Select(e => new Identifier { Value = e.ExternalId, Source = e.ExternalSystem.Name }),
        Load = (id, system) => QueryContext.Entities.AccountExternalId.LoadSingleOrNull(o => o.ExternalId == id & o.ExternalSystemId == system),
        Delete = (entity, system) => QueryContext.Entities.AccountExternalId.Delete(o => o.AccountId == entity.Id.Value & o.ExternalSystemId == system),
        Create = (entity, id, system) =>
        {
          // The account must already be saved, because the new row takes its AccountId from
          // entity.Id.Value.
          var externalId = entity.AccountExternalIdByAccount.New();
          externalId.ExternalSystem = system;
          externalId.ExternalId = id;
          externalId.AccountId = entity.Id.Value;
          externalId.Save();
        }
      };
    }

    /// <summary>
    /// Hämtar en lista med cachenycklar för en viss resurs.
    /// </summary>
    /// <param name="resource">Resursen.</param>
    /// <returns>En lista med cachenycklar.</returns>
    protected override IEnumerable<string> GetCacheKeys(Bocif.Account resource)
    {
      // Yields one key per possible lookup route, matching the Loader delegates: one per
      // identifier, and name-based keys joined with "#". For example, Name "Travel" and Group
      // "Staff" give "Travel#Staff". Both name keys are yielded when both conditions hold.
      if (resource.Id != null)
      {
        foreach (var i in resource.Id)
          yield return CacheKey("Id", i);
      }

      if (!String.IsNullOrEmpty(resource.Name) && !String.IsNullOrEmpty(resource.Group))
        yield return CacheKey("Name+Group", resource.Name + "#" + resource.Group);

      if (!String.IsNullOrEmpty(resource.Name) && ResourceContext.AccountGroupId != null)
        yield return CacheKey("Name+GroupId", resource.Name + "#" + ResourceContext.AccountGroupId.Value.ToString());
    }

    /// <summary>
    /// Skapar en ny entitet.
    /// </summary>
    /// <param name="resource">Resursen vars värden skall sparas.</param>
    /// <returns>Den nya entiteten.</returns>
    protected override LanvoTo.Entities.Account CreateEntity(Bocif.Account resource)
    {
      // Every create needs the global Write right before any entity is built.
      Authorization.AssertGlobalRight(RightsAttribute.Write);

      var account = QueryContext.Entities.Account.New(a => a.AccountExternalIdByAccount);

      // The group is resolved in this order: the group id from the resource context, then an
      // existing group with the given name, then a newly created group carrying the resource's
      // name and domain. A resource with neither a context group nor a Group fails with a missing
      // "Group" value.
      if (ResourceContext.AccountGroupId != null)
        account.AccountGroupId = ResourceContext.AccountGroupId.Value;
      else if (!String.IsNullOrEmpty(resource.Group))
      {
        var accountGroup = QueryContext.Entities.AccountGroup.Load(o => o.Name == resource.Group).FirstOrNull();
        if (accountGroup != null)
          account.AccountGroupId = accountGroup.Id.Value;
        else
          account.AccountGroupId = Resource.AccountGroup.CreateOrUpdate(new AccountGroup { Name = resource.Group, Domain = resource.Domain });
      }
      else
        throw ValueMissingException.ForResource<Bocif.Account>("Group");

      if (String.IsNullOrEmpty(resource.Name))
        throw ValueMissingException.ForResource<Bocif.Account>("Name");

      account.Name = resource.Name;
      account.Description = resource.Description;

      // Omitted optional values get defaults: standard type Unknown, IsPrivileged false,
      // LockedByAttest true.
      var standardAccountType = resource.StandardTypeSpecified ? resource.StandardType : StandardAccountType.Unknown;

      account.DefaultAccountTypeId = EnumCache.Get<StandardAccountTypeEnumHandler>().GetId(standardAccountType);
      account.IsPrivileged = resource.IsPrivilegedSpecified ? resource.IsPrivileged : false;
      account.LockedByAttest = resource.LockedByAttestSpecified ? resource.LockedByAttest : true;

      if (resource is TimeAccount)
      {
        var asTimeAccount = (TimeAccount)resource;

        // A time account cannot be created without a resolution. Interval maps to Minute, and
        // every other value maps to Hour.
        if (!asTimeAccount.ResolutionSpecified)
          throw ValueMissingException.ForResource<Bocif.Account>("Resolution");

        account.Unit = asTimeAccount.Resolution == TimeAccountResolution.Interval ? AccountUnit.Minute : AccountUnit.Hour;

        if (asTimeAccount.Limits != null)
        {
          // Limits arrive as XML duration strings and are stored as whole seconds; for example,
          // "PT8H" becomes 28800. An empty or missing limit leaves the field unset.
          if (!String.IsNullOrEmpty(asTimeAccount.Limits.Maximum))
            account.TopLimit = (long)XmlConvert.ToTimeSpan(asTimeAccount.Limits.Maximum).TotalSeconds;

          if (!String.IsNullOrEmpty(asTimeAccount.Limits.Minimum))
            account.BottomLimit = (long)XmlConvert.ToTimeSpan(asTimeAccount.Limits.Minimum).TotalSeconds;
        }
      }
      else if (resource is UnitAccount)
      {
        var asUnitAccount = (UnitAccount)resource;

        // Unit account limits are stored as given, and only when their Specified flag is set.
        if (asUnitAccount.Limits != null)
        {
          if (asUnitAccount.Limits.MaximumSpecified)
            account.TopLimit = asUnitAccount.Limits.Maximum;

          if (asUnitAccount.Limits.MinimumSpecified)
            account.BottomLimit = asUnitAccount.Limits.Minimum;
        }

        account.Unit = AccountUnit.Number;
      }

      account.Properties = AccountPropterties.None;

      // Save must come first because the notifications read the id that the save produces.
      account.Save();

      Resource.EventLog.LogEvent("Konto " + account.Name + " skapat.");
      Notify.ResourceCreated(this, account.Id.Value);
      Notify.SubResourceUpdated(Resource.AccountGroup, account.AccountGroupId, this);

      return account;
    }

    private AccountUnit ToAccountUnit(TimeAccountResolution resolution)
    {
      switch (resolution)
      {
        case TimeAccountResolution.Interval:
          return AccountUnit.Minute;
        case TimeAccountResolution.Hour:
          return AccountUnit.Hour;
        default:
          throw new ArgumentException(Localization.GetText(Texts.UnknownTimeAccountResolution));
      }
    }

    /// <summary>
    /// Uppdaterar en entitet
    /// </summary>
    /// <param name="resource">Resurs med data som skall sparas</param>
    /// <param name="entity">Entitet att uppdatera</param>
    protected override void UpdateEntity(Bocif.Account resource, LanvoTo.Entities.Account entity)
    {
      // Each field is overwritten only when the resource supplies it and it differs, so a resource
      // with nothing new leaves the entity unchanged. A rename is logged as a warning with both
      // names.
      if (!String.IsNullOrEmpty(resource.Name) && resource.Name != entity.Name)
      {
        Resource.EventLog.LogEvent("Konto " + entity.Name + " har bytt namn till " + resource.Name + ".", EventType.Warning);
        entity.Name = resource.Name;
      }

      if (resource.StandardTypeSpecified && entity.DefaultAccountTypeId != EnumCache.Get<StandardAccountTypeEnumHandler>().GetId(resource.StandardType))
        entity.DefaultAccountTypeId = EnumCache.Get<StandardAccountTypeEnumHandler>().GetId(resource.StandardType);

      if (resource.IsPrivilegedSpecified && resource.IsPrivileged != entity.IsPrivileged)
        entity.IsPrivileged = resource.IsPrivileged;

      if (resource.LockedByAttestSpecified && resource.LockedByAttest != entity.LockedByAttest)
        entity.LockedByAttest = resource.LockedByAttest;

      // A null Description keeps the stored text, while an empty string replaces it.
      if (resource.Description != null && entity.Description != resource.Description)
        entity.Description = resource.Description;

      if (resource is UnitAccount)
      {
        var asUnitAccount = resource as UnitAccount;

        // When a Limits object is present, any bound it leaves unspecified is cleared to null.
        // When Limits is null, both stored bounds stay as they are.
        if (!ReferenceEquals(asUnitAccount.Limits, null))
        {
          if (!asUnitAccount.Limits.MaximumSpecified)
            entity.TopLimit = null;
          else if (asUnitAccount.Limits.Maximum != entity.TopLimit)
            entity.TopLimit = asUnitAccount.Limits.Maximum;

          if (!asUnitAccount.Limits.MinimumSpecified)
            entity.BottomLimit = null;
          else if (asUnitAccount.Limits.Minimum != entity.BottomLimit)
            entity.BottomLimit = asUnitAccount.Limits.Minimum;
        }
      }
      else if (resource is TimeAccount)
      {
        var asTimeAccount = resource as TimeAccount;

        // ToAccountUnit throws for any resolution other than Interval or Hour.
        if (asTimeAccount.ResolutionSpecified && ToAccountUnit(asTimeAccount.Resolution) != entity.Unit)
          entity.Unit = ToAccountUnit(asTimeAccount.Resolution);

        if (!ReferenceEquals(asTimeAccount.Limits, null))
        {
          // An empty duration string clears the bound. Otherwise it is compared and stored in
          // whole seconds, the same conversion CreateEntity uses.
          if (String.IsNullOrEmpty(asTimeAccount.Limits.Maximum))
            entity.TopLimit = null;
          else if (entity.TopLimit != (long)XmlConvert.ToTimeSpan(asTimeAccount.Limits.Maximum).TotalSeconds)
            entity.TopLimit = (long)XmlConvert.ToTimeSpan(asTimeAccount.Limits.Maximum).TotalSeconds;

          if (String.IsNullOrEmpty(asTimeAccount.Limits.Minimum))
            entity.BottomLimit = null;
          else if (entity.BottomLimit != (long)XmlConvert.ToTimeSpan(asTimeAccount.Limits.Minimum).TotalSeconds)
            entity.BottomLimit = (long)XmlConvert.ToTimeSpan(asTimeAccount.Limits.Minimum).TotalSeconds;
        }
      }
      // Write is demanded only when something changed, so an unchanged update succeeds without it.
      // Notifications follow only when Save reports true.
      if (entity.IsDirty())
        Authorization.AssertGlobalRight(RightsAttribute.Write);
      if (entity.Save())
      {
        Notify.ResourceUpdated(this, entity.Id.Value);
        Notify.SubResourceUpdated(Resource.AccountGroup, entity.AccountGroupId, this);
      }
    }

    /// <summary>
    /// Tar bort en entitet.
    /// </summary>
    /// <param name="resourceToDelete">Resursen som skall raderas, kan vara null.</param>
    /// <param name="entityToDelete">Entiteten som skall tas bort.</param>
    protected override void DeleteEntity(Bocif.Account resourceToDelete, global::LanvoTo.Entities.Account entityToDelete)
    {
      // The filter id is set from the entity before deletion, and the deleted-resource
      // notification reads it back from there.
      Filter.Id.Set(entityToDelete.Id);
      Authorization.AssertGlobalRight(RightsAttribute.Delete);
      // Account period rows for the account are removed before the account itself. The deletion is
      // logged as a security audit event.
      QueryContext.Entities.AccountPeriod.Delete(a => a.AccountId == entityToDelete.Id.Value);
      entityToDelete.Delete();
      Resource.EventLog.LogEvent("Konto " + entityToDelete.Name + " raderat.", EventType.SecurityAudit);
      Notify.ResourceDeleted(this, Filter.Id.Value);
      Notify.SubResourceUpdated(Resource.AccountGroup, entityToDelete.AccountGroupId, this);
    }

    /// <summary>
    /// Id from the view filter of the resource membership resource. GetQuery uses it to detect
    /// listing through a membership.
    /// </summary>
    private int? ResourceMembershipId
    {
      get
      {
        return (int?)QueryContext.ViewFilter.GetFilter(Resource.ResourceMembership).Id;
      }
    }

    /// <summary>
    /// Hämtar en <see cref="EntityQuery">fråga</see> som kan hämta alla entiteter relaterade till resursen.
    /// </summary>
    /// <returns>En <see cref="EntityQuery"/>.</returns>
    public override EntityQuery GetQuery()
    {
      // Callers without the RegisterTime right get an empty query rather than an error.
      if (!Authorization.TryAssertGlobalRight(RightsAttribute.RegisterTime))
        return EmptyQuery;

      // Set only when the "noprojects" parameter is exactly "true". It excludes accounts whose
      // default type is Project, not accounts flagged privileged.
      bool excludePrivileged = Filter.HasParameters && Filter.Parameters.ContainsKey("noprojects") && Filter.Parameters["noprojects"] == "true";
      var q = new AccountEntityQuery();
      // The first matching branch wins: membership context, then context group, then context
      // account, then the project exclusion, then all accounts. Only the last two sort by name.
      if (QueryContext.ViewFilter.PreviousIs(Resource.AccountTransaction) && ResourceMembershipId != null)
      {
        // MembershipFilter finns i kontekst. Listning av konton mellan
        // AccountGroup <-> AccountTransaction -> Membership
        q.Query = QueryContext.Entities.Account.Load(null, null, include);
      }
      else if (ResourceContext.AccountGroupId != null)
      {
        q.Query = QueryContext.Entities.Account.Load(o => o.AccountGroupId == ResourceContext.AccountGroupId.Value, include);
      }
      else if (ResourceContext.AccountId != null)
      {
        q.Query = QueryContext.Entities.Account.Load(a => a.Id == ResourceContext.AccountId.Value, null, include);
      }
      else if (excludePrivileged)
      {
        var asd = EnumCache.Get<StandardAccountTypeEnumHandler>(true);
        var projectId = asd.GetId(StandardAccountType.Project);
        q.Query = QueryContext.Entities.Account.Load(o => o.DefaultAccountTypeId != projectId, s => s.Name.Ascending(), include);
      }
      else
      {
        q.Query = QueryContext.Entities.Account.Load(null, s => s.Name.Ascending(), include);
      }

      // Full group details are returned only when the view also includes account groups. Otherwise
      // each account carries just its group id.
      if (QueryContext.ViewFilter.TryGetQuery(Resource.AccountGroup) != null)
        q.IncludeAccountGroupDetails = true;

      // All groups are loaded so that GetResultsInternal can build group paths for any account.
      q.AccountGroupQuery = QueryContext.Entities.AccountGroup.Load();
      q.DomainQuery = QueryContext.ViewFilter.TryGetQuery(Resource.AccountDomain);

      return q;
    }

    /// <summary>
    /// Klass som hämtar resursen <see cref="Account"/>.
    /// </summary>
    public class AccountEntityQuery
      : EntityQuery
    {
      /// <summary>
      /// Hämta eller sätt den interna frågan för <see cref="Account"></see>.
      /// </summary>
      public IEnumerable<LanvoTo.Entities.Account> Query
      {
        get;
        set;
      }

      /// <summary>
      /// Hämta eller sätt den interna frågan för <see cref="AccountGroup"></see>
      /// </summary>
      public IEnumerable<LanvoTo.Entities.AccountGroup> AccountGroupQuery
      {
        get;
        set;
      }

      /// <summary>
      /// Hämta eller sätt om detaljerad information för <see cref="AccountGroup"/> skall tas med eller ej.
      /// </summary>
      public bool IncludeAccountGroupDetails
      {
        get;
        set;
      }

      /// <summary>
      /// Hämta eller sätt frågan för <see cref="AccountDomain"/>
      /// </summary>
      public EntityHandler<LanvoTo.Entities.AccountDomain, AccountDomain, NameIdResourceFilter>.EntityQuery DomainQuery
      {
        get;
        set;
      }

      /// <summary>
      /// Hämta resultatet av frågan.
      /// </summary>
      /// <returns>Resultatet av frågan.</returns>
      protected override IEnumerable<KeyValuePair<LanvoTo.Entities.Account, Bocif.Account>> GetResultsInternal()
      {
        // Builds a group tree keyed by group id, in which groups without a parent hang under
        // rootIndex. The tree supplies both the slash-joined Group path and the GroupDetails entry
        // for each account.
        var list = Query.ToList();

        var groupTree = AccountGroupQuery
                    .AsTree(e => e.Id == null ? (long?)null : e.Id.Value, e => (long?)(e.ParentId ?? rootIndex),
                    e => new KeyValuePair<LanvoTo.Entities.AccountGroup, Bocif.AccountGroup>(e, new Bocif.AccountGroup
                    {
                      Id = e.Id.ToIdentifierArray(),
                      Name = e.Name,
                    }), rootIndex);

        // Domains are indexed by id. When this yields null, every account's Domain is left null.
        var accountDomains = DomainQuery.GetIndexedDistinctResultsOrNull(d => d.Id.Value);
        var handler = EnumCache.Get<StandardAccountTypeEnumHandler>(true);

        // A privileged account is listed only if the caller has UseProject, or the query is a full
        // report and the caller holds FullAccess during the view period.
        bool readPrivileged = Authorization.TryAssertGlobalRight(RightsAttribute.UseProject);
        bool getAllWorkpasses = QueryContext.IsFullReportQuery && Authorization.TryAssertGlobalRightDuring(RightsAttribute.FullAccess, QueryContext.ViewPeriod);

        foreach (var account in list.Where(a => !a.IsPrivileged || readPrivileged || getAllWorkpasses))
        {
          // Number accounts become unit accounts. Every other unit becomes a time account, whose
          // resolution is Interval for Minute and Hour otherwise.
          switch (account.Unit)
          {
            case AccountUnit.Number:
              yield return new KeyValuePair<LanvoTo.Entities.Account, Bocif.Account>(account, new UnitAccount
              {
                Id = account.ToIdentifierArray(a => a.AccountExternalIdByAccount, k => k.ExternalId, s => s.ExternalSystem.Name, Authorization.TryAssertGlobalRight(RightsAttribute.ExternalIdAudit)),
                Name = account.Name,
                Description = account.Description,
                StandardType = account.DefaultAccountTypeId == null ? StandardAccountType.Unknown : handler.GetValue(account.DefaultAccountTypeId.Value),
                StandardTypeSpecified = true,
                Group = String.Join("/", groupTree.GetPath(account.AccountGroupId, true, false).Select(g => g.Value.Name)),
                GroupDetails = IncludeAccountGroupDetails ? groupTree[account.AccountGroupId].Value : new AccountGroup
                {
                  Id = account.AccountGroupId.ToIdentifierArray()
                },
                Limits = GetUnitAccountLimits(account.BottomLimit, account.TopLimit),
                IsPrivileged = account.IsPrivileged,
                IsPrivilegedSpecified = true,
                LockedByAttest = account.LockedByAttest,
                LockedByAttestSpecified = true,
                Domain = accountDomains == null ? null : accountDomains[(int)account.AccountGroup.AccountDomainId].Name
              });
              continue;

            default:
              yield return new KeyValuePair<LanvoTo.Entities.Account, Bocif.Account>(account, new TimeAccount
              {
                Id = account.ToIdentifierArray(a => a.AccountExternalIdByAccount, k => k.ExternalId, s => s.ExternalSystem.Name, Authorization.TryAssertGlobalRight(RightsAttribute.ExternalIdAudit)),
                Name = account.Name,
                Description = account.Description,
                StandardType = account.DefaultAccountTypeId == null ? StandardAccountType.Unknown : handler.GetValue(account.DefaultAccountTypeId.Value),
                StandardTypeSpecified = true,
                Group = String.Join("/", groupTree.GetPath(account.AccountGroupId, true, false).Select(g => g.Value.Name)),
                GroupDetails = IncludeAccountGroupDetails ? groupTree[account.AccountGroupId].Value : new AccountGroup
                {
                  Id = account.AccountGroupId.ToIdentifierArray()
                },
                ResolutionSpecified = true,
                Resolution = account.Unit == AccountUnit.Minute ? TimeAccountResolution.Interval : TimeAccountResolution.Hour,
                Limits = GetTimeAccountLimits(account.BottomLimit, account.TopLimit, account.Unit),
                IsPrivileged = account.IsPrivileged,
                IsPrivilegedSpecified = true,
                LockedByAttest = account.LockedByAttest,
                LockedByAttestSpecified = true,
                Domain = accountDomains == null ? null : accountDomains[(int)account.AccountGroup.AccountDomainId].Name
              });
              continue;
          }
        }
      }

      /// <summary>
      /// Synthetic parent key for top-level groups, chosen as long.MaxValue so it cannot collide
      /// with a stored group id.
      /// </summary>
      private static long rootIndex = long.MaxValue;

      /// <summary>
      /// Returns null when neither bound exists. Otherwise the Specified flags record which bounds
      /// are real and a missing one is sent as 0; for example, min null and max 40 give
      /// MaximumSpecified true, Maximum 40, MinimumSpecified false, Minimum 0.
      /// </summary>
      private static UnitAccountLimits GetUnitAccountLimits(long? min, long? max)
      {
        if (!min.HasValue && !max.HasValue)
          return null;
        return new UnitAccountLimits
        {
          MaximumSpecified = max.HasValue,
          Maximum = max ?? 0,
          MinimumSpecified = min.HasValue,
          Minimum = min ?? 0
        };
      }

      /// <summary>
      /// Converts stored seconds back to XML durations, for example 5400 to "PT1H30M", and leaves a
      /// missing bound null. It returns null when both bounds are absent.
      /// </summary>
      private static TimeAccountLimits GetTimeAccountLimits(long? min, long? max, AccountUnit unit)
      {
        if (!min.HasValue && !max.HasValue)
          return null;
        return new TimeAccountLimits
        {
          Minimum = min == null ? null : XmlConvert.ToString(TimeSpan.FromSeconds(min.Value)),
          Maximum = max == null ? null : XmlConvert.ToString(TimeSpan.FromSeconds(max.Value))
        };
      }

      /// <summary>
      /// Returnerar en tom lista med tidkonton.
      /// </summary>
      /// <param name="activities">Aktiviteter (används ej)</param>
      /// <returns>Tom lista med <see cref="Bocif.TimeAccount"/></returns>
      public static List<TimeAccount> GetAccounts(List<Bocif.Activity> activities)
      {
        // The activities argument is not read, and a new list is returned on each call.
        List<TimeAccount> temperatureAccounts = new List<TimeAccount>();
        return temperatureAccounts;
      }

    }
  }
}
