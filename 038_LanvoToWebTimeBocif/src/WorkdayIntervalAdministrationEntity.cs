/*
 * Two plain data holders for workday interval administration. One carries a workpass id with its
 * specified flag. The other groups summaries under one membership and organisational unit.
 */
using System.Collections.Generic;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif
{
	public class WorkdayIntervalAdministrationEntity
	{
		public int WorkpassId { get; set; }
		public bool WorkpassId_Specified { get; set; }
	}

	/// <summary>
	/// Identifies one resource membership within one organizational unit.
	/// </summary>
	public class WorkdayIntervalAdministrationSummaryEntity
	{
		public int ResourceMembershipId { get; set; }
		public int OrganizationalUnitId { get; set; }
		/// <summary>
		/// The list is created with the object and has no setter, so callers add to it and never
		/// see null.
		/// </summary>
		public List<WorkdayIntervalAdministrationSummary> Summaries { get; } = new List<WorkdayIntervalAdministrationSummary>();
	}
}
