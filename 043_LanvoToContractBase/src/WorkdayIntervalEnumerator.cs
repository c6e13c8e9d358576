/*
 * Presents a work day restricted to EffectiveScheduleInterval entries whose IntervalSubTypeId is
 * in a given list. The filter is taken once at construction, so List<T> and Count reflect only
 * that snapshot. State flags, first/last lookups, queued changes and status updates go to the
 * wrapped day, which works on its full pass list.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using PRITANEX.Collections;

namespace LanvoTo.Contract.Base
{
	public class WorkdayIntervalEnumerator : IWorkDay
	{
		private IWorkDay theWorkDay;
		private List<EffectiveScheduleInterval> intervals;
		
		
		public WorkdayIntervalEnumerator(IWorkDay workDay, List<int> subTypeIdList)
		{
			theWorkDay = workDay;
			// ToList reads the wrapped day to its end, so that day's AfterEnumeration runs here.
			// Example: ids {2} over sub-types 1, 2, 2 leave Count at 2.
			intervals = theWorkDay.List<EffectiveScheduleInterval>().Select(i => i).Where(i => subTypeIdList.Contains(i.IntervalSubTypeId)).ToList();
		}

		#region IWorkDay Members

        /// <summary>
        /// IsEmpty and HasForcedCalculation are this wrapper's own flags, not forwarded to the
        /// wrapped day.
        /// </summary>
        public bool IsEmpty { get; set; }
        public bool IsComplete { get { return theWorkDay.IsComplete; } }

        public bool IsViolated { get { return theWorkDay.IsViolated; } }

        public bool IsPartMissing { get { return theWorkDay.IsPartMissing; } }

		public bool HasBorderIntervalWorkPass { get { return theWorkDay.HasBorderIntervalWorkPass; } }

        public bool HasOnlyBorderIntervalWorkPass { get { return theWorkDay.HasOnlyBorderIntervalWorkPass; } }

        public IEnumerable<T> List<T>() where T : IWorkPass
		{
			// The cast of the stored list succeeds only for a T it converts to covariantly, such
			// as EffectiveScheduleInterval itself. Otherwise it throws InvalidCastException.
			foreach (T wp in (IEnumerable<T>)intervals)
			{
				yield return wp;
			}
			AfterEnumeration();
		}

        public bool HasOnlyManualTransactions { get { return theWorkDay.HasOnlyManualTransactions; } }

        public bool HasForcedCalculation { get; set; }
        
        public void ToAdd(IWorkPass interval)
		{
			theWorkDay.ToAdd(interval);
		}

		public void ToRemove(IWorkPass interval)
		{
			theWorkDay.ToRemove(interval);
		}

		public void AfterEnumeration()
		{
			theWorkDay.AfterEnumeration();
		}

		/// <summary>
		/// First and last come from the whole wrapped day, not from the filtered snapshot.
		/// </summary>
		public T GetFirstOrNull<T>() where T : IWorkPass
		{
			return theWorkDay.GetFirstOrNull<T>();
		}

		public T GetLastOrNull<T>() where T : IWorkPass
		{
			return theWorkDay.GetLastOrNull<T>();
		}

		public int Count
		{
			get { return intervals.Count; }
		}

		public DateTime AccountDate
		{
			get { return theWorkDay.AccountDate; }
		}

		public void SetStatus(WorkpassStatus status, ViolationLevel level, string violationDescription)
		{
            theWorkDay.SetStatus(status, level, violationDescription);
		}

		public void SetRegistrationDirection(DateTime registrationTime, RegistrationDirection direction)
		{
			theWorkDay.SetRegistrationDirection(registrationTime, direction);
		}

		public void SetViolationStatus(ViolationType violationType, ViolationLevel violationLevel, string violationDescription)
		{
			theWorkDay.SetViolationStatus(violationType, violationLevel, violationDescription);
		}
		#endregion
	}
}
