/*
 * Creates, updates, deletes and queries personnel ledger registrations, converting between stored
 * entities and Bocif resources. An existing row is matched by employee id plus registration time,
 * and the loader and the cache key use that same pair. Each write checks the owning ledger's date
 * range and an employee right. It then notifies the employee resource of a period that starts at
 * the registration's time and ends at the same employee's next registration. The nested query
 * picks rows according to filter parameters, groups them per employee and converts each one,
 * adding employee, company and registration-charge data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    using PRITANEX.Collections;

    public class PersonnelLedgerRegistrationEntityHandler :
        ManagedEntityHandler<Entities.PersonnelLedgerRegistration, Bocif.PersonnelLedgerRegistration, ResourceFilter>
    {
        /// <summary>
        /// Passed to the load in LoadByOther, so the row matched by employee and time is read with
        /// an update lock.
        /// </summary>
        public const PRITANEX.Shared.Orm.TableLock LockType = PRITANEX.Shared.Orm.TableLock.UpdateLock;

        public PersonnelLedgerRegistrationEntityHandler()
        {
            // LoadByOther returns null when no employee id can be resolved or the resource has no
            // time. Otherwise it loads the first row whose EmpId and Time both equal the
            // resource's, which is the identity GetCacheKeys also encodes.
            Loader = new EntityLoader
            {
                LoadByOther = r =>
                    GetEmployeeId(r) == null || !r.TimeSpecified ? null :
                        QueryContext.Entities.PersonnelLedgerRegistration.Load(o =>
                            o.EmpId == GetEmployeeId(r).Value &
                            o.Time == r.Time, LockType).FirstOrNull()
            };
        }

        /// <summary>
        /// Yields a key only under the same conditions LoadByOther needs. For example, employee 42
        /// at a time whose Ticks is 638000000000000000 gives "42#638000000000000000".
        /// </summary>
        protected override IEnumerable<string> GetCacheKeys(Bocif.PersonnelLedgerRegistration resource)
        {
            if (GetEmployeeId(resource) != null && resource.TimeSpecified)
                yield return CacheKey("EmpId+Time", GetEmployeeId(resource) + "#" + resource.Time.Ticks);
        }

        /// <summary>
        /// The employee given on the resource takes precedence, and ResourceContext.EmployeeId is
        /// the fallback. The result is null only when neither is available.
        /// </summary>
        private static int? GetEmployeeId(Bocif.PersonnelLedgerRegistration registration)
        {
            int? employeeId = registration.Employee?.Id?.ToInternalId();
            return employeeId ?? ResourceContext.EmployeeId;
        }

        protected override Entities.PersonnelLedgerRegistration CreateEntity(Bocif.PersonnelLedgerRegistration resource)
        {
            Entities.PersonnelLedgerRegistration entity = QueryContext.Entities.PersonnelLedgerRegistration.New();

            // A ledger id is mandatory on create; without it ValueMissingException is thrown
            // before anything is saved.
            if (resource.PersonnelLedgerId != null) entity.PersonnelLedgerId = resource.PersonnelLedgerId.ToInternalId();
            else throw ValueMissingException.ForResource<Bocif.PersonnelLedgerRegistration>("PersonnelLedger");

            // An employee on the resource is created or updated first and its returned id is used.
            // If the resource has none, the context employee is used, and if that is also missing
            // the create fails.
            if (resource.Employee != null) entity.EmpId = Resource.Employee.CreateOrUpdate(resource.Employee);
            else if (ResourceContext.EmployeeId != null) entity.EmpId = ResourceContext.EmployeeId.Value;
            else throw ValueMissingException.ForResource<Bocif.PersonnelLedgerRegistration>("Employee");

            // The right is checked against the resolved employee before the time is set or the row
            // is saved.
            Authorization.AssertEmployeeRight(entity.EmpId, RightsAttribute.ManagePersonnelLedgerRegistration);

            if (resource.TimeSpecified)
            {
                entity.Time = resource.Time;
            }
            else
            {
                // With no time supplied, the current server time is shifted into QueryContext's
                // time zone. For example, if the server is at UTC+0 and the query zone is at
                // UTC+2, diff is two hours and 10:15 becomes 12:15.
                DateTime now = DateTime.Now;
                if (QueryContext.TimeZoneInfo != null && QueryContext.TimeZoneInfo.Id != TimeZoneInfo.Local.Id)
                {
                    var diff = QueryContext.TimeZoneInfo.GetUtcOffset(now) - TimeZoneInfo.Local.GetUtcOffset(now);
                    now = now.Add(diff);
                }

                // Subtracts only the whole seconds, so 12:15:42.318 becomes 12:15:00.318, and any
                // fraction of a second is kept.
                entity.Time = now.Subtract(TimeSpan.FromSeconds(now.Second));
            }

            if (resource.EndTimeSpecified)
            {
                entity.Endtime = resource.EndTime;
            }

            // The registration time must lie within the ledger's StartTime and EndTime, with both
            // bounds inclusive. A missing ledger is rejected the same way. Endtime is not checked
            // against the ledger.
            Entities.PersonnelLedger personnelLedger = QueryContext.Entities.PersonnelLedger
                .Load(o => o.Id == entity.PersonnelLedgerId).FirstOrNull();

            if (personnelLedger == null
                || entity.Time < personnelLedger.StartTime
                || entity.Time > personnelLedger.EndTime)
            {
                throw new InvalidValueException("Det går inte att lägga till en registrering utanför personalliggarens datumperiod.");
            }

            // The row is saved before the next-registration lookup, so that lookup sees the
            // current database state.
            entity.Save();

            // Finds the same employee's earliest registration strictly later than this one; the
            // limit of 1 with ascending order yields at most that row.
            Entities.PersonnelLedgerRegistration nextRegistration = QueryContext.Entities.PersonnelLedgerRegistration
                .Load(o => o.EmpId == entity.EmpId & o.Time > entity.Time,
                    s => s.Time.Ascending(), 1).FirstOrNull();
            // The period ends at the next registration when there is one. Otherwise it ends at the
            // current time, or at the entity's own time if that lies in the future. For example,
            // 08:00 with a next row at 12:00 gives 08:00–12:00; with no next row and now 10:00 it
            // gives 08:00–10:00; a 15:00 entry at 10:00 gives 15:00–15:00.
            DateTime end = nextRegistration == null
                ? (DateTime.Now < entity.Time ? entity.Time : DateTime.Now)
                : nextRegistration.Time;
            ViewPeriod period = new ViewPeriod(entity.Time, end);

            Notify.SubResourceUpdated(Resource.Employee, entity.EmpId, this, period);

            return entity;
        }

        protected override void UpdateEntity(Bocif.PersonnelLedgerRegistration resource, Entities.PersonnelLedgerRegistration entity)
        {
            // An unspecified end time clears Endtime, while an unspecified start time leaves Time
            // unchanged.
            entity.Endtime = resource.EndTimeSpecified ? resource.EndTime : default(DateTime?);
            if (resource.TimeSpecified) entity.Time = resource.Time;
            entity.PersonnelLedgerId = resource.PersonnelLedgerId.ToInternalId();

            Entities.PersonnelLedger personnelLedger = QueryContext.Entities.PersonnelLedger
                .Load(o => o.Id == entity.PersonnelLedgerId).FirstOrNull();

            // Applies the same inclusive ledger-range rule as CreateEntity, using the time after
            // the update.
            if (personnelLedger == null
                || entity.Time < personnelLedger.StartTime
                || entity.Time > personnelLedger.EndTime)
            {
                throw new InvalidValueException("Det går inte att lägga till en registrering utanför personalliggarens datumperiod.");
            }

            // The edit right is required only when a field actually changed, so resubmitting an
            // identical resource needs no right.
            if (entity.IsDirty()) { Authorization.AssertEmployeeRight(entity.EmpId, RightsAttribute.EditPersonnelLedgerRegistration); }

            // Notification follows only when Save reports a write. The period is computed from the
            // new time, using the same rule as in CreateEntity.
            if (entity.Save())
            {
                Entities.PersonnelLedgerRegistration nextRegistration = QueryContext.Entities.PersonnelLedgerRegistration
                    .Load(o => o.EmpId == entity.EmpId & o.Time > entity.Time,
                        s => s.Time.Ascending(), 1).FirstOrNull();
                DateTime end = nextRegistration == null
                    ? (DateTime.Now < entity.Time ? entity.Time : DateTime.Now)
                    : nextRegistration.Time;
                ViewPeriod period = new ViewPeriod(entity.Time, end);

                Notify.SubResourceUpdated(Resource.Employee, entity.EmpId, this, period);
            }
        }

        protected override void DeleteEntity(Bocif.PersonnelLedgerRegistration resourceToDelete, Entities.PersonnelLedgerRegistration entityToDelete)
        {
            // Deleting requires a different right from creating or editing.
            Authorization.AssertEmployeeRight(entityToDelete.EmpId, RightsAttribute.ManagePersonnelLedgerHistory);

            entityToDelete.Delete();

            // The next registration is searched after the delete, measured from the deleted row's
            // time. The entity's fields stay readable after Delete because they are only read
            // here.
            Entities.PersonnelLedgerRegistration nextRegistration = QueryContext.Entities.PersonnelLedgerRegistration
                .Load(o => o.EmpId == entityToDelete.EmpId & o.Time > entityToDelete.Time,
                    s => s.Time.Ascending(), 1).FirstOrNull();
            DateTime end = nextRegistration == null
                ? (DateTime.Now < entityToDelete.Time ? entityToDelete.Time : DateTime.Now)
                : nextRegistration.Time;
            ViewPeriod period = new ViewPeriod(entityToDelete.Time, end);

            Notify.SubResourceUpdated(Resource.Employee, entityToDelete.EmpId, this, period);
        }

        /// <summary>
        /// Chooses one of three row sources. With getlatest=true and a non-empty empId, it returns
        /// that employee's single latest registration. With getlatest=true alone, it returns
        /// registrations ordered by ascending time with Distinct applied on EmpId. Otherwise it
        /// returns rows before the view period end, ordered by time.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            PersonnelLedgerRegistrationQuery query = new PersonnelLedgerRegistrationQuery();
            query.PersonnelLedgerId = ResourceContext.PersonnelLedgerId;
            var parameterList = Filter.HasParameters && Filter.Parameters.ContainsKey("getlatest") && Filter.Parameters["getlatest"] == "true";
            var employeeParameter = Filter.HasParameters && Filter.Parameters.ContainsKey("empId") && !string.IsNullOrEmpty(Filter.Parameters["empId"]);

            if (employeeParameter && parameterList)
            {
                // Convert.ToInt32 throws FormatException if empId is not a whole number.
                query.Query = QueryContext.Entities.PersonnelLedgerRegistration
                    .Load(o => o.EmpId == Convert.ToInt32(Filter.Parameters["empId"]))
                    .OrderBy((a, b) => b.Time.CompareTo(a.Time))
                    .Take(1);
            }
            else if (parameterList)
            {
                query.Query = QueryContext.Entities.PersonnelLedgerRegistration.Load()
                    .OrderBy((a, b) => a.Time.CompareTo(b.Time))
                    .Distinct(o => o.EmpId);
            }
            else
            {
                // Each of the employee and employment conditions is built only when its context
                // value is set. The view period start is not applied here; GetResultsInternal
                // filters on it later.
                query.Query = QueryContext.Entities.PersonnelLedgerRegistration.Load(
                    o => o.Time < QueryContext.ViewPeriod.End &
                         (ResourceContext.EmployeeId != null ? o.EmpId == ResourceContext.EmployeeId.Value : null) &
                         (ResourceContext.EmploymentId != null ? o.EmpOrNull.EmploymentOIDOrNullByEmpId.Id == ResourceContext.EmploymentId.Value : null),
                    s => s.Time.Ascending());
            }

            // TryGetQuery may yield null, and GetResultsInternal then treats every employee as
            // having no registrations.
            query.RegistrationQuery = QueryContext.ViewFilter.TryGetQuery<Entities.Registration, Registration, ResourceFilter>(Resource.Registration);
            return query;
        }

        public class PersonnelLedgerRegistrationQuery :
            EntityHandler<Entities.PersonnelLedgerRegistration, Bocif.PersonnelLedgerRegistration, ResourceFilter>.EntityQuery
        {
            public IEnumerable<Entities.PersonnelLedgerRegistration> Query { get; set; }
            public Entities.PersonnelLedgerRegistration LastPersonnelLedgerRegistration { get; set; }
            public EntityHandler<Entities.Registration, Registration, ResourceFilter>.EntityQuery RegistrationQuery { get; set; }
            public int? PersonnelLedgerId { get; set; }

            /// <summary>
            /// Rows are grouped by EmpId, and registrations from RegistrationQuery are grouped the
            /// same way. Each employee's group is then emitted separately, and the order within a
            /// group is the order of Query.
            /// </summary>
            protected override IEnumerable<KeyValuePair<Entities.PersonnelLedgerRegistration, Bocif.PersonnelLedgerRegistration>> GetResultsInternal()
            {
                ListDictionary<int, Entities.PersonnelLedgerRegistration> ld = Query.ToListDictionary(r => r.EmpId);
                ListDictionary<int, Registration> lm = RegistrationQuery == null ? new ListDictionary<int, Registration>() : RegistrationQuery.GetResults()
                    .ToListDictionary(r => r.EmpId);

                foreach (KeyValuePair<int, List<Entities.PersonnelLedgerRegistration>> kv in ld)
                {
                    List<Entities.PersonnelLedgerRegistration> registrations;
                    // The key comes from ld itself, so TryGetValue succeeds for every group and
                    // registrations is always assigned.
                    if (ld.TryGetValue(kv.Key, out registrations) || LastPersonnelLedgerRegistration != null)
                    {
                        // Only rows at or after the view period start are emitted, although
                        // earlier rows may be loaded by the query.
                        List<Entities.PersonnelLedgerRegistration> regsEnd = registrations.Where(p => p.Time >= QueryContext.ViewPeriod.Start).ToList();
                        int i = 0;

                        // When LastPersonnelLedgerRegistration is set, it is emitted first for
                        // each employee group. Its resource is null if the employee has no entry
                        // in lm, or if the charges taken from that employee's non-deleted
                        // registrations before its time satisfy CountIsOneAndFirstIsDeleted.
                        if (LastPersonnelLedgerRegistration != null)
                        {
                            Entities.PersonnelLedgerRegistration p = LastPersonnelLedgerRegistration;

                            Bocif.PersonnelLedgerRegistration lastOne = ToResource(p);

                            List<Registration> reginowGen;
                            if (lm.TryGetValue(kv.Key, out reginowGen))
                            {
                                List<Registration> reginow = reginowGen.Where(r => r.Time < p.Time && !r.IsDeleted).ToList();
                                List<ServiceItemCharge> lastCharges = reginow.GetLatestRegistrationFromEachCharge<Registration, ServiceItemCharge>().ServiceItemCharges().ToList();

                                if (lastCharges.Any() && lastCharges.CountIsOneAndFirstIsDeleted())
                                    lastOne = null;
                                else
                                    lastOne.Add(lastCharges);
                            }
                            else
                                lastOne = null;

                            yield return new KeyValuePair<Entities.PersonnelLedgerRegistration, Bocif.PersonnelLedgerRegistration>(p, lastOne);
                        }

                        if (regsEnd.Count > 0)
                        {
                            // Walks regsEnd from the last element to the first. Each element's
                            // window runs from its own time to the time of the element just before
                            // it in the list, and the first element gets a zero-length window.
                            for (i = regsEnd.Count; i-- > 0;)
                            {
                                Entities.PersonnelLedgerRegistration p = regsEnd[i];
                                DateTime start = p.Time;
                                DateTime end = i > 0 ? regsEnd[i - 1].Time : p.Time;

                                // The resource starts with an empty registration array. Charges
                                // are added only when the condition below holds and the employee
                                // has entries in lm.
                                Bocif.PersonnelLedgerRegistration current = ToResource(p);

                                int? idx = p.PersonnelLedgerId;

                                List<Registration> reging;
                                if ((RegistrationQuery == null || idx == null || !RegistrationQuery.HasAuthorization(Resource.Registration, idx.Value))
                                    && lm.TryGetValue(kv.Key, out reging))
                                {
                                    List<Registration> reginow = reging.Where(r => r.Time < end && r.Time >= start && !r.IsDeleted).ToList();

                                    current.Add(reginow.ServiceItemCharges());
                                }

                                yield return new KeyValuePair<Entities.PersonnelLedgerRegistration, Bocif.PersonnelLedgerRegistration>(p, current);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// A missing end time becomes default(DateTime) with its specified flag false, while
            /// the start time is always marked as specified. If no employee row is found, both the
            /// employee and the company are null.
            /// </summary>
            private static Bocif.PersonnelLedgerRegistration ToResource(Entities.PersonnelLedgerRegistration p)
            {
                EmployeeCompany ec = GetEmployee(p.EmpId);
                return new Bocif.PersonnelLedgerRegistration(p.Time, true, p.Endtime ?? default(DateTime), p.Endtime.HasValue,
                    ec?.employee, p.PersonnelLedgerId.ToIdentifier(), new Registration[0], ec?.company);
            }

            private class EmployeeCompany
            {
                public Employee employee;
                public Company company;
                public string details;
            }
            /// <summary>
            /// Loads exactly nine projected columns. The converter reads them by position: d[0] is
            /// the employee number, d[1] the id, d[2] to d[4] the names, d[5] the login, d[6] and
            /// d[7] the company name and organisation number, and d[8] the raw Details text. Adding
            /// or reordering a column requires shifting every index that follows it.
            /// </summary>
            private static EmployeeCompany GetEmployee(int empId)
            {
                EmployeeCompany employeeCompany = QueryContext.Entities.EmployeeOID.Load<EmployeeCompany>(
                    v => v.EmployeeHistoryOrNullByOid_EmpId.EmpNo |
                         v.Id |
                         v.FirstName |
                         v.MiddleName |
                         v.LastName |
                         v.LoginName |
                         v.EmploymentOIDByEmpId.CompanyOrNull.Name |
                         v.EmploymentOIDByEmpId.CompanyOrNull.OrganisationNr |
                         v.Details,
                    o => o.Id == empId,
                    null,
                    1,
                    null,
                    d => new EmployeeCompany { employee = new Bocif.Employee { EmployeeNumber = (string)d[0], Id = ((int)d[1]).ToIdentifierArray(), Name = new EmployeeName { FirstName = (string)d[2], MiddleName = (string)d[3], LastName = (string)d[4] }, Login = new EmployeeLogin { LoginName = (string)d[5] } }, company = new Company { Name = (string)d[6], OrgNo = (string)d[7]}, details = (string)d[8] },
                    null).FirstOrNull();

                // We need to trim unauthorized data in employee's personal identity number, if available.
                // The personal identity number is stored in the Details field of the EmployeeOID table.
                if (employeeCompany != null && employeeCompany.details != null)
                {
                    PersonalInformation personalInformation = null;
                    ContactInformation contactInformation = null;

                    // TryAssertEmployeeRight does not throw, so an unauthorised caller still gets
                    // the employee with no PersonalInformation.
                    if (Authorization.TryAssertEmployeeRight(empId, RightsAttribute.ReadEmployeePersonalIdentityNumber))
                    {
                        // Deserialize only when user is authorized
                        EmployeeEntityHandler.DeserializeEmployeeDetails(employeeCompany.details, out contactInformation, out personalInformation);
                    }

                    if (personalInformation != null && personalInformation.NationalIdentityNumber != null)
                    {
                        // Only the national identity number is copied, and the contact information
                        // from the deserialised details is discarded.
                        employeeCompany.employee.PersonalInformation = new PersonalInformation { NationalIdentityNumber = personalInformation.NationalIdentityNumber };
                    }
                }

                return employeeCompany;
            }
        }
    }
}
