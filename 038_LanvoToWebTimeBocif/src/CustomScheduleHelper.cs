/*
 * Schedule-model helper for custom schedules that stores nothing: Create saves no data and returns
 * false with the affected period set to Always, Delete does nothing, and Get ignores the stored
 * schedule and returns a new empty CustomSchedule.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif
{
	public class CustomScheduleHelper : ScheduleModelHelper
	{
		public override bool Create(PlannedSchedule schedule, int parentScheduleId, bool isNew, out ViewPeriod affectedPeriod)
		{
			affectedPeriod = ViewPeriod.Always;
			return false;
		}

		public override void Delete(int parentScheduleId)
		{
		}

		public override PlannedSchedule Get(LanvoTo.Entities.Schedule schedule, Dictionary<int, ScheduleIntervalType> types)
		{
			return GetEmpty();
		}

		public override PlannedSchedule GetEmpty()
		{
			return new CustomSchedule();
		}

		public override LanvoTo.Entities.ScheduleModel Model
		{
			get { return LanvoTo.Entities.ScheduleModel.CustomSchedule; }
		}

		public override Type Type
		{
			get { return typeof(CustomSchedule); }
		}
	}
}
