/*
 * Plain data holder pairing an Employee and report date with a TimeSpan of hours and the time,
 * activity and project codes and names.
 */
namespace LanvoTo.Export.File
{
	using System;
	using LanvoTo.WebTime.Bocif;

	internal class VismaProjectTimePost
	{
		public Employee Employee { get; set; }
		public DateTime DateOfReport { get; set; }
		public string TimeCode { get; set; }
		public string ActivityCode { get; set; }
		public string ActivityName { get; set; }
		public TimeSpan SumOfHours { get; set; }
		public string ProjectCode { get; set; }
		public string ProjectName { get; set; }
	}
}
