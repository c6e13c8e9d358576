/*
 * Maps registration resources to and from stored registration entities, and converts between the
 * resource and entity enums for project status and registration direction.
 * RegistrationEntityHandler resolves the employee, time, source and reason of an incoming
 * registration and checks the employee right for the operation. It then saves the entity, logs an
 * event, notifies the employee resource, records the changed date and invalidates the workpass
 * calculation for that instant. Reads go through GetQuery, which picks one query from the request
 * context and filter, and RegistrationQuery, which drops null and unviewable rows and builds the
 * resources. Sources are looked up in a per-context entity cache before the code falls back to the
 * database.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;

using PRITANEX.Shared.Orm;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Converts project status between the resource enum and the entity enum. Every value keeps its
	/// name except that the resource's Current pairs with the entity's Started, so a round trip
	/// through both methods returns the starting value.
	/// </summary>
	public static class ProjectStatusExtensions
	{
		public static LanvoTo.Entities.ProjectStatus ToEntityType(this ProjectStatus status)
		{
			switch (status)
			{
				case ProjectStatus.Inactive:
					return LanvoTo.Entities.ProjectStatus.Inactive;
				case ProjectStatus.Active:
					return LanvoTo.Entities.ProjectStatus.Active;
				case ProjectStatus.Completed:
					return LanvoTo.Entities.ProjectStatus.Completed;
				case ProjectStatus.Cancelled:
					return LanvoTo.Entities.ProjectStatus.Cancelled;
				case ProjectStatus.Reservation:
					return LanvoTo.Entities.ProjectStatus.Reservation;
				case ProjectStatus.Planned:
					return LanvoTo.Entities.ProjectStatus.Planned;
				case ProjectStatus.Current:
					return LanvoTo.Entities.ProjectStatus.Started;
				case ProjectStatus.Finished:
					return LanvoTo.Entities.ProjectStatus.Finished;
				default:
					// Any value outside the eight named cases, such as an integer cast to the
					// enum, throws with a localized message instead of passing through.
					throw new ArgumentException(Localization.GetText(Texts.UnknownProjectStatus));
			}
		}

		public static ProjectStatus ToResourceType(this LanvoTo.Entities.ProjectStatus status)
		{
			switch (status)
			{
				case LanvoTo.Entities.ProjectStatus.Inactive:
					return ProjectStatus.Inactive;
				case LanvoTo.Entities.ProjectStatus.Active:
					return ProjectStatus.Active;
				case LanvoTo.Entities.ProjectStatus.Completed:
					return ProjectStatus.Completed;
				case LanvoTo.Entities.ProjectStatus.Cancelled:
					return ProjectStatus.Cancelled;
				case LanvoTo.Entities.ProjectStatus.Reservation:
					return ProjectStatus.Reservation;
				case LanvoTo.Entities.ProjectStatus.Planned:
					return ProjectStatus.Planned;
				case LanvoTo.Entities.ProjectStatus.Started:
					return ProjectStatus.Current;
				case LanvoTo.Entities.ProjectStatus.Finished:
					return ProjectStatus.Finished;
				default:
					throw new ArgumentException(Localization.GetText(Texts.UnknownProjectStatus));
			}
		}
	}

	/// <summary>
	/// Handles the Registration resource. Entities are loaded under LockType, and an existing
	/// registration is matched either by id or by the pair of employee id and time.
	/// </summary>
	public class RegistrationEntityHandler : ManagedEntityHandler<Entities.Registration, Registration, ResourceFilter>
	{
		public const TableLock LockType = TableLock.Exclusive;

		public RegistrationEntityHandler () : base ()
		{
			// LoadByOther queries by employee and exact time only when both can be resolved;
			// otherwise it yields null without touching the database.
			Loader = new EntityLoader () {
				LoadById = id => QueryContext.Entities.Registration.Load (o => o.Id == id, LockType, null, null, loadInclude).FirstOrNull (),
				LoadByOther = r => GetEmployeeId (r).HasValue && r.TimeSpecified
				                   ? QueryContext.Entities.Registration.Load (o => o.EmpId == GetEmployeeId (r).Value & o.Time == r.Time, LockType, null, null, loadInclude).FirstOrNull ()
                         : null,
			};
		}

		/// <summary>
		/// Yields a key only when employee and time are both known, the same pair LoadByOther
		/// matches on. For example, employee 42 with Time ticks 100 gives the value "42#100". With
		/// either one missing, no key is produced.
		/// </summary>
		protected override IEnumerable<string> GetCacheKeys (Registration resource)
		{
			if (GetEmployeeId(resource) != null && resource.TimeSpecified)
			{
				yield return CacheKey ("EmpId+Time", GetEmployeeId(resource) + "#" + resource.Time.Ticks.ToString ());
			}
		}

		/// <summary>
		/// Internal employee id taken from the view filter for the Employee resource; it is the
		/// fallback when a registration names no employee.
		/// </summary>
		private int? EmployeeId
		{
			get
			{
				return QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).InternalIdentifier;
			}
		}

		/// <summary>
		/// Id from the ResourceMembership view filter; GetQuery uses it to select registrations by
		/// the membership of their workpass.
		/// </summary>
		private int? ResourceMembershipId
		{
			get
			{
				return QueryContext.ViewFilter.GetFilter<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id;
			}
		}

		/// <summary>
		/// Id from the WorkdayInterval view filter; ClearWorkdayIntervals requires it.
		/// </summary>
		private int? WorkdayIntervalId
		{
			get
			{
				return QueryContext.ViewFilter.GetFilter<Workpass, WorkdayInterval, IdentifierResourceFilter>(Resource.WorkdayInterval).Id;
			}
		}

		/// <summary>
		/// Prefers the employee named on the resource, converted to an internal id. It falls back
		/// to the view filter's EmployeeId when the resource has no employee or that employee has
		/// no id.
		/// </summary>
		private int? GetEmployeeId(Registration registration)
		{
			return (registration.Employee != null && registration.Employee.Id != null ? Transformations.IdentifierTransformations.ToInternalId(registration.Employee.Id) : null) ?? EmployeeId;
		}


		/// <summary>
		/// Builds and saves a new registration; the side effects after Save use its saved time and
		/// employee.
		/// </summary>
		protected override LanvoTo.Entities.Registration CreateEntity (Registration resource)
		{
			LanvoTo.Entities.Registration registration = QueryContext.Entities.Registration.New ();

			// Employee resolution order: the employee on the resource (created or updated through
			// the Employee handler, whose returned id is stored), then the view filter, then the
			// resource context. With none of them, the create fails with a missing Employee value.
			if (resource.Employee != null)
			{
				registration.EmpId = Resource.Employee.CreateOrUpdate(resource.Employee);
			}
            else if (EmployeeId != null)
            {
                registration.EmpId = EmployeeId.Value;
            }
			else if (ResourceContext.EmployeeId != null)
			{
				registration.EmpId = ResourceContext.EmployeeId.Value;
			}
			else
			{
				throw ValueMissingException.ForResource<Registration> ("Employee");
			}

			// Checked before the registration itself is saved, so a missing right stops the create
			// before any registration row is written.
			Authorization.AssertEmployeeRight (registration.EmpId, Rights.Administration.PERS_REGISTRATION_ADD);

			if (resource.TimeSpecified)
			{
				registration.Time = resource.Time;
			}
			else
			{
				// Without a time, the registration is stamped with the current local time, moved
				// into the context's time zone when one is set and differs from the local zone.
				var time = DateTime.Now;
				if (QueryContext.TimeZoneInfo != null && QueryContext.TimeZoneInfo.Id != TimeZoneInfo.Local.Id)
				{
					// The offsets at this time are compared, so daylight saving time in either zone is
					// applied. Example: local UTC+1 and context UTC+3 add two hours.
					var offset = QueryContext.TimeZoneInfo.GetUtcOffset(time) - TimeZoneInfo.Local.GetUtcOffset(time);
					time = time.Add(offset);
				}
				// Drops the seconds so generated times fall on the minute; for example, 10:15:42
				// becomes 10:15:00.
				registration.Time = time.Subtract (TimeSpan.FromSeconds (time.Second));
			}
				
			// A source is always set: a null source becomes a Manual source with no name, found or
			// created by GetOrCreateRegistrationSource.
			registration.SourceId = GetOrCreateRegistrationSource (resource.Source);

			if (resource.Reason != null)
			{
				// The RegistrationReason handler returns the id stored here; with no reason,
				// ReasonId is left unset.
				registration.ReasonId = Resource.RegistrationReason.CreateOrUpdate (resource.Reason);
			}

			registration.Deleted = resource.IsDeletedSpecified ? resource.IsDeleted : false; // OPTIONAL with default value

			// An unspecified type is stored as the Unspecified direction rather than left at the
			// entity's default.
			if (resource.TypeSpecified)
			{
				registration.Direction = resource.Type.ToEntityType ();
			}
			else
			{
				registration.Direction = RegistrationDirection.Unspecified;
			}

			// Must come before the event, notification and invalidation below, which all use the
			// saved time and employee.
			registration.Save ();

            // Only registrations without a source or with a Manual source are written to the event
            // log.
            if (resource.Source == null || resource.Source.Type == RegistrationSourceType.Manual)
            {
                Resource.EventLog.LogEvent(string.Format("Manuell Registrering {0} skapad.", registration.Time.ToString("yyyy-MM-dd HH:mm")), LanvoTo.WebTime.Bocif.EventType.Create, registration.EmpId.ToString());
            }

			Notify.SubResourceUpdated(Resource.Employee, registration.EmpId, this, new ViewPeriod (registration.Time, registration.Time));
			QueryContext.ChangedDates.Add (registration.Time);
			// The invalidation throws on an invalid workpass for manual or sourceless
			// registrations, but not for registrations from other sources.
			TryInvalidatePeriod (registration.EmpId, registration.Time, resource.Source == null || resource.Source.Type == RegistrationSourceType.Manual ? InvalidWorkpassPolicy.Throw : InvalidWorkpassPolicy.DoNotThrow);

			return registration;
		}

		/// <summary>
		/// Applies the deleted flag, reason and type from the resource, then saves. The event,
		/// notification and invalidation run only when Save returns true.
		/// </summary>
		protected override void UpdateEntity (Registration resource, LanvoTo.Entities.Registration entity)
		{
			// True only when this update turns the flag from not deleted to deleted; undeleting or
			// leaving the flag as it is logs as a change.
			bool hasBeenDeleted = false;
			if (resource.IsDeletedSpecified && entity.Deleted != resource.IsDeleted)
			{
				entity.Deleted = resource.IsDeleted;
				hasBeenDeleted = entity.Deleted;
			}

			// A null reason on the resource clears the stored reason, unlike type and deleted
			// flag, which stay unchanged when unspecified.
			if (resource.Reason != null)
			{
				var reasonId = Resource.RegistrationReason.CreateOrUpdate (resource.Reason);
				if (reasonId != entity.ReasonId)
				{
					entity.ReasonId = reasonId;
				}
			}
			else if (entity.ReasonId != null)
			{
				entity.ReasonId = null;
			}

			if (resource.TypeSpecified)
			{
				var entityType = resource.Type.ToEntityType ();
				if (entity.Direction != entityType)
				{
					entity.Direction = entityType;
				}
			}
				
			// The change right is asserted only when something actually changed, so an update that
			// changes nothing needs no right.
			if (entity.IsDirty ())
			{
				Authorization.AssertEmployeeRight (entity.EmpId, Rights.Administration.PERS_REGISTRATION_CHANGE);
			}

			if (entity.Save ())
			{
				// Logs a removal when the entity was just marked deleted and a change otherwise,
				// each stamped with the registration time to the minute.
				if (hasBeenDeleted)
				{
					Resource.EventLog.LogEvent(String.Format("Registrering {0} markerad som borttagen.", entity.Time.ToString("yyyy-MM-dd HH:mm")), EventType.Remove, entity.EmpId.ToString());
				}
				else
				{
					Resource.EventLog.LogEvent(String.Format("Registrering {0} ändrad.", entity.Time.ToString("yyyy-MM-dd HH:mm")), EventType.Change, entity.EmpId.ToString());
				}

                Notify.SubResourceUpdated(Resource.Employee, entity.EmpId, this, new ViewPeriod(entity.Time, entity.Time));
				QueryContext.ChangedDates.Add (entity.Time);
				// Updates always use the throwing policy, whatever the source.
				TryInvalidatePeriod (entity.EmpId, entity.Time, InvalidWorkpassPolicy.Throw);
			}
		}

		/// <summary>
		/// Registrations without a source or with a Manual source are removed for good. Those from
		/// other sources are only marked deleted through UpdateEntity, so they stay stored with the
		/// flag set.
		/// </summary>
		protected override void DeleteEntity (Registration resourceToDelete, LanvoTo.Entities.Registration entityToDelete)
		{
			if (resourceToDelete.IsDeleted && entityToDelete.Deleted) { return; } // Already deleted, no need to perform update

			// The delete right is required in both branches; a soft delete that actually changes
			// the flag also passes UpdateEntity's change-right check.
			Authorization.AssertEmployeeRight (entityToDelete.EmpId, Rights.Administration.PERS_REGISTRATION_DELETE);
			if (entityToDelete.Source == null || entityToDelete.Source.RegistrationSourceType == ReigstrationSourceType.Manual)
			{
				entityToDelete.Delete ();

				Resource.EventLog.LogEvent (String.Format ("Registrering {0} raderad.", entityToDelete.Time.ToString ("yyyy-MM-dd HH:mm")), EventType.Remove, entityToDelete.EmpId.ToString ());
                Notify.SubResourceUpdated(Resource.Employee, entityToDelete.EmpId, this, new ViewPeriod(entityToDelete.Time, entityToDelete.Time));
				TryInvalidatePeriod (entityToDelete.EmpId, entityToDelete.Time, InvalidWorkpassPolicy.Throw);
			}
			else
			{
				// The flag is forced onto the resource so UpdateEntity sees a specified deletion
				// and, if the stored flag was not yet set, logs it as a removal.
				resourceToDelete.IsDeleted = true;
				resourceToDelete.IsDeletedSpecified = true;
				UpdateEntity (resourceToDelete, entityToDelete);
			}
		}

		/// <summary>
		/// Invalidates the workpass calculation for one employee over a period that starts and ends
		/// at the given instant.
		/// </summary>
		private void TryInvalidatePeriod (int employeeId, DateTime dateTime, InvalidWorkpassPolicy policy)
		{
			WorkpassCalculator.InvalidatePeriodForEmployee (employeeId, new ViewPeriod (dateTime, dateTime), policy);
		}

		/// <summary>
		/// Builds the resource form of a stored source by converting the type and copying the name,
		/// with no lookup or save. RegistrationQuery uses it for each result that has a source.
		/// </summary>
		private static RegistrationSource GetOrCreateRegistrationSource(Entities.RegistrationSource source)
		{
			return new RegistrationSource
			{
				Type = source.RegistrationSourceType.ToResourceType(),
				Name = source.Name
			};
		}

		/// <summary>
		/// Returns the id of the stored source matching the resource's type and name, creating that
		/// source if none exists.
		/// </summary>
		private int GetOrCreateRegistrationSource(RegistrationSource source)
		{
			if (source == null)
			{
				source = new RegistrationSource() { Type = RegistrationSourceType.Manual };
			}

			Entities.RegistrationSource registrationSource = null;

			// Sources are cached in the query context's entity cache under the source's cache key.
			// A miss falls back to a load by type and name, and a source still not found is
			// created and saved.
			var sources = QueryContext.EntityCache.GetCache<Entities.RegistrationSource>(typeof(RegistrationSourceType));
			var sourceType = source.Type;
			if (!sources.TryGetValue(source.GetCacheKey(), out registrationSource))
			{
				registrationSource = QueryContext.Entities.RegistrationSource.LoadSingleOrNull(o => o.RegistrationSourceType == sourceType.ToEntityType() & o.Name == source.Name);
			}

			if (registrationSource == null)
			{
				registrationSource = QueryContext.Entities.RegistrationSource.New();
				registrationSource.Name = source.Name;
				registrationSource.RegistrationSourceType = sourceType.ToEntityType();
				registrationSource.Save();
			}

			// Written back on every call, so a source loaded or created here is found in the cache
			// next time.
			sources[source.GetCacheKey()] = registrationSource;

			return registrationSource.Id.Value;
		}

		/// <summary>
		/// Unlinks every registration attached to the filtered workday interval by setting its
		/// workpass id to null in one bulk update. Without that filter, it throws a missing
		/// WorkdayInterval value.
		/// </summary>
		public void ClearWorkdayIntervals()
		{
            var workdayIntervalId = WorkdayIntervalId;
            if (workdayIntervalId == null)
            {
                throw ValueMissingException.ForResource<Registration>("WorkdayInterval");
            }

			QueryContext.Entities.Registration.Update (o => o.WorkPassId == WorkdayIntervalId.Value,
				s => s.WorkPassId.Assign (null));
		}
        
		/// <summary>
		/// Sets workpass and direction on one registration by id through a direct bulk update, so
		/// none of UpdateEntity's rights check, logging, notification or invalidation runs.
		/// </summary>
		public void UpdateRegistrationWorkpassAndDirection(int registrationId, RegistrationDirection direction, int workpassId)
		{
			QueryContext.Entities.Registration.Update(o => o.Id == registrationId,
				s => s.WorkPassId.Assign(workpassId),
				s => s.Direction.Assign(direction));
		}

		/// <summary>
		/// Takes the first matching case: employee context without getlatest; a preceding workday
		/// interval with an employment id, or with a resource membership id; getlatest; otherwise
		/// every registration whose workpass account date lies in the view period.
		/// </summary>
		public override EntityQuery GetQuery ()
		{
			// getlatest counts only when the parameter equals "true".
			bool getLatest = Filter.HasParameters && Filter.Parameters.ContainsKey ("getlatest") && Filter.Parameters["getlatest"] == "true";
			var registrationQuery = new RegistrationQuery ();

			// Registrations are selected by the account date of their workpass, not by their own
			// time, so registrations with no workpass are left out here.
			if (ResourceContext.EmployeeId != null && !getLatest)
			{
				registrationQuery.Query = QueryContext.Entities.Registration.Load (o => o.EmpId == ResourceContext.EmployeeId.Value
					& o.WorkPassOrNull.AccountDate.IsNotNull ()
					& HistoryExtensions.InDateTimeRange (o.WorkPassOrNull.AccountDate, QueryContext.ViewPeriod), include);
			}
			else if (QueryContext.ViewFilter.PreviousIs<Workpass, WorkdayInterval, IdentifierResourceFilter> (Resource.WorkdayInterval) && ResourceContext.EmploymentId != null)
			{
				// Follows the workpass to its resource membership and matches that membership's
				// employment to the context's employment.
				registrationQuery.Query = QueryContext.Entities.Registration.Load (o => o.WorkPassOrNull.ResourceMembershipId.IsNotNull ()
					& o.WorkPassOrNull.ResourceMembershipOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value
					& o.WorkPassOrNull.AccountDate.IsNotNull ()
					& HistoryExtensions.InDateTimeRange (o.WorkPassOrNull.AccountDate, QueryContext.ViewPeriod), include);
			}
			else if (QueryContext.ViewFilter.PreviousIs<Workpass, WorkdayInterval, IdentifierResourceFilter> (Resource.WorkdayInterval) && ResourceMembershipId != null)
			{
				registrationQuery.Query = QueryContext.Entities.Registration.Load (o => o.WorkPassOrNull.ResourceMembershipId == ResourceMembershipId
					& o.WorkPassOrNull.AccountDate.IsNotNull ()
					& HistoryExtensions.InDateTimeRange (o.WorkPassOrNull.AccountDate, QueryContext.ViewPeriod), include);
			}
			else if (getLatest)
			{
				// An empid parameter overrides the context employee; Convert.ToInt32 throws if the
				// value is not a number.
				bool hasEmployeeParameter = Filter.Parameters.ContainsKey ("empid") && Filter.Parameters["empid"] != null;
				if (hasEmployeeParameter || ResourceContext.EmployeeId != null)
				{
					int id = hasEmployeeParameter ? Convert.ToInt32 (Filter.Parameters["empid"]) : ResourceContext.EmployeeId.Value;
					Comparison<Entities.Registration> byTime = (a, b) => a.Time.CompareTo (b.Time);

					// Look in a short period first, then a longer one, then in all registrations
					var periodToCheck = new ViewPeriod (DateTime.Today.Subtract (TimeSpan.FromDays (10)), DateTime.Today.AddDays (1));
					// Each step widens the search only when the previous one found nothing: from
					// ten days back to tomorrow, then from a hundred days back to the same end,
					// then with no time limit. The registration with the latest Time wins.
					var latest = QueryContext.Entities.Registration.Load (o => o.EmpId == id & HistoryExtensions.InDateTimeRange (o.Time, periodToCheck), include).HavingMaxOrDefault (byTime);
					if (latest == null)
					{
						// Start is changed on the same period object, and the next load's
						// expression captures that object, so it sees the wider range.
						periodToCheck.Start = DateTime.Today.Subtract (TimeSpan.FromDays (100));
						latest = QueryContext.Entities.Registration.Load (o => o.EmpId == id & HistoryExtensions.InDateTimeRange (o.Time, periodToCheck), include).HavingMaxOrDefault (byTime);
						if (latest == null)
						{
							latest = QueryContext.Entities.Registration.Load (o => o.EmpId == id, include).HavingMaxOrDefault (byTime);
						}
					}

					// latest is null when the employee has no registrations; GetResultsInternal
					// skips null rows, so the result is then empty.
					registrationQuery.Query = new List<Entities.Registration> { latest };
				}
				else
				{
					// With no employee given, loads, for each employee, the registrations at that
					// employee's latest time. The maximum is taken over all of the employee's
					// registrations, and only matching rows that are not deleted are returned.
					registrationQuery.Query = QueryContext.Entities.Registration.Load ("SELECT  t0.* FROM TSRegistration t0 INNER JOIN(SELECT fk_empId , MAX([time]) as maxDate FROM  TSRegistration GROUP BY fk_empId) t1 ON t0.fk_empId = t1.fk_empId and t1.maxDate = t0.time WHERE deleted = 0");
				}
			}
			else
			{
				// Not limited to any employee; the rights filtering in RegistrationQuery decides
				// which rows are returned.
				registrationQuery.Query = QueryContext.Entities.Registration.Load (o => HistoryExtensions.InDateTimeRange (o.WorkPassOrNull.AccountDate, QueryContext.ViewPeriod), include);
			}

			return registrationQuery;
		}

        /// <summary>
        /// Include for the Loader lookups, which fetches the source only.
        /// </summary>
        private static Include<Entities.Registration.Operands> loadInclude = (i => i.SourceOrNull);

		/// <summary>
		/// Include for GetQuery: reason, reason group and source, which GetResultsInternal reads
		/// when it builds each resource.
		/// </summary>
		private static Include<Entities.Registration.Operands> include = (i => i.ReasonOrNull & i.ReasonOrNull.ReasonGroupOrNull & i.SourceOrNull);

		/// <summary>
		/// Holds the entities chosen by GetQuery and turns them into resources when results are
		/// read.
		/// </summary>
		public class RegistrationQuery : EntityQuery
		{
			public IEnumerable<Entities.Registration> Query { get; set; }
			

			/// <summary>
			/// The LINQ chain is deferred, so entities are enumerated and rights are checked only
			/// when the results are enumerated. Registrations the caller may not view are dropped,
			/// and every field that has a Specified flag is marked specified.
			/// </summary>
			protected override IEnumerable<KeyValuePair<Entities.Registration, Registration>> GetResultsInternal ()
			{
				// Filter based on rights
			    return Query.Where(r => r != null && Authorization.TryAssertEmployeeRight(r.EmpId, Rights.Administration.PERS_REGISTRATION_VIEW)).Select(
			        r => QueryResult(r, new Registration
			        {
			            TypeSpecified = true,
			            Type = r.Direction.ToResourceType(),
			            TimeSpecified = true,
			            Time = r.Time,
			            IsDeletedSpecified = true,
			            IsDeleted = r.Deleted,
			            Reason = r.Reason != null
			                ? new RegistrationReason
			                {
			                    Id = Transformations.IdentifierTransformations.ToIdentifierArray(r.ReasonId.Value),
			                    Code = r.Reason.Code,
			                    Description = r.Reason.Description,
			                    Text = r.Reason.Text,
			                    Group = r.Reason.ReasonGroup != null ? r.Reason.ReasonGroup.Name : null,
			                    PositionSpecified = true,
			                    Position = r.Reason.Position,
			                }
			                : null,
			            Source = r.Source != null ? GetOrCreateRegistrationSource(r.Source) : null
			        }));
			}
		}
	}

	/// <summary>
	/// Converts between the resource registration type and the entity registration direction.
	/// </summary>
	public static class RegistrationTypeExtensions
	{
		/// <summary>
		/// The five shared values map explicitly; any other type is matched to the direction with
		/// the same name, and one with no such direction throws.
		/// </summary>
		public static RegistrationDirection ToEntityType(this RegistrationType registrationType)
		{
			switch (registrationType)
			{
				case RegistrationType.CheckIn:
					return RegistrationDirection.CheckIn;
				case RegistrationType.CheckOut:
					return RegistrationDirection.CheckOut;
				case RegistrationType.Normal:
					return RegistrationDirection.Normal;
				case RegistrationType.Association:
					return RegistrationDirection.Association;
				case RegistrationType.Unspecified:
					return RegistrationDirection.Unspecified;
				default:
					// The directions both enums name alike (Entry, Exit, AssumedEntry, ...) keep their name.
					RegistrationDirection direction;
					if (Enum.TryParse(registrationType.ToString(), out direction)) return direction;
					throw new ArgumentException(Localization.GetText(Texts.UnknownRegistrationType));
			}
		}

		public static RegistrationType ToResourceType(this RegistrationDirection direction)
		{
			switch (direction)
			{
				case RegistrationDirection.CheckIn:
					return RegistrationType.CheckIn;
				case RegistrationDirection.CheckOut:
					return RegistrationType.CheckOut;
				case RegistrationDirection.Normal:
					return RegistrationType.Normal;
				case RegistrationDirection.Association:
					return RegistrationType.Association;
				case RegistrationDirection.Unspecified:
					return RegistrationType.Unspecified;
				// Values with more than one name (the calculation's AssumedIn, ManualIn, ...), whatever name ToString gives.
				case RegistrationDirection.AssumedEntry:
					return RegistrationType.AssumedEntry;
				case RegistrationDirection.AssumedExit:
					return RegistrationType.AssumedExit;
				case RegistrationDirection.Entry:
					return RegistrationType.Entry;
				case RegistrationDirection.Exit:
					return RegistrationType.Exit;
				// Any other direction is matched by name to a resource type, and the method throws
				// when no type carries that name.
				default:
					RegistrationType type;
					if (Enum.TryParse(direction.ToString(), out type)) return type;
					throw new ArgumentException(Localization.GetText(Texts.UnknownRegistrationType));
			}
		}
	}
}
