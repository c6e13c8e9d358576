/*
 * Exposes stored schedule entities as PlannedSchedule resources for creating or updating, deleting
 * and reading. A static registry maps each concrete PlannedSchedule type and each ScheduleModel
 * value to a ScheduleModelHelper, which owns the model-specific contents. Create finds or makes
 * the schedule entity, saves its basic fields, then lets the helper write the contents; after that
 * it asserts rights, invalidates computed workpasses and sends notifications. Deletion asserts
 * rights and clears the helper's data before removing the entity. GetQuery reads the resource
 * context and the view filter chain to fill up to three schedule sets, which the nested
 * PlannedScheduleQuery turns into resources sorted by name, with interval types taken from the
 * context's contract.
 */
#region Namespace

using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Bocif.Server;
using LanvoTo.Component;
using LanvoTo.Component.Organization;
using LanvoTo.Entities;
using LanvoTo.Import;
using LanvoTo.Rule.Helpers;
using LanvoTo.Transformations;
using Employment = LanvoTo.WebTime.Bocif.Employment;

#endregion

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	///   	Handler for schedule templates.
	/// </summary>
	public class PlannedScheduleEntityHandler
		: EntityHandler<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>
	{
		#region Static Fields

		/// <summary>
		/// Maps a concrete PlannedSchedule runtime type to its helper; filled once by the static
		/// constructor and only read afterwards, so Create can find the helper for an incoming
		/// resource.
		/// </summary>
		private static Dictionary<Type, ScheduleModelHelper> helperTypeIndex = new Dictionary<Type, ScheduleModelHelper>();
		/// <summary>
		/// The same helpers keyed by the ScheduleModel value stored on an entity, used when
		/// starting from a loaded entity during delete and read.
		/// </summary>
		private static Dictionary<ScheduleModel, ScheduleModelHelper> helperModelIndex = new Dictionary<ScheduleModel, ScheduleModelHelper>();

		#endregion

		#region Static Constructor

		/// <summary>
		/// Registers every helper before any instance is used. Each helper needs a distinct Type
		/// and Model, because Dictionary.Add throws on a duplicate key and that would make the type
		/// initializer fail.
		/// </summary>
		static PlannedScheduleEntityHandler()
		{
			AddHelper(new HourlyScheduleHelper());
			AddHelper(new SeasonalScheduleHelper());
			AddHelper(new WeeklyScheduleHelper());
			AddHelper(new CustomScheduleHelper());
		}

		#endregion

		/// <summary>
		/// Indexes one helper under both keys so it can be reached from either a resource or an
		/// entity.
		/// </summary>
		private static void AddHelper(ScheduleModelHelper helper)
		{
			helperTypeIndex.Add(helper.Type, helper);
			helperModelIndex.Add(helper.Model, helper);
		}

		/// <summary>
		/// Matches the exact runtime type only; a subclass of a registered type is not found and
		/// ends in ArgumentException.
		/// </summary>
		private static ScheduleModelHelper GetHelper(PlannedSchedule schedule)
		{
			ScheduleModelHelper helper;

			if (!helperTypeIndex.TryGetValue(schedule.GetType(), out helper))
			{
				throw new ArgumentException(Localization.GetText(Texts.UnknownScheduleModelType));
			}

			return helper;
		}
		/// <summary>
		/// An unregistered model value throws ArgumentException, which stops a delete or read of
		/// that schedule.
		/// </summary>
		private static ScheduleModelHelper GetHelper(LanvoTo.Entities.ScheduleModel model)
		{
			ScheduleModelHelper helper;

			if (!helperModelIndex.TryGetValue(model, out helper))
			{
				throw new ArgumentException(Localization.GetText(Texts.UnknownScheduleModelType));
			}

			return helper;
		}

		/// <summary>
		/// Instance flag set by CreateOrUpdate so that Create skips the allowOverwrite check;
		/// Create clears it on the path that saves an existing entity.
		/// </summary>
		private bool _isUpdate;
		/// <summary>
		/// Marks the call as an update and hands over to Create, which covers both new and existing
		/// schedules.
		/// </summary>
		public override int CreateOrUpdate(PlannedSchedule resource)
		{
			_isUpdate = true;
			return this.Create(resource);
		}
		/// <summary>
		/// Target entity is resolved in this order: resource id, Filter.Id, then for hourly
		/// schedules the individual schedule named by the filter or the membership's regular
		/// individual schedule, and for other models a shared schedule with the same name. If none
		/// matches, a new entity is created. Returns the entity id in every successful path.
		/// </summary>
		public override int Create(PlannedSchedule schedule)
		{
			if (schedule == null)
			{
				throw new ValueMissingException(Localization.GetText(Texts.ScheduleNotSpecified));
			}

			// Assume we are going to create an entirely new schedule.
			bool createNew = false;

			// Try to load an existing schedule entity (only if we sent an id or if we are trying to create a new hourly schedule).
			LanvoTo.Entities.Schedule entity = null;
			// Null when the resource carries no internal id; the filter id is tried next.
			int? sEntityId = schedule.Id.ToInternalId();
			// Resolved before anything is loaded or saved, so an unknown resource type fails
			// without side effects.
			ScheduleModelHelper helper = PlannedScheduleEntityHandler.GetHelper(schedule);
			
			// An explicit resource id takes precedence over the id given in the filter.
			if ( sEntityId != null)
				entity = QueryContext.Entities.Schedule.LoadById(sEntityId.Value, true);
			else if (Filter != null && Filter.Id != null)
				entity = QueryContext.Entities.Schedule.LoadById(Filter.Id.Value, true);

			// Fallback lookups when no id matched. Name matching is restricted to shared
			// schedules, so a private schedule with the same name is never picked up.
			if (entity == null)
			{
				if (schedule is HourlySchedule)
				{
					if (Filter != null)
					{
						// Example: with IndividualScheduleId 12, entity 12 is used only if its
						// model is Individual; otherwise the regular-schedule lookup for the
						// membership below is tried.
						if (Filter.IndividualScheduleId.HasValue)
							entity = QueryContext.Entities.Schedule.Load(o => o.Id == Filter.IndividualScheduleId.Value && o.ScheduleModel == ScheduleModel.Individual).FirstOrNull();
						// Reached only for the Regular individual type in a membership context;
						// other individual types leave entity null and a new schedule is created.
						if (entity == null && ResourceContext.ResourceMembershipId.HasValue && Filter.IndividualScheduleType != null && Filter.IndividualScheduleType.Value == IndividualScheduleType.Regular)
						{
							entity = QueryContext.Entities.Schedule.Load(o => o.ResourceMembershipOrNullByScheduleIdRegular.Oid_ResourceMembershipId == ResourceContext.ResourceMembershipId.Value &&
							 o.ScheduleModel == ScheduleModel.Individual).FirstOrNull();
						}
					}
				}
				else if (!string.IsNullOrEmpty(schedule.Name))
					entity = QueryContext.Entities.Schedule.Load(o => o.Name == schedule.Name && o.IsShared == true).FirstOrNull();
			}

			// If there were no existing schedule entity, then create a new one.
			if (entity == null)
			{
				// No match was found, so a fresh entity is built and saved before its contents are
				// written.
				entity = QueryContext.Entities.Schedule.New();

				// Is this a globa/shared schedule?
				bool isShared;

				// In a membership context or for an hourly schedule, IsShared defaults to false
				// unless the caller set it. Otherwise the schedule must be shared: explicitly
				// asking for false throws. Example: a non-hourly schedule posted outside a
				// membership without IsShared becomes shared.
				if (ResourceContext.ResourceMembershipId != null || schedule is HourlySchedule)
                    isShared = schedule.IsSharedSpecified ? schedule.IsShared : false;
                else
                {
                    if (schedule.IsSharedSpecified && !schedule.IsShared)
                    {
                        throw new ArgumentException(Localization.GetText(Texts.GlobalSchedulesMustBeShared));
                    }

                    isShared = true;
                }

                entity.IsShared = isShared;

				// If it is a global schedule, assert that we have right to modify that.
				if (isShared)
				{
					// Creating a shared schedule requires the global right; the check runs before
					// the entity is first saved.
					Authorization.AssertGlobalRight(Right.CreateSharedSchedule);
				}
				// Shared schedules are found by name, so they need one; private ones fall back to
				// the fixed default name below.
				if (isShared && string.IsNullOrEmpty(schedule.Name))
					throw ValueMissingException.ForResource<PlannedSchedule>("Name");
				// Set basic properties for the schedule.
				entity.Name = string.IsNullOrEmpty(schedule.Name) ? "Schedule" : schedule.Name;
				// Validity covers the whole DateTime range, so the entity itself never limits the
				// period.
				entity.Valid = new PRITANEX.Shared.DateSet.DateGreg { Start = DateTime.MinValue, End = DateTime.MaxValue };
				// Stores the helper's model so that DeleteSchedule and GetSchedule later resolve
				// the same helper from the entity.
				entity.ScheduleModel = helper.Model;
				entity.IsHidden = schedule.IsHidden;

				// Saved now so the entity has an id to pass to helper.Create.
				entity.Save();

				// The membership id is logged as text when present, otherwise null.
				Resource.EventLog.LogEvent(string.Format("Nytt schema {0} skapat.", entity.Name), EventType.Normal, null, null, ResourceContext.ResourceMembershipId.HasValue ? ResourceContext.ResourceMembershipId.Value.ToString() : null);

				// Tells the helper it works on a fresh entity and later selects the created
				// notification instead of the updated ones.
				createNew = true;
			}
			else
			{
				// Schema wasn't created.
				// Check Filter paramters if we dont want to overwrite.

				if (!this._isUpdate && Filter != null && Filter.HasParameters)
					if (Filter.Parameters.ContainsKey("allowOverwrite"))
						if (Filter.Parameters["allowOverwrite"] == "false")
							throw new InvalidValueException("Det finns redan ett schema med namnet " + schedule.Name);

				// Assert the update-right for global schedules before renaming or hiding.
				if (entity.IsShared && schedule.Name != null && (entity.Name != schedule.Name || entity.IsHidden != schedule.IsHidden))
					Authorization.AssertGlobalRight(Right.UpdateGlobalSchedule);

				// A null name on the resource leaves both the stored name and the hidden flag
				// unchanged.
				if (schedule.Name != null && entity.Name != schedule.Name)
					entity.Name = schedule.Name;
				// A change of the hidden flag is logged with a direction-specific message;
				// otherwise any named update gets a generic change entry.
				if (entity.IsHidden != schedule.IsHidden && schedule.Name != null)
				{
					if (schedule.IsHidden)
						Resource.EventLog.LogEvent(string.Format("Göm/Visa schema {0} ändrat från Visa till Göm.", entity.Name), EventType.Warning, null, null, ResourceContext.ResourceMembershipId.HasValue ? ResourceContext.ResourceMembershipId.Value.ToString() : null);
					else
						Resource.EventLog.LogEvent(string.Format("Göm/Visa schema {0} ändrat från Göm till Visa.", entity.Name), EventType.Warning, null, null, ResourceContext.ResourceMembershipId.HasValue ? ResourceContext.ResourceMembershipId.Value.ToString() : null);
				}
				else if (schedule.Name != null) Resource.EventLog.LogEvent(string.Format("Schema {0} ändrat.", entity.Name), EventType.Warning, null, null, ResourceContext.ResourceMembershipId.HasValue ? ResourceContext.ResourceMembershipId.Value.ToString() : null);
				// Do only save if changes are done.
				if (entity.IsHidden != schedule.IsHidden)
					if (schedule.Name != null)
					{
						// A change to the hidden flag returns right after saving, so helper.Create
						// does not run and no invalidation or notification follows.
						entity.IsHidden = schedule.IsHidden;
						entity.Save();
						_isUpdate = false;
						return entity.Id.Value;
					}
				// Otherwise the entity is saved and processing continues so the helper can update
				// the contents.
				entity.Save();
				// Clears the marker set by CreateOrUpdate.
				_isUpdate = false;

			}

			// Let schedule model helper create stuff.
			ViewPeriod period;
			// The helper writes the model-specific contents and reports the affected period
			// through the out parameter. Rights, invalidation and notifications below run only
			// when it returns true.
			if (helper.Create(schedule, entity.Id.Value, createNew, out period))
			{
				// Assert schedule right.
				if (entity.IsShared)
				{
					// Assert the update-right for global schedules.
					Authorization.AssertGlobalRight(Right.UpdateGlobalSchedule);
				}
				else if (!createNew && Filter.IndividualScheduleType != null)
				{
					// For an existing individual schedule the right depends on context: in an
					// employment context only absence schedules are checked, in a membership
					// context regular and supplemental schedules each have their own right.
					if (ResourceContext.EmploymentId != null)
					{
						if (Filter.IndividualScheduleType.Value == IndividualScheduleType.Absence)
							Authorization.AssertEmploymentRight(ResourceContext.EmploymentId.Value,
							Right.UpdateEmploymentAbsenceSchedule);
					}
					else if (ResourceContext.ResourceMembershipId != null)
					{
						if (Filter.IndividualScheduleType.Value == IndividualScheduleType.Regular)
							Authorization.AssertResourceMembershipRight(ResourceContext.ResourceMembershipId.Value, Right.UpdateRegularIndividualSchedule);
						else if (Filter.IndividualScheduleType.Value == IndividualScheduleType.Supplemental)
							Authorization.AssertResourceMembershipRight(ResourceContext.ResourceMembershipId.Value, Right.UpdateSupplementalIndividualSchedule);
					}
				}
				// For individual schedules every date of the period is added to ChangedDates.
				// Example: a period starting three days ago and ending next month is cut to end
				// tomorrow, so five dates are added.
				if (entity.ScheduleModel == ScheduleModel.Individual)
				{
					// Only a specified end after today is capped, which keeps the day loop from
					// running to a far-future end.
					if ((period.EndSpecified) && period.End > DateTime.Today)
                    {
                        period.End = DateTime.Today.AddDays(1);
                    }
                    for (DateTime j = period.Start.Date; j <= period.End.Date; j=j.AddDays(1))
                        QueryContext.ChangedDates.Add(j);
                    // Individual-schedule invalidation is skipped when the first node after the
                    // view filter root is the Employment resource; other models are always
                    // invalidated, with the flag false.
                    if (QueryContext.ViewFilter.Root.Next.First().EntityHandler != Resource.Employment)
                        WorkpassCalculator.InvalidatePeriodForSchedule(entity.Id.Value, period, true);
				}
				else WorkpassCalculator.InvalidatePeriodForSchedule(entity.Id.Value, period, false);

				// Updates notify the shared resource, or the employment or membership it belongs
				// to as a sub-resource, in that order of precedence. New schedules only get
				// ResourceCreated below, and only when shared.
				if (!createNew)
				{
					if (entity.IsShared)
					{
						Notify.ResourceUpdated<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(this,
									entity.Id.Value, period);
					}
					else if (ResourceContext.EmploymentId != null)
					{
						Notify.SubResourceUpdated<EmploymentOID, Employment, IdentifierResourceFilter, LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(Resource.Employment,
						ResourceContext.EmploymentId.Value, this, period);
					}
					else if (ResourceContext.ResourceMembershipId != null)
					{
						Notify.SubResourceUpdated<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter, LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(Resource.ResourceMembership,
						ResourceContext.ResourceMembershipId.Value, this, period);
					}
				}
			}

			if (createNew)
			{
				if (entity.IsShared)
				{
					Notify.ResourceCreated(this, entity.Id.Value);
				}
			}

			return entity.Id.Value;
		}

        /// <summary>
        /// Passes the flag through to WorkpassCalculator for the given schedule id and period.
        /// </summary>
        private void InvalidateSchedulePeriod(ViewPeriod period, int scheduleId, bool isHourly)
        {
            WorkpassCalculator.InvalidatePeriodForSchedule(scheduleId, period, isHourly);
        }

		/// <summary>
		/// Delete a single entity with a single id.
		/// </summary>
		public override void Delete(PlannedSchedule resourceToDelete)
		{
			//Throw exception if there is no identifier given to us.
			if(resourceToDelete == null)
			{
				// The resource itself is required even when the filter carries the id.
				throw new ArgumentNullException(Localization.GetText(Texts.ScheduleNotSpecified));
			}

			// Load the schedule object to be deleted.
			LanvoTo.Entities.Schedule schedule = null;
            // Same resolution order as Create, except that the name lookup is used only when
            // IsShared is explicitly given as true.
            int? entityId = resourceToDelete.Id.ToInternalId();
			if (entityId != null)
				schedule = QueryContext.Entities.Schedule.LoadById(entityId.Value, true);
			else if (Filter != null && Filter.Id != null)
				schedule = QueryContext.Entities.Schedule.LoadById(Filter.Id.Value, true);
			else if (!string.IsNullOrEmpty(resourceToDelete.Name) && resourceToDelete.IsSharedSpecified && resourceToDelete.IsShared)
				schedule = QueryContext.Entities.Schedule.Load(o => o.Name == resourceToDelete.Name && o.IsShared == true).FirstOrNull();

			// If no schedule was found => throw exception because we cant delete something that does not exist.
			if(schedule == null)
			{
				// The error names the id if one was given, otherwise the name from the resource,
				// which may be null.
				if (entityId != null)
				{
					throw ResourceDoesNotExistException.ForId<PlannedSchedule>(entityId.Value);
				}
				throw ResourceDoesNotExistException.ForName<PlannedSchedule>(resourceToDelete.Name);
			}

			// Takes the loaded entity's id so the notification below works when the schedule was
			// found by name or filter id.
			entityId = schedule.Id.Value;

			// Actually delete the loaded schedule.
			DeleteSchedule(schedule);

			// Shared schedules get this notification in addition to the one DeleteSchedule sends
			// for every schedule.
			if(schedule.IsShared)
			{
				Notify.ResourceDeleted(this, entityId.Value);
			}
		}

		/// <summary>
		/// Pushes this handler onto the view filter so DeleteEntities can test which resource
		/// precedes it; Pop in finally keeps the stack balanced even when a delete throws.
		/// </summary>
		public override void DeleteCollection()
		{
			try
			{
				QueryContext.ViewFilter.Push(this);

				DeleteEntities();
			}
			finally
			{
				QueryContext.ViewFilter.Pop(this);
			}
		}

		private void DeleteEntities()
		{
			
			// Get query of entities to delete depending on the current scope where only employee and employments are allowed to use the method.
			// This query will use the value on the employment/employee parameter, not the value from the filter itself.

			IEnumerable<LanvoTo.Entities.Schedule> entitiesToDelete;

			// Under an employment, its non-shared schedules linked as absence schedules; under a
			// membership, its non-shared regular and supplemental ones; otherwise the single
			// schedule from the context, shared or not. With no scope, NotSupportedException is
			// thrown and nothing is deleted.
			if (QueryContext.ViewFilter.PreviousIs(Resource.Employment))
			{
				entitiesToDelete = QueryContext.Entities.Schedule.Load(
					o => 
						o.EmploymentOIDOrNullByScheduleAbsence.Id == ResourceContext.EmploymentId.Value && 
						o.IsShared == false
					);
			}
			else if(QueryContext.ViewFilter.PreviousIs(Resource.ResourceMembership))
			{
				entitiesToDelete = QueryContext.Entities.Schedule.Load(
					o => 
						(o.ResourceMembershipOrNullByScheduleIdRegular.Oid_ResourceMembershipId == ResourceContext.ResourceMembershipId.Value ||
						o.ResourceMembershipOrNullByScheduleIdSupplemental.Oid_ResourceMembershipId == ResourceContext.ResourceMembershipId.Value) && 
						o.IsShared == false
					);
			}
			else if(ResourceContext.PlannedScheduleId != null)
			{
				entitiesToDelete = QueryContext.Entities.Schedule.Load(
					o => o.Id == ResourceContext.PlannedScheduleId
				);
			}
			else
			{
				throw new NotSupportedException();
			}

			// Each schedule is deleted on its own so the right check, helper cleanup, log entry
			// and notification apply to every entity.
			foreach(LanvoTo.Entities.Schedule sched in entitiesToDelete)
			{
				DeleteSchedule(sched);
			}
		}

		/// <summary>
		/// Steps run in a fixed order: right check for shared schedules, helper cleanup keyed by
		/// id, entity deletion, then log and notification.
		/// </summary>
		private void DeleteSchedule(LanvoTo.Entities.Schedule scheduleEntity)
		{
			// Operation only allowed if resource is a shared schedule and we have the right to modify global schedules.
			// or if it is a individual schedule.
			if(scheduleEntity.IsShared)
			{
				Authorization.AssertGlobalRight(Right.DeleteGlobalSchedule);
			}
			
			// Captured before the entity is deleted, for the helper and the notification.
			int scheduleId = scheduleEntity.Id.Value;

			// Find out which 'specialisation' the schedule entity is and delete schedule template(s) belonging to this schedule.
			ScheduleModelHelper helper = PlannedScheduleEntityHandler.GetHelper(scheduleEntity.ScheduleModel);
			// Model-specific data is removed by its helper before the schedule row itself.
			helper.Delete(scheduleId);

			// Finaly, delete the schedule entity itself.
			scheduleEntity.Delete();
			
			// Uses the name still held on the in-memory entity after deletion.
			Resource.EventLog.LogEvent(string.Format("Schema {0} raderat.", scheduleEntity.Name), EventType.Alert, null, null, ResourceContext.ResourceMembershipId.HasValue ? ResourceContext.ResourceMembershipId.Value.ToString() : null);
			Notify.ResourceDeleted(this, scheduleId);
		}

		/// <summary>
		/// Which sets get filled follows this priority: getByName or getById parameters, then
		/// membership id, employment id, employee filter, organizational unit, the previous
		/// resource in the view chain, a single schedule id, and finally all shared schedules. A
		/// missing read right yields EmptyQuery instead of an exception.
		/// </summary>
		public override EntityQuery GetQuery()
		{
			// Details are loaded only when the view also requests PlannedScheduleDetails;
			// otherwise only external ids are eager-loaded for building identifiers.
			bool includeDetails = QueryContext.ViewFilter.TryGetQuery(Resource.PlannedScheduleDetails) != null;
			Include<LanvoTo.Entities.Schedule.Operands> include = null;
			
			if (includeDetails)
			{
				include = new Include<LanvoTo.Entities.Schedule.Operands>(i => i.ScheduleEntryOrNullByParentSchedule);
			}
			else
			{
				include = new Include<LanvoTo.Entities.Schedule.Operands>(i => i.ScheduleExternalIdOrNullBySchedule & i.ScheduleExternalIdOrNullBySchedule.ExternalSystemOrNull);
			}

			PlannedScheduleQuery query = new PlannedScheduleQuery();
			
			query.IncludeDetails = includeDetails;
			if (query.IncludeDetails)
			{
				// Adding interval types as the next view node makes the lookup below return a
				// query, which later provides the type index handed to the helpers.
				QueryContext.ViewFilter.Current.AddNext(Resource.ScheduleIntervalType);
			}

			query.IntervalTypeQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ScheduleIntervalType);

			// A parameter counts only when present with a non-null value.
			bool getByName = (Filter.Parameters != null && Filter.Parameters.ContainsKey("getByName") && Filter.Parameters["getByName"] != null);
			bool getById = (Filter.Parameters != null && Filter.Parameters.ContainsKey("getById") && Filter.Parameters["getById"] != null);

			// Both lookup parameters need the global read right; without it nothing is returned.
			if ((getByName || getById) && !Authorization.TryAssertGlobalRight(Right.GetGlobalSchedules))
			{
				return EmptyQuery;
			}

			if (getByName)
			{
				// URL-decoded so that an encoded name, such as one with "%20" for a space, matches
				// the stored name.
				var name = System.Web.HttpUtility.UrlDecode(Filter.Parameters["getByName"]);
				query.RegularQuery = QueryContext.Entities.Schedule.Load(o => o.Name == name);
			}
			else if(getById)
			{
				// Convert.ToInt32 throws FormatException for a non-numeric value.
				var id = Convert.ToInt32(Filter.Parameters["getById"]);
				query.RegularQuery = QueryContext.Entities.Schedule.Load(o => o.Id == id);
			}
			else
			{
				// Membership context: regular and supplemental schedules whose membership link is
				// partially valid in the view period; under an employment, absence schedules
				// reached through the employment's membership; under OnCall, a load with no
				// predicate.
				if (ResourceContext.ResourceMembershipId != null)
				{
					query.ResourceMembershipId = ResourceContext.ResourceMembershipId.Value;

					if (QueryContext.ViewFilter.PreviousIs(Resource.ResourceMembership))
					{
						query.RegularQuery = QueryContext.Entities.Schedule.Load
							(
								o => o.ResourceMembershipOrNullByScheduleIdRegular.Oid_ResourceMembershipId ==
									 ResourceContext.ResourceMembershipId.Value &&
								o.ResourceMembershipOrNullByScheduleIdRegular.PartiallyValidDuring(QueryContext.ViewPeriod),
									include);

						query.SupplementalQuery = QueryContext.Entities.Schedule.Load
							(
								o => o.ResourceMembershipOrNullByScheduleIdSupplemental.Oid_ResourceMembershipId ==
									 ResourceContext.ResourceMembershipId.Value &&
								o.ResourceMembershipOrNullByScheduleIdSupplemental.PartiallyValidDuring(QueryContext.ViewPeriod),
									include);
					}
					else if (QueryContext.ViewFilter.PreviousIs(Resource.Employment))
					{
						query.AbsenceQuery = QueryContext.Entities.Schedule.Load(
							o => o.EmploymentOIDOrNullByScheduleAbsence.ResourceMembershipOIDOrNullByOid_EmploymentId.Id ==
								ResourceContext.ResourceMembershipId.Value &&
								o.EmploymentOIDOrNullByScheduleAbsence.EmploymentOrNullByOid_EmploymentId.PartiallyValidDuring(QueryContext.ViewPeriod),
							include);
					}
					else if (QueryContext.ViewFilter.PreviousIs(Resource.OnCall))
					{
						query.RegularQuery = QueryContext.Entities.Schedule.Load(null,
						include);
					}
					else
						throw new NotSupportedException();
				}
				else if (ResourceContext.EmploymentId != null)
				{
					// Employment context mirrors the membership branch but matches on the
					// employment id; under OnCall every set stays null and the query yields
					// nothing.
					query.EmploymentId = ResourceContext.EmploymentId.Value;

					if (QueryContext.ViewFilter.PreviousIs(Resource.ResourceMembership))
					{						
						query.RegularQuery = QueryContext.Entities.Schedule.Load
							(
								o =>
								o.ResourceMembershipOrNullByScheduleIdRegular.PartiallyValidDuring(QueryContext.ViewPeriod) &&
								o.ResourceMembershipOrNullByScheduleIdRegular.Oid_ResourceMembershipOrNull.Oid_EmploymentId ==
									 ResourceContext.EmploymentId.Value ,
									include);
						query.SupplementalQuery = QueryContext.Entities.Schedule.Load
							(
								o =>
								o.ResourceMembershipOrNullByScheduleIdSupplemental.PartiallyValidDuring(QueryContext.ViewPeriod) &&
								o.ResourceMembershipOrNullByScheduleIdSupplemental.Oid_ResourceMembershipOrNull.Oid_EmploymentId ==
									 ResourceContext.EmploymentId.Value ,
									include);
					}
					else if (QueryContext.ViewFilter.PreviousIs(Resource.Employment))
					{
						query.AbsenceQuery = QueryContext.Entities.Schedule.Load(
							o => 
								o.EmploymentOIDOrNullByScheduleAbsence.Id ==
									 ResourceContext.EmploymentId.Value &&
								o.EmploymentOIDOrNullByScheduleAbsence.EmploymentOrNullByOid_EmploymentId.PartiallyValidDuring(QueryContext.ViewPeriod),
							include);
					}
					else if(QueryContext.ViewFilter.PreviousIs(Resource.OnCall)){
					}	
					else throw new NotSupportedException();
				}
				else if (QueryContext.ViewFilter.GetFilter(Resource.Employee).HasValue)
				{
					// The cast assumes the employee filter has this type. EmploymentId becomes the
					// id of the employment valid in the view period that matches the filter, or
					// null, and is used later for interval types.
					EmployeeIdentifierResourceFilter filter = (EmployeeIdentifierResourceFilter)QueryContext.ViewFilter.GetFilter(Resource.Employee);
					query.EmploymentId =
						QueryContext.Entities.LoadSingleOrDefault<int?>(
							EmploymentOID.Op.Id,
							EmploymentOID.Op.EmploymentOrNullByOid_EmploymentId.PartiallyValidDuring(
								QueryContext.ViewPeriod) &					 
								filter.Apply(EmploymentOID.Op.EmpOrNull),
							d => (int?)d[0]);
					if (QueryContext.ViewFilter.PreviousIs(Resource.ResourceMembership))
					{
						query.RegularQuery = QueryContext.Entities.Schedule.Load
							(
								o => o.ResourceMembershipOrNullByScheduleIdRegular.PartiallyValidDuring(QueryContext.ViewPeriod) &&
									filter.Apply(o.ResourceMembershipOrNullByScheduleIdRegular.Oid_ResourceMembership.Oid_EmploymentOrNull.EmpOrNull),
									include);
						query.SupplementalQuery = QueryContext.Entities.Schedule.Load
							(
								o => o.ResourceMembershipOrNullByScheduleIdSupplemental.PartiallyValidDuring(QueryContext.ViewPeriod) &&
									filter.Apply(o.ResourceMembershipOrNullByScheduleIdSupplemental.Oid_ResourceMembership.Oid_EmploymentOrNull.EmpOrNull),
									include);
					}
					else if (QueryContext.ViewFilter.PreviousIs(Resource.Employment))
					{
						query.AbsenceQuery = QueryContext.Entities.Schedule.Load(
							o => o.EmploymentOIDOrNullByScheduleAbsence.EmploymentOrNullByOid_EmploymentId.PartiallyValidDuring(QueryContext.ViewPeriod) && 
								filter.Apply(o.EmploymentOIDOrNullByScheduleAbsence.EmpOrNull),
							include);
					}
					else
					{
						query.RegularQuery = QueryContext.Entities.Schedule.Load
							(
								null,
									include);
					}

				}
				else if (ResourceContext.OrganizationalUnitId != null)
				{
					// Organizational unit access needs its own right; with details only shared
					// schedules are loaded, otherwise the load has no predicate.
					if (!Authorization.TryAssertOrganizationalUnitRight(
							ResourceContext.OrganizationalUnitId.Value, Right.GetOrganizationUnitSchedules))
					{
						return EmptyQuery;
					}

					if (includeDetails)
					{
						query.RegularQuery = QueryContext.Entities.Schedule.Load(o => o.IsShared == true,
						include);
					}
					else
					{
						query.RegularQuery = QueryContext.Entities.Schedule.Load(null,
						include);
					}
				}
				else if (QueryContext.ViewFilter.PreviousIs(Resource.ResourceMembership))
				{
					query.RegularQuery = QueryContext.Entities.Schedule.Load
						(
							null,
								include);
				}
				else if (QueryContext.ViewFilter.PreviousIs(Resource.Employment))
				{
					query.AbsenceQuery = QueryContext.Entities.Schedule.Load(
						o => o.EmploymentOIDOrNullByScheduleAbsence.EmploymentOrNullByOid_EmploymentId.PartiallyValidDuring(QueryContext.ViewPeriod),
						include);
				}
				else if (ResourceContext.PlannedScheduleId != null)
				{
					// A single schedule by context id still needs the global read right and is
					// wrapped in a one-element array.
					if (!Authorization.TryAssertGlobalRight(Right.GetGlobalSchedules))
					{
						return EmptyQuery;
					}

					query.RegularQuery = new LanvoTo.Entities.Schedule[1] { QueryContext.Entities.Schedule.LoadById(ResourceContext.PlannedScheduleId.Value, true, include) };
				}
				else
				{
					// Default scope: all shared schedules, behind the global read right.
					if (!Authorization.TryAssertGlobalRight(Right.GetGlobalSchedules))
					{
						return EmptyQuery;
					}

					query.RegularQuery = QueryContext.Entities.Schedule.Load(o => o.IsShared == true, include);
				}
			}

			return query;
		}

		#region EntityQuery

		/// <summary>
		/// Carries the schedule sets and context ids chosen by GetQuery; results are produced
		/// lazily when GetResultsInternal is enumerated.
		/// </summary>
		public class PlannedScheduleQuery : EntityQuery
		{
			/// <summary>
			/// Together with EmploymentId, picks the contract for interval types; membership wins
			/// when both are set.
			/// </summary>
			public int? ResourceMembershipId
			{
				get;
				set;
			}

			/// <summary>
			/// Used for interval types only when no membership id is set.
			/// </summary>
			public int? EmploymentId
			{
				get;
				set;
			}

			/// <summary>
			/// True yields full resources built by the helpers; false yields empty resources
			/// carrying only the common fields.
			/// </summary>
			public bool IncludeDetails
			{
				get;
				set;
			}

			public IEnumerable<LanvoTo.Entities.Schedule> RegularQuery
			{
				get;
				set;
			}

            public IEnumerable<LanvoTo.Entities.Schedule> SupplementalQuery
            {
                get;
                set;
            }

			public IEnumerable<LanvoTo.Entities.Schedule> AbsenceQuery
			{
				get;
				set;
			}

			/// <summary>
			/// When null, no interval type index is built and every schedule gets null interval
			/// types.
			/// </summary>
			public EntityHandler<IntervalSubType, ScheduleIntervalType, IdentifierResourceFilter>.EntityQuery IntervalTypeQuery
			{
				get;
				set;
			}

			/// <summary>
			/// Yields regular, then supplemental, then absence schedules, each set sorted by name;
			/// a schedule present in two sets is yielded twice.
			/// </summary>
			protected override IEnumerable<KeyValuePair<LanvoTo.Entities.Schedule, PlannedSchedule>> GetResultsInternal()
			{
				Dictionary<int, ScheduleIntervalType> intervalTypes = null;

				if (IntervalTypeQuery != null)
				{
					// Keys the interval types by internal id; ToDictionary throws if two share an
					// id.
					intervalTypes = IntervalTypeQuery.GetResults()
						.Select(kvp => kvp.Value).OrderBy(i => i.Id.ToInternalId().Value).ToDictionary(i => i.Id.ToInternalId().Value);
				}


				if (RegularQuery != null)
				{
					foreach (LanvoTo.Entities.Schedule modelSchedule in Sort(RegularQuery))
					{
						// Interval types for the regular group of the context contract, attached
						// to each schedule in this set.
						ScheduleIntervalType[] types = GetIntervalTypes(intervalTypes, ResourceMembershipId, EmploymentId, LanvoTo.Contracts.IntervalGroup.Regular);

						yield return new KeyValuePair<LanvoTo.Entities.Schedule, PlannedSchedule>(modelSchedule,
							GetSchedule(modelSchedule, intervalTypes, types));
					}
				}

                if (SupplementalQuery != null)
                {
                    foreach (LanvoTo.Entities.Schedule modelSchedule in Sort(SupplementalQuery))
                    {
                        ScheduleIntervalType[] types = GetIntervalTypes(intervalTypes, ResourceMembershipId, EmploymentId, LanvoTo.Contracts.IntervalGroup.Supplemental);

                        yield return new KeyValuePair<LanvoTo.Entities.Schedule, PlannedSchedule>(modelSchedule,
                            GetSchedule(modelSchedule, intervalTypes, types));
                    }
                }

				if (AbsenceQuery != null)
				{
					foreach (LanvoTo.Entities.Schedule modelSchedule in Sort(AbsenceQuery))
					{
						ScheduleIntervalType[] types = GetIntervalTypes(intervalTypes, ResourceMembershipId, EmploymentId, LanvoTo.Contracts.IntervalGroup.Absence);

						yield return new KeyValuePair<LanvoTo.Entities.Schedule, PlannedSchedule>(modelSchedule,
							GetSchedule(modelSchedule, intervalTypes, types));
					}
				}
			}

			/// <summary>
			/// Orders by name with current-culture, case-insensitive comparison, so "alpha" and
			/// "Alpha" sort together.
			/// </summary>
			private static IEnumerable<LanvoTo.Entities.Schedule> Sort(IEnumerable<LanvoTo.Entities.Schedule> schedules)
			{
				return schedules.OrderBy(
					(a, b) => StringComparer.CurrentCultureIgnoreCase.Compare(a.Name, b.Name)
				);
			}

			/// <summary>
			/// Returns null when there is no type index or no context id, an empty array when no
			/// contract covers the view period, otherwise the first contract's types for the group
			/// that appear in the index.
			/// </summary>
			private ScheduleIntervalType[] GetIntervalTypes(IDictionary<int, ScheduleIntervalType> intervalTypes, int? resourceMembershipId, int? employmentId, LanvoTo.Contracts.IntervalGroup group)
			{
				if (intervalTypes == null || (resourceMembershipId == null && employmentId == null))
				{
					return null;
				}

				ScheduleStandardIntervalTypeEnumHandler standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);

				EmploymentContract contract;
				if (resourceMembershipId != null)
				{
					contract = QueryContext.ContractCache.GetContractsForResourceMembership(resourceMembershipId.Value, QueryContext.ViewPeriod).FirstOrNull();
				}
				else
				{
					contract = QueryContext.ContractCache.GetContractsForEmployment(employmentId.Value, QueryContext.ViewPeriod).FirstOrNull();
				}

				if (contract != null)
				{
					LanvoTo.Contracts.ScheduleIntervalType[] types = contract.Contract.GetIntervalsForGroup(group);

					// Contract types missing from the index are dropped. Sorted by category, then
					// name; example: (1,"B"), (0,"Z"), (1,"A") become Z, A, B.
					return types
						.Where(id => intervalTypes.ContainsKey(id.IntervalSubTypeId))
						.Select(
							id => new ScheduleIntervalType
							{
								Id = intervalTypes[id.IntervalSubTypeId].Id,
								Name = intervalTypes[id.IntervalSubTypeId].Name,
								Category = intervalTypes[id.IntervalSubTypeId].Category,
								Type = standardTypes.GetValue(id.IntervalStandardTypeId),
								TypeSpecified = true,
							}
						).OrderBy(
							(a, b) =>
							{
								int result;

								if ((result = a.Category.CompareTo(b.Category)) != 0)
								{
									return result;
								}

								return a.Name.CompareTo(b.Name);
							}
						).ToList().ToArray();
				}

				return new ScheduleIntervalType[0];
			}

			/// <summary>
			/// With details the helper builds the complete resource using the type index; otherwise
			/// an empty resource of the right subtype. Common fields are then set from the entity.
			/// </summary>
			private PlannedSchedule GetSchedule(LanvoTo.Entities.Schedule schedule, Dictionary<int, ScheduleIntervalType> typeIndex, ScheduleIntervalType[] types)
			{
				PlannedSchedule result = IncludeDetails ?
					PlannedScheduleEntityHandler.GetHelper(schedule.ScheduleModel).Get(schedule, typeIndex)
					: PlannedScheduleEntityHandler.GetHelper(schedule.ScheduleModel).GetEmpty();

				// External identifiers are included only when the caller holds the
				// GetExternalIdentifiers right.
				result.Id = schedule.ToIdentifierArray(
						s => s.ScheduleExternalIdBySchedule,
						e => e.ExternalId,
						k => k.ExternalSystem.Name,
						Authorization.TryAssertGlobalRight(Right.GetExternalIdentifiers)
					);

				// Both flags are marked as specified so IsShared and IsHidden are always present
				// on the returned resource.
				result.IsSharedSpecified = true;
				result.IsShared = schedule.IsShared;
				result.Name = schedule.Name;
				result.IntervalTypes = types;
				result.IsHidden = schedule.IsHidden;
				result.IsHiddenSpecified = true;

				return result;
			}
		}

		#endregion
	}
}
