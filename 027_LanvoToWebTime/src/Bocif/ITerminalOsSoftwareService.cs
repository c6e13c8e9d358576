namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface ITerminalOsSoftwareService {
        /// <remarks/>
        TimeRSoftware CreateTerminalOsSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period);

        /// <remarks/>
        TimeRSoftware[] GetTerminalOsSoftwares(OrganizationIdentifier oid, ViewPeriod viewPeriod);

        /// <remarks/>
        void UpdateTerminalOsSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period);

        /// <remarks/>
        void UpdateTerminalOsSoftwareByName(OrganizationIdentifier oid, string name, TimeRSoftware software, ViewPeriod period);

        /// <remarks/>
        void UpdateTerminalOsSoftware(OrganizationIdentifier oid, TimeRSoftware[] softwares, ViewPeriod period);

        /// <remarks/>
        void DeleteTerminalOsSoftwareById(OrganizationIdentifier oid, Identifier softwareId, ViewPeriod period);

        /// <remarks/>
        void DeleteTerminalOsSoftwareByName(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period);

        /// <remarks/>
        void DeleteTerminalOsSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period);
    }
}
