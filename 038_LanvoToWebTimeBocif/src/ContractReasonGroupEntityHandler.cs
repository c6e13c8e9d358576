/*
 * Maps contract-to-reason-group link rows to ContractReasonGroup resources and back, and builds
 * the queries that read them. Create, update and delete need the ManageEmployees right, and reads
 * need the matching ViewEmployees right for their scope. Create and update hand the nested reason
 * group to the RegistrationReasonGroup handler through CreateOrUpdate and store the id it returns.
 * Changes that are saved or deleted are reported as an update of the owning contract. Lookup,
 * cache keys and creation rely on ResourceContext.ContractId being set.
 */
using System.Collections.Generic;
using LanvoTo.Entities;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    public class ContractReasonGroupEntityHandler : ManagedEntityHandler<Contract2ReasonGroup, ContractReasonGroup, ResourceFilter>
    {
        public ContractReasonGroupEntityHandler()
        {
            Loader = new EntityLoader()
            {
                LoadByOther = r =>
                {
                    // Without a contract in context or a position on the resource there is no key
                    // to match, so null is returned and no existing row is found.
                    if (!ResourceContext.ContractId.HasValue || !r.PositionSpecified)
                        return null;
                    // A link is identified by its contract id together with its position.
                    return QueryContext.Entities.Contract2ReasonGroup.LoadSingleOrNull(o =>
                        o.ContractId == ResourceContext.ContractId.Value &
                        o.Position == r.Position);
                }
            };
        }

        protected override IEnumerable<string> GetCacheKeys(ContractReasonGroup resource)
        {
            // Position 3 in contract 42 gives the "Pos" key "3#42". No key is produced when either
            // value is missing.
            if (resource.PositionSpecified && ResourceContext.ContractId != null)
                yield return CacheKey("Pos", resource.Position + "#" + ResourceContext.ContractId.Value);
        }
        #region Save/Delete

        protected override Contract2ReasonGroup CreateEntity(ContractReasonGroup resource)
        {
            // The right is checked before a new entity is created or any input is validated.
            Authorization.AssertGlobalRight(RightsAttribute.ManageEmployees);
            var contract2ReasonGroup = QueryContext.Entities.Contract2ReasonGroup.New();

            if (ResourceContext.ContractId == null)
                throw ValueMissingException.ForResource<ContractReasonGroup>("Contract");

            contract2ReasonGroup.ContractId = ResourceContext.ContractId.Value;

            // The resource's own position wins. Without it, CollectionPosition is used, so a
            // resource without a position created at CollectionPosition 2 gets position 2. With
            // neither, creation fails.
            if (resource.PositionSpecified)
                contract2ReasonGroup.Position = resource.Position;
            else if (CollectionPosition != null)
                contract2ReasonGroup.Position = CollectionPosition.Value;
            else
                throw ValueMissingException.ForResource<ContractReasonGroup>("Position");

            if (resource.ReasonGroup == null)
                throw ValueMissingException.ForResource<ContractReasonGroup>("ReasonGroup");

            // The nested reason group is created or updated through its own handler, and the
            // returned id links it.
            contract2ReasonGroup.ReasonGroupId = Resource.RegistrationReasonGroup.CreateOrUpdate(resource.ReasonGroup);
            contract2ReasonGroup.Save();

            // The parent contract is notified so that its view of its sub-resources is refreshed.
            Notify.SubResourceUpdated(Resource.Contract, ResourceContext.ContractId.Value, this);
            return contract2ReasonGroup;
        }

        protected override void UpdateEntity(ContractReasonGroup resource, Contract2ReasonGroup contract2ReasonGroup)
        {
            // Position is assigned only when it differs, so an equal value is not written.
            if (resource.PositionSpecified && resource.Position != contract2ReasonGroup.Position)
                contract2ReasonGroup.Position = resource.Position;
            // A missing reason group leaves the current link unchanged.
            if (resource.ReasonGroup != null)
                contract2ReasonGroup.ReasonGroupId = Resource.RegistrationReasonGroup.CreateOrUpdate(resource.ReasonGroup);

            // The right is required only when the link has pending changes, so an update that
            // changes nothing passes without ManageEmployees.
            if (contract2ReasonGroup.IsDirty())
                Authorization.AssertGlobalRight(RightsAttribute.ManageEmployees);
            // The contract is notified only when Save reports true.
            if (contract2ReasonGroup.Save())
                Notify.SubResourceUpdated(Resource.Contract, contract2ReasonGroup.ContractId, this);
        }

        protected override void DeleteEntity(ContractReasonGroup resourceToDelete, Contract2ReasonGroup entityToDelete)
        {
            Authorization.AssertGlobalRight(RightsAttribute.ManageEmployees);
            entityToDelete.Delete();
            // The contract id is read from the deleted entity, not from ResourceContext.
            Notify.SubResourceUpdated(Resource.Contract, entityToDelete.ContractId, this);
        }
        #endregion

        /// <summary>
        /// Loads every link with no condition and passes the
        /// ReasonGroup.RegistrationReasonByReasonGroup path as the second argument. This method
        /// performs no rights check of its own.
        /// </summary>
        public EntityQuery GetImportQuery()
        {
            return new ContractReasonGroupQuery
            {
                Query = QueryContext.Entities.Contract2ReasonGroup.Load(
                    null,
                    o => o.ReasonGroup.RegistrationReasonByReasonGroup),
                ReasonGroupQuery = QueryContext.ViewFilter.TryGetQuery<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(Resource.RegistrationReasonGroup)
            };
        }

        public override EntityQuery GetQuery()
        {
            var query = new ContractReasonGroupQuery();

            // Import set via a filter parameter
            if (Filter.HasParameters && Filter.Parameters.ContainsKey("import") && Filter.Parameters["import"] == "true")
            {
                // The import branch applies only when the parameter is exactly "true". It needs
                // the global ViewEmployees right and returns all links whatever the context holds.
                if (!Authorization.TryAssertGlobalRight(RightsAttribute.ViewEmployees))
                    return EmptyQuery;

                query.Query = QueryContext.Entities.Contract2ReasonGroup.Load();
                query.ReasonGroupQuery = QueryContext.ViewFilter.TryGetQuery<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(Resource.RegistrationReasonGroup);
                return query;
            }

            // Contexts are tried in order: contract, then employee, then resource membership, then
            // none. Only the contract scope sorts by position ascending.
            if (ResourceContext.ContractId != null)
            {
                if (!Authorization.TryAssertGlobalRight(RightsAttribute.ViewEmployees))
                    return EmptyQuery;

                query.Query = QueryContext.Entities.Contract2ReasonGroup.Load(
                        o => o.ContractId == ResourceContext.ContractId.Value,
                        s => s.Position.Ascending());
            }
            else if (ResourceContext.EmployeeId != null)
            {
                // Here the right is checked for the specific employee rather than globally.
                if (!Authorization.TryAssertEmployeeRight(ResourceContext.EmployeeId.Value, RightsAttribute.ViewEmployees))
                    return EmptyQuery;

                // Selects links whose contract's employment is at least partly valid during
                // ViewPeriod and belongs to the employee.
                query.Query = QueryContext.Entities.Contract2ReasonGroup.Load(
                    o => o.Contract.EmploymentOrNullByContract.PartiallyValidDuring(QueryContext.ViewPeriod) &
                        o.Contract.EmploymentOrNullByContract.Oid_EmploymentOrNull.EmpId == ResourceContext.EmployeeId.Value);
            }
            else if (ResourceContext.ResourceMembershipId != null)
            {
                if (!Authorization.TryAssertResourceMembershipRight(ResourceContext.ResourceMembershipId.Value, RightsAttribute.ViewEmployees))
                    return EmptyQuery;

                query.Query = QueryContext.Entities.Contract2ReasonGroup.Load(
                    o => o.Contract.EmploymentOrNullByContract.PartiallyValidDuring(QueryContext.ViewPeriod) &
                        o.Contract.EmploymentOrNullByContract.Oid_EmploymentOrNull.ResourceMembershipOIDOrNullByOid_EmploymentId.Id == ResourceContext.ResourceMembershipId.Value);
            }
            else
            {
                if (!Authorization.TryAssertGlobalRight(RightsAttribute.ViewEmployees))
                    return EmptyQuery;

                // With no scoping context, a global ViewEmployees right exposes every link.
                query.Query = QueryContext.Entities.Contract2ReasonGroup.Load();
            }
            // Every branch that reaches this point attaches the reason group query. Failed rights
            // checks have already returned EmptyQuery.
            query.ReasonGroupQuery = QueryContext.ViewFilter.TryGetQuery<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(Resource.RegistrationReasonGroup);

            return query;
        }

        /// <summary>
        /// Pairs the link query with the reason group query so that results can be joined in
        /// memory.
        /// </summary>
        public class ContractReasonGroupQuery : EntityQuery
        {
            public IEnumerable<Contract2ReasonGroup> Query { get; set; }
            public EntityHandler<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>.EntityQuery ReasonGroupQuery { get; set; }

            protected override IEnumerable<KeyValuePair<Contract2ReasonGroup, ContractReasonGroup>> GetResultsInternal()
            {
                // Keeps one row per link id, in case the scoped queries return the same link more
                // than once.
                var results = Query.Distinct(c => c.Id.Value);
                // Reason group results are indexed by id so that each link can look up its group
                // directly.
                var reasonGroups = ReasonGroupQuery.GetIndexedDistinctResultsOrNull<int, ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>(r => r.Id.Value);

                // Every result marks its position as specified. ReasonGroup is null when the
                // link's group id is not in the index.
                return results.Select(g => QueryResult(g, new ContractReasonGroup()
                {
                    Position = g.Position,
                    PositionSpecified = true,
                    ReasonGroup = reasonGroups.GetValueOrNull(g.ReasonGroupId)
                }));
            }
        }
    }
}
