/*
 * Implements create, read, update and delete for projects, translating between the stored project
 * row and the web resource. Incoming resources are matched to rows by id or by unit plus name,
 * through the loader and matching cache keys. Create and full update also write the project's root
 * activity through the activity handler, after the project itself is saved. Reads go through
 * GetQuery, which picks one selection from request parameters and the current unit, and
 * ProjectEntityQuery, which filters by read right and builds the resources with any related units
 * and activities from the view filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvoTo.WebTime.Bocif
{
  using PRITANEX.Collections;
  using PRITANEX.Logger;
  using PRITANEX.Shared;
  using PRITANEX.Shared.Orm;
  using LanvoTo.Bocif;
  using LanvoTo.Bocif.Server;
  using LanvoTo.Entities;
  using LanvoTo.Transformations;

  /// <summary>
  /// The entity crud handler for <see cref="LanvoTo.Entities.Project"/>.
  /// </summary>
  public class ProjectEntityHandler : ManagedEntityHandler<LanvoTo.Entities.Project, LanvoTo.WebTime.Bocif.Project, IdentifierResourceFilter>
  {
    /// <summary>
    /// Shared by all handler instances; only used here to warn when server settings fall back to
    /// defaults.
    /// </summary>
    private static Log log = LogHandler.CreateLogger("resource.project");

    /// <summary>
    /// Filled once by EnsureServerSettings; stays null when the handler is built outside a query
    /// context.
    /// </summary>
    private ServerSettings serverSettings;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectEntityHandler"/> class.
    /// </summary>
    public ProjectEntityHandler()
    {
      // Matches an incoming resource to an existing row, first by id and otherwise by the current
      // unit plus exact name, the same pair GetCacheKeys uses for its "Ou+Name" key.
      this.Loader = new EntityLoader
      {
        LoadById = id => QueryContext.Entities.Project.Load(o => o.Id == id).FirstOrNull(),
        LoadByOther = r =>
          {
            // Without a current unit or a name there is nothing to match on, so the resource
            // counts as new.
            if (ResourceContext.OrganizationalUnitId == null || String.IsNullOrEmpty(r.Name))
            {
              return null;
            }

            return QueryContext.Entities.Project.Load(o => o.OUOId == ResourceContext.OrganizationalUnitId.Value & o.Name == r.Name).FirstOrNull();
          }
      };

      // A project is identified by its single numeric id.
      this.GetIdentifiers = o => o.Id;

      // Settings are read at construction, so a handler built while a query context exists keeps
      // those settings for its lifetime.
      this.EnsureServerSettings();
    }

    private void EnsureServerSettings()
    {
      // Loads at most once, and only when a query context exists to query through.
      if (this.serverSettings == null && QueryContext.GetCurrentContext() != null)
      {
        this.serverSettings = Resource.ServerSetting.GetQuery().GetFirstResourceOrNull();
        if (this.serverSettings == null)
        {
          // Fallback when no settings resource exists: automatic project creation off with depth
          // 0, eager workpass calculation off, language "sv". Each Specified flag is set so the
          // values count as given rather than absent.
          this.serverSettings = new ServerSettings
          {
            AutomaticProjectCreationDepth = 0,
            AutomaticProjectCreationDepthSpecified = true,
            UseAutomaticProjectCreation = false,
            UseAutomaticProjectCreationSpecified = true,
            UseEagerWorkpassCalculation = false,
            UseEagerWorkpassCalculationSpecified = true,
            DefaultLanguage = "sv"
          };

          log.Warn("Could not read server settings, default values are used. (UseAutomaticProjectCreation not used)");
        }
      }
    }

    /// <inheritdoc/>
    protected override IEnumerable<string> GetCacheKeys(LanvoTo.WebTime.Bocif.Project resource)
    {
      // One key per identifier, plus one unit-and-name key; for example ids [a, b] and name "X"
      // under unit 5 give three keys.
      if (resource.Id != null)
      {
        foreach (var id in resource.Id)
        {
          yield return CacheKey("Id", id);
        }
      }

      // The name key needs both a current unit and a non-empty name, matching the condition in
      // LoadByOther.
      if (ResourceContext.OrganizationalUnitId != null && !String.IsNullOrEmpty(resource.Name))
      {
        yield return CacheKey("Ou+Name", ResourceContext.OrganizationalUnitId, resource.Name);
      }
    }

    /// <inheritdoc/>
    protected override LanvoTo.Entities.Project CreateEntity(LanvoTo.WebTime.Bocif.Project resource)
    {
      // A null terminal code is stored as an empty string, never null.
      if (resource.TerminalCode == null)
      {
        resource.TerminalCode = String.Empty;
      }

      // Only a non-empty code is checked for uniqueness; several projects may share the empty
      // code.
      if (!String.IsNullOrEmpty(resource.TerminalCode))
      {
        this.CheckTerminalCode(resource.TerminalCode);
      }

      var row = QueryContext.Entities.Project.New();

      // A unit is required; its first identifier is turned into the internal unit id.
      if (resource.OrganizationalUnit != null)
      {
        row.OUOId = resource.OrganizationalUnit.Id.ToInternalId().Value;
      }
      else
      {
        throw ValueMissingException.ForResource<LanvoTo.WebTime.Bocif.Project>("OrganizationalUnit");
      }

      // The add right is checked on the target unit before anything is saved.
      Authorization.AssertOrganizationalUnitRight(row.OUOId, RightsAttribute.ProjectAdd);

      // An empty name falls back to the terminal code: name "" with code "T1" gives the name "T1".
      // With both empty the create fails.
      if (String.IsNullOrEmpty(resource.Name) && !String.IsNullOrEmpty(resource.TerminalCode))
      {
        row.Name = resource.TerminalCode;
      }
      else if (String.IsNullOrEmpty(resource.Name))
      {
        throw ValueMissingException.ForResource<LanvoTo.WebTime.Bocif.Project>("Name");
      }
      else
      {
        // The name must not match any project or activity item name, ignoring case.
        this.CheckProjectName(resource.Name);
        row.Name = resource.Name;
      }

      row.Description = resource.Description;

      // Unspecified status defaults to Active.
      row.Status = resource.StatusSpecified
        ? resource.Status.ToEntityType()
        : LanvoTo.Entities.ProjectStatus.Active;

      // Properties are stored serialized in Details; missing properties become an empty
      // ProjectProperties, so Details is always written.
      row.Details = new ResourceSerializer().Serialize(resource.Properties ?? new ProjectProperties());
      row.TerminalCode = resource.TerminalCode;
      // The creating employee is recorded as operator, and the creation time in local server time.
      row.Oid_EmpIdOperatorId = Authorization.CurrentEmployeeId;

      row.CreatedTime = DateTime.Now;
      row.IsAutoGenerated = resource.IsAutoGenerated;
      // Optional dates and the hidden flag are copied only when the resource marks them specified;
      // otherwise the row keeps its defaults.
      if (resource.StartSpecified)
      {
        row.StartTime = resource.Start;
      }

      if (resource.EndSpecified)
      {
        row.EndTime = resource.End;
      }

      if (resource.IsHiddenSpecified)
      {
        row.IsHidden = resource.IsHidden;
      }

      // Saved first because the event, the notification and the filter all need the generated id.
      row.Save();

      Resource.EventLog.LogEvent(string.Format("Nytt projekt {0} skapat.", row.Name), EventType.ProjectAdd);

      Notify.ResourceCreated(this, row.Id.Value);

      // Points this handler's filter at the new project, which GetQuery then uses to select just
      // this row.
      this.Filter.Id.Set(row.Id.Value);

      // The root activity is chosen in order: the explicit root, else the first listed activity,
      // else a default activity linked back to this resource. The initial new Activity is always
      // replaced.
      LanvoTo.WebTime.Bocif.Activity activity = new Activity();
      if (resource.RootActivity != null)
      {
        activity = resource.RootActivity;
      }
      else if (resource.Activities != null && resource.Activities.Any())
      {
        activity = resource.Activities.First();
      }
      else
      {
        activity = new LanvoTo.WebTime.Bocif.Activity
        {
          Type = LanvoTo.WebTime.Bocif.ActivityType.Default,
          TypeSpecified = true,
          Project = resource
        };
      }

      // The activity is created only after the project row exists.
      Resource.Activity.Create(activity);

      return row;
    }

    private void CheckTerminalCode(string terminalcode)
    {
      // Loads every project with a terminal code and compares in memory with exact, case-sensitive
      // string equality.
      var list = QueryContext.Entities.Project.Load(t => t.TerminalCode != null).Where(t => t.TerminalCode.ToString() == terminalcode);
      if (list.Any())
      {
        // The message names the existing code and the project that already uses it.
        throw new InvalidValueException(string.Format("Terminalkod: {0} används av projekt: {1}", list.First().TerminalCode, list.First().Name));
      }
    }

    private void CheckProjectName(string name)
    {
      // Case-insensitive via ToLower on both sides, so "Bygg" clashes with an existing "bygg".
      // Projects are checked first, then activity items, each with its own message.
      if (QueryContext.Entities.Project.Load(t => t.Name != null).Any(t => t.Name.ToLower() == name.ToLower()))
      {
        throw new InvalidValueException(string.Format("Det finns redan ett projekt med samma namn"));
      }

      if (QueryContext.Entities.ActivityItem.Load(t => t.Name != null).Any(t => t.Name.ToLower() == name.ToLower()))
      {
        throw new InvalidValueException(string.Format("Det finns redan en aktivitet med samma namn"));
      }
    }

    /// <summary>
    /// True only when the flag is both specified and set; the fallback settings give false.
    /// </summary>
    private bool IsUseAutomaticProjectActive()
    {
      return this.serverSettings.UseAutomaticProjectCreationSpecified && this.serverSettings.UseAutomaticProjectCreation;
    }

    /// <inheritdoc />
    protected override void UpdateEntity(LanvoTo.WebTime.Bocif.Project resource, LanvoTo.Entities.Project entity)
    {
      // The change right is checked on the project's current unit before any field is touched.
      Authorization.AssertOrganizationalUnitRight(entity.OUOId, RightsAttribute.ProjectChange);

      // With the filter parameter simpleupdate set to exactly "true", only the project's own
      // fields are changed and activities are left alone.
      if (this.Filter.Parameters != null && this.Filter.Parameters.ContainsKey("simpleupdate") && this.Filter.Parameters["simpleupdate"] == "true")
      {
        if (!String.IsNullOrEmpty(resource.TerminalCode))
        {
         // The uniqueness check runs only when the code actually changes, so resending a project's
         // own code does not clash with itself.
         if (String.IsNullOrEmpty(entity.TerminalCode) || entity.TerminalCode != resource.TerminalCode)
          {
            this.CheckTerminalCode(resource.TerminalCode);
          }
        }

        // A rename is checked, then the Account row whose name equals the old project name is
        // renamed too, and the project takes the new name.
        if (resource.Name != null && entity.Name != resource.Name)
        {
          this.CheckProjectName(resource.Name);
          var row = QueryContext.Entities.Account.LoadForUpdate(o => o.Name == entity.Name).FirstOrNull();
          row.Name = resource.Name;
          row.Save();
          entity.Name = row.Name;
        }

        // Status changes only when specified and different from the stored value.
        if (resource.StatusSpecified && entity.Status != resource.Status.ToEntityType())
        {
          entity.Status = resource.Status.ToEntityType();
        }

        // A null description leaves the stored one; an empty string replaces it.
        if (resource.Description != null && resource.Description != entity.Description)
        {
          entity.Description = resource.Description;
        }

        // A null code leaves the stored one; an empty string clears it without a uniqueness check.
        if (resource.TerminalCode != null && resource.TerminalCode != entity.TerminalCode)
        {
          entity.TerminalCode = resource.TerminalCode;
        }

        // Moving to another unit needs the change right on the new unit as well as on the old one,
        // which was checked at the start.
        if (resource.OrganizationalUnit != null)
        {
          var orgUnit = resource.OrganizationalUnit.Id.ToInternalId();
          if (orgUnit.Value != entity.OUOId)
          {
            entity.OUOId = resource.OrganizationalUnit.Id.ToInternalId().Value;
            Authorization.AssertOrganizationalUnitRight(entity.OUOId, RightsAttribute.ProjectChange);
          }
        }

        if (resource.StartSpecified)
        {
          entity.StartTime = resource.Start;
        }

        if (resource.EndSpecified)
        {
          entity.EndTime = resource.End;
        }

        if (resource.IsHiddenSpecified)
        {
          entity.IsHidden = resource.IsHidden;
        }

        // In this branch the row is always saved, logged and announced, even when nothing
        // differed.
        entity.Save();
        Resource.EventLog.LogEvent(string.Format("Projekt {0} ändrat.", entity.Name), EventType.ProjectChange);
        Notify.ResourceUpdated(this, entity.Id.Value);
      }
      else
      {
        // Filter.Id is pointed at this project before the activity collection is updated at the
        // end.
        this.Filter.Id.Set(entity.Id.Value);

        if (resource.OrganizationalUnit != null)
        {
          var orgUnit = resource.OrganizationalUnit.Id.ToInternalId();
          if (orgUnit.Value != entity.OUOId)
          {
            // The right on a new unit is not checked here; the check before saving below uses the
            // updated unit id.
            entity.OUOId = resource.OrganizationalUnit.Id.ToInternalId().Value;
          }
        }

        // Without an explicit root, a single activity becomes the root (of this project when it
        // names none). Otherwise a default root is built with the listed activities (possibly null) as its children.
        if (ReferenceEquals(resource.RootActivity, null))
        {
          // A single listed activity becomes the root; for example Activities = [A] with A.Project
          // null gives root A belonging to this project.
          if (resource.Activities != null && resource.Activities.Length == 1)
          {
            resource.RootActivity = resource.Activities[0];
            resource.RootActivity.Project = resource.RootActivity.Project ?? resource;
          }
          else
          {
            resource.RootActivity = new Activity
            {
              Type = LanvoTo.WebTime.Bocif.ActivityType.Default,
              TypeSpecified = true,
              SubActivities = resource.Activities,
              ActivityItem = new LanvoTo.WebTime.Bocif.ActivityItem(),
              Project = resource
            };
          }
        }

        // Same rename rule as the simple branch: the Account row with the old name is renamed
        // along with the project.
        if (resource.Name != null && entity.Name != resource.Name)
        {
          this.CheckProjectName(resource.Name);
          var row = QueryContext.Entities.Account.LoadForUpdate(o => o.Name == entity.Name).FirstOrNull();
          row.Name = resource.Name;
          row.Save();
          entity.Name = row.Name;
        }

        if (resource.Description != null && entity.Description != resource.Description)
        {
          entity.Description = resource.Description;
        }

        if (resource.StatusSpecified && entity.Status != resource.Status.ToEntityType())
        {
          entity.Status = resource.Status.ToEntityType();
        }

        // A non-empty new code is checked for uniqueness; an empty string clears the code
        // unchecked.
        if (resource.TerminalCode != null && entity.TerminalCode != resource.TerminalCode)
        {
          if (!String.IsNullOrEmpty(resource.TerminalCode))
          {
            this.CheckTerminalCode(resource.TerminalCode);
          }

          entity.TerminalCode = resource.TerminalCode;
        }

        // Saves and notifies only when a field changed; the change right is then checked on the
        // unit the project ends up in.
        if (entity.IsDirty())
        {
          Authorization.AssertOrganizationalUnitRight(entity.OUOId, RightsAttribute.ProjectChange);
          entity.Save();
          Notify.ResourceUpdated(this, entity.Id.Value);
        }

        // The activity tree is always updated, from the single root chosen above, even when the
        // project row itself was unchanged.
        Resource.Activity.UpdateCollection(new[] { resource.RootActivity });
      }
    }

    /// <inheritdoc />
    protected override void DeleteEntity(LanvoTo.WebTime.Bocif.Project resourceToDelete, LanvoTo.Entities.Project entityToDelete)
    {
      // Deleting needs both the remove right and the advanced-tools delete right on the project's
      // unit.
      Authorization.AssertOrganizationalUnitRight(entityToDelete.OUOId, RightsAttribute.ProjectRemove);
      Authorization.AssertOrganizationalUnitRight(entityToDelete.OUOId, RightsAttribute.AdvancedToolsProjectDelete);
      // The filter is pointed at this project before its activities are deleted, then the project
      // row itself.
      this.Filter.Id.Set(entityToDelete.Id);

      Resource.Activity.DeleteCollection();
      entityToDelete.Delete();
      // The event text uses the name from the resource passed in, not from the deleted row.
      Resource.EventLog.LogEvent(string.Format("Projekt {0} raderat.", resourceToDelete.Name), EventType.ProjectRemove);
      Notify.ResourceDeleted(this, this.Filter.Id.Value);
    }

    /// <inheritdoc />
    public override EntityQuery GetQuery()
    {
      var query = new ProjectEntityQuery();

      // Each flag below is true only for the exact value "true"; any other value or a missing
      // parameter means false.
      var ou = ResourceContext.OrganizationalUnitId;
      var hideAutoGenerated = this.Filter.Parameters != null && this.Filter.Parameters.ContainsKey("hideautogenerated") && this.Filter.Parameters["hideautogenerated"] == "true";
      var hideHidden = this.Filter.Parameters != null && this.Filter.Parameters.ContainsKey("hidehidden") && this.Filter.Parameters["hidehidden"] == "true";
      var hideInactive = this.Filter.Parameters != null && this.Filter.Parameters.ContainsKey("hideinactive") && this.Filter.Parameters["hideinactive"] == "true";
      var hideCancelled = this.Filter.Parameters != null && this.Filter.Parameters.ContainsKey("hidecancelled") && this.Filter.Parameters["hidecancelled"] == "true";
      var hideCompleted = this.Filter.Parameters != null && this.Filter.Parameters.ContainsKey("hidecompleted") && this.Filter.Parameters["hidecompleted"] == "true";
      var includeParentOuProjects = this.Filter.Parameters != null && this.Filter.Parameters.ContainsKey("includeparentouprojects") && this.Filter.Parameters["includeparentouprojects"] == "true";
      // These two are read from the query context's parameters rather than the filter's;
      // projectIdInternal counts as present whenever it is non-null.
      var useMultipleProjectIds = QueryContext.Parameters != null && QueryContext.Parameters.ContainsKey("multipleprojectids") && !string.IsNullOrEmpty(QueryContext.Parameters["multipleprojectids"]);
      var useProjectIdInternal = QueryContext.Parameters != null && QueryContext.Parameters.ContainsKey("projectIdInternal") && QueryContext.Parameters["projectIdInternal"] != null;

      // Exactly one selection applies, in this order: full unit tree or parent-unit projects,
      // multiple ids, filter id, internal id, text search, current unit, otherwise all projects.
      // Only this first branch reads hideinactive, hidecancelled and hidecompleted.
      if (ResourceContext.IsFullOrganizationalUnitTreeQuery || includeParentOuProjects)
      {
        Predicate<LanvoTo.Entities.Project.Operands> predicateAll = null;
        Predicate<LanvoTo.Entities.Project.Operands> predicate = null;

        // Each hide function yields its condition when its flag is set and null otherwise.
        Func<LanvoTo.Entities.Project.Operands, Operator> hideAutopredicate = o => null;
        Func<LanvoTo.Entities.Project.Operands, Operator> hideHiddenpredicate = o => null;
        Func<LanvoTo.Entities.Project.Operands, Operator> hideInactivepredicate = o => null;
        Func<LanvoTo.Entities.Project.Operands, Operator> hideCancelledpredicate = o => null;
        Func<LanvoTo.Entities.Project.Operands, Operator> hideCompletedpredicate = o => null;

        if (hideAutoGenerated)
        {
          hideAutopredicate = o => o.IsAutoGenerated != true;
        }

        if (hideHidden)
        {
          hideHiddenpredicate += o => o.IsHidden == null | o.IsHidden != true;
        }

        if (hideInactive)
        {
          hideInactivepredicate += o => o.Status != ProjectStatus.Inactive;
        }

        if (hideCancelled)
        {
          hideCancelledpredicate += o => o.Status != ProjectStatus.Cancelled;
        }

        if (hideCompleted)
        {
          hideCompletedpredicate += o => o.Status != ProjectStatus.Completed;
        }

        if (predicateAll == null && hideAutopredicate == null && hideHiddenpredicate == null && hideInactivepredicate == null && hideCancelledpredicate == null && hideCompletedpredicate == null)
        {
          query.Query = QueryContext.Entities.Project.Load();
        }
        else
        {
          if (predicate == null)
          {
            // The five hide conditions are combined with & into one predicate for Load.
            predicate = o => hideAutopredicate(o) & hideHiddenpredicate(o) & hideInactivepredicate(o) & hideCancelledpredicate(o) & hideCompletedpredicate(o);
          }

          predicateAll = predicate;

          query.Query = QueryContext.Entities.Project.Load(predicateAll);
        }
      }
      else if (useMultipleProjectIds)
      {
        // The comma list is parsed with Convert.ToInt32, so "3,7" selects ids 3 and 7 and a
        // non-numeric item throws FormatException.
        var ids = new List<int>();
        foreach (var item in QueryContext.Parameters["multipleprojectids"].Split(','))
        {
          ids.Add(Convert.ToInt32(item));
        }

        query.Query = QueryContext.Entities.Project.Load(o => o.Id.In(ids));
      }
      else if (this.Filter.Id.HasValue)
      {
        var projectId = this.Filter.Id.Value;
        query.Query = QueryContext.Entities.Project.Load(o => o.Id == projectId);
      }
      else if (useProjectIdInternal)
      {
        // The internal id is parsed the same way and selects a single project.
        var projectId = Convert.ToInt32(QueryContext.Parameters["projectIdInternal"]);
        query.Query = QueryContext.Entities.Project.Load(o => o.Id == projectId);
      }
      else if (this.Filter.Parameters != null && this.Filter.Parameters.ContainsKey("search") && this.Filter.Parameters["search"] != null)
      {
        Predicate<LanvoTo.Entities.Project.Operands> predicatesearchall = null;
        Predicate<LanvoTo.Entities.Project.Operands> predicatesearchAuto = null;
        Predicate<LanvoTo.Entities.Project.Operands> predicatesearchhidden = null;
        Predicate<LanvoTo.Entities.Project.Operands> predicatesearch = null;

        // Search results are capped at 1000 unless maxresult gives another number.
        var resultLimit = 1000;

        if (this.Filter.Parameters.ContainsKey("maxresult") && this.Filter.Parameters["maxresult"] != null)
        {
          try
          {
            resultLimit = Convert.ToInt32(this.Filter.Parameters["maxresult"]);
          }
          catch (FormatException)
          {
            // Only a format error is turned into this message; a number too large for an int
            // escapes as OverflowException.
            throw new ArgumentException("Maxresult parameter must be numeric");
          }
        }

        var searchFilter = new SearchFilter();

        // Exact matching has to be set before the search text is assigned.
        if (this.Filter.Parameters.ContainsKey("exactvalue") && this.Filter.Parameters["exactvalue"] == "true")
        {
          searchFilter.SearchExact = true;
        }

        searchFilter.AssignFromString(this.Filter.Parameters["search"]);

        Predicate<LanvoTo.Entities.Project.Operands> predicateSearch = null;
        if (hideAutoGenerated && hideHidden != false)
        {
          if (predicatesearchall == null)
          {
            predicatesearchall = o => searchFilter.ApplyTextFilter(o.Name) & o.IsAutoGenerated != true & (o.IsHidden == null | o.IsHidden != true);
          }

          predicateSearch = predicatesearchall;
        }
        else if (hideAutoGenerated)
        {
          if (predicatesearchAuto == null)
          {
            predicatesearchAuto = o => searchFilter.ApplyTextFilter(o.Name) & o.IsAutoGenerated != true;
          }

          predicateSearch = predicatesearchAuto;
        }
        else if (hideHidden)
        {
          if (predicatesearchhidden == null)
          {
            predicatesearchhidden = o => searchFilter.ApplyTextFilter(o.Name) & (o.IsHidden == null | o.IsHidden != true);
          }

          predicateSearch = predicatesearchhidden;
        }
        else
        {
          if (predicatesearch == null)
          {
            predicatesearch = o => searchFilter.ApplyTextFilter(o.Name);
          }

          predicateSearch = predicatesearch;
        }

        // Results are sorted by name ascending before the limit is applied, so the limit keeps the
        // first names alphabetically.
        query.Query = QueryContext.Entities.Project.Load(predicateSearch, o => o.Name.Ascending()).Take(resultLimit);
      }
      else if (ou != null)
      {
        // Without read right on the unit the result is empty, and the unit and activity
        // sub-queries below are not attached.
        if (!Authorization.TryAssertOrganizationalUnitRight(ou.Value, RightsAttribute.ProjectRead))
        {
          return EmptyQuery;
        }

        Predicate<LanvoTo.Entities.Project.Operands> predicateOu = null;

        Predicate<LanvoTo.Entities.Project.Operands> predicateouAll = null;
        Predicate<LanvoTo.Entities.Project.Operands> predicateouAuto = null;
        Predicate<LanvoTo.Entities.Project.Operands> predicateouHidden = null;
        Predicate<LanvoTo.Entities.Project.Operands> predicateou = null;

        if (hideAutoGenerated && hideHidden != false)
        {
          if (predicateouAll == null)
          {
            // Same four combinations as the search branch, with the text match replaced by the
            // unit match.
            predicateouAll = o => o.OUOId == ou & o.IsAutoGenerated != true & (o.IsHidden == null | o.IsHidden != true);
          }

          predicateOu = predicateouAll;
        }
        else if (hideAutoGenerated)
        {
          if (predicateouAuto == null)
          {
            predicateouAuto = o => o.OUOId == ou & o.IsAutoGenerated != true;
          }

          predicateOu = predicateouAuto;
        }
        else if (hideHidden)
        {
          if (predicateouHidden == null)
          {
            predicateouHidden = o => o.OUOId == ou & (o.IsHidden == null | o.IsHidden != true);
          }

          predicateOu = predicateouHidden;
        }
        else
        {
          if (predicateou == null)
          {
            predicateou = o => o.OUOId == ou;
          }

          predicateOu = predicateou;
        }

        query.Query = QueryContext.Entities.Project.Load(predicateOu);
      }
      else
      {
        if (hideAutoGenerated && hideHidden != false)
        {
          query.Query = QueryContext.Entities.Project.Load(o => o.IsAutoGenerated != true & (o.IsHidden == null | o.IsHidden != true));
        }
        else if (hideHidden)
        {
          query.Query = QueryContext.Entities.Project.Load(o => o.IsHidden == null | o.IsHidden != true);
        }
        else if (hideAutoGenerated)
        {
          query.Query = QueryContext.Entities.Project.Load(o => o.IsAutoGenerated != true);
        }
        else
        {
          query.Query = QueryContext.Entities.Project.Load();
        }
      }

      // Related unit and activity queries are taken from the view filter; GetResultsInternal fills
      // units and activities from them.
      query.OuQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.OUOID, LanvoTo.WebTime.Bocif.OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit);
      query.ActivityQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Activity, Activity, IdentifierResourceFilter>(Resource.Activity);
      return query;
    }

    /// <inheritdoc />
    public class ProjectEntityQuery : EntityHandler<LanvoTo.Entities.Project, LanvoTo.WebTime.Bocif.Project, IdentifierResourceFilter>.EntityQuery
    {
      /// <inheritdoc />
      public IEnumerable<LanvoTo.Entities.Project> Query { get; set; }

      /// <inheritdoc />
      public EntityHandler<LanvoTo.Entities.OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>.EntityQuery OuQuery { get; set; }

      /// <inheritdoc />
      public EntityHandler<LanvoTo.Entities.Activity, LanvoTo.WebTime.Bocif.Activity, IdentifierResourceFilter>.EntityQuery ActivityQuery { get; set; }

      /// <inheritdoc />
      public EntityHandler<LanvoTo.Entities.ActivityRelationship, LanvoTo.WebTime.Bocif.ActivityRelationship, ResourceFilter>.EntityQuery RelationshipQuery { get; set; }

      /// <inheritdoc />
      protected override IEnumerable<KeyValuePair<LanvoTo.Entities.Project, LanvoTo.WebTime.Bocif.Project>> GetResultsInternal()
      {
        // Activities (when the view filter holds them) are listed per project id, and units indexed by their id.
        var cache = this.ActivityQuery.GetIndexedResultsOrNull(a => a.ProjectId);
        // Units indexed by id, or null when no unit query was attached.
        var ous = this.OuQuery != null ? this.OuQuery.GetIndexedDistinctResults(o => o.Id.Value) : null;
        // Projects on units without read right are skipped; the rest are sorted by name using the
        // current culture.
        var roots = this.Query.Where(p => Authorization.TryAssertOrganizationalUnitRight(p.OUOId, RightsAttribute.ProjectRead)).OrderBy(p => p.Name, StringComparer.CurrentCulture);
        foreach (var pair in roots.WithResources(p =>
          {
            // A null terminal code becomes an empty string, a null IsAutoGenerated or IsHidden
            // becomes false, and missing dates keep their default value with Specified false.
            var resource = new LanvoTo.WebTime.Bocif.Project
            {
              Id = p.Id.ToIdentifierArray(),
              Name = p.Name,
              Description = p.Description,
              TerminalCode = p.TerminalCode == null ? string.Empty : p.TerminalCode.ToString(),
              Status = p.Status.ToResourceType(),
              StatusSpecified = true,
              Properties = new ResourceSerializer().Deserialize<ProjectProperties>(p.Details),
              Start = p.StartTime.HasValue ? p.StartTime.Value : default(DateTime),
              StartSpecified = p.StartTime.HasValue,
              End = p.EndTime.HasValue ? p.EndTime.Value : default(DateTime),
              EndSpecified = p.EndTime.HasValue,
              IsAutoGenerated = p.IsAutoGenerated.HasValue && p.IsAutoGenerated.Value,
              IsHidden = p.IsHidden != null && p.IsHidden.Value == true
            };

            // The unit is filled in only when a unit query is present in the view filter, the
            // activities when an activity query is. Activities are looked up by this project's id in the cache.
            if (Authorization.TryAssertOrganizationalUnitRight(p.OUOId, RightsAttribute.ProjectRead))
            {
              // Activities are the cache entries under this project's id, as an array.
              resource.Activities = cache.GetValueOrNull(p.Id.Value)?.ToArray();
            }

            if (this.OuQuery != null)
            {
              // The unit comes from the indexed results by the project's unit id.
              resource.OrganizationalUnit = ous.GetValueOrNull(p.OUOId);
            }
            else if (QueryContext.ViewFilter.PreviousIs(Resource.OrganizationalUnit))
            {
              // Included in a unit (the unit's project list): the project names its unit by id.
              resource.OrganizationalUnit = new OrganizationalUnit { Id = p.OUOId.ToIdentifierArray() };
            }

            return resource;
          }))
        {
          // Pairs are yielded lazily, so resources are built only as the caller enumerates them.
          yield return pair;
        }
      }
    }
  }
}
