/*
 * Maps time plans between stored entities and web resources for reading, creating, updating and
 * deleting. GetQuery builds a TimePlanEntityQuery that loads either one plan by the context's id
 * or every plan starting in the view period, together with employee and interval sub-queries from
 * the view filter. GetResultsInternal then joins those sub-results onto each plan. Create and
 * update save the plan row, then its employee link rows, then pass each interval to the interval
 * resource's Create. Delete removes the link and interval rows before the plan itself.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using Resource = LanvoTo.WebTime.Bocif.Resource;
using ReportResource = LanvoTo.WebTime.Bocif.Report;
using EmployeeResource = LanvoTo.WebTime.Bocif.Employee;
using EmployeeGroupEntity = LanvoTo.Entities.EmployeeGroup;
using EmployeeGroupResource = LanvoTo.WebTime.Bocif.EmployeeGroup;
using IntervalSubTypeEntity = LanvoTo.Entities.IntervalSubType;
using OrganizationResource = LanvoTo.WebTime.Bocif.Organization;
using QueryContext = LanvoTo.WebTime.Bocif.QueryContext;
using TimePlanEntity = LanvoTo.Entities.TimePlan;
using TimePlanResource = LanvoTo.WebTime.Bocif.TimePlan;
using TimePlanEmployeeEntity = LanvoTo.Entities.TimePlanEmployee;
using TimePlanIntervalEntity = LanvoTo.Entities.TimePlanInterval;
using TimePlanIntervalResource = LanvoTo.WebTime.Bocif.TimePlanInterval;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using System.Linq;
using System.Collections;

namespace LanvoTo.WebTime.Bocif
{
	public class TimePlanEntityHandler : ManagedEntityHandler<TimePlanEntity, TimePlanResource, IdentifierResourceFilter>
	{
		public TimePlanEntityHandler()
		{
			// LoadById returns the first plan with the given id, or null when none matches.
			Loader = new EntityLoader
			{
				LoadById = id => QueryContext.Entities.TimePlan.Load(o => o.Id == id).FirstOrNull()
			};
			GetIdentifiers = e => e.Id;
		}

		public override EntityQuery GetQuery()
		{
			var query = new TimePlanEntityQuery();

			// A TimePlanId in the resource context selects that single plan whatever its dates;
			// without one, only plans whose Start lies in the view period are loaded.
			if (ResourceContext.TimePlanId.HasValue)
			{
				query.Query = QueryContext.Entities.TimePlan.Load(o => o.Id == ResourceContext.TimePlanId.Value);
			}
			else
			{
				query.Query = QueryContext.Entities.TimePlan.Load(o => o.Start.InDateTimeRange(QueryContext.ViewPeriod));
			}

			// These sub-queries supply the CreatedBy, Employees and Intervals values built in
			// GetResultsInternal.
			query.EmployeeEntityQuery = QueryContext.ViewFilter.TryGetQuery<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
			query.TimePlanIntervalQuery = QueryContext.ViewFilter.TryGetQuery<TimePlanIntervalEntity, TimePlanInterval, IdentifierResourceFilter>(Resource.TimePlanInterval);

			return query;
		}

		public class TimePlanEntityQuery : EntityQuery
		{
			public IEnumerable<TimePlanEntity> Query { get; set; }
			public EntityHandler<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery EmployeeEntityQuery { get; set; }
			public EntityHandler<TimePlanIntervalEntity, TimePlanInterval, IdentifierResourceFilter>.EntityQuery TimePlanIntervalQuery { get; set; }

			protected override IEnumerable<KeyValuePair<TimePlanEntity, TimePlanResource>> GetResultsInternal()
			{
				var timePlans = Query.ToList();
				// When employees is null, the `?.` below leaves CreatedBy and Employees null
				// rather than empty.
				var employees = EmployeeEntityQuery.GetResourcesOrNull();
				// Intervals are indexed by TimePlanId so each plan finds its own intervals;
				// GetArrayOrEmpty yields an empty array for a plan with none.
				var timePlanIntervals = TimePlanIntervalQuery.GetIndexedResultsOrNull(i => i.TimePlanId);

				foreach (var timePlan in timePlans)
				{
					// Internal employee ids linked to this plan through its TimePlanEmployee rows,
					// matched against each employee resource's internal id.
					var empIds = timePlan.TimePlanEmployeeByTimePlan.Select(o => o.EmployeeOId).ToList();

					// CreatedBy is the employee whose id equals the plan's EmployeeOId; Start and
					// End are always flagged as specified.
					var resource = new TimePlanResource
					{
						Id = timePlan.Id.ToIdentifierArray(),
						CreatedBy = employees?.Where(o => o.Id.ToInternalId().Value == timePlan.EmployeeOId).FirstOrNull(),
						Name = timePlan.Name,
						Start = timePlan.Start,
						End = timePlan.End,
						StartSpecified = true,
						EndSpecified = true,
						Employees = employees?.Where(o => empIds.Contains(o.Id.ToInternalId().Value)).ToList().ToArray(),
						Intervals = timePlanIntervals.GetArrayOrEmpty(timePlan.Id.Value)
					};

					yield return new KeyValuePair<TimePlanEntity, TimePlanResource>(timePlan, resource);
				}
			}
		}

		protected override TimePlanEntity CreateEntity(TimePlanResource resource)
		{
			// Employees and Intervals are both required, and an empty collection counts as
			// missing.
			if (resource.Employees == null || !resource.Employees.Any())
				throw ValueMissingException.ForResource<TimePlanResource>("Employees");

			if (resource.Intervals == null || !resource.Intervals.Any())
				throw ValueMissingException.ForResource<TimePlanResource>("Intervals");

			var entity = QueryContext.Entities.TimePlan.New();
			entity.Name = resource.Name;
			entity.Start = resource.Start;
			entity.End = resource.End;
			// The owner is taken from the current authorization, not from the resource.
			entity.EmployeeOId = Authorization.CurrentEmployeeId.Value;
			// Saved first so entity.Id has a value for the link rows and interval references
			// below.
			entity.Save();

			// Create TimePlanEmployee:
			foreach (var employee in resource.Employees)
			{
				var timePlanEmployee = QueryContext.Entities.TimePlanEmployee.New();
				timePlanEmployee.EmployeeOId = employee.Id.ToInternalId().Value;
				timePlanEmployee.TimePlanId = entity.Id.Value;
				timePlanEmployee.Save();
			}

			// Create TimePlanInterval:
			foreach (var interval in resource.Intervals)
			{
				// The reference carries only the new plan's id, which
				// TimePlanIntervalEntityHandler.CreateEntity reads to set TimePlanId.
				interval.TimePlan = new TimePlanResource
				{
					Id = entity.Id.ToIdentifierArray()
				};

				Resource.TimePlanInterval.Create(interval);
			}

			// Joins the values with no separator: name "A", start ticks 10, end ticks 20, 2
			// employees and 3 intervals give "A102023".
			var stringRepresentation = resource.Name + resource.Start.Ticks +
			                           resource.End.Ticks +
			                           resource.Employees.Count() +
			                           resource.Intervals.Count();

			Notify.ResourceCreated(this, (int) entity.Id, null, stringRepresentation);
			return entity;
		}

		/// <summary>
		/// Only changed scalar fields are assigned. A null Employees or Intervals leaves existing
		/// rows alone; a non-null one, even empty, deletes all existing rows first and recreates
		/// them from the resource.
		/// </summary>
		protected override void UpdateEntity(TimePlanResource resource, TimePlanEntity entity)
		{
			if (entity.Start != resource.Start)
				entity.Start = resource.Start;

			if (entity.End != resource.End)
				entity.End = resource.End;

			if (entity.Name != resource.Name)
				entity.Name = resource.Name;

			if (resource.Employees != null)
			{
				QueryContext.Entities.TimePlanEmployee.Delete(o => o.TimePlanId == entity.Id.Value);
				foreach (var employee in resource.Employees)
				{
					var timePlanEmployee = QueryContext.Entities.TimePlanEmployee.New();
					timePlanEmployee.EmployeeOId = employee.Id.ToInternalId().Value;
					timePlanEmployee.TimePlanId = entity.Id.Value;
					timePlanEmployee.Save();
				}
			}

			if (resource.Intervals != null)
			{
				QueryContext.Entities.TimePlanInterval.Delete(o => o.TimePlanId == entity.Id.Value);
				foreach (var interval in resource.Intervals)
				{
					// Uses resource.Id rather than entity.Id, so the incoming resource must carry
					// the plan's id.
					interval.TimePlan = new TimePlanResource
					{
						Id = resource.Id
					};

					Resource.TimePlanInterval.Create(interval);
				}
			}

			entity.Save();
			Notify.ResourceUpdated(this, (int)entity.Id);
		}

		protected override void DeleteEntity(TimePlanResource resourceToDelete, TimePlanEntity entityToDelete)
		{
			// Link and interval rows referencing the plan are removed before the plan row itself.
			QueryContext.Entities.TimePlanEmployee.Delete(o => o.TimePlanId == entityToDelete.Id.Value);
			QueryContext.Entities.TimePlanInterval.Delete(o => o.TimePlanId == entityToDelete.Id.Value);

			entityToDelete.Delete();
			// The notification id comes from the resource's identifier, not from the entity.
			Notify.ResourceDeleted(this, (int)resourceToDelete.Id.ToInternalId());
		}
	}
}
