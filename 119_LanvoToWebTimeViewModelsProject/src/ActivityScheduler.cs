/*
 * Computes start, end and time slices for every project activity. Each activity's type is set
 * first. Activities are then ordered so relationship sources come before their targets, and each
 * non-group activity is sliced against the attending time of its first assigned resource. Time
 * handed out is consumed per resource, so activities scheduled earlier get earlier time, and
 * groups then span their descendants. The ResourceScheduler constructor calls BeginAddSlices on
 * every resource schedule, and only the end of Schedule calls the matching EndAddSlices.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using System.Linq;

namespace LanvoTo.WebTime.ViewModels.Project
{
	public class ActivityScheduler
	{
		private DateTime schedulingStart;
		private ResourceScheduler resourceScheduler;
		private RelationshipLookup relationships;
		private IEnumerable<ActivityViewModel> activities;

		/// <summary>
		/// Building the ResourceScheduler already opens slice adding on each resource schedule, so
		/// Schedule should be called to close it.
		/// </summary>
		public ActivityScheduler(ProjectViewModel project, DateTime schedulingStart)
		{
			this.schedulingStart = schedulingStart;
			resourceScheduler = new ResourceScheduler(project.Resources, schedulingStart);
			relationships = new RelationshipLookup(project.Relationships);
			activities = project.Activities;
		}

		public void Schedule()
		{
			foreach (var activity in activities)
				activity.Type = EvaluateActivityType(activity);

			// Order matters twice here: IncomingRelationshipEnd reads each source's End, which
			// must already be computed, and resource time is handed out first come, first served.
			activities = ReorderActivities(activities);

			foreach (var activity in activities.Where(a => a.Type != ActivityType.Grouping))
			{
				activity.Slices = GetActivitySlices(activity);
				// The fallback in GetActivitySlices leaves at least one slice for every activity,
				// so Min and Max have data. An unscheduled activity gets MinValue and MaxValue
				// here.
				activity.Start = activity.Slices.Min(s => s.Start);
				activity.End = activity.Slices.Max(s => s.End);
			}

			// Groups are handled after the leaf activities because they take the earliest start
			// and latest end of their non-group descendants.
			foreach (var group in activities.Where(a => a.Type == ActivityType.Grouping))
			{
				group.Start = group.Descendants.Where(d => d.Type != ActivityType.Grouping).Min(d => d.Start);
				group.End = group.Descendants.Where(d => d.Type != ActivityType.Grouping).Max(d => d.End);
			}

			resourceScheduler.SchedulingComplete();
		}

		/// <summary>
		/// Sorts by priority (highest first), then by index. It then walks the list, and whenever
		/// the current activity has a relationship source that has not yet been passed, moves that
		/// source just before it. Example: sorted A, B with a relationship B→A. At A, B is unseen,
		/// so B moves before A. B has no sources and is marked seen, then A passes, giving B, A.
		/// </summary>
		private IEnumerable<ActivityViewModel> ReorderActivities(IEnumerable<ActivityViewModel> activities)
		{
			var reorderedList = new LinkedList<ActivityViewModel>(activities
				.OrderByDescending(a => a.Priority)
				.ThenBy(a => a.Index)
			).ToLinkedList();
			// Maps each activity to its list node so a source can be moved without searching the
			// list.
			var nodes = reorderedList.GetNodes().ToDictionary(n => n.Value);
			var seen = new HashSet<ActivityViewModel>();

			var current = reorderedList.First;
			while (current != null)
			{
				var incoming = relationships.GetIncomingRelationships(current.Value);
				// Sources of relationships that target an ancestor count too, so a child waits for
				// its parent's predecessors.
				var problem = incoming.FirstOrDefault(d => !seen.Contains(d));

				if (problem != null)
				{
					var node = nodes[problem];
					reorderedList.Remove(node);
					reorderedList.AddBefore(current, node);
					// Continuing from the moved node checks its own sources before it is marked
					// seen.
					current = node;
				}
				else
				{
					seen.Add(current.Value);
					current = current.Next;
				}
			}

			return reorderedList;
		}

		public List<ActivitySliceViewModel> GetActivitySlices(ActivityViewModel activity)
		{
			var slices = new List<ActivitySliceViewModel>();

			// An unscheduled activity becomes one unscheduled slice spanning the whole DateTime
			// range.
			if (activity.Scheduling == ActivitySchedulingModel.None)
			{
				slices.AddUnscheduled(activity, DateTime.MinValue, DateTime.MaxValue);
			}
			else
			{
				// Automatic activities start at the latest End among their relationship sources
				// (including those of ancestors), or at the scheduling start. Manual activities
				// use ManualStart instead.
				var start = relationships.IncomingRelationshipEnd(activity) ?? schedulingStart;

				if (activity.Assignments.Any())
				{
					// Only the first assignment's resource receives time; Percentage is not read
					// here.
					var assignment = activity.Assignments.First();

					IEnumerable<ResourceScheduleIntervalViewModel> intervals = null;
					if (activity.Scheduling == ActivitySchedulingModel.Automatic)
					{
						// A positive length collects that much attending time from start. A zero
						// length (milestone) gets one zero-width interval at start that consumes
						// nothing.
						if (activity.Length > TimeSpan.Zero)
							intervals = resourceScheduler.GetIntervals(assignment.Resource, start, activity.Length);
						else
							intervals = resourceScheduler.GetEmptyInterval(assignment.Resource, start);
					}
					else
					{
						// Manual activities take all attending time between ManualStart and
						// ManualEnd, or a zero-width interval when the end is not after the start.
						if (activity.ManualEnd > activity.ManualStart)
							intervals = resourceScheduler.GetIntervals(assignment.Resource, activity.ManualStart, activity.ManualEnd);
						else
							intervals = resourceScheduler.GetEmptyInterval(assignment.Resource, activity.ManualStart);
					}

					// Enumerating these lazy intervals is what consumes the resource's time.
					foreach (var interval in intervals)
					{
						// Gaps are filled so slices stay contiguous. Example: intervals 8–12 and
						// 13–17 give scheduled 8–12, unscheduled 12–13, scheduled 13–17.
						if (slices.Any() && interval.Start > slices.Last().End)
						{
							slices.AddUnscheduled(activity, slices.Last().End, interval.Start);
						}

						var slice = slices.AddScheduled(activity, interval.Start, interval.End, assignment.Resource);
						// Scheduled slices are also recorded on the resource's own schedule,
						// inside the Begin/EndAddSlices window.
						assignment.Resource.Schedule.AddSlice(slice);
					}
				}

				// With no assignment, or no attending time left, the requested span becomes a
				// single unscheduled slice.
				if (!slices.Any())
				{
					if (activity.Scheduling == ActivitySchedulingModel.Automatic)
						slices.AddUnscheduled(activity, start, start + activity.Length);
					else
						slices.AddUnscheduled(activity, activity.ManualStart, activity.ManualEnd);
				}

				// Pads manual activities so the slices cover at least ManualStart to ManualEnd.
				// Example: ManualStart 9:00 with first attending time at 10:00 prepends
				// unscheduled 9–10.
				if (activity.Scheduling == ActivitySchedulingModel.Manual)
				{
					if (slices.First().Start > activity.ManualStart)
						slices.PrependUnscheduled(activity, activity.ManualStart, slices.First().Start);
					if (slices.Last().End < activity.ManualEnd)
						slices.AddUnscheduled(activity, slices.Last().End, activity.ManualEnd);
				}

			}

			return slices;
		}

		/// <summary>
		/// Check order matters: an unnamed activity not being edited is a Ghost even if it has
		/// children, and a parent is a Grouping even with zero length.
		/// </summary>
		private ActivityType EvaluateActivityType(ActivityViewModel activity)
		{
			if (!activity.IsEditing && string.IsNullOrEmpty(activity.Name))
				return ActivityType.Ghost;
			if (activity.HasChildren)
				return ActivityType.Grouping;
			if (activity.Length == TimeSpan.Zero && activity.Scheduling != ActivitySchedulingModel.None)
				return ActivityType.Milestone;
			return ActivityType.Activity;
		}

		class RelationshipLookup
		{
			private ILookup<ActivityViewModel, RelationshipViewModel> targetLookup;

			public RelationshipLookup(IEnumerable<RelationshipViewModel> relationships)
			{
				// Indexes relationships by target. The lookup returns an empty sequence for
				// activities that are never a target.
				targetLookup = relationships.ToLookup(r => r.Target);
			}

			/// <summary>
			/// Returns the latest source End over relationships targeting the activity or any
			/// ancestor, or null if there are none. Example: sources ending 10:00 and 14:00 give
			/// 14:00.
			/// </summary>
			public DateTime? IncomingRelationshipEnd(ActivityViewModel activity)
			{
				var incoming = activity.AncestorsAndSelf.SelectMany(a => targetLookup[a]).ToList();

				if (incoming.Any())
					return incoming.Select(r => r.Source.End).Max();

				return null;
			}

			public IEnumerable<ActivityViewModel> GetIncomingRelationships(ActivityViewModel activity)
			{
				return activity.AncestorsAndSelf.SelectMany(a => targetLookup[a]).Select(r => r.Source);
			}
		}
	}

	public static class SliceExtensions
	{
		public static ActivitySliceViewModel AddScheduled(this List<ActivitySliceViewModel> slices, ActivityViewModel activity, DateTime start, DateTime end, ResourceViewModel resource)
		{
			var slice = new ActivitySliceViewModel
			{
				Type = ActivitySliceType.Scheduled,
				Start = start,
				End = end,
				Resource = resource,
				Activity = activity,
			};

			slices.Add(slice);

			return slice;
		}

		public static ActivitySliceViewModel AddUnscheduled(this List<ActivitySliceViewModel> slices, ActivityViewModel activity, DateTime start, DateTime end)
		{
			var slice = new ActivitySliceViewModel
			{
				Type = ActivitySliceType.Unscheduled,
				Start = start,
				End = end,
				Activity = activity,
			};

			slices.Add(slice);

			return slice;
		}

		public static ActivitySliceViewModel PrependUnscheduled(this List<ActivitySliceViewModel> slices, ActivityViewModel activity, DateTime start, DateTime end)
		{
			var slice = new ActivitySliceViewModel
			{
				Type = ActivitySliceType.Unscheduled,
				Start = start,
				End = end,
				Activity = activity,
			};

			// Inserting at index 0 keeps the list in time order when padding before the first
			// slice.
			slices.Insert(0, slice);

			return slice;
		} 
	}

	public class ResourceScheduler
	{
		/// <summary>
		/// Reads one resource's attending intervals lazily from the start time on. Intervals read
		/// but not yet usable, and pieces left over from trimming, are kept in available (ordered
		/// by start) for later requests.
		/// </summary>
		class Schedule
		{
			IEnumerator<ResourceScheduleIntervalViewModel> enumerator;
			LinkedList<ResourceScheduleIntervalViewModel> available;
			/// <summary>
			/// End of the last interval read. Once it passes a request's end, no further reading is
			/// needed for that request.
			/// </summary>
			DateTime enumeratorPosition;

			public Schedule(ResourceScheduleViewModel schedule, DateTime start)
			{
				enumerator = schedule
					.GetIntervals(start, DateTime.MaxValue)
					.Where(i => i.Type == ResourceScheduleIntervalType.Attending)
					.GetEnumerator();

				enumeratorPosition = start;

				available = new LinkedList<ResourceScheduleIntervalViewModel>();
			}

			/// <summary>
			/// Keeps available ordered: an empty list takes the interval, an interval after the
			/// last one is appended, and otherwise it goes before the first node it ends before.
			/// </summary>
			private void SaveInterval(ResourceScheduleIntervalViewModel interval)
			{
				if (available.Count == 0)
				{
					available.AddFirst(interval);
					return;
				}

				if (available.Last.Value.End <= interval.Start)
				{
					available.AddLast(interval);
					return;
				}

				for (var node = available.First; node != null; node = node.Next)
				{
					if (interval.End <= node.Value.Start)
					{
						available.AddBefore(node, interval);
						return;
					}
				}
			}

			/// <summary>
			/// Returns and removes the first saved interval overlapping [start, end). Because the
			/// list is ordered, the search stops at the first one starting at or after end.
			/// </summary>
			private ResourceScheduleIntervalViewModel GetSavedIntervalBetween(DateTime start, DateTime end)
			{
				for (var node = available.First; node != null; node = node.Next)
				{
					if (node.Value.Start >= end)
						return null;
					else if (node.Value.End > start)
					{
						available.Remove(node);
						return node.Value;
					}
				}

				return null;
			}

			/// <summary>
			/// Prefers saved time, then reads ahead. An interval starting at or after end is saved
			/// and ends the request, and intervals ending by start are saved for later. The chosen
			/// interval is trimmed to start, length and end, with the trimmed parts saved. Example:
			/// start 9:00, length 2h, attending 8–17 gives 8–9 and 11–17 saved, and 9–11 returned.
			/// </summary>
			private ResourceScheduleIntervalViewModel GetNext(DateTime start, TimeSpan length, DateTime end)
			{
				var result = GetSavedIntervalBetween(start, end);

				if (result == null && enumeratorPosition >= end)
					return null;

				while (result == null)
				{

					if (!enumerator.MoveNext())
						return null;

					enumeratorPosition = enumerator.Current.End;

					if (enumerator.Current.Start >= end)
					{
						SaveInterval(enumerator.Current);
						return null;
					}
					else if (enumeratorPosition <= start)
					{
						SaveInterval(enumerator.Current);
					}
					else
					{
						result = enumerator.Current;
					}
				}

				// Trim off any extra time
				if (result.Start < start)
				{
					var split = result.SplitAt(start);
					SaveInterval(split[0]);
					result = split[1];
				}

				if (result.Length > length)
				{
					var split = result.SplitAfter(length);
					SaveInterval(split[1]);
					result = split[0];
				}

				if (result.End > end)
				{
					var split = result.SplitAt(end);
					SaveInterval(split[1]);
					result = split[0];
				}

				return result;
			}

			/// <summary>
			/// Start never advances because returned pieces leave the pool; the loop stops when the
			/// length is used up or no attending time remains.
			/// </summary>
			public IEnumerable<ResourceScheduleIntervalViewModel> GetIntervals(DateTime start, TimeSpan length)
			{
				while (length.Ticks > 0)
				{
					var interval = GetNext(start, length, DateTime.MaxValue);
					if (interval == null)
						break;
					yield return interval;
					length -= interval.Length;
				}
			}

			public IEnumerable<ResourceScheduleIntervalViewModel> GetIntervals(DateTime start, DateTime end)
			{
				while (true)
				{
					// TimeSpan.MaxValue disables length trimming, so only end limits each piece.
					var interval = GetNext(start, TimeSpan.MaxValue, end);
					if (interval == null)
						break;
					yield return interval;
				}
			}
		}

		/// <summary>
		/// Resources passed to GetIntervals must be ones given to the constructor; other resources
		/// are not keys.
		/// </summary>
		Dictionary<ResourceViewModel, Schedule> activeSchedules;

		public DateTime Start { get; private set; }

		public ResourceScheduler(IEnumerable<ResourceViewModel> resources, DateTime start) {
			Start = start;
			activeSchedules = resources.ToDictionary(r => r, r => new Schedule(r.Schedule, start));

			foreach (var resource in resources)
				resource.Schedule.BeginAddSlices();
		}

		public IEnumerable<ResourceScheduleIntervalViewModel> GetIntervals(ResourceViewModel resource, DateTime start, TimeSpan length)
		{
			return activeSchedules[resource].GetIntervals(start, length);
		}

		public IEnumerable<ResourceScheduleIntervalViewModel> GetIntervals(ResourceViewModel resource, DateTime start, DateTime end)
		{
			return activeSchedules[resource].GetIntervals(start, end);
		}

		/// <summary>
		/// Consumes nothing from the resource, so a milestone still gets one zero-length scheduled
		/// slice.
		/// </summary>
		public IEnumerable<ResourceScheduleIntervalViewModel> GetEmptyInterval(ResourceViewModel resource, DateTime time)
		{
			yield return new ResourceScheduleIntervalViewModel
			{
				Start = time,
				End = time,
				Type = ResourceScheduleIntervalType.Attending,
			};
		}

		public void SchedulingComplete()
		{
			foreach (var resource in activeSchedules.Keys)
				resource.Schedule.EndAddSlices();
		}
	}
}
