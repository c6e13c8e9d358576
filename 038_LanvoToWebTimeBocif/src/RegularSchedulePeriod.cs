/*
 * Gives, for a period of one resource membership, the absence, attendance and supplement schedules
 * that apply.
 */
using PRITANEX.Shared.DateSet;

namespace LanvoTo.WebTime.Bocif
{
	public class RegularSchedulePeriod
	{
		public TimeEntry Period { get; set; }
		public int ResourceMembershipId { get; set; }
		public ScheduleIdentifier Absence { get; set; }
		public ScheduleIdentifier Attendence { get; set; }
		public ScheduleIdentifier Supplement { get; set; }
	}
}
