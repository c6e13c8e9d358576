/*
 * Runs the global search. GetQuery first decides whether the caller may search at all, then builds
 * a SearchEntityQuery holding up to four lazy loads (employees, organizational units, contracts,
 * schedules), each filtered by SearchFilter.ApplyTextFilter. Every category except employees is
 * set only when the caller holds the matching global right. GetResultsInternal later runs these
 * loads, caps each category at ResultCount, and maps the entities to output objects with the
 * private Get* helpers. Everything is returned as one SearchResultSet under a null key.
 */
using System;
using System.Collections.Generic;
using System.Web;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Global search.
    /// </summary>
    public class SearchEntityHandler : ManagedEntityHandler<object, SearchResultSet, SearchFilter>
    {
        /// <summary>
        /// Number of results for a search category to display.
        /// </summary>
        public const int ResultCount = 10;

        /// <summary>
        /// Initializes a new instance of the SearchEntityHandler class.
        /// </summary>
        public SearchEntityHandler()
        {
        }

        #region class SearchEntityQuery

        /// <summary>
        /// A query for search results.
        /// </summary>
        public class SearchEntityQuery : EntityHandler<object, SearchResultSet, SearchFilter>.EntityQuery
        {
            /// <summary>
            /// Query for employees.
            /// </summary>
            public IEnumerable<EmployeeOID> EmployeeQuery { get; set; }

            /// <summary>
            /// Query for organizational units.
            /// </summary>
            public IEnumerable<OUHistory> OuQuery { get; set; }

            /// <summary>
            /// Query for contracts.
            /// </summary>
            public IEnumerable<LanvoTo.Entities.Contract> ContractQuery { get; set; }

            /// <summary>
            /// Query for schedules.
            /// </summary>
            public IEnumerable<LanvoTo.Entities.Schedule> ScheduleQuery { get; set; }

            /// <summary>
            /// Gets the query results.
            /// </summary>
            protected override IEnumerable<KeyValuePair<object, SearchResultSet>> GetResultsInternal()
            {
                // Each load is materialized once here, before any filtering or mapping. When
                // ToListOrNull gives null (for example, a category whose query was never assigned
                // in GetQuery), that category comes out as null rather than as an empty array.
                List<EmployeeOID> employees = EmployeeQuery.ToListOrNull();
                List<OUHistory> units = OuQuery.ToListOrNull();
                List<LanvoTo.Entities.Contract> contracts = ContractQuery.ToListOrNull();
                List<LanvoTo.Entities.Schedule> schedules = ScheduleQuery.ToListOrNull();

                // Exactly one key/value pair is returned, with a null key. The employee load in
                // GetQuery passes no row limit, so here employees are first filtered by the
                // UseMyResourceApplications right on each employee and only then cut to
                // ResultCount. Employees rejected by that check therefore take up none of the ten
                // slots. The other three categories were already limited when they were loaded, so
                // their Take only repeats that cap.
                return new[]
                {
                    QueryResult(
                    null,
                    new SearchResultSet
                        {
                            Employee = employees == null
                                         ? null
                                         : employees.Where(e => Authorization.TryAssertEmployeeRight(e.Id.Value, Rights.UseMyResourceApplications)).Take(SearchEntityHandler.ResultCount).Select(e => SearchEntityHandler.SearchEntityQuery.GetEmployee(e)).ToList().ToArray(),
                            OrganizationalUnit = units == null
                                                   ? null
                                                   : units.Take(SearchEntityHandler.ResultCount).Select(
                                                       u => SearchEntityHandler.SearchEntityQuery.GetOrganizationalUnit(u)).ToList().ToArray(),
                            Contract = contracts == null
                                         ? null
                                         : contracts.Take(SearchEntityHandler.ResultCount).Select(
                                             c => SearchEntityHandler.SearchEntityQuery.GetContract(c)).ToList().ToArray(),
                            Schedule = schedules == null
                                         ? null
                                         : schedules.Take(SearchEntityHandler.ResultCount).Select(
                                             s => SearchEntityHandler.SearchEntityQuery.GetSchedule(s)).ToList().ToArray()
                        })
                };
            }

            /// <summary>
            /// Gets an employee from an employee ID.
            /// </summary>
            private static Employee GetEmployee(EmployeeOID e)
            {
                // The employee number and identification come from the first history record. Each
                // employment becomes an Employment with its resource memberships. A membership's
                // organizational unit is taken from its history record with the latest From: the
                // comparison (a, b) => b.From.CompareTo(a.From) sorts descending, so of records
                // starting on day 3 and day 7 the day 7 one is first. IsPrimarySpecified is always
                // set true, so IsPrimary counts as supplied even when it is false.
                return new Employee()
                           {
                               Id = IdentifierTransformations.ToIdentifierArray(e.Id),
                               Name = new EmployeeName()
                                          {
                                              FirstName = e.FirstName,
                                              MiddleName = e.MiddleName,
                                              LastName = e.LastName
                                          },
                               Login = new EmployeeLogin()
                                           {
                                               LoginName = e.LoginName
                                           },
                               EmployeeNumber = e.EmployeeHistoryByOid_EmpId.FirstOrNull().EmpNo,
                               Identification = e.EmployeeHistoryByOid_EmpId.FirstOrNull().Identification,
                               Employments = e.EmploymentOIDByEmpId.Select(m=>new Employment()
                                      {
                                          Id = IdentifierTransformations.ToIdentifierArray(m.Id),
                                          EmploymentNumber = m.EmploymentNo,
                                          ResourceMemberships = m.ResourceMembershipOIDByOid_EmploymentId.Select(
                                              r => new ResourceMembership
                                              {
                                                  Id = IdentifierTransformations.ToIdentifierArray(r.Id),
                                                  OrganizationalUnit = new OrganizationalUnit()
                                                  {
                                                      Id = IdentifierTransformations.ToIdentifierArray(r.ResourceMembershipByOid_ResourceMembershipId.OrderBy((a, b) => b.From.Value.CompareTo(a.From.Value)).FirstOrNull().Oid_OUId)
                                                  },
                                                  IsPrimary = r.ResourceMembershipByOid_ResourceMembershipId.FirstOrNull().IsPrimary,
                                                  IsPrimarySpecified = true
                                              }).ToList().ToArray()
                                           })
                                           .ToList().ToArray()
                           };
            }

            /// <summary>
            /// Gets an organizational unit from an OU ID.
            /// </summary>
            private static OrganizationalUnit GetOrganizationalUnit(OUHistory ou)
            {
                // Copies only the unit id and name; the OUHistory row already holds the name
                // version that the load matched against the view period.
                return new OrganizationalUnit()
                           {
                               Id = IdentifierTransformations.ToIdentifierArray(ou.Oid_OUId),
                               Name = ou.Name
                           };
            }

            /// <summary>
            /// Gets a contract from a contract ID.
            /// </summary>
            private static Contract GetContract(LanvoTo.Entities.Contract contract)
            {
                // Finds the contract type in the cached list whose Uri equals the contract's
                // UriConfig. If no cached type matches, ct is null and the contract is returned
                // with a null Type instead of failing.
                var ct = QueryContext.ContractCache.GetContractTypes().Where(c => c.Uri == contract.UriConfig).FirstOrNull();
                
                return new Contract()
                           {
                               Id = IdentifierTransformations.ToIdentifierArray(contract.Id),
                               Name = contract.Name,
                               Type = ct == null ? null : ct.Name
                           };
            }

            /// <summary>
            /// Gets a schedule from a schedule ID.
            /// </summary>
            private static PlannedSchedule GetSchedule(LanvoTo.Entities.Schedule s)
            {
                PlannedSchedule result = null;
                // Chooses the concrete PlannedSchedule subtype from the schedule model. Only the
                // five listed models are mapped.
                switch (s.ScheduleModel)
                {
                    case ScheduleModel.Hourly:
                        result = new HourlySchedule();
                        break;
                    case ScheduleModel.Seasonal:
                        result = new SeasonalSchedule();
                        break;
                    case ScheduleModel.ShiftWeek:
                        result = new ShiftWeekSchedule();
                        break;
                    case ScheduleModel.Custom:
                        result = new CustomSchedule();
                        break;
                    case ScheduleModel.Weekly:
                        result = new WeeklySchedule();
                        break;
                    default:
                        // Any other model throws, which aborts the whole search result, not just
                        // this schedule.
                        throw new ArgumentException(Localization.GetText(Texts.UnknownScheduleModelType));
                }
                result.Id = IdentifierTransformations.ToIdentifierArray(s.Id);
                result.Name = s.Name;
                result.IsShared = s.IsShared;
                // Set so that IsShared counts as present even when its value is false.
                result.IsSharedSpecified = true;

                return result;
            }
        }

        #endregion

        #region EntityHandler members

        /// <summary>
        /// Gets the query.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            // Callers without the global ViewResources right may still search, but only if they
            // are a known employee holding ViewSelfEmployment on their own record. Anyone else
            // gets EmptyQuery.
            if (!Authorization.TryAssertGlobalRight(Rights.ViewResources))
            {
                int? currentEmployeeId = Authorization.CurrentEmployeeId;
                // A missing current employee id gives an empty result as well.
                if (!currentEmployeeId.HasValue || !Authorization.TryAssertEmployeeRight(currentEmployeeId.Value, Rights.ViewSelfEmployment))
                {
                    return EmptyQuery;
                }
            }

            // When the search text is missing or empty, none of the four query properties is
            // assigned. The check is also required because ApplyTextFilter throws
            // ArgumentException on empty text. In the employee filter, every word of the search
            // text must match the same one of three targets: the full-name string, EmpNo, or
            // Identification. The name string is "First Middle Last Login", with a missing middle
            // name or login replaced by an empty string. So "anna smith" matches an employee named
            // Anna Smith, because both LIKE '%anna%' and '%smith%' hit that name string. A search
            // of "anna 123" matches only if both words occur in one target. The employee's
            // history, employment and resource membership must also be partly valid in the view
            // period. Results are sorted by last, first, then middle name. The related history,
            // employment and membership rows are requested with the employee, and Details and
            // Password are listed in the final selector.
            SearchEntityQuery result = new SearchEntityQuery();
            if (Filter.SearchText.HasValue && !string.IsNullOrEmpty(Filter.SearchText.Value))
            {
                // employee query
                result.EmployeeQuery = QueryContext.Entities.EmployeeOID.Load(
                    o => (Filter.ApplyTextFilter(
                            o.FirstName + " " + o.MiddleName.Coalesce(string.Empty) + " " + o.LastName + " " + o.LoginName.Coalesce(string.Empty)) |
                         Filter.ApplyTextFilter(o.EmployeeHistoryByOid_EmpId.EmpNo) |
                         Filter.ApplyTextFilter(o.EmployeeHistoryByOid_EmpId.Identification)) &
                         (o.EmployeeHistoryByOid_EmpId.PartiallyValidDuring(QueryContext.ViewPeriod)) &
                         (o.EmploymentOIDOrNullByEmpId.EmploymentOrNullByOid_EmploymentId.PartiallyValidDuring(QueryContext.ViewPeriod)) &
                         (o.EmploymentOIDOrNullByEmpId.ResourceMembershipOIDOrNullByOid_EmploymentId.ResourceMembershipByOid_ResourceMembershipId.PartiallyValidDuring(
                             QueryContext.ViewPeriod)),
                    s => s.LastName.Ascending() | s.FirstName.Ascending() | s.MiddleName.Ascending(),
                    null,
                    i => (i.EmployeeHistoryByOid_EmpId & i.EmploymentOIDOrNullByEmpId & i.EmploymentOIDOrNullByEmpId.ResourceMembershipOIDOrNullByOid_EmploymentId &
                          i.EmploymentOIDOrNullByEmpId.ResourceMembershipOIDOrNullByOid_EmploymentId.ResourceMembershipByOid_ResourceMembershipId),
                    x => x.Details | x.Password);

                // organizational unit query
                if (Authorization.TryAssertGlobalRight(Rights.ViewOrganization))
                {
                    // Units are matched on name and must be partly valid in the view period. They
                    // are limited to ResultCount rows at load time, because no per-item rights
                    // check follows.
                    result.OuQuery =
                        QueryContext.Entities.OUHistory.Load(
                            o => Filter.ApplyTextFilter(o.Name) & o.PartiallyValidDuring(QueryContext.ViewPeriod),
                            s => s.Name.Ascending(),
                            SearchEntityHandler.ResultCount);
                }

                // contract query
                if (Authorization.TryAssertGlobalRight(Rights.ViewContracts))
                {
                    // Contracts are matched on name only, with no check on a validity period, and
                    // are limited to ResultCount when loaded.
                    result.ContractQuery = QueryContext.Entities.Contract.Load(
                        p => Filter.ApplyTextFilter(p.Name),
                        s => s.Name.Ascending(),
                        SearchEntityHandler.ResultCount,
                        null,
                        x => x.Config);
                }

                // schedule query
                if (Authorization.TryAssertGlobalRight(Rights.ViewScheduleTemplate))
                {
                    // Only shared schedules with no parent are searched, matched on name and
                    // limited to ResultCount.
                    result.ScheduleQuery =
                        QueryContext.Entities.Schedule.Load(
                            o => (o.IsShared == true) & o.ParentId.IsNull() & Filter.ApplyTextFilter(o.Name),
                            s => s.Name.Ascending(),
                            SearchEntityHandler.ResultCount,
                            null,
                            x => x.Valid);
                }
            }
            // The queries assigned above stay lazy until GetResultsInternal materializes them.
            return result;
        }

        #endregion
    }

}
