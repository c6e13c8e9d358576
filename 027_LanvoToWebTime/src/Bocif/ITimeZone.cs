namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface ITimeZone {
        /// <remarks/>
        TimeRTimeZone CreateTimeZone(OrganizationIdentifier oid, TimeRTimeZone timeZone, ViewPeriod period);

        /// <remarks/>
        TimeRTimeZone[] GetTimeZones(OrganizationIdentifier oid, ViewPeriod viewPeriod);

        /// <remarks/>
        void UpdateTimeZone(OrganizationIdentifier oid, TimeRTimeZone timeZone, ViewPeriod period);

        /// <remarks/>
        void UpdateTimeZoneByName(OrganizationIdentifier oid, string name, TimeRTimeZone timeZone, ViewPeriod period);

        /// <remarks/>
        void UpdateTimeZones(OrganizationIdentifier oid, TimeRTimeZone[] timeZones, ViewPeriod period);

        /// <remarks/>
        void DeleteTimeZoneById(OrganizationIdentifier oid, Identifier timeZonId, ViewPeriod period);

        /// <remarks/>
        void DeleteTimeZone(OrganizationIdentifier oid, TimeRTimeZone timeZone, ViewPeriod period);
    }
}
