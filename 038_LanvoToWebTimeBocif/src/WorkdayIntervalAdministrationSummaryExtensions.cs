/*
 * Combines several workday interval administration summaries into one by summing the approval,
 * self-attest and payroll counters. Attest summaries are merged per organizational unit. The
 * public Merge returns a sole summary unchanged unless an OU filter is given. Otherwise it builds
 * a new summary whose attest list comes from the private Merge, which filters, groups by internal
 * unit id, sums each group and sorts by unit name.
 */
using System;
using PRITANEX.Shared.Orm;
using System.Collections.Generic;
using LanvoTo.WebTime;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
	public static class WorkdayIntervalAdministrationSummaryExtensions
	{
		public static WorkdayIntervalAdministrationSummary Merge(this IEnumerable<WorkdayIntervalAdministrationSummary> summaries)
		{
			return Merge(summaries, null);
		}

		public static WorkdayIntervalAdministrationSummary Merge(this IEnumerable<WorkdayIntervalAdministrationSummary> summaries, int? oufilter)
		{
			// A null input gives null. An empty sequence does not have exactly one item, so it
			// takes the summing branch.
			if (summaries == null)
				return null;

			// With a filter, even a single summary is rebuilt so that its attest list is narrowed
			// to that one unit. The approval, self-attest and payroll counters are still summed
			// over everything.
			if (summaries.Count() != 1 || oufilter != null)
			{
				return new WorkdayIntervalAdministrationSummary
				{
					Approval = new WorkdayIntervalApprovalSummary
					{
						Approved = (int) summaries.Select(s => s.Approval.Approved).Sum(),
						Unapproved = (int) summaries.Select(s => s.Approval.Unapproved).Sum(),
						Approvable = (int) summaries.Select(s => s.Approval.Approvable).Sum(),
						Unapprovable = (int) summaries.Select(s => s.Approval.Unapprovable).Sum(),
					},
					SelfAttest = new WorkdayIntervalSelfAttestSummary
					{
						Attested = (int) summaries.Select(s => s.SelfAttest.Attested).Sum(),
						Unattested = (int) summaries.Select(s => s.SelfAttest.Unattested).Sum(),
						Attestable = (int) summaries.Select(s => s.SelfAttest.Attestable).Sum(),
						Unattestable = (int) summaries.Select(s => s.SelfAttest.Unattestable).Sum(),
					},
					Attest = Merge(summaries.SelectMany(s => s.Attest), oufilter),
					Payroll = new WorkdayIntervalPayrollSummary
					{
						Processed = (int) summaries.Select(s => s.Payroll.Processed).Sum(),
						Unprocessed = (int) summaries.Select(s => s.Payroll.Unprocessed).Sum(),
						Processable = (int) summaries.Select(s => s.Payroll.Processable).Sum(),
						Unprocessable = (int) summaries.Select(s => s.Payroll.Unprocessable).Sum()
					}
				};
			}
			else
			{
				return summaries.FirstOrNull();
			}
		}

		private static WorkdayIntervalAttestSummary[] Merge(IEnumerable<WorkdayIntervalAttestSummary> attests, int? oufilter)
		{
			// For example, attests for unit 7 with Attested 2 and 3 and for unit 9 with Attested 1
			// give two entries, 7 with 5 and 9 with 1. The unit object is taken from the first
			// item of each group.
			return attests
				.Where(a => oufilter == null || a.OrganizationalUnit.Id.ToInternalId().Value == oufilter.Value)
				.Index(a => a.OrganizationalUnit.Id.ToInternalId().Value)
				.Select(ou => new WorkdayIntervalAttestSummary
				{
					Attested = (int) ou.Value.Select(s => s.Attested).Sum(),
					Unattested = (int) ou.Value.Select(s => s.Unattested).Sum(),
					Attestable = (int) ou.Value.Select(s => s.Attestable).Sum(),
					Unattestable = (int) ou.Value.Select(s => s.Unattestable).Sum(),
					OrganizationalUnit = ou.Value.FirstOrNull().OrganizationalUnit
				})
				.OrderBy((a, b) => a.OrganizationalUnit.Name.CompareTo(b.OrganizationalUnit.Name))
				.ToList()
				.ToArray();
		}
	}
}
