/*
 * Describes a period worked on a substitute schedule, with the swap reason.
 */
using PRITANEX.Shared.DateSet;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	public class SubstituteSchedulePeriod
	{
		public TimeEntry Period { get; set; }
		public int ResourceMembershipId { get; set; }
		/// <summary>
		/// Either schedule may be absent, so both are nullable.
		/// </summary>
		public ScheduleIdentifier? Attendence { get; set; }
		public ScheduleIdentifier? Supplement { get; set; }
		public SwapReason Reason { get; set; }
	}
}
