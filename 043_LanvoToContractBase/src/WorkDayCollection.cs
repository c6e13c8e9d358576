/*
 * Limits a set of work days to those whose AccountDate falls in the half-open range [start, end).
 * It yields the days themselves, filtered views given sub-type ids, or all their passes flattened.
 */
using System.Collections.Generic;
using LanvoTo.Contracts;
using System;

namespace LanvoTo.Contract.Base
{
	public class WorkDayCollection : IWorkDayCollection
	{
 		private DateTime start;
		private DateTime end;
		protected List<IWorkDay> collection =  new List<IWorkDay>();

		public WorkDayCollection(DateTime start, DateTime end)
		{
			this.start = start;
			this.end = end;
		}

		public IEnumerable<IWorkDay> WorkDayList()
		{
			return WorkDayList(null);
		}

		public IEnumerable<IWorkDay> WorkDayList(List<int> subTypeIdList)
		{
			foreach (IWorkDay workDay in collection)
			{
				// A day whose AccountDate equals end is excluded, while one equal to start is
				// included.
				if (workDay.AccountDate.CompareTo(start) >= 0)
				{
					if (workDay.AccountDate.CompareTo(end) < 0)
					{
						if (subTypeIdList == null)
						{
							yield return workDay;
						}
						else
						{
							yield return new WorkdayIntervalEnumerator(workDay, subTypeIdList);
						}
					}
				}
			}
		}

		public IEnumerable<T> WorkPassList<T>() where T : IWorkPass
		{
			foreach (IWorkDay wd in collection)
			{
				if (wd.AccountDate.CompareTo(start) >= 0)
				{
					if (wd.AccountDate.CompareTo(end) < 0)
					{
						// Each day's List<T> runs to its end, applying that day's queued changes
						// before the next day is read.
						foreach (T interval in wd.List<T>())
						{
							yield return interval;
						}
					}
				}
			}
		}
	}
}
