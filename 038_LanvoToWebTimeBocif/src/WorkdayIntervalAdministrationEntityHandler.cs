/*
 * Lets callers read and change the approval stages recorded for workpasses on one account date:
 * approval, self attest, unit attest and payroll. On write, CreateEntity resolves the resource
 * membership and calls LoadWorkpass, which loads the workpasses, their attest ledger entries, the
 * organizational unit path and, optionally, the current employee's attestor memberships in one
 * batch. CreateEntity then passes each requested stage to its Update method. Each Update method
 * checks rights and the prerequisite stages before it creates or deletes an attest ledger entry.
 * DeleteCollection removes the approval entries of one workpass. GetQuery builds deferred ledger,
 * workpass and unit history queries for the current view filter, and the nested query class joins
 * them into one resource per workpass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using PRITANEX.Localization;
using LanvoTo.Transformations;

using Operator = PRITANEX.Shared.Orm.Operator;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Writes come in through CreateEntity and DeleteCollection, and reads through GetQuery and its
    /// nested query type; the entity side carries only the workpass id.
    /// </summary>
    public class WorkdayIntervalAdministrationEntityHandler : ManagedEntityHandler<WorkdayIntervalAdministrationEntity, WorkdayIntervalAdministration, ResourceFilter>
    {
        /// <summary>
        /// Chooses how UpdateAttests decides who may attest a unit. When true, LoadWorkpass loads
        /// the current employee's attestor memberships, and an attest needs a matching membership
        /// for that unit. When false, as declared here, only rights checks decide and
        /// WorkpassInfo.Attestant stays null.
        /// </summary>
        static bool UseAdministrationMembership = false;
        /// <summary>
        /// The ledger queries in GetQuery join in the attestant employee so that GetEmployee can
        /// read the name and login, while the exclude below leaves that employee's password and
        /// details out of the load.
        /// </summary>
        static Include<LanvoTo.Entities.AttestLedger.Operands> include = (i => i.Oid_EmpIdAttestant);
        static Exclude<LanvoTo.Entities.AttestLedger.Operands> exclude = (e => e.Oid_EmpIdAttestant.Password | e.Oid_EmpIdAttestant.Details);
        /// <summary>
        /// Selects the resource membership record that is valid on the workpass's account date:
        /// From is null or on or before the date, and To is null or strictly after it. A record
        /// ending on the account date itself is therefore skipped, while one starting on that date
        /// is used. Its Oid_OUId is the unit that the workpass is attested under.
        /// </summary>
        static Func<Entities.Workpass.Operands, Entities.ResourceMembership.Operands> getResourceFromWorkpass = (v => v.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.WithFilter(f => (f.From.IsNull() | f.From <= v.AccountDate) & (f.To.IsNull() | f.To > v.AccountDate)));
        /// <summary>
        /// The membership id taken from the current view filter; null when the filter has no
        /// membership id, and CreateEntity then needs the resource to name one.
        /// </summary>
        private int? ResourceMembershipId
        {
            get { return QueryContext.ViewFilter.GetFilter<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id; }
        }
        /// <summary>
        /// The internal unit id from the view filter; GetQuery uses it to scope reads to one unit
        /// or to its descendants.
        /// </summary>
        private int? OrganizationalUnitId
        {
            get { return QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).InternalId; }
        }
        /// <summary>
        /// The view filter on WorkdayInterval is typed on the workpass entity, so this id is a
        /// workpass id; DeleteCollection requires it.
        /// </summary>
        private int? WorkdayIntervalId
        {
            get { return QueryContext.ViewFilter.GetFilter<Entities.Workpass, WorkdayInterval, IdentifierResourceFilter>(Resource.WorkdayInterval).Id; }
        }
        /// <summary>
        /// A membership given in the resource is created or updated first and takes precedence over
        /// one in the view filter; with neither, or without WorkdayIntervalTime, the call throws
        /// ValueMissingException. Returns an entity holding the first loaded workpass id.
        /// </summary>
        protected override WorkdayIntervalAdministrationEntity CreateEntity(WorkdayIntervalAdministration resource)
        {
            int resourceMembershipId;
            if (resource.Resource != null)
                resourceMembershipId = Resource.ResourceMembership.CreateOrUpdate(resource.Resource);
            else if (ResourceMembershipId != null)
                resourceMembershipId = ResourceMembershipId.Value;
            else
                throw ValueMissingException.ForResource<WorkdayIntervalAdministration>("Resource");

            if (!resource.WorkdayIntervalTimeSpecified)
                throw ValueMissingException.ForResource<WorkdayIntervalAdministration>("WorkdayIntervalTime");

            // The flag accumulates over all workpasses and stages, so one notification covers the
            // whole request.
            var anyUpdate = false;
            List<WorkpassInfo> workpasses = LoadWorkpass(resourceMembershipId, resource.WorkdayIntervalTime);

            // For each workpass the stages are applied in a fixed order: approval, self attest,
            // unit attests, payroll. A stage left null in the request is not touched.
            foreach (var wp in workpasses)
            {
                if (resource.Approval != null)
                    anyUpdate = UpdateApproval(wp, resource.Approval) || anyUpdate;
                if (resource.SelfAttest != null)
                    anyUpdate = UpdateSelfAttest(wp, resource.SelfAttest) || anyUpdate;
                if (resource.Attest != null)
                    anyUpdate = UpdateAttests(wp, resource.Attest) || anyUpdate;
                if (resource.Payroll != null)
                    anyUpdate = UpdatePayroll(wp, resource.Payroll) || anyUpdate;

                // A workpass that reports it needs recalculation is invalidated only for its own
                // account date, and marked invalid rather than removed.
                if (wp.NeedsRecalculation)
                {
                    WorkpassCalculator.InvalidatePeriodForResourceMembership(resourceMembershipId, new ViewPeriod(wp.AccountDate, wp.AccountDate), InvalidWorkpassPolicy.MarkAsInvalid);
                }
            }

            // Sent only when at least one ledger entry was created or deleted; the period spans
            // the single requested day.
            if (anyUpdate)
                Notify.SubResourceUpdated<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter, WorkdayIntervalAdministrationEntity, WorkdayIntervalAdministration, ResourceFilter>(Resource.ResourceMembership, resourceMembershipId, this, new ViewPeriod(resource.WorkdayIntervalTime, resource.WorkdayIntervalTime));

            // LoadWorkpass throws when it finds no workpass, so FirstOrNull returns a real
            // workpass here.
            return new WorkdayIntervalAdministrationEntity { WorkpassId = workpasses.FirstOrNull().WorkpassId };
        }
        /// <summary>
        /// Only two cases change anything: setting when no approval entry exists, and unsetting
        /// when one does. Asking for the state already recorded returns false with no rights check.
        /// Returns true after a ledger entry is created or deleted.
        /// </summary>
        private bool UpdateApproval(WorkpassInfo workpass, WorkdayIntervalApproval approval)
        {
            if (!approval.IsFulfilledSpecified)
                throw ValueMissingException.ForResource<WorkdayIntervalApproval>("IsFulfilled");

            var approvalEntry = workpass.Attests.Where(a => a.Type == AttestDuty.Approval).FirstOrNull();
            if (approval.IsFulfilled && approvalEntry == null)
            {
                // Approval only applies to workpasses with violations, which matches GetApproval
                // returning null for any other status.
                if (workpass.Status != WorkpassStatus.Violations)
                    throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalStatusMustBeViolationForApproval));

                // The right is checked on the membership at the workpass's account date, not at
                // the current time.
                Authorization.AssertResourceMembershipRightAt(workpass.ResourceMembershipId, RightsAttribute.SetApprovalToFulfilled, workpass.AccountDate);

                workpass.CreateAttestLedgerEntry(AttestDuty.Approval, workpass.OrganizationalUnitId);
                return true;
            }
            else if (!approval.IsFulfilled && approvalEntry != null)
            {
                Authorization.AssertResourceMembershipRightAt(workpass.ResourceMembershipId, RightsAttribute.RemoveApprovalFulfilled, workpass.AccountDate);

                // An approval cannot be removed while self attest, a unit attest or payroll is
                // still recorded, so stages come off from the last one backwards.
                workpass.AssertSelfAttestNotFulfilled();
                workpass.AssertAttestNotFulfilled();
                workpass.AssertPayrollNotFulfilled();

                workpass.DeleteAttestLedgerEntry(approvalEntry);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same set and unset rule as UpdateApproval. The first entry of the attest path decides
        /// whether self attest applies, and an empty path throws even when the request would change
        /// nothing.
        /// </summary>
        private bool UpdateSelfAttest(WorkpassInfo workpass, WorkdayIntervalSelfAttest selfAttest)
        {
            if (!selfAttest.IsFulfilledSpecified)
                throw ValueMissingException.ForResource<WorkdayIntervalSelfAttest>("IsFulfilled");

            var selfAttestEntry = workpass.Attests.Where(a => a.Type == AttestDuty.OwnAttest).FirstOrNull();
            var ouHistory = workpass.AttestPath.FirstOrNull();
            if (ouHistory == null)
                throw new ArgumentException(Localization.GetText(Texts.InvalidAttestPath));

            if (selfAttest.IsFulfilled && selfAttestEntry == null)
            {
                // Checked before the unit and status checks, so a caller without the right gets an
                // authorization failure even for a workpass that needs no self attest.
                Authorization.AssertResourceMembershipRightAt(workpass.ResourceMembershipId, RightsAttribute.SetOwnAttestToFulfilled, workpass.AccountDate);

                if (!ouHistory.IsSelfAttest)
                    throw new ArgumentException(Localization.GetText(Texts.OrganizationalUnitNotSelfAttestUnit));
                // An irrelevant workpass needs no attest, so setting one is refused; unsetting an
                // existing entry is still allowed here.
                if (workpass.Status == WorkpassStatus.Irrelevant)
                    throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalAttestNotNeded));

                workpass.AssertApprovalFulfilled();

                workpass.CreateAttestLedgerEntry(AttestDuty.OwnAttest, workpass.OrganizationalUnitId);
                return true;
            }
            else if (!selfAttest.IsFulfilled && selfAttestEntry != null)
            {
                // Removing a self attest is blocked while a unit attest or payroll is recorded;
                // approval may stay.
                Authorization.AssertResourceMembershipRightAt(workpass.ResourceMembershipId, RightsAttribute.RemoveOwnAttestFulfilled, workpass.AccountDate);
                workpass.AssertAttestNotFulfilled();
                workpass.AssertPayrollNotFulfilled();

                workpass.DeleteAttestLedgerEntry(selfAttestEntry);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Each request element names a unit, which must be on the workpass's attest path and
        /// marked as an attest unit. Returns true when any element created or deleted a ledger
        /// entry.
        /// </summary>
        private bool UpdateAttests(WorkpassInfo workpass, WorkdayIntervalAttest[] attests)
        {
            var anyUpdate = false;
            foreach(var attest in attests)
            {
                if(!attest.IsFulfilledSpecified)
                    throw ValueMissingException.ForResource<WorkdayIntervalAttest>("IsFulfilled");
                if(attest.OrganizationalUnit == null)
                    throw ValueMissingException.ForResource<WorkdayIntervalAttest>("OrganizationalUnit");

                // Converts the request's unit identifier to the internal id that ledger and
                // history rows carry in Oid_OUId.
                var ou = attest.OrganizationalUnit.Id.ToInternalId().Value;
                // The existing entry is matched on both unit and type, so every attest unit on the
                // path has its own ledger entry.
                var existingAttestEntry = workpass.Attests.Where(a => a.Oid_OUId == ou && a.Type == AttestDuty.OuAttest).FirstOrNull();
                var ouHistory = workpass.AttestPath.Where(p => p.Oid_OUId == ou).FirstOrNull();
                if (ouHistory == null)
                    throw new ArgumentException(Localization.GetText(Texts.OrganizationalUnitNotInAttestPath));
                if (!ouHistory.IsAttest)
                    throw new ArgumentException(Localization.GetText(Texts.OrganizationalUnitNotAttestUnit));
                // This check runs before the requested direction is known, so on an irrelevant
                // workpass removing an attest is refused as well.
                if (workpass.Status == WorkpassStatus.Irrelevant)
                    throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalAttestNotNeded));

                if (attest.IsFulfilled && existingAttestEntry == null)
                {
                    // Decides whether the attest is recorded as a deputy attest. It uses the
                    // administration membership when the switch is on, the membership rights for
                    // the workpass's own unit, or unit rights for any other unit. The regular
                    // right is tried before the deputy right, so a user who holds both records a
                    // regular attest.
                    var isDeputy = false;
                    if (UseAdministrationMembership)
                    {
                        var administration = workpass.Attestant.Where(a => a.EmployeeId == workpass.CurrentEmployeeId && a.OrganizationalUnitId == ou).FirstOrNull();
                        if (administration == null)
                            throw new ArgumentException(Localization.GetText(Texts.UserIsNotAttestant));

                        if(administration.IsDeputy)
                            Authorization.AssertOrganizationalUnitRightAt(ou, RightsAttribute.SetAttestToFulfilledDeputy, workpass.AccountDate);
                        else
                            Authorization.AssertOrganizationalUnitRightAt(ou, RightsAttribute.SetAttestToFulfilled, workpass.AccountDate);

                        isDeputy = administration.IsDeputy;
                    }
                    else if (ou == workpass.OrganizationalUnitId)
                    {
                        // The Try variants return false instead of throwing, which lets the deputy
                        // right be tried next; only when both fail is UnauthorizedAccessException
                        // thrown.
                        if (Authorization.TryAssertResourceMembershipRightAt(workpass.ResourceMembershipId, RightsAttribute.SetAttestToFulfilled, workpass.AccountDate))
                            isDeputy = false;
                        else if (Authorization.TryAssertResourceMembershipRightAt(workpass.ResourceMembershipId, RightsAttribute.SetAttestToFulfilledDeputy, workpass.AccountDate))
                            isDeputy = true;
                        else
                            throw new UnauthorizedAccessException(Localization.GetText(Texts.UserIsNotAttestant));
                    }
                    else
                    {
                        if (Authorization.TryAssertOrganizationalUnitRightAt(ou, RightsAttribute.SetAttestToFulfilled, workpass.AccountDate))
                            isDeputy = false;
                        else if(Authorization.TryAssertOrganizationalUnitRightAt(ou, RightsAttribute.SetAttestToFulfilledDeputy, workpass.AccountDate))
                            isDeputy = true;
                        else
                            throw new UnauthorizedAccessException(Localization.GetText(Texts.UserIsNotAttestant));
                    }

                    // All prerequisite assertions run after the rights check and before the entry
                    // is written; this call receives this unit's path entry, while payroll passes
                    // null.
                    workpass.AssertAttestsFulfilled(ouHistory);
                    workpass.AssertSelfAttestFulfilled();
                    workpass.AssertApprovalFulfilled();

                    // The deputy flag is stored on the entry, and on removal it decides which
                    // removal right is required.
                    workpass.CreateAttestLedgerEntry(AttestDuty.OuAttest, ou, isDeputy);
                    anyUpdate = true;
                }
                else if (!attest.IsFulfilled && existingAttestEntry != null)
                {
                    // The removal right depends on whether the stored entry was a deputy attest,
                    // and on whether the unit is the workpass's own unit (membership rights) or
                    // another unit (unit rights).
                    if (ou == workpass.OrganizationalUnitId)
                    {
                        if (existingAttestEntry.IsDeputy)
                            Authorization.AssertResourceMembershipRightAt(workpass.ResourceMembershipId, RightsAttribute.RemoveAttestFulfilledDeputy, workpass.AccountDate);
                        else
                            Authorization.AssertResourceMembershipRightAt(workpass.ResourceMembershipId, RightsAttribute.RemoveAttestFulfilled, workpass.AccountDate);
                    }
                    else if (existingAttestEntry.IsDeputy)
                        Authorization.AssertOrganizationalUnitRightAt(ou, RightsAttribute.RemoveAttestFulfilledDeputy, workpass.AccountDate);
                    else
                        Authorization.AssertOrganizationalUnitRightAt(ou, RightsAttribute.RemoveAttestFulfilled, workpass.AccountDate);

                    // A unit attest cannot be removed while payroll is recorded, nor while the
                    // path-dependent check for this unit's entry fails.
                    workpass.AssertAttestNotFulfilled(ouHistory);
                    workpass.AssertPayrollNotFulfilled();

                    workpass.DeleteAttestLedgerEntry(existingAttestEntry);
                    anyUpdate = true;
                }
            }
            return anyUpdate;
        }
        /// <summary>
        /// Payroll rights are checked on the workpass's own unit at its account date. Setting
        /// requires every earlier stage; unsetting needs only the right. Returns true only when a
        /// ledger entry changed.
        /// </summary>
        private bool UpdatePayroll(WorkpassInfo workpass, WorkdayIntervalPayroll payroll)
        {
            if (!payroll.IsProcessedSpecified)
                throw ValueMissingException.ForResource<WorkdayIntervalPayroll>("IsProcessed");

            var payrollEntry = workpass.Attests.Where(a => a.Type == AttestDuty.Payroll).FirstOrNull();
            if (payroll.IsProcessed && payrollEntry == null)
            {
                Authorization.AssertOrganizationalUnitRightAt(workpass.OrganizationalUnitId, RightsAttribute.SetPayrollToProcessed, workpass.AccountDate);

                workpass.AssertAttestsFulfilled(null);
                workpass.AssertSelfAttestFulfilled();
                workpass.AssertApprovalFulfilled();

                workpass.CreateAttestLedgerEntry(AttestDuty.Payroll, workpass.OrganizationalUnitId);
                return true;
            }
            else if (!payroll.IsProcessed && payrollEntry != null)
            {
                Authorization.AssertOrganizationalUnitRightAt(workpass.OrganizationalUnitId, RightsAttribute.DeleteProcessedPayroll, workpass.AccountDate);

                workpass.DeleteAttestLedgerEntry(payrollEntry);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Loads the workpasses of one membership whose account date equals the given time exactly,
        /// together with their context. The four queries share one database batch and are
        /// materialized inside it. Throws when no workpass matches.
        /// </summary>
        private List<WorkpassInfo> LoadWorkpass(int resourceId, DateTime time)
        {
            // Captured once so that every WorkpassInfo built below shares the same reference time.
            var now = DateTime.Now;
            using (var batch = QueryContext.Entities.Database.BeginBatch())
            {
                // The factory reads columns by position, so d[0] to d[5] must follow the selector
                // order: id, account date, status, invalid flag, membership id, unit id. Adding a
                // column means shifting these indices.
                var workpass = QueryContext.Entities.Workpass.Load(
                    v => v.Id | v.AccountDate | v.Status | v.IsInvalid | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
                    o => o.ResourceMembershipId == resourceId & o.AccountDate == time,
                    m: new TypeFactory<WorkpassInfo>(d => new WorkpassInfo(now) { WorkpassId = (int)d[0], AccountDate = (DateTime)d[1], Status = (WorkpassStatus)d[2], IsInvalid = (bool)d[3], ResourceMembershipId = (int)d[4], OrganizationalUnitId = (int)d[5] })
                    );

                // Unit history valid at the requested time; it feeds the history tree built below.
                var organizationalUnitHistory = QueryContext.Entities.OUHistory.Load(
                    o => ((IHistoryOperands)o).ValidAt(time)
                    );

                // Ledger entries for every workpass of this membership on that date, all types;
                // they are split by workpass id further down.
                var workpassAttestLedger = QueryContext.Entities.AttestLedger.Load(
                    o => o.WorkPass.AccountDate == time & o.WorkPass.ResourceMembershipId == resourceId
                    );

                // Loaded only when the switch is on, filtered to the current employee's attestor
                // memberships that are valid for some part of the requested instant.
                var workpassAttestant = UseAdministrationMembership ? QueryContext.Entities.OUAdministrationMembership.Load(
                    v => v.Oid_EmpId | v.Oid_OUId | v.IsDeputy,
                    o => o.Oid_Emp.Id == Authorization.CurrentEmployeeId & o.Type == LanvoTo.Entities.AdministrationDuty.Attestor & ((IHistoryOperands)o).PartiallyValidDuring(time, time),
                    m: new TypeFactory<AttestantInfo>(d => new AttestantInfo { EmployeeId = (int)d[0], OrganizationalUnitId = (int)d[1], IsDeputy = (bool)d[2] })) : null;

                var workpassList = workpass.ToList();
                // An empty result ends the request with a localized not-found message, before any
                // stage is applied.
                if (workpassList.Count == 0)
                    throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalNotFound));

                // The path is built once, from the first workpass's unit, and every loaded
                // workpass shares this same list.
                var organizationalUnitHistoryList = HistoryTree.Create<int, OUHistory>(organizationalUnitHistory, OrganizationalUnitHistoryTreeValueProvider.Instance).GetParentsAndSelfAt(workpassList.FirstOrNull().OrganizationalUnitId, time).ToList();
                var workpassAttestLedgerList = workpassAttestLedger.ToList();
                var workpassAttestantList = workpassAttestant != null ? workpassAttestant.ToList() : null;

                foreach (var w in workpassList)
                {
                    w.AttestPath = organizationalUnitHistoryList;
                    // Each workpass gets only its own ledger entries, matched on WorkPassId.
                    w.Attests = workpassAttestLedgerList.Where(a => a.WorkPassId == w.WorkpassId).ToList();
                    w.Attestant = workpassAttestantList;
                    w.CurrentEmployeeId = Authorization.CurrentEmployeeId.Value;
                }

                return workpassList;
            }
        }
    
        /// <summary>
        /// Requires the workpass id from the view filter and otherwise throws
        /// ValueMissingException. After the checks below it deletes only the approval entries of
        /// that workpass; other stages stay as they are.
        /// </summary>
        public override  void DeleteCollection()
        {
            if (WorkdayIntervalId != null)
            {
                var workpassId = WorkdayIntervalId.Value;
                // Only id, account date and membership are loaded, which is all that the rights
                // check and the ledger checks below need.
                var workpasses = QueryContext.Entities.Workpass.Load(
                    v => v.Id | v.AccountDate | v.ResourceMembershipOrNull.Id,
                    o => o.Id == workpassId,
                    m: new TypeFactory<WorkpassInfo>(d => new WorkpassInfo(DateTime.Now) { WorkpassId = (int)d[0], AccountDate = (DateTime)d[1], ResourceMembershipId = (int)d[2] })
                    ).ToList();

                // The removal right is asserted per workpass on its own account date before
                // anything is deleted.
                // An approval cannot be removed while any later stage is still recorded.
                foreach (var wp in workpasses)
                {
                    Authorization.AssertResourceMembershipRightAt(wp.ResourceMembershipId, RightsAttribute.RemoveApprovalFulfilled, wp.AccountDate);
                    // All ledger types are loaded so the later-stage checks can see self attest,
                    // unit attest and payroll entries.
                    wp.Attests = QueryContext.Entities.AttestLedger.Load(o => o.WorkPassId == workpassId).ToList();
                    if (wp.Attests.Any(a => a.Type == AttestDuty.Approval))
                    {
                        wp.AssertSelfAttestNotFulfilled();
                        // No attest path is loaded here, so any unit attest counts.
                        if (wp.Attests.Any(a => a.Type == AttestDuty.Attest))
                            throw new ArgumentException(Localization.GetText(Texts.WorkdayIntervalAttestedBySuperiorUnit));
                        wp.AssertPayrollNotFulfilled();
                    }
                }

                // The filter removes approval entries only; when the workpass has no approval,
                // nothing matches and nothing is deleted.
                QueryContext.Entities.AttestLedger.Delete(o => o.WorkPassId == WorkdayIntervalId.Value & o.Type == AttestDuty.Approval);
                return;
            }

            throw ValueMissingException.ForResource<WorkdayIntervalAdministration>("WorkdayInterval");
        }

        /// <summary>
        /// Picks the read scope in priority order: a membership filter, then the employment in the
        /// resource context, then a unit filter (one unit or its descendants), else every workpass
        /// in the view period. Each branch sets a ledger query and a workpass query limited to the
        /// view period. Unit history for the period is added in every case, and all three queries
        /// are consumed later by GetResultsInternal.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            // Indices match the five-column workpass selectors below: id, account date, status,
            // membership id, unit id. There is no invalid flag here, unlike LoadWorkpass.
            var workpassInfoFilter = new TypeFactory<WorkpassInfo>(d => new WorkpassInfo(DateTime.Now) { WorkpassId = (int)d[0], AccountDate = (DateTime)d[1], Status = (WorkpassStatus)d[2], ResourceMembershipId = (int)d[3], OrganizationalUnitId = (int)d[4] });

            var query = new WorkdayIntervalAdministrationEntityQuery();

            if (ResourceMembershipId != null)
            {
                // Ledger and workpass queries are joined by workpass id in GetResultsInternal, so
                // ledger rows whose workpass is not in the workpass query never show up.
                query.Query = QueryContext.Entities.AttestLedger.Load(
                    o => o.WorkPassOrNull.ResourceMembershipId == ResourceMembershipId.Value & o.WorkPassOrNull.AccountDate.IsNotNull() & o.WorkPassOrNull.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
                    include: include, exclude: exclude
                    );

                // Only workpasses whose membership record on their account date has a unit are
                // returned, so each one has a unit to build its attest path from.
                query.WorkpassQuery = QueryContext.Entities.Workpass.Load(
                    v => v.Id | v.AccountDate | v.Status | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
                    o => o.ResourceMembershipId == ResourceMembershipId.Value & getResourceFromWorkpass(o).Oid_OUId.IsNotNull() & o.AccountDate.IsNotNull() & o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
                    m: workpassInfoFilter
                    );
            }
            else if (ResourceContext.EmploymentId != null)
            {
                query.Query = QueryContext.Entities.AttestLedger.Load(
                    o => o.WorkPassOrNull.ResourceMembershipId.IsNotNull() & o.WorkPassOrNull.ResourceMembershipOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value & o.WorkPassOrNull.AccountDate.IsNotNull() & o.WorkPassOrNull.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
                    include: include, exclude: exclude
                    );

                query.WorkpassQuery = QueryContext.Entities.Workpass.Load(
                    v => v.Id | v.AccountDate | v.Status | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
                    o => o.ResourceMembershipOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value & getResourceFromWorkpass(o).Oid_OUId.IsNotNull() & o.AccountDate.IsNotNull() & o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
                    m: workpassInfoFilter
                    );
            }
            else if (OrganizationalUnitId != null)
            {
                // Without a full tree query only workpasses attested directly under this unit are
                // read; otherwise the filter's DescendantHint list widens the scope.
                if (!ResourceContext.IsFullOrganizationalUnitTreeQuery)
                {
                    query.Query = QueryContext.Entities.AttestLedger.Load(
                        o => o.WorkPassOrNull.AccountDate.IsNotNull() & o.WorkPassOrNull.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) & o.WorkPassOrNull.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == OrganizationalUnitId.Value,
                        include: include, exclude: exclude
                        );

                    query.WorkpassQuery = QueryContext.Entities.Workpass.Load(
                        v => v.Id | v.AccountDate | v.Status | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
                        o => getResourceFromWorkpass(o).Oid_OUId == OrganizationalUnitId.Value & o.AccountDate.IsNotNull() & o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
                        m: workpassInfoFilter
                        );
                }
                else if (ResourceContext.IsFullOrganizationalUnitTreeQuery)
                {
                    // The ledger side matches the membership record's unit against DescendantHint
                    // without a date condition, while the workpass side uses the record valid on
                    // the account date; the join on workpass id still limits the output to the
                    // workpasses selected.
                    query.Query = QueryContext.Entities.AttestLedger.Load(
                        o => o.WorkPassOrNull.AccountDate.IsNotNull() & o.WorkPassOrNull.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) & o.WorkPassOrNull.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId.In(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint),
                        include: include, exclude: exclude
                        );

                    query.WorkpassQuery = QueryContext.Entities.Workpass.Load(
                        v => v.Id | v.AccountDate | v.Status | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
                        o => getResourceFromWorkpass(o).Oid_OUId.In(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint) & o.AccountDate.IsNotNull() & o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
                        m: workpassInfoFilter
                        );
                }
            }
            else
            {
                query.Query = QueryContext.Entities.AttestLedger.Load(
                    o => o.WorkPassOrNull.AccountDate.IsNotNull() & o.WorkPassOrNull.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
                    include: include, exclude: exclude
                );

                query.WorkpassQuery = QueryContext.Entities.Workpass.Load(
                    v => v.Id | v.AccountDate | v.Status | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
                    o => getResourceFromWorkpass(o).Oid_OUId.IsNotNull() & o.AccountDate.IsNotNull() & o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
                    m: workpassInfoFilter
                );
            }

            // History that is valid for any part of the view period, so that each workpass's path
            // can be resolved on its own account date.
            query.OrganizationalUnitQuery = QueryContext.Entities.OUHistory.Load(
                o => o.PartiallyValidDuring(QueryContext.ViewPeriod)
            );

            return query;
        }

        /// <summary>
        /// Holds the three deferred sequences built by GetQuery. GetResultsInternal materializes
        /// them and lazily yields one entity and resource pair per workpass.
        /// </summary>
        public class WorkdayIntervalAdministrationEntityQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.AttestLedger> Query { get; set; }
            public IEnumerable<WorkpassInfo> WorkpassQuery { get; set; }
            public IEnumerable<OUHistory> OrganizationalUnitQuery { get; set; }

            protected override IEnumerable<KeyValuePair<WorkdayIntervalAdministrationEntity, WorkdayIntervalAdministration>> GetResultsInternal()
            {
                // Groups ledger entries by workpass id so each workpass can look up its entries in
                // one step.
                var attestsDictionary = Query.ToListDictionary(a => a.WorkPassId);
                var ouHistory = HistoryTree.Create<int, OUHistory>(OrganizationalUnitQuery, OrganizationalUnitHistoryTreeValueProvider.Instance);

                foreach(var workpassInfo in WorkpassQuery.ToList())
                {
                    // Unlike LoadWorkpass, the path is resolved separately for each workpass, on
                    // its own unit and account date.
                    workpassInfo.AttestPath = ouHistory.GetParentsAndSelfAt(workpassInfo.OrganizationalUnitId, workpassInfo.AccountDate).ToList();
                    // A workpass without ledger entries gets an empty list, so the Get methods
                    // below report every stage as not fulfilled.
                    workpassInfo.Attests = (attestsDictionary.TryGetValue2(workpassInfo.WorkpassId) ?? new List<LanvoTo.Entities.AttestLedger>()).ToList();

                    // Stages that do not apply come back null from their Get method and are left
                    // out of the resource; payroll is always present.
                    var resource = new WorkdayIntervalAdministration
                    {
                        Resource = new ResourceMembership { Id = workpassInfo.ResourceMembershipId.ToIdentifierArray() },
                        WorkdayIntervalTime = workpassInfo.AccountDate,
                        WorkdayIntervalTimeSpecified = true,
                        Payroll = GetPayroll(workpassInfo),
                        Attest = GetAttests(workpassInfo, ouHistory),
                        SelfAttest = GetSelfAttest(workpassInfo),
                        Approval = GetApproval(workpassInfo)
                    };
                    var entity = new WorkdayIntervalAdministrationEntity
                    {
                        WorkpassId = workpassInfo.WorkpassId,
                        WorkpassId_Specified = true
                    };
                    
                    yield return new KeyValuePair<WorkdayIntervalAdministrationEntity, WorkdayIntervalAdministration>(entity, resource);
                }
            }
            /// <summary>
            /// Returns null unless the status is Violations; otherwise fulfilled means an approval
            /// ledger entry exists. The permission flag comes from CanSetApproval when the approval
            /// is open and from CanUnsetApproval when it is set. A fulfilled approval also carries
            /// the transaction time and the approver.
            /// </summary>
            private WorkdayIntervalApproval GetApproval(WorkpassInfo workpassInfo)
            {
                if (workpassInfo.Status == WorkpassStatus.Violations)
                {
                    var approvalEntry = workpassInfo.Attests.Where(a => a.Type == AttestDuty.Approval).FirstOrNull();
                    if (approvalEntry == null)
                    {
                        return new WorkdayIntervalApproval
                        {
                            IsFulfilled = false,
                            IsFulfilledSpecified = true,
                            CanChangeFulfillment = workpassInfo.CanSetApproval,
                            CanChangeFulfillmentSpecified = true
                        };
                    }
                    else
                    {
                        return new WorkdayIntervalApproval
                        {
                            IsFulfilled = true,
                            IsFulfilledSpecified = true,
                            CanChangeFulfillment = workpassInfo.CanUnsetApproval,
                            CanChangeFulfillmentSpecified = true,
                            Time = approvalEntry.TransactionTime,
                            TimeSpecified = true,
                            Approver = new Approver
                            {
                                Employee = GetEmployee(approvalEntry.Oid_EmpIdAttestant)
                            }
                        };
                    }
                }
                else
                    return null;
            }
            /// <summary>
            /// Returns null for an irrelevant workpass, or when the first unit on the attest path
            /// is not a self attest unit. An empty path throws, which stops the enumeration of all
            /// remaining results.
            /// </summary>
            private WorkdayIntervalSelfAttest GetSelfAttest(WorkpassInfo workpassInfo)
            {
                if (workpassInfo.Status == WorkpassStatus.Irrelevant)
                    return null;

                var attestOU = workpassInfo.AttestPath.FirstOrNull();
                if (attestOU == null)
                    throw new ArgumentException(Localization.GetText(Texts.InvalidAttestPath));

                if (attestOU.IsSelfAttest)
                {
                    var selfAttestEntry = workpassInfo.Attests.Where(a => a.Type == AttestDuty.OwnAttest).FirstOrNull();
                    if (selfAttestEntry == null)
                    {
                        return new WorkdayIntervalSelfAttest
                        {
                            IsFulfilled = false,
                            IsFulfilledSpecified = true,
                            CanChangeFulfillment = workpassInfo.CanSetSelfAttest,
                            CanChangeFulfillmentSpecified = true
                        };
                    }
                    else
                    {
                        // A self attest is always reported as non-deputy, whatever the ledger
                        // entry holds.
                        return new WorkdayIntervalSelfAttest
                        {
                            IsFulfilled = true,
                            IsFulfilledSpecified = true,
                            CanChangeFulfillment = workpassInfo.CanUnsetSelfAttest,
                            CanChangeFulfillmentSpecified = true,
                            Time = selfAttestEntry.TransactionTime,
                            TimeSpecified = true,
                            SelfAttestant = new WorkdayAdministrator
                            {
                                IsDeputy = false,
                                Employee = GetEmployee(selfAttestEntry.Oid_EmpIdAttestant)
                            }
                        };
                    }
                }
                else
                    return null;
            }
            /// <summary>
            /// Builds one element per attest unit on the path, each matched to that unit's own
            /// ledger entry. Path lists the parent names from GetParentsAt, without the unit
            /// itself. Returns null rather than an empty array when the path has no attest unit,
            /// and also for an irrelevant workpass.
            /// </summary>
            private WorkdayIntervalAttest[] GetAttests(WorkpassInfo workpassInfo, HistoryTree<int, OUHistory> tree)
            {
                if (workpassInfo.Status == WorkpassStatus.Irrelevant)
                    return null;

                var result = new List<WorkdayIntervalAttest>();
                foreach (var ou in workpassInfo.AttestPath.Where(o => o.IsAttest))
                {
                    var attestEntry = workpassInfo.Attests.Where(a => a.Type == AttestDuty.OuAttest && a.Oid_OUId == ou.Oid_OUId).FirstOrNull();
                    var organizationalUnit = new OrganizationalUnit
                    {
                        Id = ou.Oid_OUId.ToIdentifierArray(),
                        Name = ou.Name,
                        Path = tree.GetParentsAt(ou.Oid_OUId, workpassInfo.AccountDate).Select(o => o.Name).ToArray()
                    };
                    if (attestEntry == null)
                    {
                        result.Add(new WorkdayIntervalAttest
                        {
                            IsFulfilled = false,
                            IsFulfilledSpecified = true,
                            CanChangeFulfillment = workpassInfo.CanSetAttest(ou),
                            CanChangeFulfillmentSpecified = true,
                            OrganizationalUnit = organizationalUnit
                        });
                    }
                    else
                    {
                        result.Add(new WorkdayIntervalAttest
                        {
                            IsFulfilled = true,
                            IsFulfilledSpecified = true,
                            CanChangeFulfillment = workpassInfo.CanUnsetAttest(ou),
                            CanChangeFulfillmentSpecified = true,
                            OrganizationalUnit = organizationalUnit,
                            Time = attestEntry.TransactionTime,
                            TimeSpecified = true,
                            Attestant = new WorkdayAdministrator
                            {
                                IsDeputy = attestEntry.IsDeputy,
                                Employee = GetEmployee(attestEntry.Oid_EmpIdAttestant)
                            }
                        });
                    }
                }
                if (result.Count > 0)
                    return result.ToArray();
                else
                    return null;
            }
            /// <summary>
            /// Unlike the other stages, payroll is reported for every status. Its presence is
            /// decided only by a payroll ledger entry, and the permission flag comes from
            /// CanSetPayroll or CanUnsetPayroll.
            /// </summary>
            private WorkdayIntervalPayroll GetPayroll(WorkpassInfo workpassInfo)
            {
                var payrollEntry = workpassInfo.Attests.Where(a => a.Type == AttestDuty.Payroll).FirstOrNull();
                if (payrollEntry == null)
                {
                    return new WorkdayIntervalPayroll
                    {
                        IsProcessed = false,
                        IsProcessedSpecified = true,
                        CanChangeIsProcessed = workpassInfo.CanSetPayroll,
                        CanChangeIsProcessedSpecified = true
                    };
                }
                else
                {
                    return new WorkdayIntervalPayroll
                    {
                        IsProcessed = true,
                        IsProcessedSpecified = true,
                        CanChangeIsProcessed = workpassInfo.CanUnsetPayroll,
                        CanChangeIsProcessedSpecified = true,
                        Time = payrollEntry.TransactionTime,
                        TimeSpecified = true,
                        PayrollAdministrator = new WorkdayAdministrator
                        {
                            IsDeputy = payrollEntry.IsDeputy,
                            Employee = GetEmployee(payrollEntry.Oid_EmpIdAttestant)
                        }
                    };
                }
            }
            /// <summary>
            /// Maps the attestant employee that the ledger query joined in through the include; the
            /// password and details excluded there are not read.
            /// </summary>
            private Employee GetEmployee(EmployeeOID entity)
            {
                return new Employee
                {
                    Id = ((int)entity.Id).ToIdentifierArray(),
                    Name = new EmployeeName
                    {
                        FirstName = entity.FirstName,
                        MiddleName = entity.MiddleName,
                        LastName = entity.LastName
                    },
                    Login = new EmployeeLogin
                    {
                        LoginName = entity.LoginName
                    }
                };
            }
        }
    }
}
