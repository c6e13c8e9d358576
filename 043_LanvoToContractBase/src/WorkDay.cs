/*
 * Holds one day's work passes and classifies the day against WorkDayOptions. Passes are added
 * directly with Add, or queued with ToAdd/ToRemove while List<T> is being enumerated.
 * AfterEnumeration applies that queue and re-sorts by start time, and List<T> runs it after
 * yielding its last item. Stored passes are either Interval<T> wrappers, which the typed accessors
 * unwrap to Entry, or objects cast straight to T. Verify sets WorkDayState, which IsComplete,
 * IsViolated and IsPartMissing read. The Set methods push status values down to each contract
 * pass.
 */
using LanvoTo.Contracts;
using System.Collections.Generic;
using System;
using PRITANEX.Collections;

namespace LanvoTo.Contract.Base
{
	public class WorkDay : IWorkDay
	{
		/// <summary>
		/// Taken from the first pass given to Add and never updated afterwards, even if a later
		/// sort puts an earlier pass first.
		/// </summary>
		private DateTime AccountPoint { get; set; }

		List<IWorkPass> intervals = new List<IWorkPass>();
		/// <summary>
		/// Changes requested during enumeration wait here. Changing intervals inside a foreach over
		/// it would throw InvalidOperationException.
		/// </summary>
		List<IWorkPass> toAddList =	new List<IWorkPass>();
		List<IWorkPass> toRemoveList =	new List<IWorkPass>();

		public WorkDay()
		{
			WorkDayState = WorkDayState.Unchecked;
            HasBorderIntervalWorkPass = false;
		}
		
		#region IWorkDay

		/// <summary>
		/// A plain flag, not derived from Count.
		/// </summary>
		public bool IsEmpty { get; set; }
        public bool HasForcedCalculation { get; set; }
        public bool HasBorderIntervalWorkPass { get; set; }

