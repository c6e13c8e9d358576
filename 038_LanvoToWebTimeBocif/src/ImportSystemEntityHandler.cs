/*
 * Exposes stored ImportSystem entities as ImportSystem resources together with their schedule
 * intervals, and passes every change on to the import cache. The constructor sets up lookup by id
 * or by name, and GetCacheKeys yields the keys for the same two fields. Create, update and delete
 * each check a global right, write the entity and set Filter.Id to the entity's id before any
 * ImportScheduleInterval collection call, then notify listeners and the import cache. GetQuery
 * returns an empty query to callers without read rights; otherwise ImportSystemQuery joins each
 * system to its intervals and turns its Uri back into a type name.
 */
namespace LanvoTo.WebTime.Bocif
{
  using System.Collections.Generic;
  using PRITANEX.Collections;
  using LanvoTo.Entities;
  using LanvoTo.WebTime.Bocif;
  using LanvoTo.Import;
  using LanvoTo.Transformations;

  public class ImportSystemEntityHandler : ManagedEntityHandler<LanvoTo.Entities.ImportSystem, LanvoTo.WebTime.Bocif.ImportSystem, NameIdResourceFilter>
  {
    public ImportSystemEntityHandler()
    {
      // LoadByOther returns null when Name is null or empty; with a name, it returns the first
      // system with exactly that name, or null.
      this.Loader = new EntityLoader
      {
        LoadById = id => QueryContext.Entities.ImportSystem.Load(o => o.Id == id).FirstOrNull(),
        LoadByOther =
          resource =>
          !string.IsNullOrEmpty(resource.Name) ? QueryContext.Entities.ImportSystem.Load(o => o.Name == resource.Name).FirstOrNull() : null
      };

      this.GetIdentifiers = resource => resource.Id;
    }

    /// <summary>
    /// Yields one key per identifier plus one for a non-empty name, so two ids and a name give
    /// three keys, and a resource with neither gives none.
    /// </summary>
    protected override IEnumerable<string> GetCacheKeys(LanvoTo.WebTime.Bocif.ImportSystem importSystem)
    {
      if (importSystem.Id != null)
      {
        foreach (var id in importSystem.Id)
        {
          yield return CacheKey("Id", id);
        }
      }

      if (!string.IsNullOrEmpty(importSystem.Name))
      {
        yield return CacheKey("Name", importSystem.Name);
      }
    }

    protected override LanvoTo.Entities.ImportSystem CreateEntity(LanvoTo.WebTime.Bocif.ImportSystem importSystem)
    {
      // The right is checked before a new entity is made or any input is validated.
      Authorization.AssertGlobalRight(RightsAttribute.ImportManageConfig);

      var entity = QueryContext.Entities.ImportSystem.New();

      if (string.IsNullOrEmpty(importSystem.Name))
      {
        throw ValueMissingException.ForResource<LanvoTo.WebTime.Bocif.ImportSystem>("Name");
      }

      entity.Name = importSystem.Name;
      // Name and Type are required, while an unspecified IsActive is stored as false.
      entity.Active = importSystem.IsActiveSpecified ? importSystem.IsActive : false;

      if (string.IsNullOrEmpty(importSystem.Type))
      {
        throw ValueMissingException.ForResource<LanvoTo.WebTime.Bocif.ImportSystem>("Type");
      }
      // Type arrives as a name, and the import cache turns it into the stored Uri; a name it does
      // not know gives a null or empty Uri, which is rejected here.
      entity.Uri = QueryContext.ImportCache.GetUriFromName(importSystem.Type);
      if (string.IsNullOrEmpty(entity.Uri))
      {
        throw new InvalidValueException(Localization.GetText(Texts.UnknownImportSystem));
      }

      entity.Config = importSystem.Options;
      entity.State = importSystem.State;

      entity.Save();

      // Filter.Id gets the id that Save produced before the schedule intervals are created.
      this.Filter.Id.Set(entity.Id.Value);
      Resource.ImportScheduleInterval.CreateCollection(importSystem.ScheduleIntervals);

      Notify.ResourceCreated(this, entity.Id.Value);
      // The import cache is told last, after the entity and its intervals are written.
      this.NotifyImportManager(entity.Id.Value, ImportSystemUpdateType.Created);

      return entity;
    }

