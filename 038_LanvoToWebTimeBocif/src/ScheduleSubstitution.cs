/*
 * Translates schedule substitution resources into ScheduleSwap entities, and back, for the
 * resource membership or employment set in ResourceContext. The loader and the cache keys both
 * identify a swap by membership, start and end. Create and update write the planned schedules
 * through Resource.PlannedSchedule before storing their ids on the swap. Each change checks a
 * right, saves, logs an event, notifies the membership and invalidates workpasses for the swap's
 * period. Queries pick their filter from the context, and the results are mapped back through
 * GetSchedule and the reason conversions at the end of the file.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using PRITANEX.Localization;

using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
  public class ScheduleSubstitutionEntityHandler : ManagedEntityHandler<ScheduleSwap, ScheduleSubstitution, ResourceFilter>
  {
    #region Constructor
    public ScheduleSubstitutionEntityHandler()
    {
      // An existing swap is found by exact match on membership, From and To. Without all three the
      // lambda returns null rather than querying. FirstOrNull yields null when no row matches.
      Loader = new EntityLoader
      {
        LoadByOther =
          (r) =>
          {
            if (!ResourceContext.ResourceMembershipId.HasValue || !r.StartSpecified || !r.EndSpecified)
              return null;
            return QueryContext.Entities.ScheduleSwap.Load(o => o.Oid_ResourceMembershipId == ResourceContext.ResourceMembershipId.Value
              & o.From == r.Start & o.To == r.End).FirstOrNull();
          }
      };
    }
    #endregion
    #region CRUD

    /// <summary>
    /// The key is built from the same triple that LoadByOther matches on. When any part is missing,
    /// no key is yielded.
    /// </summary>
    protected override IEnumerable<string> GetCacheKeys(ScheduleSubstitution resource)
    {
      if (ResourceContext.ResourceMembershipId.HasValue && resource.StartSpecified && resource.EndSpecified)
        yield return CacheKey("Resource+Start+End", ResourceContext.ResourceMembershipId, resource.Start, resource.End);
    }

    protected override ScheduleSwap CreateEntity(ScheduleSubstitution resource)
    {
      ScheduleSwap entity = QueryContext.Entities.ScheduleSwap.New();

      // The membership id has to be present before the rights check, since that check is made
      // against it.
      if (!ResourceContext.ResourceMembershipId.HasValue)
        throw ValueMissingException.ForResource<ScheduleSubstitution>("ResourceMembership");
      entity.Oid_ResourceMembershipId = ResourceContext.ResourceMembershipId.Value;
      // The right is checked before any schedule is written or the swap is saved, so a denied
      // create stores nothing.
      Authorization.AssertResourceMembershipRight(entity.Oid_ResourceMembershipId, RightsAttribute.ScheduleSubstitutionRegister);

      if (!resource.StartSpecified || !resource.EndSpecified)
        throw new ValueMissingException(Localization.GetText(Texts.StartAndEndMustBeSpeccifiedInScheduleSubstitution));
      entity.From = resource.Start;
      entity.To = resource.End;

      // An unspecified reason defaults to Scheduled.
      entity.Reason = resource.ReasonSpecified ? resource.Reason.ToEntity() : LanvoTo.Entities.SwapReason.Scheduled;

      // Create schedule(s).
      if (resource.Attendance == null || resource.Attendance.Item == null)
        throw ValueMissingException.ForResource<ScheduleSubstitution>("Attendance");
      // CreateOrUpdate stores the planned schedule and returns its id, which becomes the swap's
      // reference. The supplemental schedule is optional and stays unset when absent.
      entity.ScheduleIdRegularId = Resource.PlannedSchedule.CreateOrUpdate(resource.Attendance.Item);
      if (resource.AttendanceSupplement != null && resource.AttendanceSupplement.Item != null)
        entity.ScheduleIdSupplementalId = Resource.PlannedSchedule.CreateOrUpdate(resource.AttendanceSupplement.Item);

      // The save comes before entity.Id.Value is read for ResourceCreated.
      entity.Save();

      Resource.EventLog.LogEvent(string.Format("Schemabyte skapat från {0} till {1}.", entity.From.ToString("yyyy-MM-dd HH:mm"), entity.To.ToString("yyyy-MM-dd HH:mm")), EventType.Created, null, null, entity.Oid_ResourceMembershipId.ToString());

      this.ResourceCreated(entity.Id.Value);
      Resource.ResourceMembership.SubResourceUpdated(
        ResourceContext.ResourceMembershipId.Value,
        this,
        new ViewPeriod(entity.From, entity.To));

      // The invalidated period is exactly From to To of the swap. For example, a swap from 08:00
      // to 17:00 invalidates only that span.
      WorkpassCalculator.InvalidatePeriodForResourceMembership(entity.Oid_ResourceMembershipId, new ViewPeriod(entity.From, entity.To), InvalidWorkpassPolicy.Throw);

      return entity;
    }

    protected override void UpdateEntity(ScheduleSubstitution resource, ScheduleSwap entity)
    {
      // Values are compared before assignment, so an unchanged reason does not count as a change
      // for the IsDirty check below.
      if (resource.ReasonSpecified && entity.Reason != resource.Reason.ToEntity())
        entity.Reason = resource.Reason.ToEntity();

      if (resource.Attendance != null && resource.Attendance.Item != null)
      {
        // CreateOrUpdate runs whenever an attendance item is supplied. The swap itself only
        // changes when the returned id differs from the stored one.
        int id = Resource.PlannedSchedule.CreateOrUpdate(resource.Attendance.Item);
        if (entity.ScheduleIdRegularId != id)
          entity.ScheduleIdRegularId = id;
      }

      if (resource.AttendanceSupplement != null && resource.AttendanceSupplement.Item != null)
      {
        int id = Resource.PlannedSchedule.CreateOrUpdate(resource.AttendanceSupplement.Item);
        if (entity.ScheduleIdSupplementalId != id)
          entity.ScheduleIdSupplementalId = id;
      }

      // When no field changed, nothing is saved, logged, notified or invalidated, and the update
      // right is not checked. From and To are never changed by an update.
      if (entity.IsDirty())
      {
        Authorization.AssertResourceMembershipRight(entity.Oid_ResourceMembershipId, RightsAttribute.ScheduleSubstitutionUpdate);
        
        entity.Save();

        Resource.EventLog.LogEvent(string.Format("Schemabyte ändrat från {0} till {1}.", entity.From.ToString("yyyy-MM-dd HH:mm"), entity.To.ToString("yyyy-MM-dd HH:mm")), EventType.Updated, null, null, entity.Oid_ResourceMembershipId.ToString());

        this.ResourceUpdated(entity.Id.Value);
        // ResourceContext.ResourceMembershipId.Value throws InvalidOperationException if the
        // context carries no membership.
        Resource.ResourceMembership.SubResourceUpdated(
          ResourceContext.ResourceMembershipId.Value,
          this,
          new ViewPeriod(entity.From, entity.To));

        WorkpassCalculator.InvalidatePeriodForResourceMembership(entity.Oid_ResourceMembershipId, new ViewPeriod(entity.From, entity.To), InvalidWorkpassPolicy.Throw);
      }
    }

    protected override void DeleteEntity(ScheduleSubstitution resourceToDelete, ScheduleSwap entityToDelete)
    {
      Authorization.AssertResourceMembershipRight(entityToDelete.Oid_ResourceMembershipId, RightsAttribute.ScheduleSubstitutionDelete);
      
      // The id is read before Delete, so the log entry and ResourceDeleted both use the value held
      // before deletion.
      int id = entityToDelete.Id.Value;
      entityToDelete.Delete();

      // Only an hourly attendance schedule is deleted along with the swap. Other schedule models
      // and the supplemental schedule are left in place.
      if (resourceToDelete.Attendance != null && resourceToDelete.Attendance.Item is HourlySchedule)
        Resource.PlannedSchedule.Delete(resourceToDelete.Attendance.Item);

      // The logged period comes from the resource's Start and End, not from the entity.
      Resource.EventLog.LogEvent(string.Format("Schemabyte från {0} till {1} raderat.", resourceToDelete.Start.ToString("yyyy-MM-dd HH:mm"), resourceToDelete.End.ToString("yyyy-MM-dd HH:mm")), EventType.Deleted, null, null, id.ToString());

      this.ResourceDeleted(id);
      Resource.ResourceMembership.SubResourceUpdated(
        ResourceContext.ResourceMembershipId.Value,
        this,
        new ViewPeriod(entityToDelete.From, entityToDelete.To));
      
      WorkpassCalculator.InvalidatePeriodForResourceMembership(entityToDelete.Oid_ResourceMembershipId, new ViewPeriod(entityToDelete.From, entityToDelete.To), InvalidWorkpassPolicy.Throw);
    }
    #endregion
    #region Query

    /// <summary>
    /// A membership in the context takes precedence over an employment. A missing read right yields
    /// EmptyQuery instead of an exception. With neither id set, NotSupportedException is thrown.
    /// Each load includes both schedule relations, which the result mapping reads.
    /// </summary>
    public override EntityQuery GetQuery()
    {
      ScheduleSubstitutionEntityQuery query = new ScheduleSubstitutionEntityQuery();

      if (ResourceContext.ResourceMembershipId.HasValue)
      {
        if (!Authorization.TryAssertResourceMembershipRight(ResourceContext.ResourceMembershipId.Value, RightsAttribute.ScheduleSubstitutionRead))
          return EmptyQuery;

        query.Query = QueryContext.Entities.ScheduleSwap.Load(
          o => o.Oid_ResourceMembershipId == ResourceContext.ResourceMembershipId.Value & o.PartiallyValidDuring(QueryContext.ViewPeriod),
          i => i.ScheduleIdRegularOrNull & i.ScheduleIdSupplementalOrNull);
      }
      else if (ResourceContext.EmploymentId.HasValue)
      {
        if (!Authorization.TryAssertEmploymentRight(ResourceContext.EmploymentId.Value, RightsAttribute.ScheduleSubstitutionRead))
          return EmptyQuery;

        // Filtering on the employment through Oid_ResourceMembershipOrNull returns swaps from
        // every membership of that employment that overlap the view period.
        query.Query = QueryContext.Entities.ScheduleSwap.Load(
          o => o.Oid_ResourceMembershipOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value & o.PartiallyValidDuring(QueryContext.ViewPeriod),
          i => i.ScheduleIdRegularOrNull & i.ScheduleIdSupplementalOrNull);
      }
      else
        throw new System.NotSupportedException();

      return query;
    }

    /// <summary>
    /// Holds the lazy entity sequence set by GetQuery and turns each swap into a resource pair.
    /// </summary>
    public class ScheduleSubstitutionEntityQuery : EntityQuery
    {
      public IEnumerable<ScheduleSwap> Query { get; set; }
      #region EntityLoader Members

      protected override IEnumerable<KeyValuePair<ScheduleSwap, ScheduleSubstitution>> GetResultsInternal()
      {
        // The query is materialised once, before any result is yielded.
        List<ScheduleSwap> list = Query.ToList();

        // Every Specified flag is set to true, and ResourceReplacedWith is always null. A swap
        // with no supplemental schedule gets a null AttendanceSupplement from GetSchedule.
        foreach (ScheduleSwap item in list)
          yield return QueryResult(
            item,
            new ScheduleSubstitution
            {
              Start = item.From,
              StartSpecified = true,
              End = item.To,
              EndSpecified = true,
              Reason = item.Reason.ToResource(),
              ReasonSpecified = true,
              Attendance = ScheduleSubstitutionEntityHandler.GetSchedule(item.ScheduleIdRegular),
              AttendanceSupplement = GetSchedule(item.ScheduleIdSupplemental),
              ResourceReplacedWith = null
            });
      }
      #endregion
    }
    #endregion

    /// <summary>
    /// Returns a stub for the schedule that carries only its model-specific type, id, name and
    /// shared flag, not its contents. A null schedule gives null. An unrecognised ScheduleModel
    /// throws ArgumentException.
    /// </summary>
    public static ScheduleCollection GetSchedule(LanvoTo.Entities.Schedule schedule)
    {
      if (schedule == null)
        return null;

      PlannedSchedule resource;
      switch (schedule.ScheduleModel)
      {
        case ScheduleModel.Hourly:
          resource = new HourlySchedule();
          break;
        case ScheduleModel.Seasonal:
          resource = new SeasonalSchedule();
          break;
        case ScheduleModel.Weekly:
          resource = new WeeklySchedule();
          break;
        case ScheduleModel.ShiftWeek:
          resource = new ShiftWeekSchedule();
          break;
        default:
          throw new ArgumentException(Localization.GetText(Texts.UnknownScheduleModelType));
      }
      resource.Id = schedule.Id.ToIdentifierArray();
      resource.Name = schedule.Name;
      resource.IsShared = schedule.IsShared;
      resource.IsSharedSpecified = true;

      return new ScheduleCollection() { Item = resource };
    }
  }

  public static class ScheduleSubstitutionExtensions
  {
    /// <summary>
    /// Holiday, Sick and Scheduled map one to one, by name, onto SwapReason. Any other value throws
    /// ArgumentException.
    /// </summary>
    public static SwapReason ToEntity(this ScheduleSubstitutionReason reason)
    {
      switch (reason)
      {
        case ScheduleSubstitutionReason.Holiday:
          return SwapReason.Holiday;

        case ScheduleSubstitutionReason.Sick:
          return SwapReason.Sick;

        case ScheduleSubstitutionReason.Scheduled:
          return SwapReason.Scheduled;

        default:
          throw new ArgumentException(Localization.GetText(Texts.UnknownScheduleSwapReason));
      }
    }

    /// <summary>
    /// This is the inverse of ToEntity, so a reason survives a round trip unchanged. Values outside
    /// the three throw ArgumentException.
    /// </summary>
    public static ScheduleSubstitutionReason ToResource(this SwapReason reason)
    {
      switch (reason)
      {
        case SwapReason.Holiday:
          return ScheduleSubstitutionReason.Holiday;

        case SwapReason.Sick:
          return ScheduleSubstitutionReason.Sick;

        case SwapReason.Scheduled:
          return ScheduleSubstitutionReason.Scheduled;

        default:
          throw new ArgumentException(Localization.GetText(Texts.UnknownScheduleSwapReason));
      }
    }
  }
}
