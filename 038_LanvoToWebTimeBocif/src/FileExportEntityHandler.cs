/*
 * Maps file export records between the stored entity and the Bocif resource shape for a managed
 * entity handler base class. The constructor sets up lookup by id. GetQuery builds a nested query
 * object, and enumerating it turns each stored export into a pair of entity and resource.
 * CreateEntity, UpdateEntity and DeleteEntity change the entity, log an event and then call
 * Notify. Two switch methods translate the export type enum in each direction and throw for any
 * value they do not list.
 */
namespace LanvoTo.WebTime.Bocif
{
  using System.Collections.Generic;
  using System.Linq;
  using PRITANEX.Shared.Orm;
  using LanvoTo.Entities;
  using LanvoTo.WebTime.Bocif;

  public class FileExportEntityHandler : ManagedEntityHandler<LanvoTo.Entities.FileExport, WebTime.Bocif.FileExport, IdentifierResourceFilter>
  {
    public FileExportEntityHandler()
    {
      // An export sent with its id is found by it, so it is updated or deleted rather than created again.
      Loader = new EntityLoader { LoadById = id => QueryContext.Entities.FileExport.Load(o => o.Id == id).FirstOrDefault() };
      // Identifiers come straight from the Id property, which the query fills as a one-element
      // array holding the numeric id as a string.
      GetIdentifiers = fileExport => fileExport.Id;
    }

    public override EntityHandler<LanvoTo.Entities.FileExport, WebTime.Bocif.FileExport, IdentifierResourceFilter>.EntityQuery GetQuery()
    {
      var q = new FileExportEntityQuery();
      // With a filter id, only the export with that id is loaded; without one, every export is
      // loaded.
      if (this.Filter.Id.HasValue)
      {
        q.Query = QueryContext.Entities.FileExport.Load(o => o.Id == this.Filter.Id.Value);
      }
      else
      {
        q.Query = QueryContext.Entities.FileExport.Load();
      }
      return q;
    }

    protected override LanvoTo.Entities.FileExport CreateEntity(WebTime.Bocif.FileExport resource)
    {
      var fileExport = QueryContext.Entities.FileExport.New();

      fileExport.Name = resource.Name;
      // TypeSpecified is not checked here, unlike in UpdateEntity, so whatever Type the resource
      // carries is mapped and stored.
      fileExport.Type = this.GetEntityExportType(resource.Type);
      fileExport.Details = resource.Details;

      // Saving comes first because the notification below reads fileExport.Id.Value.
      fileExport.Save();
      Resource.EventLog.LogEvent(string.Format("Filexport {0} skapad.", fileExport.Name), EventType.Information);
      Notify.ResourceCreated(this, fileExport.Id.Value);
      return fileExport;
    }

    protected override void UpdateEntity(WebTime.Bocif.FileExport resource, LanvoTo.Entities.FileExport entity)
    {
      // This is a partial update: a null Name or Details, or an unset TypeSpecified, leaves the
      // stored value as it is, so this path cannot clear a field to null.
      if (resource.Name != null)
      {
        entity.Name = resource.Name;
      }

      // An enum cannot be null, so this separate flag tells whether Type was sent at all.
      if (resource.TypeSpecified)
      {
        entity.Type = this.GetEntityExportType(resource.Type);
      }

      if (resource.Details != null)
      {
        entity.Details = resource.Details;
      }

      // Saving and logging happen only when something changed, but ResourceUpdated is still sent
      // when nothing did.
      if (entity.IsDirty())
      {
        entity.Save();
        Resource.EventLog.LogEvent(string.Format("Filexport {0} ändrad.", entity.Name), EventType.Modification);
      }

      Notify.ResourceUpdated(this, entity.Id.Value);
    }

    protected override void DeleteEntity(WebTime.Bocif.FileExport resourceToDelete, LanvoTo.Entities.FileExport entityToDelete)
    {
      // The id is captured before Delete so the notification still has it; Name is read after
      // Delete for the log message.
      var id = entityToDelete.Id.Value;
      entityToDelete.Delete();
      Resource.EventLog.LogEvent(string.Format("Filexport {0} raderad.", entityToDelete.Name), EventType.Deletion);
      Notify.ResourceDeleted(this, id);
    }

