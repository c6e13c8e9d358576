using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Handler for workday intervals: reads Workpass rows for a resource membership, employment or
    /// organisational unit over the view period and attaches registrations, resulting intervals,
    /// account transactions and administration data to each.
    /// </summary>
    public class WorkdayIntervalEntityHandler : ManagedEntityHandler<Entities.Workpass, WorkdayInterval, IdentifierResourceFilter>
    {
        /// <summary>
        /// Picks the resource membership of a workpass that is valid on its account date; a null
        /// From or To counts as open-ended, and To is exclusive.
        /// </summary>
        private static readonly Func<Entities.Workpass.Operands, Entities.ResourceMembership.Operands> getResourceMembership = wp =>
            wp.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.WithFilter(r => 
                (r.From.IsNull() | r.From <= wp.AccountDate) & 
                (r.To.IsNull() | r.To > wp.AccountDate));

        public WorkdayIntervalEntityHandler()
        {
            // A single workpass is only found when a resource membership filter is present and the
            // request carries a time; otherwise the loader yields null.
            Loader = new EntityLoader { LoadByOther = r => ResourceMembershipId.HasValue && r.TimeSpecified ? 
                                        QueryContext.Entities.Workpass.Load(o => o.ResourceMembershipId == ResourceMembershipId & 
                                                                                 o.AccountDate == r.Time).FirstOrNull() :
                                        null};
        }

        private int? ResourceMembershipId => QueryContext.ViewFilter.GetFilter<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id;
        private int? EmploymentId         => QueryContext.ViewFilter.GetFilter<EmploymentOID, Employment, IdentifierResourceFilter>(Resource.Employment).Id;
        public  int? OrganizationalUnitId => QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).InternalId;

        /// <summary>
        /// A null collection is ignored; each item is created or updated on its own, in input
        /// order.
        /// </summary>
        public override void UpdateCollection(IEnumerable<WorkdayInterval> workdayIntervals)
        {
            if (workdayIntervals != null)
                foreach (var resource in workdayIntervals)
                {
                    CreateOrUpdate(resource);
                }
        }

        #region CreateUpdateDelete

        protected override void UpdateEntity(WorkdayInterval resource, Entities.Workpass entity)
        {
            // Narrows the handler filter to this workpass before the administration data is
            // written, so the administration handler works against the right workday.
            Filter.Id.Set(entity.Id.Value);

            // Only the administration part is persisted here; a null Administration leaves stored
            // administration data untouched.
            if (resource.Administration != null) Resource.WorkdayIntervalAdministration.CreateOrUpdate(resource.Administration);
        }

        protected override void DeleteEntity(WorkdayInterval resourceToDelete, Entities.Workpass entityToDelete)
        {
            Filter.Id.Set(entityToDelete.Id);
        }
        #endregion

        #region query
        /// <summary>
        /// The filter is chosen by precedence: resource membership first, then employment, then a
        /// single organisational unit, then the full unit tree, and finally every workpass in the
        /// view period.
        /// </summary>
        public override EntityHandler<Entities.Workpass, WorkdayInterval, IdentifierResourceFilter>.EntityQuery GetQuery()
        {
            // Column order in the selection must match the indexes read in the TypeFactory below;
            // adding or moving a column shifts every d[n] cast.
            return new WorkdayIntervalEntityQuery
            {
                Query = QueryContext.Entities.Workpass.Load<Workpass>(v =>
                   v.Id | v.AccountDate | v.IsInvalid | v.Status | v.ErrorText | v.ViolationType | 
                   v.ResourceMembershipId | getResourceMembership(v).Oid_OUId | v.Type | v.ViolationLevel, 

                    ResourceMembershipId.HasValue ? o => o.ResourceMembershipId == ResourceMembershipId.Value &
                                                         o.AccountDate.IsNotNull() &
                                                         o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) :

                    ResourceContext.EmploymentId != null ? o => o.ResourceMembershipOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value &
                                                                o.AccountDate.IsNotNull() &
                                                                o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) :

                    OrganizationalUnitId != null && !ResourceContext.IsFullOrganizationalUnitTreeQuery ? o =>
                            getResourceMembership(o).PartiallyValidDuring(QueryContext.ViewPeriod) &
                            getResourceMembership(o).Oid_OUId == OrganizationalUnitId.Value &
                            o.AccountDate.IsNotNull() & o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) :

                    OrganizationalUnitId != null && ResourceContext.IsFullOrganizationalUnitTreeQuery ? o =>
                            getResourceMembership(o).PartiallyValidDuring(QueryContext.ViewPeriod) &
                            getResourceMembership(o).Oid_OUId.In(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint) &
                            o.AccountDate.IsNotNull() &
                            o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) :

                    (PRITANEX.Shared.Orm.Predicate<Entities.Workpass.Operands>)(o =>
                            o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) &
                            getResourceMembership(o).PartiallyValidDuring(QueryContext.ViewPeriod)
                    ), null, null, null, new TypeFactory<Workpass>(d => new Workpass
                            {
                                Id = (int)d[0],
                                AccountDate = (DateTime)d[1],
                                IsInvalid = (bool)d[2],
                                Status = (WorkpassStatus)d[3],
                                ErrorText = (string)d[4],
                                ViolationType = (ViolationType)d[5],
                                ResourceMembershipId = (int)d[6],
                                OrganizationalUnitId = (int?)d[7],
                                IsEmpty = (WorkpassType)d[8] == WorkpassType.Empty,
                                ViolationLevel = (ViolationLevel)d[9],
                            }), null),

                RegistrationQuery = QueryContext.ViewFilter.TryGetQuery<Entities.Registration, Registration, ResourceFilter>(Resource.Registration),
                ResultingIntervalQuery = QueryContext.ViewFilter.TryGetQuery<Entities.ResultingIntervals, ScheduleInterval, ResourceFilter>(Resource.ResultingInterval),
                AccountTransactionQuery = QueryContext.ViewFilter.TryGetQuery<Entities.AccountLedger, AccountTransaction, ResourceFilter>(Resource.AccountTransaction),
                AdministrationQuery = QueryContext.ViewFilter.TryGetQuery<WorkdayIntervalAdministrationEntity, WorkdayIntervalAdministration, ResourceFilter>(Resource.WorkdayIntervalAdministration),
            };
        }

        /// <summary>
        /// Flat projection of a Workpass row, holding only the columns selected in GetQuery.
        /// </summary>
        public class Workpass
        {
            public int Id { get; set; }
            public DateTime AccountDate { get; set; }
            public bool IsInvalid { get; set; }
            public WorkpassStatus Status { get; set; }
            public string ErrorText { get; set; }
            public ViolationType ViolationType { get; set; }
            public int ResourceMembershipId { get; set; }
            public int? OrganizationalUnitId { get; set; }
            public bool IsEmpty { get; set; }
            public ViolationLevel ViolationLevel { get; set; }

            /// <summary>
            /// Builds an entity carrying the identity fields only; ViolationLevel is set to
            /// NoViolation here, not copied from the loaded value.
            /// </summary>
            public Entities.Workpass GetWorkpass()
            {
                var result = QueryContext.Entities.Workpass.New();
                result.SetValue(Entities.Workpass.Op.Id.PropertyIndex, Id);
                result.AccountDate = AccountDate;
                result.ResourceMembershipId = ResourceMembershipId;
                result.Type = IsEmpty ? WorkpassType.Empty : WorkpassType.Regular;
                result.ViolationLevel = ViolationLevel.NoViolation;
                return result;
            }
        }

        public class WorkdayIntervalEntityQuery : EntityQuery
        {
            public IEnumerable<Workpass> Query { get; set; }
            public EntityHandler<Entities.Registration, Registration, ResourceFilter>.EntityQuery RegistrationQuery { get; set; }
            public EntityHandler<Entities.ResultingIntervals, ScheduleInterval, ResourceFilter>.EntityQuery ResultingIntervalQuery { get; set; }
            public EntityHandler<Entities.AccountLedger, AccountTransaction, ResourceFilter>.EntityQuery AccountTransactionQuery { get; set; }
            public EntityHandler<WorkdayIntervalAdministrationEntity, WorkdayIntervalAdministration, ResourceFilter>.EntityQuery AdministrationQuery { get; set; }

            /// <summary>
            /// Evaluated once per query object: a full report query by a user holding the global
            /// read/write time rights for the whole view period sees every workpass without
            /// per-membership checks.
            /// </summary>
            private bool getAllWorkpasses =
                QueryContext.IsFullReportQuery && Authorization.TryAssertGlobalRightDuring(RightsAttribute.ReadWriteTimeRightsInformation, QueryContext.ViewPeriod);

            /// <summary>
            /// Results are ordered by account date and each workday carries only the child records
            /// keyed to its workpass id.
            /// </summary>
            protected override IEnumerable<KeyValuePair<Entities.Workpass, WorkdayInterval>> GetResultsInternal()
            {
                // Each workpass is kept when the user can read transaction data on its membership
                // or when the global right above applies.
                var workpasses = Query
                    .Where(w => Authorization.TryAssertResourceMembershipRight(w.ResourceMembershipId, RightsAttribute.ReadResourceTransactionData) ||
                                getAllWorkpasses)
                    .ToList();
                // In-memory sort, so output order does not depend on the order the store returns
                // rows.
                workpasses.Sort((a, b) => a.AccountDate.CompareTo(b.AccountDate));

                // Registrations without a workpass id are grouped under long.MaxValue so they
                // never match a real workpass.
                var registrationByWorkpass = // each kind only when included (the payroll exports (064) leave registrations out, reports take only transactions)
                    (RegistrationQuery?.GetResults()).EmptyIfNull()
                    .ToListDictionary(r => r.Key.WorkPassId ?? long.MaxValue, r => r.Value);
                var resultingIntervalsByWorkpass =
                    (ResultingIntervalQuery?.GetResults()).EmptyIfNull()
                    .ToListDictionary(i => i.Key.WorkPassId, i => i.Value);
                var accountTransactionsByWorkpass =
                    (AccountTransactionQuery?.GetResults()).EmptyIfNull()
                    .ToListDictionary(t => t.Key.WorkPassId, t => t.Value);
                // A plain dictionary, so at most one administration entry per workpass is
                // expected; a duplicate key throws.
                var administrationByWorkpass =
                    (AdministrationQuery?.GetResults()).EmptyIfNull()
                    .ToDictionary(a => a.Key.WorkpassId, a => a.Value);

                foreach (var workpass in workpasses)
                {
                    var result = new WorkdayInterval();
                    result.Time = workpass.AccountDate;
                    result.TimeSpecified = true;
                    // The list dictionaries are indexed directly here, while administration data
                    // is looked up with ContainsKey and falls back to null.
                    result.Registrations = registrationByWorkpass[workpass.Id].ToArray();
                    result.ResultingIntervals = resultingIntervalsByWorkpass[workpass.Id].ToArray();
                    result.AccountTransactions = accountTransactionsByWorkpass[workpass.Id].ToArray();
                    result.Administration = administrationByWorkpass.ContainsKey(workpass.Id) ?
                        administrationByWorkpass[workpass.Id] :
                        null;
                    result.Status = workpass.Status.ToWorkdayStatus();
                    result.ViolationDescription = workpass.ErrorText;
                    result.ViolationType = workpass.ViolationType.ToResource();
                    result.ViolationLevel = workpass.ViolationLevel.ToResource();
                    // The key is a freshly built entity rather than the loaded one, so only the
                    // fields set in GetWorkpass are available to callers.
                    yield return new KeyValuePair<Entities.Workpass, WorkdayInterval>(workpass.GetWorkpass(), result);
                }
            }
        }
        #endregion
    }
}
