/*
 * Serves the organization endpoint: it creates an organization and reads the single organization
 * back. Every database call runs inside a QueryContext opened for this service with the given
 * period. Create runs inside a database transaction; the reads run inside a batch. GetOrganization
 * and GetOrganizationWithInclude shape the result by adding child nodes under the organization
 * node of the view filter. Then they read the first resource from the organization query.
 */
using System;
using LanvoTo.Bocif;
using PRITANEX.Collections;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;
using PRITANEX.License;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Handles all requests corresponding to the OrganizationResource
    /// </summary>
    public class OrganizationService : BocifService, IOrganizationService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OrganizationService() : base(ServiceUri) { }

        /// <summary>
        /// Defines the URI where the service can be found
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IOrganizationService";

        protected override void OnStart()
        {
        }

        #region IOrganizationService Members

        /// <summary>
        ///  Creates a new organization
        /// </summary>
        public Organization CreateOrganization(Organization organization, ViewPeriod period)
        {
            // The context has to be created before the transaction, because the transaction is
            // reached through QueryContext.Entities.
            using (QueryContext.Create(this, null, period, "IOrganizationService.CreateOrganization"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                var retVal = Resource.Organization.Create(organization);
                // The query context is committed first and the database transaction second, both
                // before the return. An exception earlier leaves both uncommitted when the using
                // blocks dispose them.
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();

                // Only the id is returned, built from the value given back by the organization
                // resource's Create.
                return new Organization { Id = IdentifierTransformations.ToIdentifierArray(retVal) };
            }
        }

        /// <summary>
        /// Returns a collection of organization identifiers that this service handles
        /// </summary>
        public Organization[] GetOrganizations(ViewPeriod period)
        {
            // This method reads no database and opens no context. It returns one organization with
            // the fixed id 1 and the licensed customer's name.
            Organization[] retVal = new Organization[] { new Organization {
                  Id = IdentifierTransformations.ToIdentifierArray(1),
                  Name = LicenseRuntimeCaller.LicensedCustomer.CustomerName
            }};

            return retVal;
        }

        /// <summary>
        /// Selects an organization identified by its id
        /// </summary>
        /// <param name="oid">The organization id</param>
        public Organization GetOrganization(OrganizationIdentifier oid, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IOrganizationService.GetOrganization"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                // The view filter tree chooses the child resources to load: the organization node,
                // with children hung beneath it.
                var node =
                    QueryContext.ViewFilter.Root
                    .AddNext(Resource.Organization);

                // Accounts are added under account groups rather than directly under the
                // organization.
                node.AddNext(Resource.AccountGroup)
                    .AddNext(Resource.Account);

                node.AddNext(Resource.ScheduleIntervalType);
                node.AddNext(Resource.Subsidiary);
                node.AddNext(Resource.Contract);
                node.AddNext(Resource.OrganizationalUnit);
                node.AddNext(Resource.ContractType);
                node.AddNext(Resource.ContractRuleType);

                // The organization query is fetched only after the tree is complete, so that its
                // child queries can be resolved from the nodes added above.
                var query = QueryContext.ViewFilter.TryGetQuery<object, Organization, NameResourceFilter>(Resource.Organization);
                // FirstOrNull gives null when the query yields nothing; the null check below
                // covers that case.
                var retVal = query.GetResources().FirstOrNull();
                if(retVal != null)
                    retVal.Name = LicenseRuntimeCaller.LicensedCustomer.CustomerName;
                return retVal;
            }
        }

        public Organization GetOrganizationWithInclude(OrganizationIdentifier oid, ViewPeriod period, string include)
        {
            using (QueryContext.Create(this, oid, period,"IOrganizationService.GetOrganizationWithIncude"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                var node = QueryContext.ViewFilter.Root.AddNext(Resource.Organization);
                // The children come from the caller's include string instead of the fixed list in
                // GetOrganization, so the caller decides which parts are loaded.
                node.AddFromString(include);
                var query = QueryContext.ViewFilter.TryGetQuery<object, Organization, NameResourceFilter>(Resource.Organization);
                var retVal = query.GetResources().FirstOrNull();
                if(retVal != null)
                    retVal.Name = LicenseRuntimeCaller.LicensedCustomer.CustomerName;
                return retVal;
            }
        }



        /// <summary>
        /// Updates the data in an organization
        /// </summary>
        public void UpdateOrganization(OrganizationIdentifier oid, Organization organization, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes an organization
        /// </summary>
        public void DeleteOrganization(OrganizationIdentifier oid)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
