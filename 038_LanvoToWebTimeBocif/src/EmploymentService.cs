/*
 * Exposes reading, creating, updating and deleting of employments as a service. Each call opens a
 * QueryContext for the organization and view period and does its data work inside it. Reads root a
 * view filter tree at employments, extend it from the include string, run the query in a database
 * batch and collect the resources. Writes run inside a transaction, with QueryContext.Commit
 * called before the database commit. The shorter GetEmployments overloads all funnel into the
 * five-argument GetEmploymentsWithInclude, passing an empty include and a false payroll flag by
 * default.
 */
namespace LanvoTo.WebTime.Bocif
{
    using System.Collections.Generic;
    using LanvoTo.Entities;
    using LanvoTo.Transformations;

    public class EmploymentService : LanvoTo.Bocif.BocifService, IEmploymentService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IEmploymentService";

        public EmploymentService()
            : base(ServiceUri)
        {
        }

        public Employment[] GetEmployments(OrganizationIdentifier oid, Identifier[] employmentIds, ViewPeriod period)
        {
            return GetEmploymentsWithInclude(oid, employmentIds, period, "");
        }

        public Employment[] GetEmployments(
            OrganizationIdentifier oid,
            Identifier[] employmentIds,
            ViewPeriod period,
            bool isPayrollRequest)
        {
            return GetEmploymentsWithInclude(oid, employmentIds, period, "", isPayrollRequest);
        }

        public Employment[] GetEmploymentsWithInclude(
            OrganizationIdentifier oid,
            Identifier[] employmentIds,
            ViewPeriod period,
            string include)
        {
            return GetEmploymentsWithInclude(oid, employmentIds, period, include, false);
        }

        /// <summary>
        /// The payroll path ignores employmentIds, asks for every employment the context yields and
        /// passes the flag on as a query parameter. The other path runs one filtered query per id
        /// and clears the filter after each, so the next id starts from an empty tree.
        /// </summary>
        public Employment[] GetEmploymentsWithInclude(
            OrganizationIdentifier oid,
            Identifier[] employmentIds,
            ViewPeriod period,
            string include,
            bool isPayrollRequest)
        {
            if (isPayrollRequest)
            {
                using (QueryContext.Create(this, oid, period, "IEmploymentService.GetEmploymentsWithInclude"))
                {
                    List<Employment> result = new List<Employment>();
                    QueryContext.ViewFilter.Root.AddNext(Resource.Employment).AddFromString(include);
                    if (isPayrollRequest)
                    {
                        QueryContext.Parameters.Add("isPayrollRequest", "true");
                    }
                    using (QueryContext.Entities.Database.BeginBatch())
                    {
                        result.AddRange(
                            QueryContext.ViewFilter.TryGetQuery(Resource.Employment).GetResources());
                    }

                    QueryContext.ViewFilter.Clear();
                    return result.ToArray();
                }
            }
            else
            {
                using (QueryContext.Create(this, oid, period, "IEmploymentService.GetEmploymentsWithInclude"))
                {
                    List<Employment> result = new List<Employment>();
                    using (QueryContext.Entities.Database.BeginBatch())
                    {
                        // A null employmentIds array throws here; an empty one returns an empty
                        // array without querying.
                        foreach (Identifier employmentId in employmentIds)
                        {
                            ResourceFilter<IdentifierResourceFilter> filter = null;
                            // The filter matches the single internal id converted from the current
                            // identifier, and include adds related resources under this employment
                            // node.
                            QueryContext.ViewFilter.Root.AddNext(Resource.Employment,
                            (filter = filter ?? new ResourceFilter<IdentifierResourceFilter>(
                               f => f.Id == IdentifierTransformations.ToInternalId(employmentId)))
                               ).AddFromString(include);
                            result.AddRange(QueryContext.ViewFilter.TryGetQuery(Resource.Employment).GetResources());
                            QueryContext.ViewFilter.Clear();
                        }
                    }
                    return result.ToArray();
                }
            }
        }

        public void UpdateEmployment(OrganizationIdentifier oid, Employment employment, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IEmploymentService.UpdateEmployment"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // QueryContext.Commit runs before the database commit. If Update throws,
                    // neither commit is reached.
                    Resource.Employment.Update(employment);
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public Employment CreateEmployment(OrganizationIdentifier oid, Employment employment, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IEmploymentService).Name + ".CreateEmployment"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // Only the new id is returned, wrapped in a fresh Employment, not the stored
                // resource.
                int id = Resource.Employment.Create(employment);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
                return new Employment { Id = id.ToIdentifierArray() };
            }
        }

        public void DeleteEmployment(OrganizationIdentifier oid, Identifier employmentId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IEmploymentService).Name + ".DeleteEmployment"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // Resolves the employment by its identifier and deletes it, then commits in the
                // same order as update and create.
                ServiceResourceCalls.DeleteByIdentifier(Resource.Employment, employmentId);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
