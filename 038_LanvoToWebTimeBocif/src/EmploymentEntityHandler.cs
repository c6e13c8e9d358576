/*
 * Maps the Employment web resource onto the employment entity and its period-bounded history rows,
 * covering lookup, create, update, delete and read queries. The constructor hands the base handler
 * loader delegates and external-identifier callbacks. CreateEntity and UpdateEntity first write
 * the employment row, then use EmploymentHistoryTable to record contract, cost-centre and
 * weekly-hours values per period, and then raise notifications. Filter.Id is set to the entity's
 * id before nested resource calls are made. GetQuery picks one employment load from the request
 * context and wraps it, with sibling resource queries, in an EmploymentEntityQuery that builds
 * rights-filtered results.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Linq;

using PRITANEX.Logger;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

using LanvoTo.Entities;
using LanvoTo.Transformations;
using System.Collections;

namespace LanvoTo.WebTime.Bocif
{
    public class EmploymentEntityHandler : ManagedEntityHandler<EmploymentOID, Employment, IdentifierResourceFilter>
    {
        static Log _log = LogHandler.CreateLogger("resource.employment");

        /// <summary>
        /// Eager-load specification passed to every EmploymentOID load in this handler. It adds the
        /// history rows, the external-id rows and each external id's system, so
        /// ExternalIdentifiers.Current and the result builder can read those navigations on loaded
        /// employments.
        /// </summary>
        Include<EmploymentOID.Operands> include = new Include<EmploymentOID.Operands>(i =>
            i.EmploymentOrNullByOid_EmploymentId
            & i.EmploymentExternalIdOrNullByOid_EmploymentId
            & i.EmploymentExternalIdOrNullByOid_EmploymentId.ExternalSystemOrNull
        );

        public EmploymentEntityHandler()
        {
            // The base handler uses these delegates to find an existing entity, either by internal
            // id, by any of a set of external identifiers, or by the employee in the resource
            // context.
            Loader = new  EntityLoader()
            {
                 LoadById = (id) => { return QueryContext.Entities.EmploymentOID.Load(o => o.Id == id, include).FirstOrNull(); },

                 LoadByExternalId = ids => QueryContext.Entities.EmploymentOID.Load(o => o.EmploymentExternalIdOrNullByOid_EmploymentId.ExternalIdentifierIn(ids), include),

                 LoadByOther = (r) =>
                 {
                     // With no employee in context this route yields null, meaning no match.
                     // Otherwise it returns the first employment of that employee, so an employee
                     // with several employments resolves to whichever one the load returns first.
                     if (!ResourceContext.EmployeeId.HasValue)
                         return null;

                     return QueryContext.Entities.EmploymentOID
                         .Load(o => o.EmpId == ResourceContext.EmployeeId, include)
                         .FirstOrNull();
                 }
            };

            GetIdentifiers = resource => resource.Id;

            // Current turns stored external-id rows into Identifiers, with the external system's
            // name as Source. Load finds one row by value and system id. Delete removes this
            // employment's row for one system. Create appends a new row to the employment's
            // collection.
            ExternalIdentifiers = new ExternalIdentifierHandler()
            {
                Current = entity => entity.EmploymentExternalIdByOid_EmploymentId.Select(e => new Identifier()
                {
                    Value = e.ExternalId,
                    Source = e.ExternalSystem.Name
                }),
                Load = (id, system) =>
                    QueryContext.Entities.EmploymentExternalId.LoadSingleOrNull(o => o.ExternalId == id && o.ExternalSystemId == system),
                Delete = (entity, system) =>
                    QueryContext.Entities.EmploymentExternalId.Delete(o => o.Oid_EmploymentId == entity.Id.Value && o.ExternalSystemId == system),
                Create = (entity, id, system) =>
                {
                    var ee = entity.EmploymentExternalIdByOid_EmploymentId.New();
                    ee.ExternalSystem = system;
                    ee.ExternalId = id;
                    // entity.Id.Value needs the employment to have an id already, so Create only
                    // works on an entity that has been saved.
                    ee.Oid_EmploymentId = entity.Id.Value;
                    ee.Save();
                }
            };
        }

        /// <summary>
        /// Yields one key per resource identifier, one for a non-empty employment number, and one
        /// for the employee in context. For example, two Ids, number "A1" and context employee 5
        /// give four keys. The EmpNo key comes from the context, not the resource, so every
        /// employment handled under the same employee context shares it.
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(Employment resource)
        {
            if (resource.Id != null)
            {
                foreach (var id in resource.Id)
                {
                    yield return CacheKey("Id", id);
                }
            }

            if (!string.IsNullOrEmpty(resource.EmploymentNumber))
            {
                yield return CacheKey("EmpmntNo", resource.EmploymentNumber);
            }

            if (ResourceContext.EmployeeId.HasValue)
            {
                yield return CacheKey("EmpNo", ResourceContext.EmployeeId.Value);
            }
        }

        protected override Entities.EmploymentOID CreateEntity(Employment employment)
        {
            bool forceAuth = false;

            // When a membership id is in context, the ChangeEmployments right is asserted on it
            // once up front. forceAuth then skips the per-membership checks at the end of this
            // method.
            if (ResourceContext.ResourceMembershipId.HasValue)
            {
                Authorization.AssertResourceMembershipRight(ResourceContext.ResourceMembershipId.Value, Rights.ChangeEmployments);
                forceAuth = true;
            }

            var entity = QueryContext.Entities.EmploymentOID.New(i => i.EmploymentExternalIdByOid_EmploymentId);

            // The employment number is checked before the nested Employee and Subsidiary
            // CreateOrUpdate calls, so a missing number throws before this method writes anything.
            if (string.IsNullOrEmpty(employment.EmploymentNumber))
                throw ValueMissingException.ForResource<Employment>("EmploymentNumber");

            entity.EmploymentNo = employment.EmploymentNumber;

            // The employee is chosen in this order: a nested Employee resource, which is created
            // or updated first, then the context employee, and otherwise a ValueMissingException.
            if (employment.Employee != null)
            {
                entity.EmpId = Resource.Employee.CreateOrUpdate(employment.Employee);
            }
            else if (ResourceContext.EmployeeId.HasValue)
            {
                entity.EmpId = ResourceContext.EmployeeId.Value;
            }
            else
                throw ValueMissingException.ForResource<Employment>("Employee");

            if (employment.Subsidiary != null)
            {
                entity.CompanyId = Resource.Subsidiary.CreateOrUpdate(employment.Subsidiary);
            }
            else
            {
                // Without a Subsidiary the employment is attached to the first Company the load
                // returns. It throws only when no company exists at all.
                var company = QueryContext.Entities.Company.Load().FirstOrNull();

                if (company == null)
                    throw ValueMissingException.ForResource<Employment>("Subsidiary");

                entity.CompanyId = company.Id.Value;
            }

            // A new absence schedule is created in both branches. When none is supplied, an empty
            // HourlySchedule is stored so ScheduleAbsenceId is set either way.
            if (employment.PlannedSchedule != null && employment.PlannedSchedule.Absence != null)
                entity.ScheduleAbsenceId =
                    Resource.PlannedSchedule.Create(employment.PlannedSchedule.Absence.Item);
            else
                entity.ScheduleAbsenceId = Resource.PlannedSchedule.Create(new HourlySchedule());

            // Optional value types use the Specified flag convention, so EffectiveStartDate is
            // taken only when its flag is set and stays unset otherwise.
            if (employment.EffectiveStartDateSpecified)
            {
                entity.EffectiveStartDate = employment.EffectiveStartDate;
            }

            // Saving here assigns entity.Id, which the event log, Filter.Id, the history table and
            // the notification all read afterwards.
            entity.Save();

            Resource.EventLog.LogEvent(
                string.Format("Ny anställning skapad."),
                EventType.Added, entity.EmpId.ToString(), entity.Id.ToString());

            Filter.Id.Set(entity.Id);

            // The initial history row spans the request's view period. Null bounds from
            // NullableStart and NullableEnd leave that side open.
            var history = QueryContext.Entities.Employment.New();

            history.From = QueryContext.ViewPeriod.NullableStart;
            history.To = QueryContext.ViewPeriod.NullableEnd;

            if (employment.Contract != null)
                history.ContractId = Resource.Contract.CreateOrUpdate(employment.Contract);

            history.IsCostCentreEnabled = employment.IsCostCentreEnabled;
            history.AutoReturnToCostCentreHome = employment.AutoReturnToCostCentreHome;
            history.WeeklyWorkingHours = employment.WeeklyWorkingHours;

            // Without an explicit History, the single row is added and the create and delete times
            // are taken from Created and Deleted when specified. With a History, its events are
            // replayed over the row as the base values.
            var he = new EmploymentHistoryTable(entity);
            if (employment.History == null)
            {
                he.AddHistoryEntity(history);
                if (employment.CreatedSpecified) he.CreateTime = employment.Created;
                if (employment.DeletedSpecified) he.DeleteTime = employment.Deleted;
            }
            else
            {
                he.AddChanges(employment.History, history);
            }

            // Synchronize writes the history rows built above. Until then they exist only in the
            // table object.
            he.Synchronize();

            Notify.ResourceCreated<EmploymentOID, Employment, IdentifierResourceFilter>(this, entity.Id.Value);

            // Each membership is created or updated first. Unless forceAuth is set, the right is
            // then asserted on the resulting id, so that check runs after that membership has been
            // written.
            if (employment.ResourceMemberships != null)
            {
                foreach (var rm in employment.ResourceMemberships)
                {
                    var rmid = Resource.ResourceMembership.CreateOrUpdate(rm);
                    if (!forceAuth)
                        Authorization.AssertResourceMembershipRight(rmid, Rights.ChangeEmployments);
                }
            }

            return entity;
        }

        /// <summary>
        /// employmentChanged decides whether an update notification is sent. reduceScheduleChanged
        /// records that an hourly schedule was supplied. invalidated stops the closing block from
        /// invalidating a period a second time.
        /// </summary>
        protected override void UpdateEntity(Employment employment, EmploymentOID employmentOid)
        {
            bool employmentChanged = false;
            bool reduceScheduleChanged = false;
            bool invalidated = false;

            Filter.Id.Set(employmentOid.Id);

            // The nested employee is still created or updated, but if it resolves to a different
            // id than the stored one, the update throws. The employee of an employment cannot be
            // switched.
            if (employment.Employee != null)
            {
                var employee = Resource.Employee.CreateOrUpdate(employment.Employee);
                if (employmentOid.EmpId != employee)
                    throw new InvalidValueException(Localization.GetText(Texts.CannotChangeEmployeeForEmployment));
            }

            // A null number leaves the stored one untouched. Any other differing value, including
            // an empty string, needs ChangeEmploymentNumber and is logged with its old and new
            // values.
            if (employment.EmploymentNumber != null
                && employmentOid.EmploymentNo != employment.EmploymentNumber)
            {
                Authorization.AssertEmploymentRight(employmentOid.Id.Value, Rights.ChangeEmploymentNumber);

                Resource.EventLog.LogEvent(
                    string.Format("Befattningsnummer bytt från {0} till {1}.",
                    employmentOid.EmploymentNo,
                    employment.EmploymentNumber),
                    EventType.Updated, employmentOid.EmpId.ToString(), employmentOid.Id.ToString());

                employmentOid.EmploymentNo = employment.EmploymentNumber;
            }

            if (employment.PlannedSchedule != null && employment.PlannedSchedule.Absence != null)
            {
                // The schedule handler runs under a filter on the employment's current absence
                // schedule id and type Absence. The id it returns is stored when it differs.
                var scheduleId = QueryContext.ViewFilter.GetHandler<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter, int>(Resource.PlannedSchedule,
                    eh => eh.CreateOrUpdate(employment.PlannedSchedule.Absence.Item),
                    f => f.IndividualScheduleId == employmentOid.ScheduleAbsenceId &&
                        f.IndividualScheduleType == IndividualScheduleType.Absence);

                if (employmentOid.ScheduleAbsenceId != scheduleId)
                    employmentOid.ScheduleAbsenceId = scheduleId;

                // Only an hourly absence schedule marks reduceScheduleChanged. Other schedule
                // kinds are stored without triggering a recalculation.
                if (employment.PlannedSchedule.Absence.Item is HourlySchedule)
                {
                    reduceScheduleChanged = true;
                }
            }

            if (employment.EffectiveStartDateSpecified)
            {
                // The ledger check runs whenever a start date is specified, even when it equals
                // the stored one. Any transaction before that date throws ResourceLockedException.
                CheckAccountLedgerBeforeDate(employment.EffectiveStartDate, employmentOid.Id.Value);

                // Logging and assignment happen only when no start date is stored or the date
                // differs. A missing old date is logged as an empty string.
                if (!employmentOid.EffectiveStartDate.HasValue ||
                    employment.EffectiveStartDate != employmentOid.EffectiveStartDate.Value)
                {
                    Resource.EventLog.LogEvent(
                        string.Format("Anställning start bytt från {0} till {1}.",
                        employmentOid.EffectiveStartDate.HasValue ? employmentOid.EffectiveStartDate.Value.ToString("yyyy-MM-dd") : string.Empty, 
                        employment.EffectiveStartDate.ToString("yyyy-MM-dd")),
                        EventType.Updated, employmentOid.EmpId.ToString(), employmentOid.Id.ToString());

                    employmentOid.EffectiveStartDate = employment.EffectiveStartDate;
                }
            }

            if (employment.Subsidiary != null)
            {
                var subsidiaryId = Resource.Subsidiary.CreateOrUpdate(employment.Subsidiary);

                if (employmentOid.CompanyId != subsidiaryId)
                    employmentOid.CompanyId = subsidiaryId;
            }

            // The right is asserted only when EffectiveStartDate or CompanyId is dirty. This
            // happens after the assignments and before Save, so a failing assertion stops the
            // save.
            if (QueryContext.Entities.EmploymentOID.IsDirty(employmentOid,
                v => v.EffectiveStartDate | v.CompanyId))
            {
                Authorization.AssertEmploymentRight(employmentOid.Id.Value, Rights.ChangeEmployeeOrSubsId);
            }

            // Save's result seeds employmentChanged. The history block below can only set it to
            // true, never reset it.
            employmentChanged = employmentOid.Save();

            // The history table is built only when at least one history-related value was
            // supplied. Otherwise the stored rows are not touched.
            if (employment.Contract != null ||
                employment.History != null ||
                employment.CreatedSpecified ||
                employment.DeletedSpecified ||
                employment.IsCostCentreEnabledSpecified ||
                employment.AutoReturnToCostCentreHomeSpecified ||
                employment.WeeklyWorkingHoursSpecified)
            {
                // Holds only the supplied values, keyed by the column operand. The values are
                // applied to the view period below, or used as the base for replayed History
                // events.
                var updates = new Dictionary<PropertyOperand, object>();

                if (employment.Contract != null)
                    updates[Entities.Employment.Op.ContractId] = Resource.Contract.CreateOrUpdate(employment.Contract);

                if (employment.IsCostCentreEnabledSpecified)
                    updates[Entities.Employment.Op.IsCostCentreEnabled] = employment.IsCostCentreEnabled;

                if (employment.AutoReturnToCostCentreHomeSpecified)
                    updates[Entities.Employment.Op.AutoReturnToCostCentreHome] = employment.AutoReturnToCostCentreHome;

                if (employment.WeeklyWorkingHoursSpecified)
                    updates[Entities.Employment.Op.WeeklyWorkingHours] = employment.WeeklyWorkingHours;

                var he = new EmploymentHistoryTable(employmentOid);

                if (employment.History == null)
                {
                    // An end-date change invalidates the affected span. Moving the end earlier
                    // invalidates from the new end to today, or nothing if the new end is in the
                    // future. Moving it later invalidates old end to new end, for example day 10
                    // to day 20.
                    if (employment.DeletedSpecified && employment.Deleted != he.DeleteTime)
                    {
                        // These defaults are read only in the outsideRange case, and in that case
                        // no invalidation uses them.
                        DateTime from = DateTime.Now;
                        DateTime to = DateTime.Now;
                        bool outsideRange = false;

                        if (employment.Deleted < he.DeleteTime)
                        {
                            // the deletetime is earlier, invalidate everything from this date.
                            if (employment.Deleted.Date > DateTime.Now.Date)
                            {
                                outsideRange = true;
                            }
                            else
                            {
                                from = employment.Deleted;
                                to = DateTime.Now.Date;
                            }
                        }
                        else
                        {
                            from = he.DeleteTime;
                            to = employment.Deleted;
                        }

                        // The dates right is asserted after the range is worked out but before the
                        // change is logged or applied.
                        Authorization.AssertEmploymentRight(employmentOid.Id.Value, Rights.ChangeEmploymentDates);

                        Resource.EventLog.LogEvent(
                            string.Format("Anställning slut bytt från {0} till {1}.",
                                he.DeleteTime.ToString("yyyy-MM-dd"), 
                                employment.Deleted.ToString("yyyy-MM-dd")),
                            EventType.Updated, employmentOid.EmpId.ToString(), employmentOid.Id.ToString());

                        he.DeleteTime = employment.Deleted;

                        if (!outsideRange)
                        {
                            WorkpassCalculator.InvalidatePeriodForEmployment(employmentOid.Id.Value, new ViewPeriod(from, to));
                            invalidated = true;
                        }
                    }

                    // A start-date change runs the ledger check, the right assertion and a log
                    // entry. It then invalidates the span between the old and new dates in either
                    // order. An old day 5 and new day 12 gives 5 to 12, and a new day 2 gives 2 to
                    // 5.
                    if (employment.CreatedSpecified && employment.Created != he.CreateTime)
                    {
                        CheckAccountLedgerBeforeDate(employment.Created, employmentOid.Id.Value);

                        Authorization.AssertEmploymentRight(employmentOid.Id.Value, Rights.ChangeEmploymentDates);

                        Resource.EventLog.LogEvent(
                            string.Format("Anställning start bytt från {0} till {1}.",
                                he.CreateTime.ToString("yyyy-MM-dd"),
                                employment.Created.ToString("yyyy-MM-dd")),
                            EventType.Updated, employmentOid.EmpId.ToString(), employmentOid.Id.ToString());

                        WorkpassCalculator.InvalidatePeriodForEmployment(employmentOid.Id.Value,
                            new ViewPeriod(
                                employment.Created.Date > he.CreateTime.Date ? he.CreateTime.Date : employment.Created.Date,
                                employment.Created.Date < he.CreateTime.Date ? he.CreateTime.Date : employment.Created.Date));

                        he.CreateTime = employment.Created;

                        invalidated = true;
                    }

                    // Updates are applied across the view period, with MinValue and MaxValue
                    // standing in for open bounds. This runs even when the dictionary is empty
                    // because only dates changed.
                    he.AddUpdates(
                        QueryContext.ViewPeriod.NullableStart ?? DateTime.MinValue,
                        QueryContext.ViewPeriod.NullableEnd ?? DateTime.MaxValue,
                        updates);
                }
                else
                {
                    // An explicit History always needs the dates right. Its events are replayed
                    // with the supplied values, and Created and Deleted are not read in this
                    // branch.
                    Authorization.AssertEmploymentRight(employmentOid.Id.Value, Rights.ChangeEmploymentDates);
                    he.AddChanges(employment.History, updates);
                }

                // The contract right is checked after the change is applied in memory but before
                // Synchronize writes it.
                if (he.HasBeenUpdated(Entities.Employment.Op.ContractId))
                {
                    Authorization.AssertEmploymentRight(employmentOid.Id.Value, Rights.ChangeEmploymentContract);
                }

                // A true result from Synchronize sets employmentChanged. A false result keeps the
                // value from Save.
                employmentChanged = he.Synchronize() ? true : employmentChanged;

                // A change to any of the four tracked values invalidates the whole view period for
                // recalculation.
                if (he.HasBeenUpdated(Entities.Employment.Op.ContractId) ||
                    he.HasBeenUpdated(Entities.Employment.Op.IsCostCentreEnabled) ||
                    he.HasBeenUpdated(Entities.Employment.Op.AutoReturnToCostCentreHome) ||
                    he.HasBeenUpdated(Entities.Employment.Op.WeeklyWorkingHours))
                {
                    WorkpassCalculator.InvalidatePeriodForEmployment(
                        employmentOid.Id.Value, QueryContext.ViewPeriod);
                    invalidated = true;
                }
            }

            if (employmentChanged)
            {
                Notify.ResourceUpdated<EmploymentOID, Employment, IdentifierResourceFilter>(this, employmentOid.Id.Value);
            }

            // Each membership inherits the employment's Created and Deleted when those are
            // specified, overriding its own values, before the collection is updated.
            if (employment.ResourceMemberships != null)
            {
                foreach (var rm in employment.ResourceMemberships)
                {
                    if (employment.CreatedSpecified)
                    {
                        rm.Created = employment.Created;
                        rm.CreatedSpecified = true;
                    }
                    if (employment.DeletedSpecified)
                    {
                        rm.Deleted = employment.Deleted;
                        rm.DeletedSpecified = true;
                    }
                }

                Resource.ResourceMembership.UpdateCollection(employment.ResourceMemberships);

                // reduceScheduleChanged is set only when some membership carries an hourly
                // attendance schedule. Other attendance schedules do not set it.
                if (employment.ResourceMemberships.Any(o => o.PlannedSchedule != null && o.PlannedSchedule.Attendance != null))
                {
                    if (employment.ResourceMemberships.Any(o => o.PlannedSchedule != null && o.PlannedSchedule.Attendance != null && o.PlannedSchedule.Attendance.Item is HourlySchedule))
                    {
                        reduceScheduleChanged = true;
                    }
                }
            }

            // This runs only when nothing above invalidated a period, so one invalidation covers
            // both an hourly absence schedule and an hourly attendance schedule.
            if (!invalidated)
            {
                // Check if a reducetime affecting schedule has been updated, need to recalculate
                if (reduceScheduleChanged)
                {
                    WorkpassCalculator.InvalidatePeriodForEmployment(
                        employmentOid.Id.Value, QueryContext.ViewPeriod);
                }
            }
        }

        /// <summary>
        /// After the delete right is asserted and Filter.Id is set, memberships are deleted first.
        /// Then planned interval periods, planned intervals, external ids and history rows go, and
        /// only then the employment row. Planned schedules are deleted next, and the notification
        /// reports Filter.Id.Value.
        /// </summary>
        protected override void DeleteEntity(Employment resourceToDelete, EmploymentOID entityToDelete)
        {
            Authorization.AssertEmploymentRight(entityToDelete.Id.Value, Rights.DeleteEmployment);

            Filter.Id.Set(entityToDelete.Id);

            Resource.ResourceMembership.DeleteCollection();

            QueryContext.Entities.PlannedIntervalPeriod.Delete(o => o.Oid_EmploymentId == entityToDelete.Id);
            QueryContext.Entities.PlannedIntervals.Delete(o => o.Oid_EmploymentId == entityToDelete.Id);
            QueryContext.Entities.EmploymentExternalId.Delete(o => o.Oid_EmploymentId == entityToDelete.Id);
            QueryContext.Entities.Employment.Delete(o => o.Oid_EmploymentId == entityToDelete.Id);
            entityToDelete.Delete();

            // The event reads EmpId and Id from the in-memory entity after its Delete call.
            Resource.EventLog.LogEvent(
                        string.Format("Anställning raderad."),
                        EventType.Removing, entityToDelete.EmpId.ToString(), entityToDelete.Id.ToString());

            Resource.PlannedSchedule.DeleteCollection();

            Notify.ResourceDeleted<EmploymentOID, Employment, IdentifierResourceFilter>(this, Filter.Id.Value);
        }

        /// <summary>
        /// Carries the employment load and one query per related resource. GetResultsInternal turns
        /// each query into a lookup and uses it to fill the matching result fields.
        /// </summary>
        public class EmploymentEntityQuery : EntityQuery
        {
            public IEnumerable<EmploymentOID> Query { get; set; }

            public EntityHandler<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery EmployeeQuery { get; set; }
            public EntityHandler<Entities.Company, Subsidiary, NameIdResourceFilter>.EntityQuery SubsidiaryQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>.EntityQuery ScheduleQuery { get; set; }
            public EntityHandler<Entities.Contract, Contract, NameIdResourceFilter>.EntityQuery ContractQuery { get; set; }
            public EntityHandler<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>.EntityQuery ResourceQuery { get; set; }
            public EntityHandler<AttendanceStatusKey, AttendanceStatus, ResourceFilter>.EntityQuery AttendanceQuery { get; set; }

            protected override IEnumerable<KeyValuePair<EmploymentOID, Employment>> GetResultsInternal()
            {
                // The load is materialised once so the loop below works on a fixed list.
                var list = Query.ToList();

                // Each related query is indexed by id, one item per key, except memberships, which
                // are grouped per employment id. Any of these lookups can be null.
                var employees = EmployeeQuery.GetIndexedDistinctResultsOrNull(e => e.Id.Value);
                var subsidiaries = SubsidiaryQuery.GetIndexedDistinctResultsOrNull(s => s.Id.Value);
                var schedules = ScheduleQuery.GetIndexedDistinctResultsOrNull(s => s.Id.Value);
                var contracts = ContractQuery.GetIndexedDistinctResultsOrNull(c => c.Id.Value);
                var resourcememberships = ResourceQuery.GetIndexedResultsOrNull(r => r.Oid_EmploymentId);
                var attendances = AttendanceQuery.GetIndexedDistinctResultsOrNull(a => a.EmploymentId);
                // Full-report queries, for a caller holding ViewInactiveEmployees over the view
                // period, let employments through even without the per-employment ViewEmployments
                // right.
                var reportAccess = QueryContext.IsFullReportQuery && Authorization.TryAssertGlobalRightDuring(Rights.ViewInactiveEmployees, QueryContext.ViewPeriod);
                foreach (var employment in list)
                {
                    if (!Authorization.TryAssertEmploymentRight(employment.Id.Value, Rights.ViewEmployments) && !reportAccess)
                        continue;

                    var eh = new EmploymentHistoryTable(employment);
                    // Employments whose history does not overlap the view period are skipped. Open
                    // view bounds become MinValue and MaxValue.
                    if(!eh.IsPartiallyValidDuring(QueryContext.ViewPeriod.NullableStart ?? DateTime.MinValue,QueryContext.ViewPeriod.NullableEnd ?? DateTime.MaxValue))
                        continue;

                    // h is the history row for the view period. The cost-centre flags, weekly
                    // hours and contract are read from it.
                    var h = eh.GetHistoryEntityInPeriod(QueryContext.ViewPeriod);
                    
                    // The identifiers are always filled, but external ones are included only for
                    // callers holding the global ViewEmploymentExternalSystems right. Employee
                    // stays null when no employee lookup exists.
                    var result = new Employment()
                    {
                        Id = employment.ToIdentifierArray(e => e.EmploymentExternalIdByOid_EmploymentId, k => k.ExternalId, k => k.ExternalSystem.Name, Authorization.TryAssertGlobalRight(Rights.ViewEmploymentExternalSystems)),
                        Employee = employees != null ? employees[employment.EmpId] : null
                    };

                    // The Specified flags are set to true so false and zero values are still
                    // emitted for callers holding the overview right.
                    if (Authorization.TryAssertEmploymentRight(employment.Id.Value, Rights.ViewEmploymentOverview))
                    {
                        result.EmploymentNumber = employment.EmploymentNo;

                        if (employment.EffectiveStartDate.HasValue)
                        {
                            result.EffectiveStartDate = employment.EffectiveStartDate.Value;
                        }

                        result.EffectiveStartDateSpecified = employment.EffectiveStartDate.HasValue;

                        result.IsCostCentreEnabledSpecified = true;
                        result.IsCostCentreEnabled = h.IsCostCentreEnabled;

                        result.AutoReturnToCostCentreHomeSpecified = true;
                        result.AutoReturnToCostCentreHome = h.AutoReturnToCostCentreHome;

                        result.WeeklyWorkingHoursSpecified = true;
                        result.WeeklyWorkingHours = h.WeeklyWorkingHours;
                    }

                    if (Authorization.TryAssertEmploymentRight(employment.Id.Value, Rights.ViewEmploymentOverview))
                    {
                        result.Subsidiary = subsidiaries.GetValueOrNull(employment.CompanyId);
                    }

                    if (Authorization.TryAssertEmploymentRight(employment.Id.Value, Rights.ViewSchedules))
                    {
                        // Without a schedule lookup, PlannedSchedule stays null even when the
                        // caller holds ViewSchedules.
                        result.PlannedSchedule = schedules == null ? null : new EmploymentPlannedSchedule()
                        {
                            Absence = new ScheduleCollection { Item = schedules[employment.ScheduleAbsenceId] }
                        };
                    }

                    // Memberships come back as an empty array when the employment has none.
                    result.ResourceMemberships = resourcememberships.GetArrayOrEmpty(employment.Id.Value);
                    result.Attendance = attendances.GetValueOrNull(employment.Id.Value);

                    if (Authorization.TryAssertEmploymentRight(employment.Id.Value, Rights.ViewEmploymentContractAndTaxTable))
                    {
                        result.Contract = contracts.GetValueOrNull(h.ContractId);
                    }

                    if (Authorization.TryAssertEmploymentRight(employment.Id.Value, Rights.ViewEmploymentDates))
                    {
                        result.History = eh.GetHistory();
                    }

                    // Created and Deleted are always emitted for every returned employment. The
                    // full History needs ViewEmploymentDates.
                    result.CreatedSpecified = result.DeletedSpecified = true;
                    result.Created = eh.CreateTime;
                    result.Deleted = eh.DeleteTime;

                    yield return new KeyValuePair<EmploymentOID, Employment>(employment, result);
                }
            }
        }

        public override EntityQuery GetQuery()
        {
            // isPayrollRequest is true only for the exact string "true". internalidExists needs
            // the key to be present with a non-null value.
            bool isPayrollRequest = QueryContext.Parameters.ContainsKey("isPayrollRequest") && QueryContext.Parameters["isPayrollRequest"] == "true";
            bool internalidExists = QueryContext.Parameters.ContainsKey("internalemploymentid") && QueryContext.Parameters["internalemploymentid"] != null;
            var query = new EmploymentEntityQuery();

            // The first matching branch decides the load, so their order matters. For example, a
            // full organisational-tree query ignores internalemploymentid, and internal ids take
            // precedence over an OU in context.
            if (ResourceContext.IsFullOrganizationalUnitTreeQuery)
            {
                query.Query = QueryContext.Entities.EmploymentOID
                    .Load(include: include);
            }
            else if (internalidExists)
            {
                // The parameter is a comma-separated id list, so "3,7" loads employments 3 and 7.
                // Convert.ToInt32 throws FormatException on any piece that is not an integer.
                string[] ids = QueryContext.Parameters["internalemploymentid"].Split(',');
                List<int> idList = ids.Select(o => Convert.ToInt32(o)).ToList();
                query.Query = QueryContext.Entities.EmploymentOID
                    .Load(o => ((Operand)o.Id).In(idList), include);
            }         
            else if (ResourceContext.OrganizationalUnitId != null)
            {
                // The employment is matched through its resource memberships to the requested
                // organisational unit.
                query.Query = QueryContext.Entities.EmploymentOID
                    .Load(o => o.ResourceMembershipOIDOrNullByOid_EmploymentId.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value, include);
            }
            else if (ResourceContext.EmployeeId.HasValue)
            {
                query.Query = QueryContext.Entities.EmploymentOID
                    .Load(o => o.EmpId == ResourceContext.EmployeeId.Value, include);
            }
            else if (QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).HasValue)
            {
                query.Query = QueryContext.Entities.EmploymentOID
                    .Load(o => QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).Apply(o.EmpOrNull), include);
            }
            else if (QueryContext.ViewFilter.GetFilter<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id.HasValue)
            {
                query.Query = QueryContext.Entities.EmploymentOID.Load(o =>
                    o.ResourceMembershipOIDOrNullByOid_EmploymentId.Id
                    == QueryContext.ViewFilter.GetFilter<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id.Value,
                    include);
            }
            else if (Filter.HasValue)
            {
                query.Query = QueryContext.Entities.EmploymentOID.Load(o =>
                    o.Id == Filter.Id.Value, include);
            }
            else if (QueryContext.OId.Item != null && isPayrollRequest != false)
            {
                
                // The identifier in QueryContext.OId is read as an OU id. Only employments with a
                // membership in that OU that is partially valid during the view period are loaded.
                int id = Convert.ToInt32(((Identifier)QueryContext.OId.Item).Value);
                                // Hämta de anställningar vars huvudsakliga OU är det angivna men delas av på ett sätt som stämmer med perioden
                query.Query = QueryContext.Entities.EmploymentOID
                    .Load(o => 
                        o.ResourceMembershipOIDOrNullByOid_EmploymentId.ResourceMembershipOrNullByOid_ResourceMembershipId.PartiallyValidDuring(QueryContext.ViewPeriod)
                        & o.ResourceMembershipOIDOrNullByOid_EmploymentId.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == id
                        , include);
            }
            else
            {
                // With no narrowing context at all, every employment is loaded.
                query.Query = QueryContext.Entities.EmploymentOID.Load(include: include);
            }

            // The related queries are attached after the load is chosen. When one is absent,
            // GetResultsInternal works with a null lookup for it, and the employee and schedule
            // fields come out null.
            query.EmployeeQuery = QueryContext.ViewFilter.TryGetQuery<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
            query.SubsidiaryQuery = QueryContext.ViewFilter.TryGetQuery<Entities.Company, Subsidiary, NameIdResourceFilter>(Resource.Subsidiary);
            query.ScheduleQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Schedule, PlannedSchedule, PlannedScheduleResourceFilter>(Resource.PlannedSchedule);
            query.ContractQuery = QueryContext.ViewFilter.TryGetQuery<Entities.Contract, Contract, NameIdResourceFilter>(Resource.Contract);
            query.ResourceQuery = QueryContext.ViewFilter.TryGetQuery<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership);
            query.AttendanceQuery = QueryContext.ViewFilter.TryGetQuery<AttendanceStatusKey, AttendanceStatus, ResourceFilter >(Resource.AttendanceStatus);

            return query;
        }

        /// <summary>
        /// Throws ResourceLockedException if any ledger transaction on this employment's
        /// memberships has a time strictly before date. A transaction at exactly that time does not
        /// block.
        /// </summary>
        private void CheckAccountLedgerBeforeDate(DateTime date, Int32 id)
        {
            var accountledgerList = QueryContext.Entities.AccountLedger.Load(o => o.ResourceMembershipOrNull.Oid_EmploymentId == id & o.TransactionTime < date);

            if (accountledgerList != null && accountledgerList.Any())
            {
                throw new ResourceLockedException("Det finns transaktioner innan " + date.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// Builds on the employment and its history rows. GetProperties names the four tracked
        /// columns, and the two overrides convert between the base change list and the serialised
        /// Items and ItemsElementName arrays.
        /// </summary>
        public class EmploymentHistoryTable : HistoryTable<EmploymentOID, Entities.Employment, EmploymentHistory>
        {
            public EmploymentHistoryTable(EmploymentOID employment)
                : base(employment, employment.EmploymentByOid_EmploymentId)
            {

            }

            protected override IEnumerable<PropertyOperand> GetProperties()
            {   
                return new PropertyOperand[] { Entities.Employment.Op.ContractId, Entities.Employment.Op.IsCostCentreEnabled, Entities.Employment.Op.AutoReturnToCostCentreHome, Entities.Employment.Op.WeeklyWorkingHours };
            }

            /// <summary>
            /// Items and ItemsElementName are parallel arrays filled at the same index. A change to
            /// a property outside the four tracked ones adds nothing, and contract ids are wrapped
            /// into Contract identifier arrays.
            /// </summary>
            public override EmploymentHistory GetHistory()
            {
                var items = new List<HistoricEvent>();
                var types = new List<EmploymentHistoryType>();

                foreach (var c in GetChanges())
                {
                    switch (c.Type)
                    {
                        case HistoricChangeType.Create:
                            items.Add(new HistoricCreateEvent { Time = c.Time });
                            types.Add(EmploymentHistoryType.Add);
                            break;
                        case HistoricChangeType.Delete:
                            items.Add(new HistoricDeleteEvent { Time = c.Time });
                            types.Add(EmploymentHistoryType.Delete);
                            break;
                        case HistoricChangeType.Change:
                            if (c.Property.Equals(Entities.Employment.Op.ContractId))
                            {
                                items.Add(new HistoricContractChangeEvent { Time = c.Time,
                                    OldContract = new Contract { Id = IdentifierTransformations.ToIdentifierArray((int)c.OldValue) }, 
                                    NewContract = new Contract { Id = IdentifierTransformations.ToIdentifierArray((int)c.NewValue) } });
                                types.Add(EmploymentHistoryType.Contract);
                            }
                            if (c.Property.Equals(Entities.Employment.Op.IsCostCentreEnabled))
                            {
                                items.Add(new HistoricValueChangeEvent { Time = c.Time, OldValue = c.OldValue.ToString(), NewValue = c.NewValue.ToString() });
                                types.Add(EmploymentHistoryType.IsCostCentreEnabled);
                            }
                            if (c.Property.Equals(Entities.Employment.Op.AutoReturnToCostCentreHome))
                            {
                                items.Add(new HistoricValueChangeEvent { Time = c.Time, OldValue = c.OldValue.ToString(), NewValue = c.NewValue.ToString() });
                                types.Add(EmploymentHistoryType.AutoReturnToCostCentre);
                            }
                            if (c.Property.Equals(Entities.Employment.Op.WeeklyWorkingHours))
                            {
                                items.Add(new HistoricValueChangeEvent { Time = c.Time, OldValue = c.OldValue.ToString(), NewValue = c.NewValue.ToString() });
                                types.Add(EmploymentHistoryType.WeeklyWorkingHours);
                            }
                            break;
                    }
                }

                return new EmploymentHistory
                {
                    Items = items.ToArray(),
                    ItemsElementName = types.ToArray()
                };
            }

            /// <summary>
            /// Reads both arrays at index i, so ItemsElementName must be at least as long as Items.
            /// Unrecognised element types are skipped. Contract ids are turned back into internal
            /// ints, and value changes are passed on as strings.
            /// </summary>
            protected override IEnumerable<HistoricChange> GetHistoricChanges(EmploymentHistory history)
            {
                if (history.Items != null)
                {
                    for (int i = 0; i < history.Items.Length; i++)
                    {
                        var item = history.Items[i];
                        switch (history.ItemsElementName[i])
                        {
                            case EmploymentHistoryType.Add:
                                yield return new HistoricChange(item.Time, HistoricChangeType.Create);
                                break;
                            case EmploymentHistoryType.Delete:
                                yield return new HistoricChange(item.Time, HistoricChangeType.Delete);
                                break;
                            case EmploymentHistoryType.Contract:
                                // The cast assumes an item tagged Contract is a
                                // HistoricContractChangeEvent whose contracts carry an id that
                                // resolves to an internal id.
                                yield return new HistoricChange(item.Time, Entities.Employment.Op.ContractId,
                                    ((HistoricContractChangeEvent)item).OldContract.Id.ToInternalId().Value,
                                    ((HistoricContractChangeEvent)item).NewContract.Id.ToInternalId().Value);
                                break;
                            case EmploymentHistoryType.IsCostCentreEnabled:
                                yield return new HistoricChange(item.Time, Entities.Employment.Op.IsCostCentreEnabled,
                                    ((HistoricValueChangeEvent)item).OldValue, ((HistoricValueChangeEvent)item).NewValue);
                                break;
                            case EmploymentHistoryType.AutoReturnToCostCentre:
                                yield return new HistoricChange(item.Time, Entities.Employment.Op.AutoReturnToCostCentreHome,
                                    ((HistoricValueChangeEvent)item).OldValue, ((HistoricValueChangeEvent)item).NewValue);
                                break;
                            case EmploymentHistoryType.WeeklyWorkingHours:
                                yield return new HistoricChange(item.Time, Entities.Employment.Op.WeeklyWorkingHours,
                                    ((HistoricValueChangeEvent)item).OldValue, ((HistoricValueChangeEvent)item).NewValue);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }   
    }
}
