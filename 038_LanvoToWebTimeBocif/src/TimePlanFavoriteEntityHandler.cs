/*
 * Serves saved time plan favorites. It loads them, either all or one by id, and turns each into a
 * TimePlanFavorite resource with its owner, span and intervals. It also creates or deletes a
 * favorite together with its interval rows. GetQuery builds a TimePlanFavoriteEntityQuery holding
 * the favorite load plus employee and interval-type sub-queries, and GetResultsInternal reads them
 * lazily as it is enumerated. The sub-queries fill Owner and each interval's Type by id lookup.
 * Creation saves the favorite before its intervals because every interval row needs the saved
 * favorite's Id.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using Entities = LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	public class TimePlanFavoriteEntityHandler : ManagedEntityHandler<LanvoTo.Entities.TimePlanFavorite, TimePlanFavorite, IdentifierResourceFilter>
	{
		/// <summary>
		/// Lookup by id returns the first matching favorite or null, and the entity's Id serves as
		/// its identifier.
		/// </summary>
		public TimePlanFavoriteEntityHandler()
		{
			Loader = new EntityLoader {
				LoadById = id => QueryContext.Entities.TimePlanFavorite.Load(o => o.Id == id).FirstOrNull(),
				};
			GetIdentifiers = e => e.Id;
		}

		public override EntityQuery GetQuery()
		{
			var query = new TimePlanFavoriteEntityQuery();

			// The intervals include is passed only on the load of all favorites below; the
			// single-id load goes without it.
			var timePlanInfo = new Include<Entities.TimePlanFavorite.Operands>(i => i.TimePlanFavoriteIntervalByTimePlanFavorite); 
			if (ResourceContext.TimePlanFavoriteId.HasValue)
			{
				query.Query = QueryContext.Entities.TimePlanFavorite.Load(o => o.Id == ResourceContext.TimePlanFavoriteId.Value);
			}
			else
			{
				query.Query = QueryContext.Entities.TimePlanFavorite.Load(predicate: null, include: timePlanInfo);
			}

			// When either sub-query yields no lookup, GetResultsInternal leaves Owner or the
			// interval Type null instead of failing.
			query.ScheduleIntervalTypesEntityQuery = QueryContext.ViewFilter.TryGetQuery<Entities.IntervalSubType, ScheduleIntervalType, IdentifierResourceFilter>(Resource.ScheduleIntervalType);
			query.EmployeeEntityQuery = QueryContext.ViewFilter.TryGetQuery<Entities.EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);

			return query;
		}

		protected override LanvoTo.Entities.TimePlanFavorite CreateEntity(TimePlanFavorite resource)
		{
			// A favorite is refused before anything is saved, whether Intervals is null or an
			// empty collection.
			if (resource.Intervals == null || !resource.Intervals.Any())
			{
				throw ValueMissingException.ForResource<TimePlan>("Intervals");               
			}

			LanvoTo.Entities.TimePlanFavorite timePlanFavourite = QueryContext.Entities.TimePlanFavorite.New();
			timePlanFavourite.Name = resource.Name;
			timePlanFavourite.Start = resource.Start;
			timePlanFavourite.End = resource.End;
			// The owner is set from the signed-in employee, whatever owner the incoming resource
			// carries.
			timePlanFavourite.EmployeeOId = Authorization.CurrentEmployeeId.Value;
			// Saved first so Id has a value for each interval row's TimePlanFavoriteId below.
			timePlanFavourite.Save();

			foreach (var interval in resource.Intervals)
			{
				var timePlanFavoriteInterval = QueryContext.Entities.TimePlanFavoriteInterval.New();
				timePlanFavoriteInterval.Start = interval.Start;
				timePlanFavoriteInterval.End = interval.End;
				timePlanFavoriteInterval.TimePlanFavoriteId = timePlanFavourite.Id.Value;
				// The external type identifier is converted to the internal IntervalSubType id
				// stored on the row.
				timePlanFavoriteInterval.IntervalSubTypeId = IdentifierTransformations.ToInternalId(interval.Type.Id).Value;
				timePlanFavoriteInterval.Save();
			}

			return timePlanFavourite;
		}
	
		protected override void DeleteEntity(TimePlanFavorite resourceToDelete, LanvoTo.Entities.TimePlanFavorite entityToDelete)
		{
			// Interval rows are removed first so none is left pointing at the deleted favorite.
			QueryContext.Entities.TimePlanFavoriteInterval.Delete(o => o.TimePlanFavoriteId == entityToDelete.Id.Value);
			entityToDelete.Delete();
		}

		public class TimePlanFavoriteEntityQuery : EntityQuery
		{
			public IEnumerable<Entities.TimePlanFavorite> Query { get; set; }
			public EntityHandler<Entities.EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery EmployeeEntityQuery { get; set; }
			public EntityHandler<Entities.IntervalSubType, ScheduleIntervalType, IdentifierResourceFilter>.EntityQuery ScheduleIntervalTypesEntityQuery { get; set; }

			protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<Entities.TimePlanFavorite, TimePlanFavorite>> GetResultsInternal()
			{
				// Materialized once, before the employee and type lookups are built.
				var timePlanFavorites = Query.ToList();

				// Employees are indexed by Id as lists; Owner takes the first one under the
				// favorite's EmployeeOId, or null when none matches.
				IDictionary<int?, List<Employee>> employees = EmployeeEntityQuery.GetIndexedResultsOrNull<int?, Entities.EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(i => i.Id);
				IDictionary<int?, ScheduleIntervalType> scheduleIntervalTypes = ScheduleIntervalTypesEntityQuery.GetIndexedDistinctResultsOrNull<int?, Entities.IntervalSubType, ScheduleIntervalType, IdentifierResourceFilter>(i => i.Id);

				foreach (var timePlanFavorite in timePlanFavorites)
				{
					// Each interval carries a TimePlan holding only the favorite's id, and the
					// Start and End Specified flags are set true on both the favorite and its
					// intervals.
					yield return new KeyValuePair<Entities.TimePlanFavorite, TimePlanFavorite>(timePlanFavorite, new TimePlanFavorite
					{
						Id = timePlanFavorite.Id.ToIdentifierArray(),
						Owner = employees != null ? employees.GetValueOrNull(timePlanFavorite.EmployeeOId).FirstOrNull() : null,
						Name = timePlanFavorite.Name,
						Start = timePlanFavorite.Start,
						End = timePlanFavorite.End,
						StartSpecified = true,
						EndSpecified = true,
						Intervals =timePlanFavorite.TimePlanFavoriteIntervalByTimePlanFavorite.Select(o => new TimePlanInterval(o.Id.ToIdentifierArray(), 
																																o.Start, 
																																true, 
																																o.End, 
																																true, 
																																scheduleIntervalTypes != null ? scheduleIntervalTypes.GetValueOrNull(o.IntervalSubTypeId) : null, 
																																new TimePlan { Id = o.TimePlanFavoriteId.ToIdentifierArray() })).ToList().ToArray()
					});
				}
			}
		}
	}
}
