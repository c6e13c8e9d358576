/*
 * Creates, updates, deletes and queries cost centre registrations, mapping between API resources
 * and stored entities. Creation resolves the employee from the resource or the request context,
 * stamps a time and links a resource membership, either the one given or one found through the
 * cost centre, building a new membership when no match exists. Each write path ends the same way:
 * the next later registration on the same membership bounds a view period, the employee is
 * notified, every date from the registration to today is marked changed, and workpasses for that
 * period are invalidated. GetQuery picks queries from the context and filter parameters, and the
 * nested query class runs them, drops unreadable rows and builds resources joined to their
 * memberships.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using LanvoTo.WebTime;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.Bocif
{
	public class CostCentreRegistrationEntityHandler : ManagedEntityHandler<LanvoTo.Entities.CostCentreRegistration, CostCentreRegistration, ResourceFilter>
	{
		public const TableLock LockType = TableLock.ResourceRegistration;

		public CostCentreRegistrationEntityHandler()
		{
			// Matches an incoming resource to an existing registration by employee and exact time;
			// when either is unknown no lookup is made and null is returned.
			Loader = new EntityLoader
			{
				LoadByOther = (CostCentreRegistration r) =>
				{
					var employeeId = GetEmployeeId(r);

					if (!employeeId.HasValue || !r.TimeSpecified)
						return null;

					return QueryContext.Entities.CostCentreRegistration.Load(o => o.EmpId == GetEmployeeId(r).Value && o.Time == r.Time, TableLock.ResourceRegistration).FirstOrNull();
				}
			};
		}

		/// <summary>
		/// One key per resource, built from employee id and time ticks, e.g. employee 42 gives
		/// "42#" followed by the ticks; no key is produced when either part is missing, the same
		/// rule the loader uses.
		/// </summary>
		protected override IEnumerable<string> GetCacheKeys(CostCentreRegistration resource)
		{
			if (GetEmployeeId(resource).HasValue && resource.TimeSpecified)
				yield return CacheKey("EmpId+Time", GetEmployeeId(resource) + "#" + resource.Time.Ticks);
		}

		/// <summary>
		/// Prefers the employee named on the resource, falling back to the context employee when
		/// the resource has none or its id has no internal form.
		/// </summary>
		private static int? GetEmployeeId(CostCentreRegistration registration)
		{
			int? employeeId = registration.Employee?.Id?.ToInternalId();

			if (employeeId == null)
				return ResourceContext.EmployeeId;

			return employeeId;
		}

		protected override LanvoTo.Entities.CostCentreRegistration CreateEntity(CostCentreRegistration resource)
		{
			LanvoTo.Entities.CostCentreRegistration entity = QueryContext.Entities.CostCentreRegistration.New();

			// Employee precedence: the resource's employee, which is created or updated first,
			// then the context employee; with neither, creation fails before anything is saved.
			if (resource.Employee != null)
				entity.EmpId = Resource.Employee.CreateOrUpdate(resource.Employee);
			else if (ResourceContext.EmployeeId.HasValue)
				entity.EmpId = ResourceContext.EmployeeId.Value;
			else
				throw ValueMissingException.ForResource<CostCentreRegistration>("Employee");

			// Checked once the employee is known and before any membership rows are created.
			Authorization.AssertEmployeeRight(entity.EmpId, RightsAttribute.HandleCostCentre);

			if (resource.TimeSpecified)
				entity.Time = resource.Time;
			else
			{
				// Without a given time, now is shifted from the server's zone into the query's
				// zone: server at UTC+1, query zone at UTC+2 and 10:15:42 local becomes 11:15:42.
				DateTime time = DateTime.Now;

				if(QueryContext.TimeZoneInfo != null && QueryContext.TimeZoneInfo.Id != TimeZoneInfo.Local.Id)
				{
					// The UTC offsets in effect at the current instant are compared, so daylight
					// saving in either zone is taken into account.
					TimeSpan offsetDifference = QueryContext.TimeZoneInfo.GetUtcOffset(time) - TimeZoneInfo.Local.GetUtcOffset(time);
					time = time.Add(offsetDifference);
				}
				// Subtracts the whole seconds, so 11:15:42 becomes 11:15:00; any sub-second part
				// of the clock value remains.
				entity.Time = time.Subtract(TimeSpan.FromSeconds(time.Second));
			}

			if (resource.EndTimeSpecified)
				entity.Endtime = resource.EndTime;

			// An explicit membership wins; otherwise the cost centre is matched by internal id
			// when it has one, else by name.
			if (resource.ResourceMembership != null)
				entity.ResourceMembershipId = Resource.ResourceMembership.CreateOrUpdate(resource.ResourceMembership);
			else if (resource.CostCentre != null)
			{
				if (resource.CostCentre.Id.ToInternalId() != null || !string.IsNullOrEmpty(resource.CostCentre.Name))
				{
					var costCenterPredicate = new PRITANEX.Shared.Orm.Predicate<LanvoTo.Entities.CostCentre.Operands>(o =>
					{
						return (resource.CostCentre.Id.ToInternalId() == null)
							? o.Name == resource.CostCentre.Name
							: o.Id == resource.CostCentre.Id.ToInternalId().Value;
					});

					// Note: Uses the first resource membership available for this cost centre.
					entity.ResourceMembershipId = QueryContext.Entities.ResourceMembership.Load<int?>(r => (ValueOperand)r.Oid_ResourceMembershipId, r =>
						r.ValidAt(entity.Time)
						&& r.Oid_ResourceMembership.Oid_Employment.EmpId == entity.EmpId
						&& costCenterPredicate(r.Oid_OUOrNull.OUHistoryByOid_OUId.WithFilter(ou => ou.ValidAt(entity.Time)).CostCentreOrNull),
						null, 1, null, d => (int?)d[0], null
					 ).FirstOrNull();

					// The fallback looks the cost centre up by name only, needs an open
					// organizational unit history row (To is null) for it, and otherwise leaves
					// the membership unset.
					if (entity.ResourceMembershipId == null)
					{
						var costCentreEntity = QueryContext.Entities.CostCentre.Load(o => o.Name == resource.CostCentre.Name).FirstOrNull();

						if (costCentreEntity != null)
						{
							var ouHistoryEntity = QueryContext.Entities.OUHistory.Load(o => o.CostCentreId == costCentreEntity.Id && o.To == null).FirstOrNull();

							if (ouHistoryEntity != null)
							{
								var empOid = entity.Emp.EmploymentOIDByEmpId.First().Id;
								// The membership OID row is saved first because the new membership
								// refers to its generated id.
								var oidRm = QueryContext.Entities.ResourceMembershipOID.New();
								oidRm.Oid_EmploymentId = empOid.Value;
								oidRm.Save();
								var rmNewId = oidRm.Id.Value;

								var rmNew = QueryContext.Entities.ResourceMembership.New();
								rmNew.Oid_ResourceMembershipId = oidRm.Id.Value;
								rmNew.Oid_OUId = ouHistoryEntity.Oid_OUId;
								rmNew.IsAttestDelegated = true;
								rmNew.IsPayrollDelegated = false;
								rmNew.IsPrimary = false;
								// Starts the membership at the earliest From among the employments
								// of the employee's first employment OID; it is open-ended,
								// non-primary and attest-delegated.
								rmNew.From = entity.Emp.EmploymentOIDByEmpId.First().EmploymentByOid_EmploymentId.HavingMinOrDefault((a, b) => a.From.Value.CompareTo(b.From.Value)).From;
								rmNew.To = null;
								rmNew.IsOnCallEnabled = false;
								rmNew.Save();
								entity.ResourceMembershipId = rmNewId;
							}
						}
					}
				}
			}

			// The event is logged only when Save reports a change, but the notification and
			// invalidation below always run.
			if (entity.Save())
			{
				Resource.EventLog.LogEvent(
					"Kostnadsställe registrering skapad.",
					EventType.Create,
					entity.EmpId.ToString(),
					null,
					entity.ResourceMembershipId.HasValue ? entity.ResourceMembershipId.ToString() : null);
			}

			// The next later registration on the same membership ends the affected period; e.g.
			// this one at 08:00 and the next at 12:00 gives 08:00 to 12:00. With none, the end is
			// now, or the registration time itself when that lies in the future.
			LanvoTo.Entities.CostCentreRegistration previousEntity = QueryContext.Entities.CostCentreRegistration.Load(o => o.ResourceMembershipId == entity.ResourceMembershipId && o.Time > entity.Time, s => s.Time.Ascending(), 1).FirstOrNull();
			DateTime end = previousEntity != null ? previousEntity.Time : DateTime.Now < entity.Time ? entity.Time : DateTime.Now;
			var period = new ViewPeriod(entity.Time, end);
			Notify.SubResourceUpdated(Resource.Employee, entity.EmpId, this, period);

			// Adds each calendar day from the registration date through today; a registration
			// dated after today adds none.
			for (DateTime date = entity.Time.Date; date <= DateTime.Today; date = date.AddDays(1))
				QueryContext.ChangedDates.Add(date);

			WorkpassCalculator.InvalidatePeriodForEmployee(entity.EmpId, period, InvalidWorkpassPolicy.Throw);

			return entity;
		}

		/// <summary>
		/// Only the membership and the end time can change here; the employee and the time stay as
		/// stored.
		/// </summary>
		protected override void UpdateEntity(CostCentreRegistration resource, LanvoTo.Entities.CostCentreRegistration entity)
		{
			// Update entity.
			if (resource.ResourceMembership != null)
			{
				int resourceMembershipId = Resource.ResourceMembership.CreateOrUpdate(resource.ResourceMembership);

				// Assigns the created or updated membership id when it differs from the stored one
				// or none is stored.
				if (resourceMembershipId != entity.ResourceMembershipId || entity.ResourceMembershipId == null)
					entity.ResourceMembershipId = resourceMembershipId;
			}

			// An end time is applied only when the resource specifies it and it differs, so an
			// omitted end time never clears a stored one.
			if (entity.Endtime != resource.EndTime && resource.EndTimeSpecified)
				entity.Endtime = resource.EndTime;

			// The modify right is demanded only when something changed, so resending an unchanged
			// registration needs no right.
			if (entity.IsDirty())
				Authorization.AssertEmployeeRight(entity.EmpId, RightsAttribute.ModifyCostCentre);

			// Save the entity to the database,if it has been changed.
			if (entity.Save())
			{
				Resource.EventLog.LogEvent(
					$"Kostnadsställe registrering {entity.Time.ToString("yyyy-MM-dd HH:mm")} ändrad.",
					EventType.Update,
					entity.EmpId.ToString(),
					null,
					entity.ResourceMembershipId.HasValue ? entity.ResourceMembershipId.ToString() : null);

				// Same period, notification and invalidation steps as in creation, but run only
				// when the save wrote changes.
				LanvoTo.Entities.CostCentreRegistration nextEntity = QueryContext.Entities.CostCentreRegistration.Load(o => o.ResourceMembershipId == entity.ResourceMembershipId && o.Time > entity.Time, s => s.Time.Ascending(), 1).FirstOrNull();
				DateTime end = nextEntity != null ? nextEntity.Time : DateTime.Now < entity.Time ? entity.Time : DateTime.Now;
				var period = new ViewPeriod(entity.Time, end);
				Notify.SubResourceUpdated(Resource.Employee, entity.EmpId, this, period);

				for (DateTime date = entity.Time.Date; date <= DateTime.Today; date = date.AddDays(1))
					QueryContext.ChangedDates.Add(date);

				WorkpassCalculator.InvalidatePeriodForEmployee(entity.EmpId, period, InvalidWorkpassPolicy.Throw);
			}
		}

		/// <summary>
		/// The delete right is checked before deletion; the period is then derived from the deleted
		/// entity's time and membership.
		/// </summary>
		protected override void DeleteEntity(CostCentreRegistration resourceToDelete, LanvoTo.Entities.CostCentreRegistration entityToDelete)
		{
			Authorization.AssertEmployeeRight(entityToDelete.EmpId, RightsAttribute.DeleteCostCentre);

			// Delete entity.
			entityToDelete.Delete();

			Resource.EventLog.LogEvent(
				$"Kostnadsställe registrering {entityToDelete.Time.ToString("yyyy-MM-dd HH:mm")} raderat.",
				EventType.Delete,
				entityToDelete.EmpId.ToString(),
				null,
				entityToDelete.ResourceMembershipId.HasValue ? entityToDelete.ResourceMembershipId.ToString() : null);

			LanvoTo.Entities.CostCentreRegistration previousEntity = QueryContext.Entities.CostCentreRegistration.Load(o => o.ResourceMembershipId == entityToDelete.ResourceMembershipId && o.Time > entityToDelete.Time, s => s.Time.Ascending(), 1).FirstOrNull();
			DateTime end = previousEntity != null ? previousEntity.Time : DateTime.Now < entityToDelete.Time ? entityToDelete.Time : DateTime.Now;
			var period = new ViewPeriod(entityToDelete.Time, end);
			Notify.SubResourceUpdated(Resource.Employee, entityToDelete.EmpId, this, period);

			for (DateTime date = entityToDelete.Time.Date; date <= DateTime.Today; date = date.AddDays(1))
				QueryContext.ChangedDates.Add(date);

			WorkpassCalculator.InvalidatePeriodForEmployee(entityToDelete.EmpId, period, InvalidWorkpassPolicy.Throw);
		}

		public override EntityQuery GetQuery()
		{
			// The flag counts only when the parameter is exactly "true".
			bool getLatest = Filter.HasParameters && Filter.Parameters.ContainsKey("getlatest") && Filter.Parameters["getlatest"] == "true";
			var entityQuery = new CostCentreRegistrationQuery();

			// Get registrations.
			if (ResourceContext.EmployeeId != null && !getLatest)
			{
				if (QueryContext.ViewPeriod.StartSpecified && Filter.HasParameters && Filter.Parameters.ContainsKey("getpreviousinside") && Filter.Parameters["getpreviousinside"] == "true")
					entityQuery.CostCentreRegistrationPreviousQuery = QueryContext.Entities.CostCentreRegistration.Load(o => o.EmpId == ResourceContext.EmployeeId.Value && o.Time < QueryContext.ViewPeriod.Start, s => s.Time.Descending(), 1);

				entityQuery.Query = QueryContext.Entities.CostCentreRegistration.Load(o => o.EmpId == ResourceContext.EmployeeId.Value && o.Time.InDateTimeRange(QueryContext.ViewPeriod));
			}
			else if (ResourceContext.EmploymentId != null)
			{
				if (QueryContext.ViewPeriod.StartSpecified && Filter.HasParameters && Filter.Parameters.ContainsKey("getpreviousinside") && Filter.Parameters["getpreviousinside"] == "true")
					entityQuery.CostCentreRegistrationPreviousQuery = QueryContext.Entities.CostCentreRegistration.Load(o => o.EmpOrNull.EmploymentOIDByEmpId.Id == ResourceContext.EmploymentId.Value && o.Time < QueryContext.ViewPeriod.Start, s => s.Time.Descending(), 1);

				entityQuery.Query = QueryContext.Entities.CostCentreRegistration.Load(o => o.EmpOrNull.EmploymentOIDByEmpId.Id == ResourceContext.EmploymentId.Value && o.Time.InDateTimeRange(QueryContext.ViewPeriod));
			}
			else if (Filter.HasParameters && Filter.Parameters.ContainsKey("getlatest") && Filter.Parameters["getlatest"] == "true")
			{
				if (ResourceContext.EmployeeId != null)
				{
					// Sorts newest first and keeps one, giving the employee's latest registration.
					entityQuery.Query = QueryContext.Entities.CostCentreRegistration.Load(o => o.EmpId == ResourceContext.EmployeeId)
						.OrderBy((a, b) => b.Time.CompareTo(a.Time))
						.Take(1);
				}
				else
				{
					// Sorts newest first, then keeps one registration per employee, the latest for
					// each.
					entityQuery.Query = QueryContext.Entities.CostCentreRegistration.Load()
						.OrderBy((a, b) => b.Time.CompareTo(a.Time))
						.Distinct(o => o.EmpId);
				}
			}
			else
				entityQuery.Query = QueryContext.Entities.CostCentreRegistration.Load(o => o.Time.InDateTimeRange(QueryContext.ViewPeriod));

			// Populate entities with resources.
			entityQuery.ResourceQuery = QueryContext.ViewFilter.TryGetQuery<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership);

			return entityQuery;
		}

		public class CostCentreRegistrationQuery : EntityHandler<LanvoTo.Entities.CostCentreRegistration, CostCentreRegistration, ResourceFilter>.EntityQuery
		{
			private Dictionary<int, ResourceMembership> _resources;

			public IEnumerable<LanvoTo.Entities.CostCentreRegistration> Query { get; set; }

			public IEnumerable<LanvoTo.Entities.CostCentreRegistration> CostCentreRegistrationPreviousQuery { get; set; }

			public EntityHandler<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>.EntityQuery ResourceQuery { get; set; }

			protected override IEnumerable<KeyValuePair<LanvoTo.Entities.CostCentreRegistration, CostCentreRegistration>> GetResultsInternal()
			{
				// The earlier registration, if requested, is appended after the in-period ones.
				var entities = Query.ToList();

				if (CostCentreRegistrationPreviousQuery != null)
					entities.AddRange(CostCentreRegistrationPreviousQuery.ToList());

				// Memberships are indexed by id so each registration can be joined without another
				// query.
				_resources = ResourceQuery.GetIndexedDistinctResultsOrNull<int, ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(r => r.Id.Value);

				// Rows the caller may not read are skipped instead of failing the whole result.
				return entities.Where(r => Authorization.TryAssertEmployeeRight(r.EmpId, RightsAttribute.ReadCostCentre))
						.Select(r =>
						{
							var entity = r;
							// A missing end time yields EndTimeSpecified false with EndTime filled
							// with now; a membership not found in the index is returned as a stub
							// carrying only its id.
							var resource = new CostCentreRegistration
							{
								TimeSpecified = true,
								Time = r.Time,
								EndTimeSpecified = r.Endtime.HasValue,
								EndTime = r.Endtime.HasValue ? r.Endtime.Value : DateTime.Now,
								CostCentre = r.ResourceMembershipId.HasValue ? GetCostCentre(r.ResourceMembershipId.Value) : null,
								ResourceMembership = !r.ResourceMembershipId.HasValue ? null : (_resources.GetValueOrNull(r.ResourceMembershipId) ?? new ResourceMembership { Id = ((int?)r.ResourceMembershipId).ToIdentifierArray() })
							};

							return QueryResult(entity, resource);
						});
			}

			/// <summary>
			/// Returns null when no index was loaded, the id is not in it, or the membership has no
			/// organizational unit or cost centre.
			/// </summary>
			private CostCentre GetCostCentre(int id)
			{
				if (_resources == null)
					return null;

				var rm = _resources.GetValueOrNull(id);

				if (rm?.OrganizationalUnit != null && rm.OrganizationalUnit.CostCentre != null)
					return rm.OrganizationalUnit.CostCentre;

				return null;
			}
		}
	}
}