    /// <summary>
    /// Each member maps to the one of the same name. Any value not listed throws
    /// ArgumentOutOfRangeException, so a new export type must be added here and in
    /// GetBocifExportType.
    /// </summary>
    private LanvoTo.Entities.ExportType GetEntityExportType(WebTime.Bocif.ExportType exportType)
    {
      switch (exportType)
      {
        case WebTime.Bocif.ExportType.Employee:
          return LanvoTo.Entities.ExportType.Employee;
        case WebTime.Bocif.ExportType.Scala:
          return LanvoTo.Entities.ExportType.Scala;
        case WebTime.Bocif.ExportType.LandeNia:
          return LanvoTo.Entities.ExportType.LandeNia;
        case WebTime.Bocif.ExportType.VismaProjekt:
          return LanvoTo.Entities.ExportType.VismaProjekt;
        case WebTime.Bocif.ExportType.ADInformation:
          return LanvoTo.Entities.ExportType.ADInformation;
        case WebTime.Bocif.ExportType.AttendanceEmployee:
          return LanvoTo.Entities.ExportType.AttendanceEmployee;
        case WebTime.Bocif.ExportType.AttendanceResult:
          return LanvoTo.Entities.ExportType.AttendanceResult;
        case WebTime.Bocif.ExportType.None:
          return LanvoTo.Entities.ExportType.None;
        default:
          throw new System.ArgumentOutOfRangeException("exportType");
      }
    }

    public class FileExportEntityQuery : EntityHandler<LanvoTo.Entities.FileExport, WebTime.Bocif.FileExport, IdentifierResourceFilter>.EntityQuery
    {
      /// <summary>
      /// Holds the sequence set by GetQuery, and GetResultsInternal walks it.
      /// </summary>
      public IEnumerable<LanvoTo.Entities.FileExport> Query { get; set; }

      /// <summary>
      /// Because this uses yield, each resource is built only as the caller enumerates. For
      /// example, id 42 becomes a single Identifier with Value "42". TypeSpecified is set to true,
      /// so the type is always sent back.
      /// </summary>
      protected override IEnumerable<KeyValuePair<LanvoTo.Entities.FileExport, WebTime.Bocif.FileExport>> GetResultsInternal()
      {
        foreach (var fileExport in this.Query)
        {
          yield return new KeyValuePair<LanvoTo.Entities.FileExport, WebTime.Bocif.FileExport>(fileExport, new WebTime.Bocif.FileExport { Details = fileExport.Details, Name = fileExport.Name, Id = new[] { new Identifier { Value = fileExport.Id.Value.ToString() } },
                    Type = this.GetBocifExportType(fileExport.Type), TypeSpecified = true });
        }
      }

      /// <summary>
      /// This is the reverse of GetEntityExportType and throws the same way for an unlisted value.
      /// </summary>
      private WebTime.Bocif.ExportType GetBocifExportType(LanvoTo.Entities.ExportType exportType)
      {
        switch (exportType)
        {
          case LanvoTo.Entities.ExportType.Employee:
            return WebTime.Bocif.ExportType.Employee;
          case LanvoTo.Entities.ExportType.Scala:
            return WebTime.Bocif.ExportType.Scala;
          case LanvoTo.Entities.ExportType.LandeNia:
            return WebTime.Bocif.ExportType.LandeNia;
          case LanvoTo.Entities.ExportType.VismaProjekt:
            return WebTime.Bocif.ExportType.VismaProjekt;
          case LanvoTo.Entities.ExportType.ADInformation:
            return WebTime.Bocif.ExportType.ADInformation;
          case LanvoTo.Entities.ExportType.AttendanceEmployee:
            return WebTime.Bocif.ExportType.AttendanceEmployee;
          case LanvoTo.Entities.ExportType.AttendanceResult:
            return WebTime.Bocif.ExportType.AttendanceResult;
          case LanvoTo.Entities.ExportType.None:
            return WebTime.Bocif.ExportType.None;
          default:
            throw new System.ArgumentOutOfRangeException("exportType");
        }
      }
    }
  }
}
