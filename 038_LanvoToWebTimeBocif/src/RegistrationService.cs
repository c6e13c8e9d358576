/*
 * Creates registrations and reads them back for employees or terminals. Each public method opens a
 * query context for the organisation, view period and an operation name made from the interface
 * and method name. Writes then run inside a database transaction, and reads inside a batch. Reads
 * build a node chain on QueryContext.ViewFilter, starting at Root, and fetch results with
 * TryGetQuery. The per-item loops clear the view filter after each item, so every pass builds its
 * chain from a fresh root.
 */
using System.Collections.Generic;
using System.IO;
using PRITANEX.Localization;
using LanvoTo.Bocif;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class RegistrationService : BocifService, IRegistrationService
    {
        /// <summary>
        /// Passed to the base constructor to identify this service.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IRegistrationService";

        public RegistrationService()
            : base(RegistrationService.ServiceUri)
        {
        }

        /// <summary>
        /// Empty override: this class adds no start-up work of its own.
        /// </summary>
        protected override void OnStart()
        {
        }

        #region IRegistrationService members

        public void CreateRegistration(OrganizationIdentifier oid, int? terminalSerialNo, Registration registration, ViewPeriod viewPeriod)
        {
            // The operation name here comes out as "IRegistrationService.CreateRegistration".
            using (QueryContext.Create(this, oid, viewPeriod,
                typeof(IRegistrationService).Name + "." + "CreateRegistration"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    Resource.Registration.Create(registration);
                    // The context is committed first, then the database transaction; if Create
                    // throws, neither commit is reached.
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        /// <summary>
        /// Maps each requested employee's first Id to that employee's registrations. Employees with
        /// a null or empty Registrations array get no entry.
        /// </summary>
        public Dictionary<Identifier, Registration[]> GetRegistrationsPerEmployee(OrganizationIdentifier oid, Identifier[] employeeIds, ViewPeriod viewPeriod,
            bool serviceAuthorization)
        {
            Dictionary<Identifier, Registration[]> result;
            // serviceAuthorization is passed straight through to the context.
            using (QueryContext.Create(this, oid, viewPeriod,
                typeof(IRegistrationService).Name + "." + "GetRegistrationsPerEmployee", serviceAuthorization))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                result = new Dictionary<Identifier, Registration[]>();

                // With one id, the employee node is filtered down to that employee. With any other
                // count, including zero, every employee the context yields is loaded and
                // SortResult keeps the requested ones. Example: ids [3,5] loads all employees and
                // keeps 3 and 5 in that order, while an empty array gives an empty map.
                if (employeeIds.Length == 1)
                {
                   // Only the Value of the single id is copied, tagged as a BCHR identifier.
                   EmployeeIdentifier empIdx = new EmployeeIdentifier 
                    {
                        ItemElementName = EmployeeIdentifierType.BCHR,
                        Item = new Identifier { 
                                Value = employeeIds[0].Value
                            }
                    };

                    // A node named "registration" goes under the employee node; the loop below
                    // reads each employee's Registrations.
                    QueryContext.ViewFilter.Root
                    .AddNext(Resource.Employee, f => EmployeeService.GetFilter(f, empIdx))
                    .AddFromString("registration");
                }
                else
                {
                    QueryContext.ViewFilter.Root
                    .AddNext(Resource.Employee)
                    .AddFromString("registration");
                }
                // If GetResourcesOrNull returns null, the map stays empty.
                var employeeResources = QueryContext.ViewFilter.TryGetQuery(Resource.Employee).GetResourcesOrNull();
                List<Employee> emps_RegistrationsByStamp = employeeResources != null
                    ? SortResult(employeeIds, new List<Employee>(employeeResources))
                    : null;
                if (emps_RegistrationsByStamp != null)
                {
                    foreach (Employee secondaryEmployee in emps_RegistrationsByStamp)
                    {
                        if (secondaryEmployee.Registrations != null && secondaryEmployee.Registrations.Length > 0)
                        {
                            // Dictionary.Add throws if two kept employees yield equal keys.
                            result.Add(secondaryEmployee.Id[0], secondaryEmployee.Registrations);
                        }
                    }
                }
                QueryContext.Commit();
            }
            return result;
        }

        /// <summary>
        /// Returns the employees whose first Id value matches a requested id, in the order of ids.
        /// Each match is removed from emps so it can't be picked twice, unmatched ids are skipped,
        /// and unrequested employees are dropped. Example: ids [5,3] and emps [3,4,5] give [5] with
        /// emps [3,4], then [5,3]. The caller passes a fresh list because emps is changed.
        /// </summary>
        private List<Employee> SortResult(Identifier[] ids, List<Employee> emps)
        {
            List<Employee> result = new List<Employee>();
            for (int i = 0; i < ids.Length; i++)
            {
                // Scanning from the end means RemoveAt shifts no index still to be visited.
                for (int j = emps.Count - 1; j >= 0; j--)
                {
                    if (emps[j].Id[0].Value == ids[i].Value)
                    {
                        result.Add(emps[j]);
                        emps.RemoveAt(j);
                        break;
                    }
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Runs one query per employee and appends the results in input order, so a repeated id
        /// repeats its registrations.
        /// </summary>
        public Registration[] GetRegistrationsForEmployees(OrganizationIdentifier oid, Identifier[] employees, ViewPeriod viewPeriod)
        {
            using (QueryContext.Create(this, oid, viewPeriod, typeof(IRegistrationService).Name + ".GetRegistrationsForEmployees"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                // Each employee's registrations in the view period, employee after employee.
                var result = new List<Registration>();
                foreach (var employee in employees)
                {
                    var employeeId = employee.ToInternalId();
                    QueryContext.ViewFilter.Root.AddNext(Resource.Employee, f => f.InternalIdentifier == employeeId).AddNext(Resource.Registration);
                    // Points Current at the root's first child, which is the employee node added
                    // above when the root has no other children.
                    QueryContext.ViewFilter.Current = QueryContext.ViewFilter.Root.Next[0];
                    result.AddRange(QueryContext.ViewFilter.TryGetQuery(Resource.Registration).GetResources());
                    // Clearing ends this pass, so the next employee's chain starts over.
                    QueryContext.ViewFilter.Clear();
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Same per-item pattern as for employees, matching terminals on Id instead of
        /// InternalIdentifier.
        /// </summary>
        public Registration[] GetRegistrationsForTerminals(OrganizationIdentifier oid, Identifier[] terminals, ViewPeriod viewPeriod)
        {
            using (QueryContext.Create(this, oid, viewPeriod, typeof(IRegistrationService).Name + ".GetRegistrationsForTerminals"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                // Each terminal's registrations in the view period, terminal after terminal.
                var result = new List<Registration>();
                foreach (var terminal in terminals)
                {
                    var terminalId = terminal.ToInternalId();
                    QueryContext.ViewFilter.Root.AddNext(Resource.Terminal, f => f.Id == terminalId).AddNext(Resource.Registration);
                    QueryContext.ViewFilter.Current = QueryContext.ViewFilter.Root.Next[0];
                    result.AddRange(QueryContext.ViewFilter.TryGetQuery(Resource.Registration).GetResources());
                    QueryContext.ViewFilter.Clear();
                }
                return result.ToArray();
            }
        }
    }
}
