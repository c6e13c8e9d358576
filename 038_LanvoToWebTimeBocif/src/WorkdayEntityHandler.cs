/*
 * Builds Workday resources, one for each resource membership and calendar date, from five
 * sub-queries: recorded workday intervals, schedule intervals, manual account transactions, notes
 * and activity progress. GetQuery first runs the WorkpassCalculator ensure call for the narrowest
 * scope the context offers. It then takes each sub-query from the view filter. GetResultsInternal
 * groups their results by membership and by date and yields every membership for every date found.
 * A Workday has no stored entity of its own, so results pair it with null. Writes go to the
 * handlers of the member collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using Entities = LanvoTo.Entities;


namespace LanvoTo.WebTime.Bocif
{
	public class WorkdayEntityHandler : ManagedEntityHandler<WorkdayEntity, Workday, ResourceFilter>
	{
		/// <summary>
		/// When one of the lookups built below comes back null, that part is null in every Workday
		/// and adds no dates.
		/// </summary>
		public class WorkdayEntityQuery : EntityQuery
		{
			public EntityHandler<Entities.Workpass, WorkdayInterval, IdentifierResourceFilter>.EntityQuery WorkdayIntervalQuery { get; set; }
			public EntityHandler<Entities.PlannedIntervals, ScheduleInterval, IdentifierResourceFilter>.EntityQuery ScheduleIntervalQuery { get; set; }
			public EntityHandler<Entities.AccountTransaction, AccountTransaction, ResourceFilter>.EntityQuery ManualTransactionQuery { get; set; }
			public EntityHandler<Entities.Note, WorkdayNote, ResourceFilter>.EntityQuery NoteQuery { get; set; }
			public EntityHandler<Entities.ProjectReporting, ActivityProgress, IdentifierResourceFilter>.EntityQuery ActivityProgressQuery { get; set; }

			protected override IEnumerable<KeyValuePair<WorkdayEntity, Workday>> GetResultsInternal()
			{
                // Lookup tables by resource membership.     
				var workdayIntervals = WorkdayIntervalQuery.GetIndexedResultsOrNull<int, Entities.Workpass, WorkdayInterval, IdentifierResourceFilter>(w => w.ResourceMembershipId);
				// A schedule interval without a membership is grouped under key 0.
				var scheduleIntervals = ScheduleIntervalQuery.GetIndexedResultsOrNull<int, Entities.PlannedIntervals, ScheduleInterval, IdentifierResourceFilter>(s => s.ResourceMembershipId ?? 0);
				var manualTransactions = ManualTransactionQuery.GetIndexedResultsOrNull<int, Entities.AccountTransaction, AccountTransaction, ResourceFilter>(m => m.ResourceMembershipId);
				var notes = NoteQuery.GetIndexedResultsOrNull<int, Entities.Note, WorkdayNote, ResourceFilter>(n => n.Oid_ResourceMembershipId);
				var activityProgress = ActivityProgressQuery.GetIndexedResultsOrNull<int, Entities.ProjectReporting, ActivityProgress, IdentifierResourceFilter>(p => p.ResourceMembershipOId);

                // Lookup tables for date.
				var workdayIntervalsByDate = workdayIntervals != null ? workdayIntervals.SelectMany(i => i.Value).ToListDictionary(i => i.Time.Date) : null;
				// The by-date tables merge all memberships. Their keys feed the date list, and a
				// null table skips that whole section. The per-membership rows themselves are
				// filtered from the first lookups.
				var scheduleIntervalsByDate = scheduleIntervals != null ? scheduleIntervals.SelectMany(i => i.Value).ToListDictionary(i => i.Start.Date) : null;
				var manualTransactionsByDate = manualTransactions != null ? manualTransactions.SelectMany(i => i.Value).ToListDictionary(i => i.TransactionTime.Date) : null;
				var notesByDate = notes != null ? notes.SelectMany(i => i.Value).ToListDictionary(i => i.Time.Date) : null;
				var activityProgressByDate = activityProgress != null ? activityProgress.SelectMany(i => i.Value).ToListDictionary(i => i.StartOrTime.Date) : null;



				// Union drops repeated days; intervals on day 1 and day 3 plus a note on day 1
				// give days 1 and 3.
				var dates = (workdayIntervalsByDate != null ? workdayIntervalsByDate.Keys : Enumerable.Empty<DateTime>())
					.Union(scheduleIntervalsByDate != null ? scheduleIntervalsByDate.Keys : Enumerable.Empty<DateTime>())
					.Union(manualTransactionsByDate != null ? manualTransactionsByDate.Keys : Enumerable.Empty<DateTime>())
					.Union(notesByDate != null ? notesByDate.Keys : Enumerable.Empty<DateTime>())
					.Union(activityProgressByDate != null ? activityProgressByDate.Keys : Enumerable.Empty<DateTime>())
					.ToList();
				// Ascending order, so each membership's workdays come out earliest first.
				dates.Sort(Comparer<DateTime>.Create((a, b) => a.CompareTo(b)));

				// Every membership found in any sub-query is paired with every date, so a Workday
				// is yielded even where that membership has nothing that day. For example,
				// memberships 5 and 7 with days 1 and 2 give four Workdays, and 7 on day 1 may
				// have every part null.
				foreach (var resourceMembershipId in new IEnumerable<int>[] { workdayIntervals?.Keys, scheduleIntervals?.Keys, manualTransactions?.Keys, notes?.Keys, activityProgress?.Keys }.Where(k => k != null).SelectMany(k => k).Distinct())
				{
					foreach (var date in dates)
					{
						// Each part starts null and is only filled when this membership has rows
						// on this date.
						WorkdayInterval[] workdayIntervalsForDate = null;
						ScheduleInterval[] scheduleIntervalsForDate = null;
						AccountTransaction[] manualTransactionsForDate = null;
						WorkdayNote[] notesForDate = null;
						ActivityProgress[] activityProgressForDate = null;

						if (workdayIntervalsByDate != null)
						{
							// Rows come from this membership's own list and are then filtered to
							// the current date.
							IEnumerable<WorkdayInterval> membershipWorkdayIntervals = workdayIntervals.GetValueOrNull(resourceMembershipId);
							if (membershipWorkdayIntervals != null)
							{
								workdayIntervalsForDate = membershipWorkdayIntervals.Where(w => w.Time.Date == date).ToArray();
								// An empty match becomes null rather than an empty array, and
								// every part below does the same.
								if (workdayIntervalsForDate.Length == 0)
								{
									workdayIntervalsForDate = null;
								}
							}
						}

						if (scheduleIntervalsByDate != null)
						{
							IEnumerable<ScheduleInterval> membershipScheduleIntervals = scheduleIntervals.GetValueOrNull(resourceMembershipId);
							if (membershipScheduleIntervals != null)
							{
								// With an employee in context, an interval spanning midnight is
								// listed on both its start and end day. For example, 22:00 on day
								// 1 to 06:00 on day 2 appears in both days. Otherwise it appears
								// only on its start day.
								if(ResourceContext.EmployeeId.HasValue)
									scheduleIntervalsForDate = membershipScheduleIntervals.Where(w => w.Start.Date == date || (w.Start.Date != w.End.Date && w.End.Date == date)).ToArray();
								else
									scheduleIntervalsForDate = membershipScheduleIntervals.Where(w => w.Start.Date == date).ToArray();
								if (scheduleIntervalsForDate.Length == 0)
								{
									scheduleIntervalsForDate = null;
								}
							}

						}

						if (manualTransactionsByDate != null)
						{
							IEnumerable<AccountTransaction> membershipManualTransactions = manualTransactions.GetValueOrNull(resourceMembershipId);
							if (membershipManualTransactions != null)
							{

								manualTransactionsForDate = membershipManualTransactions.Where(w => w.TransactionTime.Date == date).ToArray();
								if (manualTransactionsForDate.Length == 0)
								{
									manualTransactionsForDate = null;
								}
							}
						}

						if (notesByDate != null)
						{
							IEnumerable<WorkdayNote> membershipNotes = notes.GetValueOrNull(resourceMembershipId);
							if (membershipNotes != null)
							{
								notesForDate = membershipNotes.Where(w => w.Time.Date == date).ToArray();
								if (notesForDate.Length == 0)
								{
									notesForDate = null;
								}
							}
						}

						if (activityProgressByDate != null)
						{
							IEnumerable<ActivityProgress> membershipActivityProgress = activityProgress.GetValueOrNull(resourceMembershipId);
							if (membershipActivityProgress != null)
							{
								activityProgressForDate = membershipActivityProgress.Where(w => w.StartOrTime.Date == date).ToArray();
								if (activityProgressForDate.Length == 0)
								{
									activityProgressForDate = null;
								}
							}
						}

						// No stored entity backs a Workday, so the pair's key is null and Resource
						// carries only the membership identifier.
						yield return new KeyValuePair<WorkdayEntity, Workday>(null, new Workday 
						{
							Resource = new ResourceMembership { Id = LanvoTo.Transformations.IdentifierTransformations.ToIdentifierArray(resourceMembershipId) },
							Date = date,
							DateSpecified = true,
							WorkdayIntervals = workdayIntervalsForDate,
							Schedule = scheduleIntervalsForDate,
							ManualTransactions = manualTransactionsForDate,
							Notes = notesForDate,
							ActivityProgress = activityProgressForDate
                        });

					}

				}

			}
		}

		/// <summary>
		/// Updates take the create path, so every member collection is written through
		/// CreateEntity.
		/// </summary>
		public override void UpdateCollection(IEnumerable<Workday> workdays)
		{            
            CreateCollection(workdays);
		}

		/// <summary>
		/// Each collection except the schedule is handed to its own handler's UpdateCollection. The
		/// returned WorkdayEntity keeps its fields at their defaults.
		/// </summary>
		protected override WorkdayEntity CreateEntity(Workday resource)
		{
			Resource.WorkdayInterval.UpdateCollection(resource.WorkdayIntervals);
			Resource.ManualAccountTransaction.UpdateCollection(resource.ManualTransactions);
			Resource.WorkdayNote.UpdateCollection(resource.Notes);
			Resource.ActivityProgress.UpdateCollection(resource.ActivityProgress);
			return new WorkdayEntity();
		}

		protected override void DeleteEntities()
		{
			// Deletion clears all five member collections, schedule intervals included, in this
			// order.
			Resource.ScheduleInterval.DeleteCollection();
			Resource.ManualAccountTransaction.DeleteCollection();
			Resource.WorkdayNote.DeleteCollection();
			Resource.WorkdayInterval.DeleteCollection();
			Resource.ActivityProgress.DeleteCollection();
		}

		public override EntityQuery GetQuery()
		{
			var query = new WorkdayEntityQuery();

			// The first branch whose scope is set wins; with both a membership and an employee in
			// context, only the membership's period is ensured.
			if (ResourceContext.ResourceMembershipId != null)
			{
				WorkpassCalculator.EnsurePeriodForResourceMembership(ResourceContext.ResourceMembershipId.Value,QueryContext.ViewPeriod);
			}
			else if (ResourceContext.EmploymentId != null)
			{
				WorkpassCalculator.EnsurePeriodForEmployment(ResourceContext.EmploymentId.Value,QueryContext.ViewPeriod);
			}
			else if (ResourceContext.EmployeeId != null)
			{
				WorkpassCalculator.EnsurePeriodForEmployee(ResourceContext.EmployeeId.Value,QueryContext.ViewPeriod);
			}
			else if (QueryContext.ViewFilter.GetFilter<Entities.EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).EmployeeNumber != null)
			{
				WorkpassCalculator.EnsurePeriodForEmployee(QueryContext.ViewFilter.GetFilter<Entities.EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).EmployeeNumber.Value,QueryContext.ViewPeriod);
			}
			else if (ResourceContext.OrganizationalUnitId != null && !ResourceContext.IsFullOrganizationalUnitTreeQuery)
			{
				WorkpassCalculator.EnsurePeriodForOrganizationalUnit(ResourceContext.OrganizationalUnitId.Value,QueryContext.ViewPeriod);
			}
			else if (ResourceContext.OrganizationalUnitId != null && ResourceContext.IsFullOrganizationalUnitTreeQuery)
			{
				// For a full tree query, the organizational unit filter's DescendantHint is passed
				// rather than the unit id.
				WorkpassCalculator.EnsurePeriodForOrganizationalUnitDescendants(QueryContext.ViewFilter.GetFilter<Entities.OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint,QueryContext.ViewPeriod);
			}
			else
			{
				// With no scope at all, the whole view period is ensured, with false as the second
				// argument.
				WorkpassCalculator.EnsurePeriod(QueryContext.ViewPeriod, false);
			}

			// Query work day intervals and schedule intervals.
			query.WorkdayIntervalQuery = QueryContext.ViewFilter.TryGetQuery<Entities.Workpass, WorkdayInterval, IdentifierResourceFilter>(Resource.WorkdayInterval);
			// The five sub-queries are gathered only after the ensure call above has run for the
			// view period.
			query.ScheduleIntervalQuery = QueryContext.ViewFilter.TryGetQuery<Entities.PlannedIntervals, ScheduleInterval, IdentifierResourceFilter>(Resource.ScheduleInterval);
			query.ManualTransactionQuery = QueryContext.ViewFilter.TryGetQuery<Entities.AccountTransaction, AccountTransaction, ResourceFilter>(Resource.ManualAccountTransaction);
			query.NoteQuery = QueryContext.ViewFilter.TryGetQuery<Entities.Note, WorkdayNote, ResourceFilter>(Resource.WorkdayNote);
			query.ActivityProgressQuery = QueryContext.ViewFilter.TryGetQuery<Entities.ProjectReporting, ActivityProgress, IdentifierResourceFilter>(Resource.ActivityProgress);
			return query;
		}
	}
}