    /// <summary>
    /// Each field is assigned only when supplied and different from the stored value; Type is
    /// compared by mapping the stored Uri back to a name.
    /// </summary>
    protected override void UpdateEntity(LanvoTo.WebTime.Bocif.ImportSystem importSystem, LanvoTo.Entities.ImportSystem entity)
    {
      if (importSystem.Name != null && entity.Name != importSystem.Name)
      {
        entity.Name = importSystem.Name;
      }

      if (importSystem.Options != null && entity.Config != importSystem.Options)
      {
        entity.Config = importSystem.Options;
      }

      if (importSystem.State != null && entity.State != importSystem.State)
      {
        entity.State = importSystem.State;
      }

      if (importSystem.Type != null && importSystem.Type != QueryContext.ImportCache.GetNameFromUri(entity.Uri))
      {
        entity.Uri = QueryContext.ImportCache.GetUriFromName(importSystem.Type);
      }

      if (importSystem.IsActiveSpecified && importSystem.IsActive != entity.Active)
      {
        entity.Active = importSystem.IsActive;
      }

      this.Filter.Id.Set(entity.Id.Value);

      if (entity.IsDirty())
      {
        // The save right is asserted only when the entity's own fields changed.
        Authorization.AssertGlobalRight(RightsAttribute.ImportManageConfigSave);
      }

      Resource.ImportScheduleInterval.UpdateCollection(importSystem.ScheduleIntervals);

      // Listeners and the import cache are notified only when Save returns true.
      if (entity.Save())
      {
        Notify.ResourceUpdated(this, entity.Id.Value);
        this.NotifyImportManager(entity.Id.Value, ImportSystemUpdateType.Updated);
      }
    }

    protected override void DeleteEntity(LanvoTo.WebTime.Bocif.ImportSystem resourceToDelete, LanvoTo.Entities.ImportSystem entityToDelete)
    {
      // The intervals are deleted through the collection before the system itself, and the id for
      // both notifications is then read back from Filter.Id.
      Authorization.AssertGlobalRight(RightsAttribute.ImportManageConfigDelete);
      this.Filter.Id.Set(entityToDelete.Id.Value);
      Resource.ImportScheduleInterval.DeleteCollection();
      entityToDelete.Delete();

      Notify.ResourceDeleted(this, this.Filter.Id.Value);
      this.NotifyImportManager(this.Filter.Id.Value, ImportSystemUpdateType.Deleted);
    }

    private void NotifyImportManager(int id, ImportSystemUpdateType type)
    {
      // For create and update, the system is reloaded through ImportSystemQuery so the cache gets
      // a full resource; for delete, only the id is sent, as a one-element identifier array.
      if (type != ImportSystemUpdateType.Deleted)
      {
        var query = new ImportSystemQuery();
        query.Query = QueryContext.Entities.ImportSystem.Load(i => i.Id == id);
        var resource = query.GetFirstResourceOrNull();
        QueryContext.ImportCache.ConfigurationUpdated(resource, type);
      }
      else
      {
        QueryContext.ImportCache.ConfigurationUpdated(new LanvoTo.WebTime.Bocif.ImportSystem { Id = id.ToIdentifierArray() }, type);
      }
    }

    public override EntityHandler<LanvoTo.Entities.ImportSystem, LanvoTo.WebTime.Bocif.ImportSystem, NameIdResourceFilter>.EntityQuery GetQuery()
    {
      if (!Authorization.TryAssertGlobalRight(RightsAttribute.ImportManageConfigRead))
      {
        return this.EmptyQuery;
      }

      var q = new ImportSystemQuery();
      if (this.Filter.Id.HasValue)
      {
        q.Query = QueryContext.Entities.ImportSystem.Load(o => o.Id == this.Filter.Id.Value);
      }
      else
      {
        q.Query = QueryContext.Entities.ImportSystem.Load();
      }

      // TryGetQuery supplies the interval query that GetResultsInternal indexes by import system.
      q.ScheduleIntervalQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ImportScheduleInterval);

      return q;
    }

    private class ImportSystemQuery : EntityHandler<LanvoTo.Entities.ImportSystem, LanvoTo.WebTime.Bocif.ImportSystem, NameIdResourceFilter>.EntityQuery
    {
      public IEnumerable<LanvoTo.Entities.ImportSystem> Query { get; set; }

      public EntityHandler<LanvoTo.Entities.ImportScheduleInterval, LanvoTo.WebTime.Bocif.ImportScheduleInterval, ResourceFilter>.EntityQuery ScheduleIntervalQuery { get; set; }

      protected override IEnumerable<KeyValuePair<LanvoTo.Entities.ImportSystem, LanvoTo.WebTime.Bocif.ImportSystem>> GetResultsInternal()
      {
        // The systems are loaded into a list before the interval lookup is built.
        List<LanvoTo.Entities.ImportSystem> all = this.Query.ToList();
        // Intervals are indexed by ImportSystemId, and GetArrayOrEmpty gives an empty array for a
        // system with no intervals.
        var scheduleIntervalLookup = this.ScheduleIntervalQuery.GetIndexedResultsOrNull(a => a.ImportSystemId);

        foreach (var ext in all)
        {
          yield return
            new KeyValuePair<LanvoTo.Entities.ImportSystem, Bocif.ImportSystem>(
              ext,
              new Bocif.ImportSystem
                {
                    Id = ext.Id.Value.ToIdentifierArray(),
                    IsActive = ext.Active,
                    IsActiveSpecified = true,
                    Name = ext.Name,
                    Options = ext.Config,
                    State = ext.State,
                    Type = QueryContext.ImportCache.GetNameFromUri(ext.Uri),
                    ScheduleIntervals = scheduleIntervalLookup.GetArrayOrEmpty(ext.Id.Value)
                });
        }
      }
    }
  }
}
