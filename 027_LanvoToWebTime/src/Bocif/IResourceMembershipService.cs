namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface IResourceMembershipService {
        /// <remarks/>
        void CreateResourceMembership(OrganizationIdentifier oid, ResourceMembership resourceMembership, ViewPeriod period);

        /// <remarks/>
        ResourceMembership[] GetResourceMemberships(OrganizationIdentifier oid, Identifier[] resourceMembershipIds, ViewPeriod period);

        /// <remarks/>
        ResourceMembership[] GetResourceMembershipsWithInclude(OrganizationIdentifier oid, Identifier[] resourceMembershipIds, ViewPeriod period, string include);

        /// <remarks/>
        void UpdateResourceMembership(OrganizationIdentifier oid, ResourceMembership resourceMembership, ViewPeriod period);

        /// <remarks/>
        void DeleteResourceMembership(OrganizationIdentifier oid, Identifier resourceMembershipId, ViewPeriod period);
    }
}
