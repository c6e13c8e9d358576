/*
 * Finds employments whose planned intervals are invalid over a requested view period and queues
 * each for recalculation, with invalid workpasses marked as invalid. EnsurePeriod handles every
 * matching employment that is at least partly valid in the period. The per-employment,
 * per-employee and per-resource-membership entry points go through EnsureFirstInvalid, which acts
 * only on the first match. Both paths read the same four columns through PlanningExpiryValues and
 * turn each row into a PlanningExpiry via PlanningExpiryFactory, whose positional indices must
 * follow that column order. Server settings and organization licensing are loaded lazily into
 * static fields shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using LanvoTo;
using LanvoTo.Bocif;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Payroll;
using LanvoTo.Rule.Absence;
using LanvoTo.Rule.Absence.Sick;
using LanvoTo.Rule.Helpers;
using LanvoTo.Rule.OnCall;

using WorkpassStatus = LanvoTo.Entities.WorkpassStatus;

namespace LanvoTo.WebTime.Bocif
{
    public partial class WorkpassCalculator
    {
        /// <summary>
        /// Static caches filled on first access by Settings and Licence and then kept for the life
        /// of the process, shared by every calculator instance.
        /// </summary>
        private static ServerSettings _settings;
        private static OrganizationLicensing _licence;
        private int _employeeId;
        private int _employmentId;
        private ViewPeriod _invalidPeriod;
        private DateTime _lastWorkpassStart;
        private PointStatistics _stats;
        private int _removed;
        private int _equal;
        private int _touched;
        private int _updated;
        private int _added;
        private List<DateTime> _invalidDays;
        private RecalculationReason _reason;
        private bool _isContractSaveRecalulation;
        private int _contractId;
        private int _resourceMembershipId;
        private InvalidWorkpassPolicy _policy;

        public static INamedDateSetProvider DateSetProvider
        {
            get { return dateSetProvider; }
        }

        public static OrganizationLicensing Licence
        {
            get
            {
                // Queries the first organization resource only while nothing is cached; later
                // reads return the same licensing object without another query.
                if (_licence == null)
                    _licence = EnumerableExtensions.First(Resource.Organization.GetQuery().GetResources()).Licensing;
                return _licence;
            }
        }

        public static ServerSettings Settings
        {
            get
            {
                if (_settings == null)
                    _settings = EnumerableExtensions.First(Resource.ServerSetting.GetQuery().GetResources());
                return _settings;
            }
        }

        public static void EnsurePeriod(ViewPeriod period, bool isEagerCalc = false)
        {
            // Selects employments that are partially valid during the period and whose planned
            // interval period is invalid during it, reading only the id and expiry columns.
            IEnumerable<PlanningExpiry> expiries = QueryContext.Entities.EmploymentOID.LoadDirect(
                PlanningExpiryValues(),
                new PRITANEX.Shared.Orm.Predicate<EmploymentOID.Operands>(o =>
                    o.EmploymentOrNullByOid_EmploymentId.PartiallyValidDuring(period)
                    & o.PlannedIntervalPeriodOrNullByOid_EmploymentId.IsInvalidDuring(period)),
                null,
                null,
                null,
                PlanningExpiryFactory());

            foreach (PlanningExpiry expiry in expiries)
            {
                // In eager mode the whole requested period is recalculated; otherwise the period
                // comes from the stored expiry and the planned interval bounds, and the reason
                // from the expiry alone, any of which may be null.
                EnqueueEmploymentRecalculation(
                    expiry.Id,
                    isEagerCalc ? period : GetPeriodFromExpiry(expiry.ExpiresAt, period, expiry.From, expiry.To),
                    InvalidWorkpassPolicy.MarkAsInvalid,
                    GetReasonFromExpiry(expiry.ExpiresAt));
            }
        }

        public static void EnsurePeriodForResourceMembership(int resourceMembershipId, ViewPeriod period)
        {
            EnsureFirstInvalid(new PRITANEX.Shared.Orm.Predicate<EmploymentOID.Operands>(o =>
                o.ResourceMembershipOIDOrNullByOid_EmploymentId.Id == resourceMembershipId
                & o.PlannedIntervalPeriodOrNullByOid_EmploymentId.IsInvalidDuring(period)), period);
        }

        public static void EnsurePeriodForEmployment(int employmentId, ViewPeriod period)
        {
            EnsureFirstInvalid(new PRITANEX.Shared.Orm.Predicate<EmploymentOID.Operands>(o =>
                o.Id == employmentId
                & o.PlannedIntervalPeriodOrNullByOid_EmploymentId.IsInvalidDuring(period)), period);
        }

        public static void EnsurePeriodForEmployee(int employeeId, ViewPeriod period)
        {
            EnsureFirstInvalid(new PRITANEX.Shared.Orm.Predicate<EmploymentOID.Operands>(o =>
                o.EmpId == employeeId
                & o.PlannedIntervalPeriodOrNullByOid_EmploymentId.IsInvalidDuring(period)), period);
        }

        public static void EnsurePeriodForEmployee(string employmentNr, ViewPeriod period)
        {
            // Resolves the employee number to an employee id through the history record whose To
            // is null, that is the open-ended one, then delegates to the id overload.
            int employeeId = EnumerableExtensions.First(QueryContext.Entities.EmployeeHistory.Load(
                new PRITANEX.Shared.Orm.Predicate<LanvoTo.Entities.EmployeeHistory.Operands>(o =>
                    o.EmpNo == employmentNr & o.To == null))).Oid_EmpId;

            EnsurePeriodForEmployee(employeeId, period);
        }

        private static void EnsureFirstInvalid(PRITANEX.Shared.Orm.Predicate<EmploymentOID.Operands> predicate, ViewPeriod period)
        {
            // FirstOrNull keeps at most one row, so each call enqueues at most one employment, and
            // nothing is queued when no employment matches the predicate.
            PlanningExpiry expiry = EnumerableExtensions.FirstOrNull(QueryContext.Entities.EmploymentOID.LoadDirect(
                PlanningExpiryValues(),
                predicate,
                null,
                1,
                null,
                PlanningExpiryFactory()));

            if (expiry != null)
            {
                EnqueueEmploymentRecalculation(
                    expiry.Id,
                    GetPeriodFromExpiry(expiry.ExpiresAt, period, expiry.From, expiry.To),
                    InvalidWorkpassPolicy.MarkAsInvalid,
                    GetReasonFromExpiry(expiry.ExpiresAt));
            }
        }

        /// <summary>
        /// This column order is the contract with PlanningExpiryFactory: Id, ExpiresAt, From and To
        /// map to indices 0 to 3, so reordering or inserting a column breaks the casts there.
        /// </summary>
        private static EntityValues<EmploymentOID.Operands> PlanningExpiryValues()
        {
            return new EntityValues<EmploymentOID.Operands>(v =>
                v.Id
                | v.PlannedIntervalPeriodOrNullByOid_EmploymentId.ExpiresAt
                | v.PlannedIntervalPeriodOrNullByOid_EmploymentId.From
                | v.PlannedIntervalPeriodOrNullByOid_EmploymentId.To);
        }

        private static TypeFactory<PlanningExpiry> PlanningExpiryFactory()
        {
            // Id is cast to a plain int, while the three dates are cast as nullable, so missing
            // planned-interval values arrive as null instead of failing the cast.
            return new TypeFactory<PlanningExpiry>(d =>
                new PlanningExpiry((int)d[0], (DateTime?)d[1], (DateTime?)d[2], (DateTime?)d[3]));
        }

        /// <summary>
        /// Read-only row holding one employment id with its planned interval expiry and bounds; it
        /// exists only to decide which period and reason to enqueue.
        /// </summary>
        private sealed class PlanningExpiry
        {
            public PlanningExpiry(int id, DateTime? expiresAt, DateTime? from, DateTime? to)
            {
                Id = id;
                ExpiresAt = expiresAt;
                From = from;
                To = to;
            }

            public int Id { get; private set; }
            public DateTime? ExpiresAt { get; private set; }
            public DateTime? From { get; private set; }
            public DateTime? To { get; private set; }
        }
    }
}
