namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface IRightsGroupService {
        /// <remarks/>
        RightsGroup CreateRightsGroup(OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period);

        /// <remarks/>
        RightsGroup[] GetRightsGroups(OrganizationIdentifier oid, ViewPeriod viewPeriod);

        /// <remarks/>
        RightsGroup[] GetRightsGroupsById(OrganizationIdentifier oid, Identifier rightsGroupId, ViewPeriod viewPeriod);

        /// <remarks/>
        void UpdateRightsGroup(OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period);

        /// <remarks/>
        void UpdateRightsGroupByName(OrganizationIdentifier oid, string name, RightsGroup rightsGroup, ViewPeriod period);

        /// <remarks/>
        void UpdateRightsGroups(OrganizationIdentifier oid, RightsGroup[] rightsGroups, ViewPeriod period);

        /// <remarks/>
        void DeleteRightsGroupById(OrganizationIdentifier oid, Identifier rightsGroupId, ViewPeriod period);

        /// <remarks/>
        void DeleteRightsGroupByName(OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period);

        /// <remarks/>
        void DeleteRightsGroup(OrganizationIdentifier oid, RightsGroup rightsGroup, ViewPeriod period);
    }
}
