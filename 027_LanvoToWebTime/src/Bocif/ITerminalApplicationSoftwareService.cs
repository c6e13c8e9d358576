namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface ITerminalApplicationSoftwareService {
        /// <remarks/>
        TimeRSoftware CreateTerminalApplicationSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period);

        /// <remarks/>
        TimeRSoftware[] GetTerminalApplicationSoftwares(OrganizationIdentifier oid, ViewPeriod viewPeriod);

        /// <remarks/>
        void UpdateTerminalApplicationSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period);

        /// <remarks/>
        void UpdateTerminalApplicationSoftwareByName(OrganizationIdentifier oid, string name, TimeRSoftware software, ViewPeriod period);

        /// <remarks/>
        void UpdateTerminalApplicationSoftware(OrganizationIdentifier oid, TimeRSoftware[] softwares, ViewPeriod period);

        /// <remarks/>
        void DeleteTerminalApplicationSoftwareById(OrganizationIdentifier oid, Identifier softwareId, ViewPeriod period);

        /// <remarks/>
        void DeleteTerminalApplicationSoftwareByName(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period);

        /// <remarks/>
        void DeleteTerminalApplicationSoftware(OrganizationIdentifier oid, TimeRSoftware software, ViewPeriod period);
    }
}