        public bool HasOnlyBorderIntervalWorkPass
        {
            get
            {
                // Example: with the flag set, if every Interval<IContractWorkpassProvider> entry
                // has IsFromBorderInterval true, the result is true; one false entry makes it
                // false. Passes not wrapped that way are not checked.
                if (HasBorderIntervalWorkPass && intervals != null && Count > 0)
                {
                    if (intervals.Any(o => o is Interval<IContractWorkpassProvider> && (o as Interval<IContractWorkpassProvider>).Entry.IsFromBorderInterval == false))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }

        public bool HasOnlyManualTransactions
        {
            get
            {
                if (intervals != null && Count > 0)
                {
                    if (intervals.Any(o => o is Interval<IContractWorkpassProvider> && (o as Interval<IContractWorkpassProvider>).Entry.IsFromManualTransaction == false))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }
        
        public bool IsComplete
		{
            get { return WorkDayState == WorkDayState.OK; }
		}
		public bool IsViolated
		{
            get { return WorkDayState == WorkDayState.NoLunchBreak || WorkDayState == WorkDayState.FreeTimeGap || WorkDayState == WorkDayState.WorkingDayToLong; }
		}
		public bool IsPartMissing
		{
            get { return WorkDayState == WorkDayState.IncompleteWorkPassList_EndMissing || WorkDayState == WorkDayState.IncompleteWorkPassList_FirstMissing; }
		}
		public WorkDayState WorkDayState { get; set; }
		
		public DateTime AccountDate
		{
            get { return AccountPoint; }
		}

		/// <summary>
		/// Unwraps an Interval&lt;T&gt;, otherwise casts directly, which throws
		/// InvalidCastException when neither fits. An empty day gives default(T). GetLastOrNull
		/// works the same way on the last pass.
		/// </summary>
		public T GetFirstOrNull<T>() where T : IWorkPass
		{
			if (intervals.Count > 0)
			{
				if (intervals[0] is Interval<T>)
				{
					return (intervals[0] as Interval<T>).Entry;
				}
				else
				{
					return (T)intervals[0];
				}
			}
			return default(T);
		}

		public T GetLastOrNull<T>() where T : IWorkPass
		{
			int i = intervals.Count - 1;
			if (i >= 0)
			{
				if (intervals[i] is Interval<T>)
				{
					return (intervals[i] as Interval<T>).Entry;
				}
				else
				{
					return (T)intervals[i];
				}
			}
			return default(T);
		}



		public void Add(IWorkPass interval)
		{
			if (intervals.Count == 0)
			{
				AccountPoint = interval.Start;
			}
			intervals.Add(interval);
		}

		/// <summary>
		/// AfterEnumeration runs only if the caller reads past the last item. Breaking out early
		/// leaves queued changes pending.
		/// </summary>
		public System.Collections.Generic.IEnumerable<T> List<T>() where T : IWorkPass
		{
			foreach (IWorkPass interval in intervals)
			{
				if (interval is Interval<T>)
				{
					yield return (interval as Interval<T>).Entry;
				}
				else
				{
					yield return (T)interval;
				}
			}
			AfterEnumeration();
		}




		public void ToAdd(IWorkPass interval)
		{
			toAddList.Add(interval);
		}

		public void ToRemove(IWorkPass interval)
		{
			toRemoveList.Add(interval);
		}

		public void AfterEnumeration()
		{
			foreach (IWorkPass interval in toAddList)
			{
				intervals.Add(interval);
			}
			// Adds run before removes, so a pass both queued to add and queued to remove ends up
			// absent. Remove drops only the first equal entry.
			foreach (IWorkPass interval in toRemoveList)
			{
				intervals.Remove(interval);
			}
			intervals.Sort(delegate(IWorkPass a, IWorkPass b)
			{
				return a.Start.CompareTo(b.Start);
			});
			toAddList = new List<IWorkPass>();
			toRemoveList = new List<IWorkPass>();
		}

		public int Count
		{
			get
			{
				return intervals.Count;
			}
		}

		/// <summary>
		/// Gaps are measured from the end of the previous pass. Example: with a maximum free period
		/// of 1h, a pass ending 12:00 and the next starting 13:30 give a FreeTimeGap. The length
		/// check that follows replaces that state only with WorkingDayToLong. Calling this with
		/// no passes throws, because lastWp is null.
		/// </summary>
		public bool Verify(WorkDayOptions options)
		{
			intervals.Sort(delegate(IWorkPass a, IWorkPass b)
			{
				return a.Start.CompareTo(b.Start);
			});
			IWorkPass wp = null;
			IWorkPass lastWp = null;
			bool freeTimeGap = false;

			foreach (IWorkPass interval in intervals)
			{
				if (wp == null)
				{
					lastWp = wp = interval;
				}
				else
				{
					DateTime dt = interval.Start;
					if (dt.Subtract(lastWp.End) > options.MaxFreePeriodDuringWorkDay)
					{
						WorkDayState = WorkDayState.FreeTimeGap;
						freeTimeGap = true;
					}
					lastWp = interval;
				}
			}
			// Day length is the End of the last-starting pass minus the Start of the first.
			// Example: passes 07:00–11:00 and 12:00–16:30 give 9h30, which must strictly exceed
			// MaxWorkDayLength to count.
			if (lastWp.End.Subtract(wp.Start) > options.MaxWorkDayLength)
			{
				WorkDayState = WorkDayState.WorkingDayToLong;
			}
			else if (!freeTimeGap)
			{
				WorkDayState = WorkDayState.OK;
			}

			return IsComplete;
		}

		public void SetStatus(WorkpassStatus status, ViolationLevel violationLevel, string violationDescription)
		{
			// Looping through List<T> also applies queued changes and re-sorts when the loop
			// finishes.
			foreach (IContractWorkpassProvider interval in List<IContractWorkpassProvider>())
			{
				interval.SetStatus(status);
				interval.SetViolationLevel(violationLevel);
				interval.SetViolationDescription(violationDescription);
			}
		}

		public void SetViolationStatus(ViolationType violationType, ViolationLevel violationLevel, string violationDescription)
		{
			foreach (IContractWorkpassProvider interval in List<IContractWorkpassProvider>())
			{
				interval.SetStatus(WorkpassStatus.Error);
				interval.SetViolationType(violationType);
				interval.SetViolationLevel(violationLevel);
				interval.SetViolationDescription(violationDescription);
			}
		}

		public void SetRegistrationDirection(DateTime registrationTime, RegistrationDirection direction)
		{
			foreach (IContractWorkpassProvider interval in List<IContractWorkpassProvider>())
			{
				Registration[] registrationArray = interval.GetRegistrations();
				Registration registration = 
					registrationArray
						.Where(r => r.Time.Equals(registrationTime))
					.FirstOrNull();

				// Only passes holding a registration at exactly registrationTime get the new
				// direction.
				if (!ReferenceEquals(registration,null) )
				{
					interval.SetRegistrationDirection(registrationTime, direction);
				}
			}
		}
		#endregion IWorkDay
	}
}
