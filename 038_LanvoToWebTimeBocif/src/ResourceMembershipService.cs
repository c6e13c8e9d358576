/*
 * Creates, reads, updates and deletes resource memberships. Each write opens a context named after
 * the interface and method, then a transaction, and commits the context before the database. The
 * read opens one context for all ids and a batch for each id. For each id it builds a
 * Root→ResourceMembership chain, collects the results and clears the view filter before the next
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Localization;
using LanvoTo.Bocif;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ResourceMembershipService : BocifService, IResourceMembershipService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";

        public ResourceMembershipService()
            : base(ResourceMembershipService.ServiceUri)
        {
        }
        
        #region IResourceMembershipService members

        public void CreateResourceMembership(OrganizationIdentifier oid, ResourceMembership resourceMembership, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IResourceMembershipService).Name + "." + "CreateResourceMembership"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.ResourceMembership.Create(resourceMembership);
            	QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        /// <summary>
        /// Same lookup as GetResourceMembershipsWithInclude, with an empty include string.
        /// </summary>
        public ResourceMembership[] GetResourceMemberships(OrganizationIdentifier oid, Identifier[] resourceMembershipIds, ViewPeriod period)
        {
            return GetResourceMembershipsWithInclude(oid, resourceMembershipIds, period, "");
        }

        /// <summary>
        /// Returns the memberships found for each id, in input order. An id that matches nothing
        /// adds nothing, and a repeated id is fetched again.
        /// </summary>
        public ResourceMembership[] GetResourceMembershipsWithInclude(OrganizationIdentifier oid, Identifier[] resourceMembershipIds, ViewPeriod period, string include)
        {
            List<ResourceMembership> items = new List<ResourceMembership>();
            using (QueryContext.Create(this, oid, period, typeof(IResourceMembershipService).Name + "." + "GetResourceMembershipsWithInclude"))
            {
                foreach (var resourceId in resourceMembershipIds)
                {
                    ResourceFilter<IdentifierResourceFilter> filter = null;
                    // The include string is handed to AddFromString on the membership node.
                    QueryContext.ViewFilter.Root
                        .AddNext(Resource.ResourceMembership,
                            filter ?? (filter = new ResourceFilter<IdentifierResourceFilter>(f => f.Id == resourceId.ToInternalId())))
                        .AddFromString(include);

                    EntityHandler<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>.EntityQuery entityQuery;
                    using (QueryContext.Entities.Database.BeginBatch())
                    {
                        // The query is taken and the context committed before GetResources is
                        // read, all inside this id's batch.
                        entityQuery = QueryContext.ViewFilter.TryGetQuery(Resource.ResourceMembership);
                        QueryContext.Commit();
                        items.AddRange(entityQuery.GetResources());
                    }
                    // Clearing here makes the next id's chain start from an empty root.
                    QueryContext.ViewFilter.Clear();
                }
                return items.ToArray();
            }
        }
        
        /// <summary>
        /// Calls CreateOrUpdate rather than Update.
        /// </summary>
        public void UpdateResourceMembership(OrganizationIdentifier oid, ResourceMembership resourceMembership, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IResourceMembershipService).Name + "." + "UpdateResourceMembership"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.ResourceMembership.CreateOrUpdate(resourceMembership);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Deletes by identifier through the shared ServiceResourceCalls helper, in the same
        /// context-then-database commit order as the other writes.
        /// </summary>
        public void DeleteResourceMembership(OrganizationIdentifier oid, Identifier resourceMembershipId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, typeof(IResourceMembershipService).Name + ".DeleteResourceMembership"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                ServiceResourceCalls.DeleteByIdentifier(Resource.ResourceMembership, resourceMembershipId);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
