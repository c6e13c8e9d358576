/*
 * Ties a time entry to the on-call schedule one resource membership works in it.
 */
using PRITANEX.Shared.DateSet;

namespace LanvoTo.WebTime.Bocif
{
	public class OnCallSchedulePeriod
	{
		public TimeEntry Period { get; set; }
		public int ResourceMembershipId { get; set; }
		public ScheduleIdentifier Schedule { get; set; }
	}
}
