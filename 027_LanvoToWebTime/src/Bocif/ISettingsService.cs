namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface ISettingsService {
        /// <remarks/>
        Settings GetSettings(OrganizationIdentifier oid, ViewPeriod viewPeriod);

        /// <remarks/>
        Settings GetSettingsIncludeTerminalSoftware(OrganizationIdentifier oid, ViewPeriod viewPeriod);

        /// <remarks/>
        void UpdateSettings(OrganizationIdentifier oid, Settings settings, ViewPeriod viewPeriod);
    }
}
