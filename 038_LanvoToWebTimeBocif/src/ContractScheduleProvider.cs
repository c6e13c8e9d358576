/*
 * Builds the planned absence, attendance, supplemental and on-call intervals of one employment
 * over a time window. GetPlannedIntervals loads regular, on-call and substitution periods from
 * QueryContext. Union joins back-to-back periods of the same schedule, and Merge lets substitution
 * periods override regular ones. FindIntervalsForPeriod then expands each resulting period into
 * concrete intervals, walking the schedule as flat, single-level or a full tree depending on its
 * model. During expansion the named date sets each schedule uses are recorded in a static map, so
 * a named-set update can drop the matching entries from a static schedule cache; both maps are
 * shared by all instances and guarded by one lock.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Entities;

using Include = PRITANEX.Shared.Orm.Include<LanvoTo.Entities.Schedule.Operands>;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Holds one employment's ids and providers. As a MarshalByRefObject it can be passed across
	/// application domain boundaries by reference. The public static loaders need no instance; the
	/// planned-interval methods use the constructor arguments.
	/// </summary>
	public class ContractScheduleProvider : MarshalByRefObject, IContractScheduleProvider
	{

		private static PRITANEX.Logger.Log log = PRITANEX.Logger.LogHandler.CreateLogger("calc.schedule");


		private int employmentId;
		/// <summary>
		/// Absence and on-call periods carry no membership id, so intervals expanded from them are
		/// attributed to this primary membership instead.
		/// </summary>
		private int primaryResourceMembershipId;
		private INamedDateSetProvider dateSetProvider;
		/// <summary>
		/// GetPlannedIntervals records "PPS" here on entry and "PS" on exit.
		/// </summary>
		private PointStatistics stats;

		public ContractScheduleProvider(int employmentId, int primaryResourceMembershipId, INamedDateSetProvider dateSetProvider, PointStatistics stats)
		{
			this.employmentId = employmentId;
			this.primaryResourceMembershipId = primaryResourceMembershipId;
			this.dateSetProvider = dateSetProvider;
			this.stats = stats;
		}

		#region cache stuff

		private static object cacheLock = new object();
		/// <summary>
		/// Keyed by schedule id; each entry holds that schedule's intervals expanded over one
		/// year-rounded period. It is written only through the post-commit action in
		/// CacheIntervals.
		/// </summary>
		private static Dictionary<int, CachedSchedulePeriod> scheduleCache = new Dictionary<int, CachedSchedulePeriod>();
		/// <summary>
		/// Maps a named date set's name to the ids of schedules whose expansion used it, so
		/// InvalidateDateSet knows which cache entries to drop; ids are unique within each list.
		/// </summary>
		private static Dictionary<string, List<int>> namedSetDependencies = new Dictionary<string, List<int>>();

		static ContractScheduleProvider()
		{
			// A static constructor runs once for the type, so this subscription exists once
			// however many providers are created. It listens on WorkpassCalculator's provider, not
			// on the instance's dateSetProvider.
			WorkpassCalculator.DateSetProvider.NamedDateSetUpdated += (s, a) => InvalidateDateSet(a.Name);
		}

		#endregion

		#region IContractScheduleProvider Members

		public DateSet GetDateSet(int dateSetId)
		{
			return dateSetProvider.GetDateSet(dateSetId);
		}

		public DateSet GetDateSetByName(string dateSetName)
		{
			return dateSetProvider.GetDateSetByName(dateSetName);
		}

		/// <summary>
		/// Expands only the absence schedule of each regular period. No membership id is passed, so
		/// every interval gets the primary membership, and trimming is off, so intervals are not
		/// clipped to the window.
		/// </summary>
		public List<EffectiveScheduleInterval> GetPlannedAbsenceIntervals(DateTime from, DateTime to)
		{
			var period = new TimeEntry(from, to);

			var regularSchedules = GetRegularSchedules(employmentId, period);
			var intervals = new List<EffectiveScheduleInterval>();
			// Union only joins neighbours, so it needs regularSchedules sorted by start, which
			// GetRegularSchedules provides.
			var periods = Union(regularSchedules
					.Select(r => new SchedulePeriod {
							Period = r.Period,
							Schedule = r.Absence
						}));
			intervals.AddRange(periods.SelectMany(p => FindIntervalsForPeriod(p, null, false)));
			return intervals;
		}

		public List<EffectiveScheduleInterval> GetPlannedIntervals(DateTime from, DateTime to)
		{
			return GetPlannedIntervals(from, TimeSpan.Zero, to, TimeSpan.Zero);
		}

		/// <summary>
		/// extendFrom and extendTo widen only the swap window and the start of regular attendance
		/// and supplement periods; absence and on-call stay within from..to. Results are appended
		/// as absence, on-call, then attendance and supplement per membership, with no
		/// deduplication.
		/// </summary>
		public List<EffectiveScheduleInterval> GetPlannedIntervals(DateTime from, TimeSpan extendFrom, DateTime to, TimeSpan extendTo)
		{
			stats.Record("PPS");

			var regularSchedules = GetRegularSchedules(employmentId, new TimeEntry(from, to));
			var onCallSchedules = GetOnCallSchedules(employmentId, new TimeEntry(from, to));
			// Swaps are loaded over the widened window, so swaps just outside from..to still take
			// part in the Merge below.
			var substitutionSchedules = GetSubstitutionSchedules(employmentId, new TimeEntry(from - extendFrom, to + extendTo));

			var intervals = new List<EffectiveScheduleInterval>();

			var periods = Union(regularSchedules
					.Select(r => new SchedulePeriod {
								Period = r.Period,
								Schedule = r.Absence
							}));
			intervals.AddRange(periods.SelectMany(p => FindIntervalsForPeriod(p, null, false)));

			// merge on call periods through primary membership
			foreach (int resourceMembershipId in onCallSchedules.Select(r => r.ResourceMembershipId).Distinct())
			{
				// On-call periods are joined per membership and expanded with trimming on, so
				// their intervals are clipped to the on-call period; the null membership id makes
				// them carry the primary membership.
				periods = Union(onCallSchedules.Where(r => r.ResourceMembershipId == resourceMembershipId)
						.Select(r => new SchedulePeriod { Period = new TimeEntry( r.Period.D0, r.Period.D1 ), Schedule = r.Schedule }));
				intervals.AddRange(periods.SelectMany(p => FindIntervalsForPeriod(p, null, true)));
			}

			// merge schedules per contract membership
			foreach (int resourceMembershipId in regularSchedules.Select(r => r.ResourceMembershipId).Distinct())
			{
				// Regular attendance is the background and swap attendance the foreground: Merge
				// removes the parts of a regular period covered by a swap and yields the swap
				// instead. Each regular period is widened by extendFrom at its start and by one
				// day at its end, except at the open MinValue/MaxValue bounds, where the
				// arithmetic would overflow.
				periods = UnionPeriods(
					regularSchedules.Where(r => r.ResourceMembershipId == resourceMembershipId)
						.Select(r => new SchedulePeriod {
								Period = new TimeEntry(r.Period.D0 == DateTime.MinValue ? r.Period.D0 : r.Period.D0.Subtract(extendFrom),
									r.Period.D1 == DateTime.MaxValue ? r.Period.D1 : r.Period.D1.AddDays(1)),
								Schedule = r.Attendence
							}),
					substitutionSchedules
						.Where(s => s.ResourceMembershipId == resourceMembershipId && s.Attendence.HasValue)
						.Select(s => new SchedulePeriod { Period = s.Period, Schedule = s.Attendence.Value, SwapReason = s.Reason })
					);
				intervals.AddRange(periods.SelectMany(p => FindIntervalsForPeriod(p, resourceMembershipId, false)));

				// The same overlay for the supplemental schedule; swaps without a supplement leave
				// the regular supplement in force.
				periods = UnionPeriods(
					regularSchedules.Where(r => r.ResourceMembershipId == resourceMembershipId)
						.Select(r => new SchedulePeriod {
								Period = new TimeEntry(r.Period.D0 == DateTime.MinValue ? r.Period.D0 : r.Period.D0.Subtract(extendFrom),
									r.Period.D1 == DateTime.MaxValue ? r.Period.D1 : r.Period.D1.AddDays(1)),
								Schedule = r.Supplement
							}),
					substitutionSchedules
						.Where(s => s.ResourceMembershipId == resourceMembershipId && s.Supplement.HasValue)
						.Select(s => new SchedulePeriod { Period = s.Period, Schedule = s.Supplement.Value, SwapReason = s.Reason })
					);
				intervals.AddRange(periods.SelectMany(p => FindIntervalsForPeriod(p, resourceMembershipId, false)));
			}

			stats.Record("PS");

			return intervals;
		}

		#endregion

		#region private implementation

		/// <summary>
		/// A schedule applied over one span. SwapReason is set only on periods that come from a
		/// swap, and it drives IsSwap and IsInvoluntarySwap on the output.
		/// </summary>
		private class SchedulePeriod
		{
			public ScheduleIdentifier Schedule { get; set; }
			public TimeEntry Period { get; set; }
			public SwapReason? SwapReason { get; set; }
		}

		/// <summary>
		/// One concrete interval expanded from a schedule entry; only the flat model fills Length.
		/// </summary>
		private struct ScheduledInterval
		{
			public int? IntervalSubTypeId { get; set; }
			public int? IntervalStandardTypeId { get; set; }
			public DateTime Start { get; set; }
			public DateTime End { get; set; }
			public TimeSpan? Length { get; set; }
		}

		/// <summary>
		/// The intervals of one schedule expanded over SerializedPeriod; TryGetCachedIntervals
		/// treats the entry as a hit only when SerializedPeriod covers the request.
		/// </summary>
		private class CachedSchedulePeriod
		{
			public ScheduleIdentifier Schedule { get; set; }
			public TimeEntry SerializedPeriod { get; set; }
			public List<ScheduledInterval> Intervals { get; set; }
		}

		/// <summary>
		/// Returns list of effective intervals
		/// </summary>
		private IEnumerable<EffectiveScheduleInterval> FindIntervalsForPeriod(SchedulePeriod schedulePeriod, int? resourceMembershipId, bool trimIntervals)
		{
			List<ScheduledInterval> intervals = null;
			var periodToSerialize = new TimeCollection(schedulePeriod.Period);
			// Unknown models fall through to the full tree walk.
			switch (schedulePeriod.Schedule.Model)
			{
				case ScheduleModel.IntervalsFlat:
				case ScheduleModel.IntervalsFlatEffective:
					intervals = FindFlatScheduleIntervals(schedulePeriod.Schedule.Id, periodToSerialize).ToList();
					break;
				case ScheduleModel.WorkSingleLevel:
					intervals = FindSingleLevelScheduleIntervals(schedulePeriod.Schedule.Id, periodToSerialize).ToList();
					break;
				case ScheduleModel.WorkFullTree:
				case ScheduleModel.WorkFullTreeEffective:
				default:
					intervals = FindFullTreeScheduleIntervals(schedulePeriod.Schedule.Id, periodToSerialize).ToList();
					break;
			}

			// An interval is kept if it overlaps the period at all, and one that only touches a
			// bound is dropped. With trimIntervals off, a kept interval keeps its full start and
			// end even where it sticks out of the period.
			return Intersect(intervals, new TimeCollection(schedulePeriod.Period))
				.Select(i =>
					{
						var ei = new EffectiveScheduleInterval();
						ei.Start = trimIntervals && i.Start < schedulePeriod.Period.D0 ? schedulePeriod.Period.D0 : i.Start;
						ei.End = trimIntervals && i.End > schedulePeriod.Period.D1 ? schedulePeriod.Period.D1 : i.End;
						ei.Length = i.Length;
						ei.ResourceMembershipId = resourceMembershipId ?? primaryResourceMembershipId;
						// A missing sub-type becomes 0.
						ei.IntervalSubTypeId = i.IntervalSubTypeId ?? default(int);
						ei.IntervalStandardTypeId = i.IntervalStandardTypeId;
						ei.IsSwap = schedulePeriod.SwapReason.HasValue;
						// Only the SwapUseWithoutApproval reason marks a swap as involuntary.
						ei.IsInvoluntarySwap = schedulePeriod.SwapReason.HasValue && schedulePeriod.SwapReason == SwapReason.SwapUseWithoutApproval;
						return ei;
					});
		}

		/// <summary>
		/// Expands each entry directly under the schedule over validPeriod, with no parent validity
		/// applied. As a lazy iterator, the query and the dependency registration run only while
		/// the caller enumerates.
		/// </summary>
		private static IEnumerable<ScheduledInterval> FindFlatScheduleIntervals(int scheduleId, TimeCollection validPeriod)
		{
			foreach (var entry in QueryContext.Entities.ScheduleEntry.Load(o => o.ParentScheduleId == scheduleId))
			{
				// Each entry must name a sub-type or a standard type; otherwise the whole
				// expansion fails with a localized NotSupportedException.
				if (!entry.IntervalSubTypeId.HasValue && !entry.DefaultIntervalSubTypeId.HasValue)
					throw new NotSupportedException(Localization.GetText(Texts.PlannedIntervalIsMissingIntervalSubTypeAndStandardType));
				var entrySchedule = entry.Schedule;
				foreach (var interval in entrySchedule.Enumerate(validPeriod).List)
					yield return new ScheduledInterval {
							IntervalSubTypeId = entry.IntervalSubTypeId,
							IntervalStandardTypeId = entry.DefaultIntervalSubTypeId,
							Start = interval.D0,
							End = interval.D1,
							Length = entry.Length
						};

				// This runs after the entry's intervals are yielded, so it happens only when
				// enumeration goes past them; the ToList in FindIntervalsForPeriod ensures it
				// does.
				RegisterNamedSetDependencies(scheduleId, entrySchedule.GetDateSetNamed());
			}
		}

		/// <summary>
		/// Expands two levels: each child of scheduleId limits its own entries through an AND of
		/// the child's Valid set and the entry's set.
		/// </summary>
		private static IEnumerable<ScheduledInterval> FindSingleLevelScheduleIntervals(int scheduleId, TimeCollection validPeriod)
		{
			foreach (var workSchedule in QueryContext.Entities.Schedule.Load(o => o.ParentId == scheduleId, new Include(i => i.ScheduleEntryOrNullByParentSchedule)))
			{
				var workScheduleSchedule = workSchedule.Valid;
				foreach (var entry in workSchedule.ScheduleEntryByParentSchedule)
				{
					if (!entry.IntervalSubTypeId.HasValue && !entry.DefaultIntervalSubTypeId.HasValue)
						throw new NotSupportedException(Localization.GetText(Texts.PlannedIntervalIsMissingIntervalSubTypeAndStandardType));
					var entrySchedule = new DateSetAnd(workScheduleSchedule, entry.Schedule);
					foreach (var interval in entrySchedule.Enumerate(validPeriod).List)
						yield return new ScheduledInterval {
								IntervalSubTypeId = entry.IntervalSubTypeId,
								IntervalStandardTypeId = entry.DefaultIntervalSubTypeId,
								Start = interval.D0,
								End = interval.D1
							};

					// Dependencies are recorded under scheduleId, not the child's id, so an update
					// to a named set invalidates the parent schedule.
					RegisterNamedSetDependencies(scheduleId, entrySchedule.GetDateSetNamed());
				}
			}
		}

		private static IEnumerable<ScheduledInterval> FindFullTreeScheduleIntervals(int scheduleId, TimeCollection validPeriod)
		{
			List<ScheduledInterval> intervals = new List<ScheduledInterval>();

			var topSchedule = QueryContext.Entities.Schedule.LoadSingleOrNull(o => o.Id == scheduleId);

			// The top schedule's own Valid set is the base, so even its direct entries are limited
			// by it.
			RecurseSchedule(intervals, topSchedule, topSchedule.Valid, validPeriod);
			return intervals;
		}

		/// <summary>
		/// Walks the tree depth first. baseDateSet is the AND of the Valid sets of the node and all
		/// its ancestors, and each of the node's entries is ANDed with it before enumeration.
		/// </summary>
		private static void RecurseSchedule(List<ScheduledInterval> intervals, LanvoTo.Entities.Schedule topSchedule, DateSet baseDateSet, TimeCollection period)
		{
			// A subtree whose base set has no time within the period is skipped entirely, children
			// included.
			if (baseDateSet != null && baseDateSet.Enumerate(period).IsEmpty)
				return;

			foreach (var entry in QueryContext.Entities.ScheduleEntry.Load(o => o.ParentScheduleId == topSchedule.Id))
			{
				var dateSet = entry.Schedule;
				if (baseDateSet != null)
					dateSet = new DateSetAnd(baseDateSet, dateSet);
				foreach (var interval in dateSet.Enumerate(period).List)
					intervals.Add(new ScheduledInterval {
							IntervalSubTypeId = entry.IntervalSubTypeId,
							IntervalStandardTypeId = entry.DefaultIntervalSubTypeId,
							Start = interval.D0,
							End = interval.D1
						});

				// The key is the current node's id, so entries of nested nodes register under that
				// node rather than the root.
				RegisterNamedSetDependencies(topSchedule.Id.Value, dateSet.GetDateSetNamed());
			}

			foreach (LanvoTo.Entities.Schedule schedule in topSchedule.ScheduleByParent)
			{
				var dateSet = schedule.Valid;
				if (baseDateSet != null)
					dateSet = new DateSetAnd(baseDateSet, dateSet);
				RecurseSchedule(intervals, schedule, dateSet, period);
			}
		}

		/// <summary>
		/// Returns one row per validity span of the employment's primary resource membership that
		/// overlaps the period, clipped to it; an open From or To becomes MinValue or MaxValue
		/// before clipping. The d[] indexes follow the column selector: 0–1 span, 2 membership, 3–4
		/// absence, 5–6 regular, 7–8 supplemental.
		/// </summary>
		public static List<RegularSchedulePeriod> GetRegularSchedules(int employmentId, TimeEntry period)
		{
			// Path to the primary memberships only, shared by the column selector and the filter.
			Func<EmploymentOID.Operands, LanvoTo.Entities.ResourceMembership.Operands> resource = o => o.ResourceMembershipOIDByOid_EmploymentId.ResourceMembershipByOid_ResourceMembershipId
				.WithFilter(f => f.IsPrimary == true);

			return QueryContext.Entities.EmploymentOID.Load(
				v => resource(v).From | resource(v).To | resource(v).Oid_ResourceMembershipId | v.ScheduleAbsenceId | v.ScheduleAbsenceOrNull.ScheduleModel | resource(v).ScheduleIdRegularId | resource(v).ScheduleIdRegularOrNull.ScheduleModel
					| resource(v).ScheduleIdSupplementalId | resource(v).ScheduleIdSupplementalOrNull.ScheduleModel,
				o => o.Id == employmentId &
					resource(o).PartiallyValidDuring(period.D0, period.D1), null, null, null,
				d => new RegularSchedulePeriod {
						Period = period.Intersect( new TimeEntry((DateTime?)d[0] ?? DateTime.MinValue, (DateTime?)d[1] ?? DateTime.MaxValue) ),
						ResourceMembershipId = (int)d[2],
						Absence = new ScheduleIdentifier { Id = (int)d[3], Model = (ScheduleModel)d[4] },
						Attendence = new ScheduleIdentifier { Id = (int)d[5], Model = (ScheduleModel)d[6] },
						Supplement = new ScheduleIdentifier { Id = (int)d[7], Model = (ScheduleModel)d[8] },
					}
			)
			.OrderBy((a, b) => a.Period.D0.CompareTo(b.Period.D0))		//Do not remove this sort
			.ToList();
		}

		/// <summary>
		/// Loads swaps of any membership of the employment that overlap the period, clipped to it.
		/// A null regular or supplemental column gives a null Attendence or Supplement, which
		/// leaves that part of the regular schedule in force.
		/// </summary>
		public static List<SubstituteSchedulePeriod> GetSubstitutionSchedules(int employmentId, TimeEntry period)
		{
			return QueryContext.Entities.ScheduleSwap.Load(
				v => v.From | v.To | v.Oid_ResourceMembershipId | v.ScheduleIdRegularId | v.ScheduleIdRegularOrNull.ScheduleModel | v.ScheduleIdSupplementalId | v.ScheduleIdSupplementalOrNull.ScheduleModel | v.Reason,
				o => o.Oid_ResourceMembershipOrNull.Oid_EmploymentId == employmentId & o.PartiallyValidDuring(period.D0, period.D1), null, null, null,
				d => new SubstituteSchedulePeriod {
						Period = period.Intersect(new TimeEntry((DateTime)d[0], (DateTime)d[1])),
						ResourceMembershipId = (int)d[2],
						Attendence = d[3] == null ? (ScheduleIdentifier?)null : new ScheduleIdentifier {
							Id = (int)d[3],
							Model = (ScheduleModel)d[4]
						},
						Supplement = d[5] == null ? (ScheduleIdentifier?)null : new ScheduleIdentifier {
							Id = (int)d[5],
							Model = (ScheduleModel)d[6]
						},
						Reason = (SwapReason)d[7]
					}
			)
			.OrderBy((a, b) => a.Period.D0.CompareTo(b.Period.D0))		//Do not remove this sort
			.ToList();
		}

		/// <summary>
		/// Rows touching a bound count as overlapping because both comparisons are inclusive. Every
		/// on-call schedule is expanded as WorkSingleLevel.
		/// </summary>
		public static List<OnCallSchedulePeriod> GetOnCallSchedules(int employmentId, TimeEntry period)
		{
			return QueryContext.Entities.OnCall.Load(
				v => v.From | v.To | v.ResourceMembershipOId | v.ScheduleId,
				o => o.ResourceMembershipOOrNull.Oid_EmploymentId == employmentId & o.From <= period.D1 & o.To >= period.D0, null, null, null,
				d => new OnCallSchedulePeriod {
						Period = period.Intersect(new TimeEntry((DateTime)d[0], (DateTime)d[1])),
						ResourceMembershipId = (int)d[2],
						Schedule = new ScheduleIdentifier { Id = (int)d[3], Model = ScheduleModel.WorkSingleLevel }
					}
			)
			.OrderBy((a, b) => a.Period.D0.CompareTo(b.Period.D0))		//Do not remove this sort
			.ToList();
		}

		/// <summary>
		/// Extend period to closest year boundaries to decrease cache size and increase number of possible hits 
		/// </summary>

		private bool TryGetCachedIntervals(SchedulePeriod period, out List<ScheduledInterval> intervals, out TimeCollection periodToSerialize)
		{
			CachedSchedulePeriod cachedSchedulePeriod = null;
			periodToSerialize = null;
			intervals = null;

			// When an entry exists but misses, periodToSerialize spans both the cached and the
			// requested period, rounded to year bounds, so refilling keeps the earlier coverage.
			// With no entry at all, it is just the rounded request.
			if (scheduleCache.TryGetValue(period.Schedule.Id, out cachedSchedulePeriod))
			{
				if (cachedSchedulePeriod.SerializedPeriod.D0 <= period.Period.D0 && cachedSchedulePeriod.SerializedPeriod.D1 >= period.Period.D1)
				{
					intervals = cachedSchedulePeriod.Intervals;
					return true;
				}
				periodToSerialize = new TimeCollection(RoundCachePeriod(new TimeEntry(
					new[] { cachedSchedulePeriod.SerializedPeriod.D0, period.Period.D0 }.Min(),
					new[] { cachedSchedulePeriod.SerializedPeriod.D1, period.Period.D1 }.Max()))
				);
				return false;
			}
			periodToSerialize = new TimeCollection(RoundCachePeriod(period.Period));
			return false;
		}

		/// <summary>
		/// Moves the start back to 1 January of its year and the end forward to 1 January of the
		/// next year. A bound already on day 1 and an end of MaxValue stay as they are. Example:
		/// day 74 to day 153 of year N becomes day 1 of N to day 1 of N+1.
		/// </summary>
		private TimeEntry RoundCachePeriod(TimeEntry period)
		{
			DateTime d0 = period.D0, d1 = period.D1;

			if (d0.DayOfYear != 1)
				d0 = new DateTime(d0.Year, 1, 1);
			if (d1 != DateTime.MaxValue && d1.DayOfYear != 1)
				d1 = new DateTime(d1.Year + 1, 1, 1);

			return new TimeEntry(d0, d1);
		}

		/// <summary>
		/// Place schedule caching into post commit action so the cache content is valid
		/// </summary>
		private void CacheIntervals(SchedulePeriod period, List<ScheduledInterval> intervals, TimeCollection serializedPeriod)
		{
			// Only the first span of serializedPeriod is kept; TryGetCachedIntervals always builds
			// it with one. The write waits for the post-commit action, takes cacheLock and
			// replaces any entry for the same schedule.
			var cachedPeriod = new CachedSchedulePeriod { Intervals = intervals, Schedule = period.Schedule, SerializedPeriod = serializedPeriod.List[0] };
			QueryContext.PostActions.AddPostCommit(() => {
				lock (cacheLock)
					scheduleCache[cachedPeriod.Schedule.Id] = cachedPeriod;
			}, "Cache_Schedule_" + cachedPeriod.Schedule.Id);
		}

		/// <summary>
		/// Adds topScheduleId under each named set's name, creating the list on first use and
		/// skipping ids already present.
		/// </summary>
		private static void RegisterNamedSetDependencies(int topScheduleId, IEnumerable<DateSetNamed> namedSets)
		{
			lock (cacheLock)
			{
				foreach (var namedSet in namedSets)
				{
					List<int> schedules;
					if (!namedSetDependencies.TryGetValue(namedSet.Name, out schedules))
						namedSetDependencies[namedSet.Name] = schedules = new List<int>();
					if (!schedules.Contains(topScheduleId))
						schedules.Add(topScheduleId);
				}
			}
		}

		public static void InvalidateSchedule(int id)
		{
			lock (cacheLock)
			{
				scheduleCache.Remove(id);

				// The pairs are copied with ToList because keys are removed while iterating. Lists
				// that become empty are dropped.
				foreach (var pair in namedSetDependencies.ToList())
				{
					pair.Value.RemoveAll(i => i == id);
					if (pair.Value.Count == 0)
						namedSetDependencies.Remove(pair.Key);
				}
			}
		}

		private static void InvalidateDateSet(string name)
		{
			List<int> schedules;
			lock (cacheLock)
			{
				// The list is copied because InvalidateSchedule removes ids from it.
				// InvalidateSchedule takes cacheLock again on the same thread, which C# locks
				// allow.
				if (namedSetDependencies.TryGetValue(name, out schedules))
					foreach (int scheduleId in new List<int>(schedules))
						InvalidateSchedule(scheduleId);
			}
		}
		#endregion

		private static IEnumerable<SchedulePeriod> UnionPeriods(IEnumerable<SchedulePeriod> regularPeriods, IEnumerable<SchedulePeriod> substitutes)
		{
			// Joins each side first, then overlays the substitutes on the regular periods.
			return Merge(Union(regularPeriods), Union(substitutes));
		}

		private static IEnumerable<SchedulePeriod> Merge(IEnumerable<SchedulePeriod> background, IEnumerable<SchedulePeriod> foreground)
		{
			var foregroundCollection = new TimeCollection();
			foreach (var period in foreground)
				foregroundCollection.Add(period.Period);
			// With any foreground present, each background period is cut to the parts no
			// foreground covers, and all foreground periods follow unchanged. Example: regular
			// 0–10 with a swap 3–5 yields regular 0–3 and 5–10, then the swap 3–5.
			if (!foregroundCollection.IsEmpty)
			{
				foreach (var bg in background)
					foreach (var inv in foregroundCollection.Inverse(new TimeCollection(bg.Period)).Intersect(new TimeCollection(bg.Period)).List)
						yield return new SchedulePeriod {
							Period = inv,
							Schedule = bg.Schedule
						};
				foreach (var fg in foreground)
					yield return fg;
			}
			else
				foreach (var bg in background)
					yield return bg;
		}

		/// <summary>
		/// Joins runs of periods with the same schedule id where one ends exactly where the next
		/// starts; a gap or a different schedule ends the run. The first period object of a run is
		/// widened in place, so A 0–5 and A 5–9 become A 0–9.
		/// </summary>
		private static IEnumerable<SchedulePeriod> Union(IEnumerable<SchedulePeriod> periods)
		{
			var e = periods.GetEnumerator();
			SchedulePeriod last = null;
			while (e.MoveNext())
			{
				var curr = e.Current;
				if (last != null && last.Schedule.Id == curr.Schedule.Id && last.Period.D1 == curr.Period.D0)
					last.Period = new TimeEntry(last.Period.D0, curr.Period.D1);
				else
				{
					if (last != null)
						yield return last;
					last = curr;
				}
			}
			if (last != null)
				yield return last;
		}

		private static IEnumerable<ScheduledInterval> Intersect(IEnumerable<ScheduledInterval> list, TimeCollection timeCollection)
		{
			// Only a collection of exactly one span is accepted. Kept intervals must overlap that
			// span, and touching only at a bound is not enough.
			if (timeCollection.List.Count != 1)
				throw new ArgumentException(Localization.GetText(Texts.InvalidTimeCollectionFormat));
			foreach (var interval in list)
				if (interval.End > timeCollection.List[0].D0 && interval.Start < timeCollection.List[0].D1)
					yield return interval;
		}
	}
}
