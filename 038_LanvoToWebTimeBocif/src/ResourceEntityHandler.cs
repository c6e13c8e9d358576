/*
 * Maps ResourceMembership resources onto ResourceMembershipOID entities and their dated
 * ResourceMembership history rows, covering lookup, create, update, delete and query for a managed
 * entity handler. The constructor wires loaders that find an entity by internal id, by external
 * identifier, or by employment plus organizational unit, and it wires a handler that reads,
 * creates and deletes ResourceMembershipExternalId rows. CreateEntity and UpdateEntity save the
 * OID entity first. They then wrap its history rows in a ResourceMembershipHistoryTable, feed it
 * either one period of values or an imported ResourceHistory, and call Synchronize before logging
 * and notifying. The nested history table converts stored property changes into ResourceHistory
 * events and back. GetQuery chooses a base load from the resource context and attaches queries for
 * related handlers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using Predicate = PRITANEX.Shared.Orm.Predicate<LanvoTo.Entities.ResourceMembershipOID.Operands>;
using EventType = LanvoTo.Entities.EventType;

namespace LanvoTo.WebTime.Bocif
{
  public partial class ResourceEntityHandler : ManagedEntityHandler<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>
  {
    /// <summary>
    /// Eager-load spec passed to every ResourceMembershipOID load in this handler: the history
    /// rows, the external-id rows and each external id's ExternalSystem, whose Name the Current
    /// delegate below reads as the identifier's Source.
    /// </summary>
    private Include<ResourceMembershipOID.Operands> include = new Include<ResourceMembershipOID.Operands>(i => i.ResourceMembershipOrNullByOid_ResourceMembershipId &
                                                                                                               i.ResourceMembershipExternalIdOrNullByOid_ResourceMembershipId &
                                                                                                               i.ResourceMembershipExternalIdOrNullByOid_ResourceMembershipId.ExternalSystemOrNull);

    /// <summary>
    /// Only assigns delegates; nothing is loaded or written until the base handler invokes Loader,
    /// GetIdentifiers or ExternalIdentifiers.
    /// </summary>
    public ResourceEntityHandler()
    {
      // LoadById yields the first match or null, while LoadByExternalId yields every membership
      // whose external-id row carries one of the given identifiers.
      Loader = new EntityLoader
      {
        LoadById = id => (
                           from o in QueryContext.Entities.ResourceMembershipOID.Load(o => o.Id == id, include)
                           select o).FirstOrNull(),

        LoadByExternalId = ids => QueryContext.Entities.ResourceMembershipOID.Load(o => o.ResourceMembershipExternalIdOrNullByOid_ResourceMembershipId.ExternalIdentifierIn(ids), include),

        LoadByOther = r =>
        {
          // Matching by other fields needs an employment from the context and an organizational
          // unit that resolves to an internal id; without either, null is returned and no match by
          // these fields is attempted.
          if (ResourceContext.EmploymentId == null || r.OrganizationalUnit == null || r.OrganizationalUnit.Id.ToInternalId() == null)
          {
            return null;
          }

          // With IsPrimary unspecified, the match uses only employment and OU and takes the first
          // hit, so it may return a primary or a non-primary membership.
          if (!r.IsPrimarySpecified)
          {
            return (
                     from o in QueryContext.Entities.ResourceMembershipOID.Load(o => o.Oid_EmploymentId == ResourceContext.EmploymentId & o.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == r.OrganizationalUnit.Id.ToInternalId().Value, include)
                     select o
                   ).FirstOrNull();
          }

          // With IsPrimary specified, the history row's IsPrimary must also equal it, so one
          // employment can hold a primary and a non-primary membership in the same unit and each
          // is found separately.
          return (
                   from o in QueryContext.Entities.ResourceMembershipOID.Load(o => o.Oid_EmploymentId == ResourceContext.EmploymentId
                     & o.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == r.OrganizationalUnit.Id.ToInternalId().Value
                     & o.ResourceMembershipOrNullByOid_ResourceMembershipId.IsPrimary == r.IsPrimary, include)
                   select o
                 ).FirstOrNull();
        }
      };

      // The resource's Id array is handed to the base handler as it stands.
      GetIdentifiers = resource => resource.Id;

      ExternalIdentifiers = new ExternalIdentifierHandler
      {
        Current = entity => (
                              from e in entity.ResourceMembershipExternalIdByOid_ResourceMembershipId select new Identifier
                              {
                                // Each external-id row becomes an Identifier whose Source is the
                                // name of its ExternalSystem.
                                Value = e.ExternalId,
                                Source = e.ExternalSystem.Name

                              }
                            ),

        Load = (id, system) => (IExternalIdentifierEntity) QueryContext.Entities.ResourceMembershipExternalId.LoadSingleOrNull(o => o.ExternalId == id & o.ExternalSystemId == system),

        Delete = (entity, system) => QueryContext.Entities.ResourceMembershipExternalId.Delete(o => o.Oid_ResourceMembershipId == entity & o.ExternalSystemId == system),

        Create = (entity, id, system) =>
        {
          // The new row is created through the entity's own collection and saved at once;
          // entity.Id.Value requires the entity to have been saved already, which CreateEntity
          // does before external ids are written.
          ResourceMembershipExternalId membership = entity.ResourceMembershipExternalIdByOid_ResourceMembershipId.New();
          membership.ExternalSystem = system;
          membership.ExternalId = id;
          membership.Oid_ResourceMembershipId = entity.Id.Value;
          membership.Save();
        }
      };
    }

    /// <summary>
    /// Yields one "Id" key per identifier, then at most one composite key that mirrors the lookup
    /// LoadByOther would use for the same resource.
    /// </summary>
    protected override IEnumerable<string> GetCacheKeys(ResourceMembership resource)
    {
      if (resource.Id != null)
      {
        foreach(var id in resource.Id)
        {
          yield return CacheKey("Id", id);
        }
      }

      if (ResourceContext.EmploymentId != null && resource.OrganizationalUnit != null && resource.OrganizationalUnit.Id.ToInternalId() != null)
      {
        // Example: EmploymentId 5, OU internal id 12 and IsPrimary specified as false yield the
        // key (5, 12, false). The yield break then stops the two-part key from also being
        // produced.
        if (resource.IsPrimarySpecified)
        {
          yield return CacheKey("EmpmntNo+OUID+IsPrimary", ResourceContext.EmploymentId.Value, resource.OrganizationalUnit.Id.ToInternalId().Value, resource.IsPrimary);
          yield break;
        }
      }

      // This is reached only when the three-part key was not yielded. With the same inputs and
      // IsPrimary unspecified, the key is (5, 12).
      if (ResourceContext.EmploymentId != null && resource.OrganizationalUnit != null && resource.OrganizationalUnit.Id.ToInternalId() != null)
      {
        yield return CacheKey("EmpmntNo+OUID", ResourceContext.EmploymentId.Value, resource.OrganizationalUnit.Id.ToInternalId().Value);
      }

    }

    /// <summary>
    /// Order matters: resolve the employment, save the OID to get its id, build the history row,
    /// then synchronize. Notifications, substitutions and workdays follow only after the membership
    /// exists.
    /// </summary>
    protected override ResourceMembershipOID CreateEntity(ResourceMembership resource)
    {
      // The new entity starts with its external-id collection available, so the Create delegate
      // can add rows to it.
      var entity = QueryContext.Entities.ResourceMembershipOID.New(i => i.ResourceMembershipExternalIdByOid_ResourceMembershipId);
      ResourceMembershipHistoryTable table;

      // The employment comes from the nested Employment (created or updated by its handler), else
      // from the context. If neither is present, ValueMissingException is thrown before anything
      // is saved.
      if (resource.Employment != null)
      {
        entity.Oid_EmploymentId = Resource.Employment.CreateOrUpdate(resource.Employment);
      }
      else if (ResourceContext.EmploymentId != null)
      {
        entity.Oid_EmploymentId = ResourceContext.EmploymentId.Value;
      }
      else
      {
        throw ValueMissingException.ForResource<ResourceMembership>("Employment");
      }

      // Only a RightsGroup item sets SelfRoleId; any other item type leaves it unset.
      if (resource.PersonalRights != null && resource.PersonalRights.Item is RightsGroup)
      {
        entity.SelfRoleId = Resource.RightsGroup.CreateOrUpdate((RightsGroup)resource.PersonalRights.Item);
      }

      // Saving here assigns entity.Id, which Filter.Id, the history table and the log call below
      // all read.
      entity.Save();

      // Publishes the new id on the handler's filter before the history table and the related
      // handlers run.
      Filter.Id.Set(entity.Id);

      //Create history
      table = new ResourceMembershipHistoryTable(entity);

      // A single history row that describes the membership's values for its whole validity span.
      var membership = QueryContext.Entities.ResourceMembership.New();

      if (resource.CreatedSpecified)
      {
        membership.From = resource.Created;
      }
      else
      {
        // Without Created, the row starts at the view period's start, which may be null.
        membership.From = QueryContext.ViewPeriod.NullableStart;
      }

      if (resource.DeletedSpecified)
      {
        membership.To = resource.Deleted;
      }
      else
      {
        // Without Deleted, the row stays open-ended.
        membership.To = DateTime.MaxValue;
      }

      if (resource.OrganizationalUnit != null)
      {
        // The given OU must resolve to an internal id; otherwise the OU is taken from the context,
        // and if the context has none, ValueMissingException is thrown.
        membership.Oid_OUId = resource.OrganizationalUnit.Id.ToInternalId().Value;
      }
      else if (ResourceContext.OrganizationalUnitId != null)
      {
        membership.Oid_OUId = ResourceContext.OrganizationalUnitId.Value;
      }
      else
      {
        throw ValueMissingException.ForResource<ResourceMembership>("OrganizationalUnit");
      }

      if (resource.PlannedSchedule != null)
      {
        // When a PlannedSchedule is given, both slots always get a schedule, and a missing part is
        // filled with an empty HourlySchedule. When PlannedSchedule is null, both ids stay unset.
        membership.ScheduleIdRegularId = (resource.PlannedSchedule.Attendance != null)
                                       ? Resource.PlannedSchedule.Create(resource.PlannedSchedule.Attendance.Item)
                                       : Resource.PlannedSchedule.Create(new HourlySchedule());

        membership.ScheduleIdSupplementalId = (resource.PlannedSchedule.AttendanceSupplement != null)
                                            ? Resource.PlannedSchedule.Create(resource.PlannedSchedule.AttendanceSupplement.Item)
                                            : Resource.PlannedSchedule.Create(new HourlySchedule());
      }

      // Delegated rights are accepted only for a membership explicitly marked non-primary.
      // Example: IsPrimary unspecified or true with DelegatedRights.Rights set throws
      // InvalidValueException; IsPrimary false stores the rights group id in RoleMaskId.
      if (resource.IsPrimarySpecified == true && resource.IsPrimary == false)
      {
        if (resource.DelegatedRights != null && resource.DelegatedRights.Rights != null)
        {
          membership.RoleMaskId = Resource.RightsGroup.CreateOrUpdate(resource.DelegatedRights.Rights);
        }
      }
      else if (resource.DelegatedRights != null && resource.DelegatedRights.Rights != null)
      {
        throw new InvalidValueException(Texts.DelegatedRightsCannotBeSpecifiedForPrimaryResources.GetText());
      }

      // Rights taken from the primary are accepted whatever the primary flag is.
      if (resource.RightsFromPrimary != null && resource.RightsFromPrimary.Rights != null)
      {
        membership.RoleMaskFromPrimaryId = Resource.RightsGroup.CreateOrUpdate(resource.RightsFromPrimary.Rights);
      }

      // Unspecified flags default to false, except IsPrimary, which defaults to true; this matches
      // the delegated-rights rule above, where an unspecified flag counts as primary.
      membership.IsAttestDelegated = resource.IsAttestationDelegatedSpecified ? resource.IsAttestationDelegated : false;
      membership.IsPayrollDelegated = resource.IsPayrollDelegatedSpecified ? resource.IsPayrollDelegated : false;
      membership.IsPrimary = resource.IsPrimarySpecified ? resource.IsPrimary : true;
      membership.IsOnCallEnabled = resource.IsOnCallEnabledSpecified ? resource.IsOnCallEnabled : false;

      // Without imported history, the single row is added and Created/Deleted become the table's
      // create and delete times. With imported history, AddChanges replays the events using the
      // row as the base values.
      if (resource.History == null)
      {
        table.AddHistoryEntity(membership);

        if (resource.CreatedSpecified)
        {
          table.CreateTime = resource.Created;
        }

        if (resource.DeletedSpecified)
        {
          table.DeleteTime = resource.Deleted;
        }
      }
      else //Imported history
      {
        table.AddChanges(resource.History, membership);
      }

      // Synchronize persists the table's rows; the event log, the notifications and the dependent
      // collections all run after it.
      table.Synchronize();
      Resource.EventLog.LogEvent("Resursmedlemskap skapat.", EventType.Information, null, entity.Oid_EmploymentId.ToString(), entity.Id.Value.ToString());
      Notify.ResourceCreated(this, entity.Id.Value);
      // The organizational unit handler is told that the unit named on the base row has a changed
      // sub-resource.
      Notify.SubResourceUpdated(Resource.OrganizationalUnit, membership.Oid_OUId, this);

      if (resource.PlannedSchedule != null && resource.PlannedSchedule.Substitutions != null)
      {
        // Substitutions are only written when the planned schedule carries them.
        Resource.ScheduleSubstitution.CreateCollection(resource.PlannedSchedule.Substitutions);
      }

      Resource.Workday.CreateCollection(resource.Workdays);

      return entity;
    }

    /// <summary>
    /// Stages every new history value in modifiedProperties, applies it through the history table,
    /// checks the needed right for each kind of change, and then synchronizes, notifies and
    /// invalidates workpasses.
    /// </summary>
    protected override void UpdateEntity(ResourceMembership resource, ResourceMembershipOID resourceOid)
    {
      // Set to true if either the OID save or the history synchronization reports a change, and it
      // alone decides whether the event log and the notifications run.
      bool updated = false;
      int? selfRoleId = null;

      //To get the correct history, the entity must be in the data context
      Filter.Id.Set(resourceOid.Id);

      if (resource.PersonalRights != null)
      {
        // A PersonalRights object without a RightsGroup item yields null, which clears SelfRoleId.
        selfRoleId = (resource.PersonalRights.Item is RightsGroup) ? Resource.RightsGroup.CreateOrUpdate((RightsGroup)resource.PersonalRights.Item) : default(int?);

        // ChangeMembershipAppointment is asserted before the new role is assigned, so the change
        // is never staged without that right. If the role is unchanged, no check is made.
        if (resourceOid.SelfRoleId != selfRoleId)
        {
          Authorization.AssertResourceMembershipRight(resourceOid.Id.Value, RightsAttribute.ChangeMembershipAppointment);
          resourceOid.SelfRoleId = selfRoleId;
        }
      }

      // The OID is saved before the history table is built, so the table wraps the entity as it
      // now stands.
      updated = resourceOid.Save();

      var table = new ResourceMembershipHistoryTable(resourceOid);
      // New values keyed by history property. Only keys present here are written, and absent
      // properties keep their history unchanged.
      var modifiedProperties = new Dictionary<PropertyOperand, object>();

      if (resource.Employment != null)
      {
        // The employment is still created or updated through its handler. ArgumentException is
        // then thrown if it resolves to an id other than the membership's current one, because a
        // membership cannot move between employments.
        var employmentId = Resource.Employment.CreateOrUpdate(resource.Employment);

        if (employmentId != resourceOid.Oid_EmploymentId)
        {
          throw new ArgumentException(Texts.CannotChangeEmploymentForResourceMembership.GetText());
        }
      }

      if (resource.OrganizationalUnit != null)
      {
        // The OU comes from the resource, else from the context. When neither is set, the OU is
        // not staged.
        modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.Oid_OUId] = resource.OrganizationalUnit.Id.ToInternalId().Value;
      }
      else if (ResourceContext.OrganizationalUnitId != null)
      {
        modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.Oid_OUId] = ResourceContext.OrganizationalUnitId.Value;
      }

      if (resource.PlannedSchedule != null)
      {
        // The history row valid in the view period supplies the current schedule ids, or null if
        // no row covers it.
        var history = table.GetHistoryEntityInPeriod(QueryContext.ViewPeriod);

        if (resource.PlannedSchedule.Attendance != null)
        {
          var currentAttendanceScheduleId = history == null ? default(int?) : history.ScheduleIdRegularId;

          // The PlannedSchedule handler is scoped to the membership's current attendance schedule
          // while CreateOrUpdate runs, and the resulting id is staged.
          modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.ScheduleIdRegularId] = QueryContext.ViewFilter.GetHandler(Resource.PlannedSchedule,
              eh => eh.CreateOrUpdate(resource.PlannedSchedule.Attendance.Item),
              f => f.IndividualScheduleId == currentAttendanceScheduleId & f.IndividualScheduleType == IndividualScheduleType.Attendance);

          // The schedule right is checked only when a schedule already existed and the id changed.
          // Example: current 40 with result 40 needs no check; a result of 41 asserts
          // ChangeMembershipScheduleAppointment.
          if(currentAttendanceScheduleId != null && !currentAttendanceScheduleId.Value.Equals(modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.ScheduleIdRegularId]))
          {
            Authorization.AssertResourceMembershipRight(resourceOid.Id.Value, RightsAttribute.ChangeMembershipScheduleAppointment);
          }
        }

        if (resource.PlannedSchedule.AttendanceSupplement != null)
        {
          var currentSupplementalScheduleId = history == null ? default(int?) : history.ScheduleIdSupplementalId;

          // This mirrors the attendance branch for the supplemental slot, using the Supplemental
          // schedule type and its own right.
          modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.ScheduleIdSupplementalId] = QueryContext.ViewFilter.GetHandler(Resource.PlannedSchedule,
              eh => eh.CreateOrUpdate(resource.PlannedSchedule.AttendanceSupplement.Item),
              f => f.IndividualScheduleId == currentSupplementalScheduleId & f.IndividualScheduleType == IndividualScheduleType.Supplemental);

          if(currentSupplementalScheduleId != null && !currentSupplementalScheduleId.Value.Equals(modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.ScheduleIdSupplementalId]))
          {
            Authorization.AssertResourceMembershipRight(resourceOid.Id.Value, RightsAttribute.ChangeMembershipSupplementalScheduleAppointment);
          }
        }
      }

      if (resource.DelegatedRights != null)
      {
        // A DelegatedRights object with no Rights stages null, which clears the delegated role
        // mask.
        modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.RoleMaskId] = (resource.DelegatedRights.Rights != null) ? Resource.RightsGroup.CreateOrUpdate(resource.DelegatedRights.Rights) : default(int?);
      }

      if (resource.RightsFromPrimary != null)
      {
        modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.RoleMaskFromPrimaryId] = (resource.RightsFromPrimary.Rights != null) ? Resource.RightsGroup.CreateOrUpdate(resource.RightsFromPrimary.Rights) : default(int?);
      }

      if (resource.IsPrimarySpecified)
      {
        modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.IsPrimary] = resource.IsPrimary;

        // A primary membership has its delegated role mask forced to null. This assignment
        // overwrites any value staged from DelegatedRights above.
        if (resource.IsPrimary)
        {
          modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.RoleMaskId] = null;
        }
      }

      if (resource.IsOnCallEnabledSpecified)
      {
        // Each flag is staged only when the resource marks it as specified.
        modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.IsOnCallEnabled] = resource.IsOnCallEnabled;
      }

      if (resource.IsAttestationDelegatedSpecified)
      {
        modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.IsAttestDelegated] = resource.IsAttestationDelegated;
      }

      if (resource.IsPayrollDelegatedSpecified)
      {
        modifiedProperties[LanvoTo.Entities.ResourceMembership.Op.IsPayrollDelegated] = resource.IsPayrollDelegated;
      }

      // Without imported history, a change to the delete time is handled first, and the create
      // time is considered only when the delete time is unchanged.
      if (resource.History == null)
      {
        if (resource.DeletedSpecified && resource.Deleted != table.DeleteTime)
        {
          // These placeholders are overwritten on every path that goes on to use them.
          DateTime invalidPeriodFrom = DateTime.Now;
          DateTime invalidPeriodTo = DateTime.Now;
          Boolean invalidInFuture = false;

          // Shortening the membership: an end after today has nothing to invalidate. Otherwise the
          // period from the new end to today is invalidated. Example: old end MaxValue and new end
          // ten days ago invalidates those ten days.
          if (resource.Deleted < table.DeleteTime)
          {
            if (resource.Deleted.Date > DateTime.Now.Date)
            {
              invalidInFuture = true;
            }
            else
            {
              invalidPeriodFrom = resource.Deleted;
              invalidPeriodTo = DateTime.Now.Date;
            }
          }
          else
          {
            // Extending the membership invalidates the span from the old end to the new one.
            invalidPeriodFrom = table.DeleteTime;
            invalidPeriodTo = resource.Deleted;
          }

          if (!invalidInFuture)
          {
            var invalidPeriod = new ViewPeriod(invalidPeriodFrom, invalidPeriodTo);
            // With the Throw policy, a failure to invalidate the affected workpasses aborts the
            // update.
            WorkpassCalculator.InvalidatePeriodForResourceMembership(resourceOid.Id.Value, invalidPeriod, InvalidWorkpassPolicy.Throw);
          }

          // Any change of the delete time needs the past-appointment right before it is stored.
          Authorization.AssertResourceMembershipRight(resourceOid.Id.Value, RightsAttribute.ChangeMembershipPastAppointment);
          table.DeleteTime = resource.Deleted;
        }

        else if (resource.CreatedSpecified && resource.Created != table.CreateTime)
        {
          Authorization.AssertResourceMembershipRight(resourceOid.Id.Value, RightsAttribute.ChangeMembershipPastAppointment);
          table.CreateTime = resource.Created;
          // The invalidation runs after CreateTime is set, so HistoryPeriod already reflects the
          // new start.
          WorkpassCalculator.InvalidatePeriodForResourceMembership(resourceOid.Id.Value, table.HistoryPeriod, InvalidWorkpassPolicy.Throw);
        }

        // Open view bounds become DateTime.MinValue and DateTime.MaxValue, so the staged values
        // then apply across the whole timeline.
        table.AddUpdates(QueryContext.ViewPeriod.NullableStart ?? DateTime.MinValue, QueryContext.ViewPeriod.NullableEnd ?? DateTime.MaxValue, modifiedProperties);
      }
      else //Imported history
      {
        // Imported history can rewrite past periods, so it always needs the past-appointment
        // right.
        Authorization.AssertResourceMembershipRight(resourceOid.Id.Value, RightsAttribute.ChangeMembershipPastAppointment);
        table.AddChanges(resource.History, modifiedProperties);
      }

      // A change of OU needs ChangeMembershipOu, and no attested workpass may exist in the view
      // period.
      if (table.HasBeenUpdated(LanvoTo.Entities.ResourceMembership.Op.Oid_OUId))
      {
        Authorization.AssertResourceMembershipRight(resourceOid.Id.Value, RightsAttribute.ChangeMembershipOu);
        AssertNoAttestedWorkpass(resourceOid.Id.Value, QueryContext.ViewPeriod);
      }

      // A change to the delegation flags, the primary flag or either role mask needs
      // ChangeMembershipAppointment.
      if (table.HasBeenUpdated(LanvoTo.Entities.ResourceMembership.Op.IsAttestDelegated) ||
          table.HasBeenUpdated(LanvoTo.Entities.ResourceMembership.Op.IsPayrollDelegated) ||
          table.HasBeenUpdated(LanvoTo.Entities.ResourceMembership.Op.IsPrimary) ||
          table.HasBeenUpdated(LanvoTo.Entities.ResourceMembership.Op.RoleMaskId) ||
          table.HasBeenUpdated(LanvoTo.Entities.ResourceMembership.Op.RoleMaskFromPrimaryId) ||
          table.HasBeenUpdated(LanvoTo.Entities.ResourceMembership.Op.IsPayrollDelegated))
      {
        Authorization.AssertResourceMembershipRight(resourceOid.Id.Value, RightsAttribute.ChangeMembershipAppointment);
      }

      // Synchronize is placed left of || so it always runs, even when the OID save has already set
      // updated.
      updated = table.Synchronize() || updated;
      if (updated)
      {
        Resource.EventLog.LogEvent("Resursmedlemskap ändrat.", EventType.Modification, null, resourceOid.Oid_EmploymentId.ToString(), resourceOid.Id.Value.ToString());
        Notify.ResourceUpdated(this, resourceOid.Id.Value);
        // Every OU appearing in the OU history is notified with the period it was valid. Null
        // values are skipped before the cast to int.
        foreach (var value in table.GetHistoricValues(LanvoTo.Entities.ResourceMembership.Op.Oid_OUId).Where(h => h.Value != null))
        {
          Notify.SubResourceUpdated(Resource.OrganizationalUnit, (int) value.Value, this, value.ValidPeriod);
        }
      }

      if (resource.PlannedSchedule != null && resource.PlannedSchedule.Substitutions != null)
      {
        Resource.ScheduleSubstitution.UpdateCollection(resource.PlannedSchedule.Substitutions);
      }

      // Workdays are passed on whether or not the regular schedule changed.
      Resource.Workday.UpdateCollection(resource.Workdays);

      // A new regular schedule marks each date from the view start up to today as changed and
      // invalidates the view period. Example: a start three days ago adds four dates; a start
      // after today adds none.
      if (table.HasBeenUpdated(LanvoTo.Entities.ResourceMembership.Op.ScheduleIdRegularId))
      {
        for (var date = QueryContext.ViewPeriod.Start.Date; date <= DateTime.Today; date = date.AddDays(1))
        {
          QueryContext.ChangedDates.Add(date);
        }
        WorkpassCalculator.InvalidatePeriodForResourceMembership(resourceOid.Id.Value, QueryContext.ViewPeriod, InvalidWorkpassPolicy.Throw);
      }
    }

    /// <summary>
    /// Requires DeleteMembership. A caller that also holds DeleteResource skips the
    /// attested-workpass check; otherwise any attested workpass at any time blocks the delete.
    /// </summary>
    protected override void DeleteEntity(ResourceMembership resourceToDelete, ResourceMembershipOID entityToDelete)
    {
      Authorization.AssertResourceMembershipRight(entityToDelete.Id.Value, RightsAttribute.DeleteMembership);

      if (!Authorization.TryAssertResourceMembershipRightNoDate(entityToDelete.Id.Value, RightsAttribute.DeleteResource))
      {
        AssertNoAttestedWorkpass(entityToDelete.Id.Value, ViewPeriod.Always);
      }
      // Filter.Id keeps the id, so the log call and ResourceDeleted can still read it after the
      // entity is deleted.
      Filter.Id.Set(entityToDelete.Id.Value);
      // Time data, external ids and history rows are removed before the OID entity itself.
      DeleteTimeData(entityToDelete.Id.Value);
      QueryContext.Entities.ResourceMembershipExternalId.Delete(o => o.Oid_ResourceMembershipId == entityToDelete.Id);
      QueryContext.Entities.ResourceMembership.Delete(o => o.Oid_ResourceMembershipId == entityToDelete.Id);

      // Distinct OU ids from the membership's history, so each affected unit is notified once.
      var organizationalUnitIds = (
        from h in entityToDelete.ResourceMembershipByOid_ResourceMembershipId
        select h.Oid_OUId).Distinct();

      entityToDelete.Delete();
      Resource.EventLog.LogEvent("Resursmedlemskap raderat.", EventType.Deletion, null, entityToDelete.Oid_EmploymentId.ToString(), Filter.Id.Value.ToString());
      Notify.ResourceDeleted(this, Filter.Id.Value);
      foreach (var id in organizationalUnitIds)
      {
        Notify.SubResourceUpdated(Resource.OrganizationalUnit, id, this);
      }

      // The planned schedules are removed last, after the notifications.
      Resource.PlannedSchedule.DeleteCollection();
    }

    /// <summary>
    /// Removes every row of time data keyed to the membership. For each workpass, its resulting
    /// intervals, attest ledger rows and account ledger rows are deleted before the workpass
    /// itself, and account periods are deleted last.
    /// </summary>
    private void DeleteTimeData(int resourceMembershipId)
    {
      QueryContext.Entities.ProjectReporting.Delete(o => o.ResourceMembershipOId == resourceMembershipId);
      QueryContext.Entities.OnCall.Delete(o => o.ResourceMembershipOId == resourceMembershipId);
      QueryContext.Entities.ScheduleSwap.Delete(o => o.Oid_ResourceMembershipId == resourceMembershipId);
      QueryContext.Entities.Note.Delete(o => o.Oid_ResourceMembershipId == resourceMembershipId);
      QueryContext.Entities.AccountTransaction.Delete(o => o.ResourceMembershipId == resourceMembershipId);
      QueryContext.Entities.PlannedIntervals.Delete(o => o.ResourceMembershipId == resourceMembershipId);

      foreach(var workpass in QueryContext.Entities.Workpass.Load(o => o.ResourceMembershipId == resourceMembershipId))
      {
        QueryContext.Entities.ResultingIntervals.Delete(o => o.WorkPassId == workpass.Id);
        QueryContext.Entities.AttestLedger.Delete(o => o.WorkPassId == workpass.Id);
        QueryContext.Entities.AccountLedger.Delete(o => o.WorkPassId == workpass.Id);
        workpass.Delete();
      }

      QueryContext.Entities.AccountPeriod.Delete(o => o.ResourceMembershipId == resourceMembershipId);
    }

    /// <summary>
    /// Loads the account dates of attest ledger rows for the membership's workpasses in the period,
    /// excluding Schedule attest duty, sorted ascending. If any are found, ResourceLockedException
    /// is thrown with the dates listed, each formatted in the current UI culture and followed by
    /// CRLF.
    /// </summary>
    public void AssertNoAttestedWorkpass(int resourceMembershipId, ViewPeriod viewPeriod)
    {
      var workpassDates = QueryContext.Entities.AttestLedger.Load(v => v.WorkPassOrNull.AccountDate, o => o.WorkPassOrNull.ResourceMembershipId == resourceMembershipId &
                                                                                                          o.WorkPassOrNull.AccountDate.InDateTimeRange(viewPeriod) &
                                                                                                          o.Type != AttestDuty.Schedule,
                                                                                                          s => s.WorkPassOrNull.AccountDate.Ascending(),
                                                                                                          null, null, d => (DateTime) d[0]).ToList();

      if (workpassDates.Count > 0)
      {
        throw new ResourceLockedException(Texts.ResourceMembershipHasAttestedWorkpass.GetText(), Texts.ResourceMembershipAttestedWorkpassList_1.GetText(
          string.Concat(workpassDates.Select(a => a.ToString(CultureInfo.CurrentUICulture) + "\r\n").ToList().ToArray())));
      }
    }

    /// <summary>
    /// Builds the base load from the most specific context available and attaches a query from each
    /// related handler to the result.
    /// </summary>
    public override EntityQuery GetQuery()
    {
      Predicate predicate = null;
      // The "onlyprimary" parameter counts only when its value is exactly "true", and it is
      // removed before the related handlers' TryGetQuery calls below.
      var onlyPrimary = QueryContext.Parameters.ContainsKey("onlyprimary") && QueryContext.Parameters["onlyprimary"] == "true";

      if (onlyPrimary)
      {
        QueryContext.Parameters.Remove("onlyprimary");
      }

      var query = new ResourceMembershipQuery();

      // The order of precedence is full OU tree, then OU, employment, employee and filter id. Only
      // the first two honour onlyPrimary.
      if (ResourceContext.IsFullOrganizationalUnitTreeQuery)
      {
        if (onlyPrimary)
        {
          query.Query = QueryContext.Entities.ResourceMembershipOID.Load(o => o.ResourceMembershipOrNullByOid_ResourceMembershipId.IsPrimary == true, include);
        }
        else
        {
          query.Query = QueryContext.Entities.ResourceMembershipOID.Load(predicate, include);
        }
      }
      else if (ResourceContext.OrganizationalUnitId != null)
      {
        if (onlyPrimary)
        {
          query.Query = QueryContext.Entities.ResourceMembershipOID.Load(o => o.ResourceMembershipOrNullByOid_ResourceMembershipId.IsPrimary == true & o.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value, include);
        }
        else
        {
          query.Query = QueryContext.Entities.ResourceMembershipOID.Load(o => o.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value, include);
        }
      }
      else if (ResourceContext.EmploymentId != null)
      {
        query.Query = QueryContext.Entities.ResourceMembershipOID.Load(o => o.Oid_EmploymentId == ResourceContext.EmploymentId.Value, include);
      }
      else if (ResourceContext.EmployeeId != null)
      {
        query.Query = QueryContext.Entities.ResourceMembershipOID.Load(o => o.Oid_EmploymentOrNull.EmpId == ResourceContext.EmployeeId.Value, include);
      }
      else if (Filter.Id.HasValue)
      {
        query.Query = QueryContext.Entities.ResourceMembershipOID.Load(o => o.Id == Filter.Id.Value, include);
      }
      else
      {
        query.Query = QueryContext.Entities.ResourceMembershipOID.Load(predicate, include);
      }

      query.EmploymentQuery = QueryContext.ViewFilter.TryGetQuery(Resource.Employment);
      query.OrganizationalUnitQuery = QueryContext.ViewFilter.TryGetQuery(Resource.OrganizationalUnit);
      query.RightsGroupQuery = QueryContext.ViewFilter.TryGetQuery(Resource.RightsGroup);
      query.PlannedScheduleQuery = QueryContext.ViewFilter.TryGetQuery(Resource.PlannedSchedule);
      query.ScheduleSubstitutionQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ScheduleSubstitution);
      query.AccountBalanceQuery = QueryContext.ViewFilter.TryGetQuery(Resource.AccountBalance);
      query.AdministrationSummaryQuery = QueryContext.ViewFilter.TryGetQuery(Resource.WorkdayIntervalAdministrationSummary);
      query.WorkdayQuery = QueryContext.ViewFilter.TryGetQuery(Resource.Workday);

      // When an activity-progress handler exists and "rmids" is not yet set, the base load is
      // materialized into Resources and its ids go into "rmids" before the activity-progress query
      // is requested.
      if (Resource.ActivityProgress != null && !QueryContext.Parameters.ContainsKey("rmids"))
      {
        query.Resources = query.Query.ToList();
        var ints = query.Resources.Select(o => o.Id.Value).ToList();
        var y = String.Empty;

        // Example: ids 3, 7 and 9 build ",3,7,9", which TrimStart turns into "3,7,9". With no ids,
        // "rmids" is set to an empty string.
        if (ints.Any()) //Convert list of resource ids to comma separated string.
        {
          for (var i = 0; i < ints.Count(); i++)
          {
            y = y + "," + ints[i];
          }

          y = y.TrimStart(',');
        }

        QueryContext.Parameters.Add("rmids", y);
        query.ActivityProgressQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ActivityProgress);
      }

      query.OnCallQuery = QueryContext.ViewFilter.TryGetQuery(Resource.OnCall);

      return query;
    }

    public partial class ResourceMembershipQuery : EntityQuery
    {
      /// <summary>
      /// Query holds the base load. Resources is filled only when GetQuery takes the
      /// activity-progress branch.
      /// </summary>
      public IEnumerable<ResourceMembershipOID> Query { get; set; }
      public List<ResourceMembershipOID> Resources { get; set; }

      /// <summary>
      /// One query per related handler, each as returned by TryGetQuery in GetQuery.
      /// </summary>
      public EntityHandler<EmploymentOID, Employment, IdentifierResourceFilter>.EntityQuery EmploymentQuery { get; set; }
      public EntityHandler<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>.EntityQuery OrganizationalUnitQuery { get; set; }
      public EntityHandler<Role, RightsGroup, NameIdResourceFilter>.EntityQuery RightsGroupQuery { get; set; }
      public EntityHandler<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>.EntityQuery PlannedScheduleQuery { get; set; }
      public EntityHandler<ScheduleSwap, ScheduleSubstitution, ResourceFilter>.EntityQuery ScheduleSubstitutionQuery { get; set; }
      public EntityHandler<AccountBalanceEntity, AccountBalance, ResourceFilter>.EntityQuery AccountBalanceQuery { get; set; }
      public EntityHandler<WorkdayIntervalAdministrationSummaryEntity, WorkdayIntervalAdministrationSummary, ResourceFilter>.EntityQuery AdministrationSummaryQuery { get; set; }
      public EntityHandler<WorkdayEntity, Workday, ResourceFilter>.EntityQuery WorkdayQuery { get; set; }
      public EntityHandler<ProjectReporting, ActivityProgress, IdentifierResourceFilter>.EntityQuery ActivityProgressQuery { get; set; }
      public EntityHandler<LanvoTo.Entities.OnCall, OnCall, IdentifierResourceFilter>.EntityQuery OnCallQuery { get; set; }

      /// <summary>
      /// Pairs each event name with its item by position. Only Schedule events have their old and
      /// new schedule items swapped for full PlannedSchedule objects looked up by internal id; an
      /// id not found keeps the original item. The history is changed in place and returned.
      /// </summary>
      private static ResourceHistory ResolveHistoricSchedules(ResourceHistory history, Dictionary<int, PlannedSchedule> schedules)
      {
        if (schedules != null && history.Items.AnyAndNotNull())
        {
          foreach (var item in history.ItemsElementName.Zip(history.Items, (a, b) => KeyValuePair.New(a, b)))
          {
            switch (item.Key)
            {
              case ResourceMembershipHistoryType.Schedule:
                var scheduleChange = item.Value as HistoricPlannedScheduleChangeEvent;
                if (scheduleChange != null)
                {
                  var oldSchedule = scheduleChange.OldSchedule.Item;
                  if (oldSchedule != null)
                  {
                    scheduleChange.OldSchedule.Item = schedules.GetValueOrNull(oldSchedule.Id.ToInternalId()) ?? oldSchedule;
                  }

                  var newSchedule = scheduleChange.NewSchedule.Item;
                  if (newSchedule != null)
                  {
                    scheduleChange.NewSchedule.Item = schedules.GetValueOrNull(newSchedule.Id.ToInternalId()) ?? newSchedule;
                  }
                }

                break;
            }
          }
        }

        return history;
      }

      private static ScheduleCollection GetSchedule(IDictionary<int, PlannedSchedule> plannedSchedules, int? id)
      {
        // Returns null when the dictionary or the id is missing, or when the id is not in the
        // dictionary.
        return ((plannedSchedules != null) && (id != null) && plannedSchedules.ContainsKey(id.Value)) ? new ScheduleCollection { Item = plannedSchedules[id.Value] } : null;
      }
    }

    /// <summary>
    /// The history table for one membership, built over the OID entity and its collection of dated
    /// ResourceMembership rows.
    /// </summary>
    public class ResourceMembershipHistoryTable : HistoryTable<ResourceMembershipOID, LanvoTo.Entities.ResourceMembership, ResourceHistory>
    {
      public ResourceMembershipHistoryTable(ResourceMembershipOID oid)
        : base(oid, oid.ResourceMembershipByOid_ResourceMembershipId)
      {
      }

      /// <summary>
      /// The nine properties whose changes over time the table tracks.
      /// </summary>
      protected override IEnumerable<PropertyOperand> GetProperties()
      {
        return new PropertyOperand[]
               {
                 LanvoTo.Entities.ResourceMembership.Op.Oid_OUId, LanvoTo.Entities.ResourceMembership.Op.ScheduleIdRegularId, LanvoTo.Entities.ResourceMembership.Op.ScheduleIdSupplementalId, LanvoTo.Entities.ResourceMembership.Op.RoleMaskId, LanvoTo.Entities.ResourceMembership.Op.RoleMaskFromPrimaryId,
                 LanvoTo.Entities.ResourceMembership.Op.IsAttestDelegated, LanvoTo.Entities.ResourceMembership.Op.IsPayrollDelegated, LanvoTo.Entities.ResourceMembership.Op.IsPrimary, LanvoTo.Entities.ResourceMembership.Op.IsOnCallEnabled
               };
      }

      /// <summary>
      /// Builds parallel arrays in which ItemsElementName[i] names the kind of Items[i]. Changes
      /// that map to no event are dropped, which keeps both arrays the same length.
      /// </summary>
      public override ResourceHistory GetHistory()
      {
        var items = new List<HistoricEvent>();
        var items1 = new List<ResourceMembershipHistoryType>();

        foreach (var item in from c in GetChanges() select GetHistoricEvent(c))
        {
          if (item.HasValue)
          {
            items1.Add(item.Value.Key);
            items.Add(item.Value.Value);
          }
        }

        return new ResourceHistory
        {
          Items = items.ToArray(),
          ItemsElementName = items1.ToArray()
        };
      }

      /// <summary>
      /// Create and Delete map directly. A Change maps according to its property, and a change to a
      /// property with no branch here, such as RoleMaskFromPrimaryId or IsOnCallEnabled, yields
      /// null and is left out of the history.
      /// </summary>
      private KeyValuePair<ResourceMembershipHistoryType, HistoricEvent>? GetHistoricEvent(HistoricChange change)
      {
        switch (change.Type)
        {
          case HistoricChangeType.Create:
            return KeyValuePair.New(ResourceMembershipHistoryType.Create, (HistoricEvent) new HistoricCreateEvent { Time = change.Time });

          case HistoricChangeType.Delete:
            return KeyValuePair.New(ResourceMembershipHistoryType.Delete, (HistoricEvent) new HistoricDeleteEvent { Time = change.Time });

          case HistoricChangeType.Change:
            if (change.Property.Equals(LanvoTo.Entities.ResourceMembership.Op.Oid_OUId))
            {
              return KeyValuePair.New(ResourceMembershipHistoryType.Move, (HistoricEvent) new HistoricMoveEvent
                                                                          {
                                                                            // An int value becomes an OrganizationalUnit
                                                                            // carrying that id; any other value becomes a bare
                                                                            // object, which the import path treats as the root
                                                                            // and rejects.
                                                                            Time = change.Time,
                                                                            Source = new OrganizationalUnitOrRoot
                                                                                     {
                                                                                       Item = (change.OldValue is int) ?
                                                                                           new OrganizationalUnit { Id = ((int) change.OldValue).ToIdentifierArray() } : new object()
                                                                                     },
                                                                            Destination = new OrganizationalUnitOrRoot
                                                                                          {
                                                                                            Item = (change.NewValue is int) ? new OrganizationalUnit { Id = ((int) change.NewValue).ToIdentifierArray() } : new object()
                                                                                          }
                                                                          });
            }

            if (change.Property.Equals(LanvoTo.Entities.ResourceMembership.Op.ScheduleIdRegularId))
            {
              return KeyValuePair.New(ResourceMembershipHistoryType.Schedule, (HistoricEvent) new HistoricPlannedScheduleChangeEvent
                                                                              {
                                                                                // Schedule ids are wrapped as CustomSchedule objects
                                                                                // that carry only the id, and
                                                                                // ResolveHistoricSchedules can later swap in full
                                                                                // schedules.
                                                                                Time = change.Time,
                                                                                OldSchedule = new ScheduleCollection
                                                                                              {
                                                                                                Item = new CustomSchedule { Id = ((int?) change.OldValue).ToIdentifierArray() }
                                                                                              },
                                                                                NewSchedule = new ScheduleCollection
                                                                                              {
                                                                                                Item = new CustomSchedule { Id = ((int?) change.NewValue).ToIdentifierArray() }
                                                                                              }
                                                                              });
            }

            if (change.Property.Equals(LanvoTo.Entities.ResourceMembership.Op.ScheduleIdSupplementalId))
            {
              return KeyValuePair.New(ResourceMembershipHistoryType.SupplementalSchedule, (HistoricEvent) new HistoricPlannedScheduleChangeEvent
                                                                                          {
                                                                                            Time = change.Time,
                                                                                            OldSchedule = new ScheduleCollection
                                                                                                          {
                                                                                                            Item = new CustomSchedule { Id = ((int?) change.OldValue).ToIdentifierArray() }
                                                                                                          },
                                                                                            NewSchedule = new ScheduleCollection
                                                                                                          {
                                                                                                            Item = new CustomSchedule { Id = ((int?) change.NewValue).ToIdentifierArray() }
                                                                                                          }
                                                                                          });
            }
            
            if (change.Property.Equals(LanvoTo.Entities.ResourceMembership.Op.RoleMaskId))
            {
              return KeyValuePair.New(ResourceMembershipHistoryType.DelegatedRights, (HistoricEvent) new HistoricDelegatedRightsChangeEvent
                                                                                     {
                                                                                       // A null role mask id becomes a null rights group
                                                                                       // rather than a group with no id.
                                                                                       Time = change.Time,
                                                                                       OldRights = (change.OldValue != null) ? new RightsGroup { Id = ((int?) change.OldValue).ToIdentifierArray() } : null,
                                                                                       NewRights = (change.NewValue != null) ? new RightsGroup { Id = ((int?) change.NewValue).ToIdentifierArray() } : null
                                                                                     });
            }

            if (change.Property.Equals(LanvoTo.Entities.ResourceMembership.Op.IsAttestDelegated))
            {
              return KeyValuePair.New(ResourceMembershipHistoryType.AttestedDelegated, (HistoricEvent) new HistoricValueChangeEvent
                                                                                       {
                                                                                         // The booleans are written in XML form as "true" or
                                                                                         // "false" and parsed back by the value-change
                                                                                         // overload of GetHistoricChange.
                                                                                         Time = change.Time,
                                                                                         OldValue = XmlConvert.ToString((bool) change.OldValue),
                                                                                         NewValue = XmlConvert.ToString((bool) change.NewValue)
                                                                                       });
            }

            if (change.Property.Equals(LanvoTo.Entities.ResourceMembership.Op.IsPayrollDelegated))
            {
              return KeyValuePair.New(ResourceMembershipHistoryType.PayrollDelegated, (HistoricEvent) new HistoricValueChangeEvent
                                                                                      {
                                                                                        Time = change.Time,
                                                                                        OldValue = XmlConvert.ToString((bool) change.OldValue),
                                                                                        NewValue = XmlConvert.ToString((bool) change.NewValue)
                                                                                      });
            }

            if (change.Property.Equals(LanvoTo.Entities.ResourceMembership.Op.IsPrimary))
            {
              return KeyValuePair.New(ResourceMembershipHistoryType.IsPrimary, (HistoricEvent) new HistoricValueChangeEvent
                                                                               {
                                                                                 Time = change.Time,
                                                                                 OldValue = XmlConvert.ToString((bool) change.OldValue),
                                                                                 NewValue = XmlConvert.ToString((bool) change.NewValue)
                                                                               });
            }

            return default(KeyValuePair<ResourceMembershipHistoryType, HistoricEvent>?);

          default:
            return null;
        }
      }

      /// <summary>
      /// The reverse of GetHistory: both arrays must be present, or nothing is yielded. Arrays of
      /// unequal length, or an unknown event kind, throw ArgumentException.
      /// </summary>
      protected override IEnumerable<HistoricChange> GetHistoricChanges(ResourceHistory history)
      {
        if ((history.Items != null) && (history.ItemsElementName != null))
        {
          if (history.Items.Length != history.ItemsElementName.Length)
          {
            throw new ArgumentException(Texts.InvalidHistory.GetText());
          }

          for (int i = 0; i < history.Items.Length; i++)
          {
            // Every event carries its time, so it is read before the event is dispatched by kind.
            var changeTime = history.Items[i].Time;
            switch (history.ItemsElementName[i])
            {
              case ResourceMembershipHistoryType.Create:
                yield return new HistoricChange(changeTime, HistoricChangeType.Create);
                break;

              case ResourceMembershipHistoryType.Delete:
                yield return new HistoricChange(changeTime, HistoricChangeType.Delete);
                break;

              case ResourceMembershipHistoryType.Move:
                var moveEvent = (HistoricMoveEvent) history.Items[i];
                // A move whose InheritedFrom is set produces no change.
                if (moveEvent.InheritedFrom == null) //Inherited events should be discarded.
                {
                  yield return GetHistoricChange(changeTime, LanvoTo.Entities.ResourceMembership.Op.Oid_OUId, moveEvent);
                }
                break;

              case ResourceMembershipHistoryType.Schedule:
                yield return GetHistoricChange(changeTime, LanvoTo.Entities.ResourceMembership.Op.ScheduleIdRegularId, (HistoricPlannedScheduleChangeEvent) history.Items[i]);
                break;

              case ResourceMembershipHistoryType.SupplementalSchedule:
                yield return GetHistoricChange(changeTime, LanvoTo.Entities.ResourceMembership.Op.ScheduleIdSupplementalId, (HistoricPlannedScheduleChangeEvent) history.Items[i]);
                break;

              case ResourceMembershipHistoryType.DelegatedRights:
                yield return GetHistoricChange(changeTime, LanvoTo.Entities.ResourceMembership.Op.RoleMaskId, (HistoricDelegatedRightsChangeEvent) history.Items[i]);
                break;

              case ResourceMembershipHistoryType.AttestedDelegated:
                yield return GetHistoricChange(changeTime, LanvoTo.Entities.ResourceMembership.Op.IsAttestDelegated, (HistoricValueChangeEvent) history.Items[i]);
                break;

              case ResourceMembershipHistoryType.PayrollDelegated:
                yield return GetHistoricChange(changeTime, LanvoTo.Entities.ResourceMembership.Op.IsPayrollDelegated, (HistoricValueChangeEvent) history.Items[i]);
                break;

              case ResourceMembershipHistoryType.IsPrimary:
                yield return GetHistoricChange(changeTime, LanvoTo.Entities.ResourceMembership.Op.IsPrimary, (HistoricValueChangeEvent) history.Items[i]);
                break;

              default:
                throw new ArgumentException(Texts.UnknownHistoricChange.GetText());
            }
          }
        }
      }

      /// <summary>
      /// Both ends of a move must be organizational units. Moving from or to the root throws
      /// ArgumentException.
      /// </summary>
      private HistoricChange GetHistoricChange(DateTime changeTime, PropertyOperand property, HistoricMoveEvent moveChange)
      {
        if (!(moveChange.Source.Item is OrganizationalUnit) || !(moveChange.Destination.Item is OrganizationalUnit))
        {
          throw new ArgumentException(Texts.ResourceMembershipCannotBeAssignedToRootUnit.GetText());
        }

        var oldValue = ((OrganizationalUnit) moveChange.Source.Item).Id.ToInternalId().Value;
        var newValue = ((OrganizationalUnit) moveChange.Destination.Item).Id.ToInternalId().Value;

        return new HistoricChange(changeTime, property, oldValue, newValue);
      }

      private HistoricChange GetHistoricChange(DateTime changeTime, PropertyOperand property, HistoricPlannedScheduleChangeEvent scheduleChange)
      {
        // Both schedules are created or updated through the PlannedSchedule handler, so importing
        // history can write schedules as a side effect.
        var oldValue = Resource.PlannedSchedule.CreateOrUpdate(scheduleChange.OldSchedule.Item);
        var newValue = Resource.PlannedSchedule.CreateOrUpdate(scheduleChange.NewSchedule.Item);

        return new HistoricChange(changeTime, property, oldValue, newValue);
      }

      private HistoricChange GetHistoricChange(DateTime changeTime, PropertyOperand property, HistoricDelegatedRightsChangeEvent rightsChange)
      {
        // A missing old or new rights group becomes a null id instead of being created.
        var oldValue = (rightsChange.OldRights != null) ? Resource.RightsGroup.CreateOrUpdate(rightsChange.OldRights) : default(int?);
        var newValue = (rightsChange.NewRights != null) ? Resource.RightsGroup.CreateOrUpdate(rightsChange.NewRights) : default(int?);

        return new HistoricChange(changeTime, property, oldValue, newValue);
      }

      private HistoricChange GetHistoricChange(DateTime changeTime, PropertyOperand property, HistoricValueChangeEvent booleanValueChange)
      {
        // XmlConvert.ToBoolean accepts "true", "false", "1" and "0" and throws FormatException for
        // any other text.
        var oldValue = XmlConvert.ToBoolean(booleanValueChange.OldValue);
        var newValue = XmlConvert.ToBoolean(booleanValueChange.NewValue);

        return new HistoricChange(changeTime, property, oldValue, newValue);
      }
    }
  }
}
