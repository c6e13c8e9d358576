/*
 * Identifies a schedule by its id together with its model; as a struct it is copied by value.
 */
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	public struct ScheduleIdentifier
	{
		public int Id { get; set; }
		public ScheduleModel Model { get; set; }
	}
}
