/*
 * Holds the attest state of one workpass and decides which workflow steps may be set or unset:
 * approval, self-attest, attest by each unit on AttestPath, and payroll. Setting a step needs the
 * earlier steps fulfilled, and unsetting one needs the later steps still open. The Assert methods
 * turn the Is checks into ArgumentExceptions with localized texts. Rights are checked at
 * AccountDate, on the resource membership for the workpass's own unit and on the organizational
 * unit otherwise. Attests is the in-memory ledger, kept in step with stored entries by
 * CreateAttestLedgerEntry and DeleteAttestLedgerEntry.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Entities;
using System.Web;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
	public class WorkpassInfo
	{
		/// <summary>
		/// Written as TransactionTime on every ledger entry created through this instance.
		/// </summary>
		private DateTime now;

		public int WorkpassId { get; set; }
		public DateTime AccountDate { get; set; }
		public WorkpassStatus Status { get; set; }
		public bool IsInvalid { get; set; }

		public int ResourceMembershipId { get; set; }
		public int OrganizationalUnitId { get; set; }
		public int CurrentEmployeeId { get; set; }

		public List<AttestantInfo> Attestant { get; set; }
		public List<LanvoTo.Entities.AttestLedger> Attests { get; set; }
		/// <summary>
		/// IsAttestFulfilled checks the entries before a given level, and IsAttestNotFulfilled
		/// checks those after it. The first entry's IsSelfAttest decides whether self-attest is
		/// required.
		/// </summary>
		public List<OUHistory> AttestPath { get; set; }

		/// <summary>
		/// Written only by OnAttestRemoved, and only while it is false, so once true it stays true.
		/// </summary>
		public bool NeedsRecalculation { get; set; }

		public WorkpassInfo(DateTime now)
		{
			this.now = now;
		}

		public bool CanSetApproval => Authorization.TryAssertResourceMembershipRightAt(ResourceMembershipId, RightsAttribute.SetApproval, AccountDate);
		public bool CanUnsetApproval => IsPayrollNotFulfilled && IsAttestNotFulfilled() && IsSelfAttestNotFulfilled && Authorization.TryAssertResourceMembershipRightAt(ResourceMembershipId, RightsAttribute.UnsetApproval, AccountDate);

		public bool CanSetSelfAttest => IsApprovalFulfilled && AttestPath.FirstOrNull().IsSelfAttest && Authorization.TryAssertResourceMembershipRightAt(ResourceMembershipId, RightsAttribute.SetSelfAttest, AccountDate);
		public bool CanUnsetSelfAttest => IsPayrollNotFulfilled && IsAttestNotFulfilled() && Authorization.TryAssertResourceMembershipRightAt(ResourceMembershipId, RightsAttribute.UnsetSelfAttest, AccountDate);

		/// <summary>
		/// Needs approval, self-attest and every attest before unit to be done. For the workpass's
		/// own unit the membership right is checked, and for any other unit the unit right. In both
		/// cases the substitute right is accepted as an alternative.
		/// </summary>
		public bool CanSetAttest(OUHistory unit)
		{
			if (!IsApprovalFulfilled || !IsSelfAttestFulfilled || !IsAttestFulfilled(unit))
				return false;

			if (unit.Oid_OUId == OrganizationalUnitId)
				return Authorization.TryAssertResourceMembershipRightAt(ResourceMembershipId, RightsAttribute.SetAttest, AccountDate) || Authorization.TryAssertResourceMembershipRightAt(ResourceMembershipId, RightsAttribute.SetAttestOnSubstituteOUSituation, AccountDate);
			else
				return Authorization.TryAssertOrganizationalUnitRightAt(unit.Oid_OUId, RightsAttribute.SetAttest, AccountDate) || Authorization.TryAssertOrganizationalUnitRightAt(unit.Oid_OUId, RightsAttribute.SetAttestOnSubstituteOUSituation, AccountDate);

		}

		public bool CanUnsetAttest(OUHistory unit)
		{
			if (!IsPayrollNotFulfilled || !IsAttestNotFulfilled(unit))
				return false;

			// Only an existing attest for the unit can be unset. If several entries match, only
			// the first counts, and its IsDeputy flag picks between the normal and the substitute
			// right.
			var attest = Attests.Where(a => a.Oid_OUId == unit.Oid_OUId && a.Type == AttestDuty.Attest).FirstOrNull();
			if (attest == null)
				return false;
			var deputy = attest.IsDeputy;

			if (unit.Oid_OUId == OrganizationalUnitId)
			{
				if (!deputy)
					return Authorization.TryAssertResourceMembershipRightAt(ResourceMembershipId, RightsAttribute.UnsetAttest, AccountDate);
				else
					return Authorization.TryAssertResourceMembershipRightAt(ResourceMembershipId, RightsAttribute.UnsetAttestOnSubstituteOUSituation, AccountDate);
			}
			else
			{
				if (!deputy)
					return Authorization.TryAssertOrganizationalUnitRightAt(unit.Oid_OUId, RightsAttribute.UnsetAttest, AccountDate);
				else
					return Authorization.TryAssertOrganizationalUnitRightAt(unit.Oid_OUId, RightsAttribute.UnsetAttestOnSubstituteOUSituation, AccountDate);
			}
		}

		public bool CanSetPayroll => IsApprovalFulfilled && IsSelfAttestFulfilled && IsAttestFulfilled() && Authorization.TryAssertOrganizationalUnitRightAt(OrganizationalUnitId, RightsAttribute.SetPayrollState, AccountDate);
		/// <summary>
		/// Unlike the other Can members, unsetting payroll has no precondition on the other steps.
		/// </summary>
		public bool CanUnsetPayroll => Authorization.TryAssertOrganizationalUnitRightAt(OrganizationalUnitId, RightsAttribute.UnsetPayrollState, AccountDate);

		public bool IsPayrollNotFulfilled => !Attests.Any(a => a.Type == AttestDuty.Payroll);
		public bool IsPayrollFulfilled => Attests.Any(a => a.Type == AttestDuty.Payroll);

		public void AssertPayrollNotFulfilled()
		{
			if (!IsPayrollNotFulfilled)
				throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalLockedByPayroll));
		}

		/// <summary>
		/// Scans AttestPath from the end down to just past level, or the whole path when level is
		/// null. It fails on the first attesting unit that has an attest entry. For example, path
		/// A, B, C with level B checks only C. A level not in the path gives -1, so the whole path
		/// is checked.
		/// </summary>
		public bool IsAttestNotFulfilled(OUHistory level = null)
		{
			int startIndex = level != null ? AttestPath.IndexOf(level) : -1;
			for (int i = AttestPath.Count - 1; i > startIndex; i--)
			{
				if (AttestPath[i].IsAttest && Attests.Any(a => a.Oid_OUId == AttestPath[i].Oid_OUId && a.Type == AttestDuty.Attest))
					return false;
			}

			return true;
		}

		public void AssertAttestNotFulfilled(OUHistory attestUnit = null)
		{
			if (!IsAttestNotFulfilled(attestUnit))
				throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalAttestedBySuperiorUnit));
		}

		/// <summary>
		/// Scans the entries before level, or all of them when level is null. It fails on the first
		/// attesting unit with no attest entry. For example, path A, B, C with level C checks B,
		/// then A. A level not in the path gives -1, so nothing is checked and the result is true.
		/// </summary>
		public bool IsAttestFulfilled(OUHistory level = null)
		{
			int startIndex = level != null ? AttestPath.IndexOf(level) : AttestPath.Count;
			for (int i = startIndex - 1; i >= 0; i--)
			{
				if (AttestPath[i].IsAttest && !Attests.Any(a => a.Type == AttestDuty.Attest && a.Oid_OUId == AttestPath[i].Oid_OUId))
					return false;
			}

			return true;
		}

		public void AssertAttestsFulfilled(OUHistory attestUnit)
		{
			if (!IsAttestFulfilled(attestUnit))
				throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalNotAttestedBySubordinateUnit));
		}


		public void AssertSelfAttestNotFulfilled()
		{
			if (!IsSelfAttestNotFulfilled)
				throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalAttestedBySelf));
		}

		/// <summary>
		/// If the first path entry does not call for self-attest, the step counts as done.
		/// Otherwise a SelfAttest entry must exist.
		/// </summary>
		public bool IsSelfAttestFulfilled
		{
			get
			{
				if (!AttestPath.FirstOrNull().IsSelfAttest)
					return true;

				return Attests.Any(a => a.Type == AttestDuty.SelfAttest);
			}
		}

		/// <summary>
		/// This is not the negation of IsSelfAttestFulfilled: it ignores whether self-attest is
		/// required and only looks for a SelfAttest entry.
		/// </summary>
		public bool IsSelfAttestNotFulfilled => !Attests.Any(a => a.Type == AttestDuty.SelfAttest);

		public void AssertSelfAttestFulfilled()
		{
			if (!IsSelfAttestFulfilled)
				throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalNotAttestedBySelf));
		}

		public bool IsApprovalFulfilled
		{
			get    
			{
				// Approved and imported workpasses count as approved. An absent one counts only
				// once an Absent ledger entry exists.
				if (Status == WorkpassStatus.Approved || Status == WorkpassStatus.Imported)
				{
					return true;
				}
				else if (Status == WorkpassStatus.Absent)
				{
					return Attests.Any(a => a.Type == AttestDuty.Absent);
				}
				else
					return false;
			}
		}

		public void AssertApprovalFulfilled()
		{
			if (!IsApprovalFulfilled)
				throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalNeedsApproval));
		}

		/// <summary>
		/// Removes the entry from the in-memory list, deletes the stored entry, then lets
		/// OnAttestRemoved update NeedsRecalculation.
		/// </summary>
		public void DeleteAttestLedgerEntry(LanvoTo.Entities.AttestLedger attestEntry)
		{
			Attests.Remove(attestEntry);
			attestEntry.Delete();
			OnAttestRemoved(attestEntry.Type);
		}

		public bool HasAny(AttestDuty duty)
		{
			return Attests.Any(a => a.Type == duty);
		}

		public bool HasAny(AttestDuty duty, int ou)
		{
			return Attests.Any(a => a.Type == duty && a.Oid_OUId == ou);
		}

		/// <summary>
		/// For an invalid workpass, removing a non-Absent entry sets recalculation once no
		/// non-Absent entries remain. For example, with Absent and Attest entries, removing Attest
		/// leaves only Absent, so NeedsRecalculation becomes true.
		/// </summary>
		private void OnAttestRemoved(AttestDuty removedDuty)
		{
			if(removedDuty != AttestDuty.Absent)
				if (IsInvalid && !NeedsRecalculation)
					NeedsRecalculation = !Attests.Any(a => a.Type != AttestDuty.Absent);
		}

		/// <summary>
		/// Saves the entry and then adds it to Attests, so later checks on this instance see it
		/// without reloading.
		/// </summary>
		public void CreateAttestLedgerEntry(AttestDuty attestDuty, int ouid, bool isDeputy = false)
		{
			var l = QueryContext.Entities.AttestLedger.New();
			l.WorkPassId = WorkpassId;
			l.Type = attestDuty;
			l.TransactionTime = now;
			l.Oid_EmpIdAttestantId = CurrentEmployeeId;
			l.Oid_OUId = ouid;
			l.IsDeputy = isDeputy;
			l.Save();

			Attests.Add(l);
		}
	}

	public class AttestantInfo
	{
		public int EmployeeId { get; set; }
		public int OrganizationalUnitId { get; set; }
		public bool IsDeputy { get; set; }
	}
}
