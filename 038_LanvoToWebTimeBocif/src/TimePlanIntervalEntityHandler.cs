/*
 * Maps time plan intervals between stored entities and web resources. GetQuery loads intervals
 * whose Start lies in the view period, plus a schedule interval type sub-query from the view
 * filter. GetResultsInternal resolves each interval's Type by its IntervalSubTypeId. CreateEntity
 * depends on the caller having set resource.TimePlan to a reference with the owning plan's id, as
 * TimePlanEntityHandler does before calling Create.
 */
using PRITANEX.Localization;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using LanvoTo.Import;
using LanvoTo.Payroll;
using LanvoTo.Transformations;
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
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
	public class TimePlanIntervalEntityHandler : ManagedEntityHandler<TimePlanIntervalEntity, TimePlanIntervalResource, IdentifierResourceFilter>
	{
		public TimePlanIntervalEntityHandler()
		{
			// LoadById returns the first interval with the given id, or null when none matches.
			Loader = new EntityLoader
			{
				LoadById = id => QueryContext.Entities.TimePlanInterval.Load(o => o.Id == id).FirstOrNull()
			};
		}

		public override EntityQuery GetQuery() => new TimePlanIntervalEntityQuery
		{
			Query = QueryContext.Entities.TimePlanInterval.Load(o => o.Start.InDateTimeRange(QueryContext.ViewPeriod)),
			ScheduleIntervalTypesEntityQuery = QueryContext.ViewFilter.TryGetQuery<IntervalSubTypeEntity, ScheduleIntervalType, IdentifierResourceFilter>(Resource.ScheduleIntervalType)
		};

		public class TimePlanIntervalEntityQuery : EntityQuery
		{
			public IEnumerable<TimePlanIntervalEntity> Query { get; set; }
			public EntityHandler<IntervalSubTypeEntity, ScheduleIntervalType, IdentifierResourceFilter>.EntityQuery ScheduleIntervalTypesEntityQuery { get; set; }

			protected override IEnumerable<KeyValuePair<TimePlanIntervalEntity, TimePlanInterval>> GetResultsInternal()
			{
				var results = Query.ToList();
				// Types are indexed by their own Id so each interval can look its type up by
				// IntervalSubTypeId; GetValueOrNull leaves Type null when no type matches.
				var scheduleIntervalTypes = ScheduleIntervalTypesEntityQuery.GetIndexedDistinctResultsOrNull(i => i.Id);

				foreach (var result in results)
				{
					var resource = new TimePlanInterval
					{
						Id = result.Id.ToIdentifierArray(),
						Start = result.Start,
						End = result.End,
						StartSpecified = true,
						EndSpecified = true,
						Type = scheduleIntervalTypes.GetValueOrNull(result.IntervalSubTypeId),
					};

					yield return new KeyValuePair<TimePlanIntervalEntity, TimePlanInterval>(result, resource);
				}
			}

		}

		protected override TimePlanIntervalEntity CreateEntity(TimePlanIntervalResource resource)
		{
			// A missing Type or a Type without an Id is rejected before anything is written.
			if (resource.Type?.Id == null)
				throw ValueMissingException.ForResource<TimePlanIntervalResource>("Type Id");

			var entity = QueryContext.Entities.TimePlanInterval.New();
			entity.IntervalSubTypeId = resource.Type.Id.ToInternalId().Value;
			entity.Start = resource.Start;
			entity.End = resource.End;
			// resource.TimePlan must be set with an id here; the interval resource alone does not
			// supply it.
			entity.TimePlanId = resource.TimePlan.Id.ToInternalId().Value;

			entity.Save();

			return entity;
		}


		/// <summary>
		/// Only the interval row is deleted, and unlike the time plan handler no notification is
		/// sent.
		/// </summary>
		protected override void DeleteEntity(TimePlanIntervalResource resourceToDelete, TimePlanIntervalEntity entityToDelete)
		{
			entityToDelete.Delete();
		}
	}
}
