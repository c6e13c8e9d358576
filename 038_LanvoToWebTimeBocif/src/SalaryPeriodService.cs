/*
 * Exposes create, read, update and delete operations for salary periods, each inside a query
 * context opened for the given organization and view period and disposed when the call ends.
 * Writes run inside a database transaction and commit the context and then the database. If an
 * exception interrupts a write, both commits are skipped and the using blocks still dispose the
 * transaction and the context. Reads build a view filter on the context's root, run the query and
 * collect its resources.
 */
using System.Collections.Generic;

using LanvoTo.Bocif;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class SalaryPeriodService : BocifService, ISalaryPeriodService
    {
        /// <summary>
        /// Identifies this service; the parameterless constructor passes it to the base class.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/ISalaryPeriodService";

        public SalaryPeriodService()
            : base(ServiceUri)
        {
        }
        
        public SalaryPeriod CreateSalaryPeriod(OrganizationIdentifier oid, SalaryPeriod salaryPeriod, ViewPeriod period)
        {
            // Declared outside the using blocks but only set and read inside them; the returned
            // object carries just this identifier, and every other field stays at its default.
            int id;
            using (QueryContext.Create(this, oid, period, "ISalaryPeriodService.CreateSalaryPeriod"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    id = Resource.SalaryPeriod.Create(salaryPeriod);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();

                    return new SalaryPeriod
                      {
                          Id = id.ToIdentifierArray()
                      };
                }
            }
        }

        public SalaryPeriod[] GetSalaryPeriods(OrganizationIdentifier oid, Identifier[] salaryPeriodIds, ViewPeriod period)
        {
            return GetSalaryPeriodsWithInclude(oid, salaryPeriodIds, period, "");                        
        }
      
        /// <summary>
        /// Get SalaryPeriods with include string.
        /// </summary>
        public SalaryPeriod[] GetSalaryPeriodsWithInclude(OrganizationIdentifier oid, Identifier[] salaryPeriodIds, ViewPeriod period, string include)
        {
            // The context is labelled with the GetSalaryPeriods operation name, so calls through
            // either this method or GetSalaryPeriods share that label.
            using (QueryContext.Create(this, oid, period, "ISalaryPeriodService.GetSalaryPeriods"))
            {
                if (salaryPeriodIds != null)
                {
                    var list = new List<SalaryPeriod>();
                    // Each identifier gets its own query: the filter is built with an Id match
                    // plus the include string, read, then cleared so the next identifier starts
                    // from an empty filter. An empty array returns an empty result without running
                    // any query, and a repeated identifier adds its matches once per occurrence.
                    foreach (Identifier salaryPeriodId in salaryPeriodIds)
                    {
                        QueryContext.ViewFilter.Root.AddNext(Resource.SalaryPeriod, f => f.Id == salaryPeriodId).AddFromString(include);
                        list.AddRange(QueryContext.ViewFilter.TryGetQuery(Resource.SalaryPeriod).GetResources());
                        QueryContext.ViewFilter.Clear();
                    }
                    return list.ToArray();
                }
                else
                {
                    // A null identifier array means no Id condition, so every salary period the
                    // context's query yields is returned, expanded by the include string.
                    QueryContext.ViewFilter.Root
                        .AddNext(Resource.SalaryPeriod)
                            .AddFromString(include);

                    return QueryContext.ViewFilter.TryGetQuery(Resource.SalaryPeriod).GetResourceArray();
                }
            }
        }

        public void UpdateSalaryPeriod(OrganizationIdentifier oid, SalaryPeriod salaryPeriod, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ISalaryPeriodService.UpdateSalaryPeriod"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    Resource.SalaryPeriod.Update(salaryPeriod);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public void DeleteSalaryPeriod(OrganizationIdentifier oid, Identifier salaryPeriodId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ISalaryPeriodService.DeleteSalaryPeriod"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // Only the identifier is set; this stub is what Delete is given to name the
                    // salary period to remove.
                    var resource = new SalaryPeriod { Id = new [] { salaryPeriodId } };
                    Resource.SalaryPeriod.Delete(resource);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }
    }
}
