namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface ISubsidiaryService {
        /// <remarks/>
        Subsidiary CreateSubsidiary(OrganizationIdentifier oid, Subsidiary subsidiary, ViewPeriod period);

        /// <remarks/>
        Subsidiary[] GetSubsidiaries(OrganizationIdentifier oid, Identifier[] subsidiaryIds, ViewPeriod period);

        /// <remarks/>
        void UpdateSubsidiary(OrganizationIdentifier oid, Subsidiary subsidiary, ViewPeriod period);

        /// <remarks/>
        void DeleteSubsidiary(OrganizationIdentifier oid, Subsidiary subsidiaryId, ViewPeriod period);
    }
}
