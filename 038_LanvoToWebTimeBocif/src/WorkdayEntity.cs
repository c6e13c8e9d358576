/*
 * Plain holder pairing a resource membership id with a date.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
	public class WorkdayEntity
	{
		public int ResourceMembershipId { get; set; }
		public DateTime Date { get; set; }
	}
}
