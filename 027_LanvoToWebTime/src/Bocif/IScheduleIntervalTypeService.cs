namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface IScheduleIntervalTypeService {
        /// <remarks/>
        ScheduleIntervalType Create(OrganizationIdentifier oid, ScheduleIntervalType resource, ViewPeriod period);

        /// <remarks/>
        ScheduleIntervalType[] Gets(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period);

        /// <remarks/>
        void Update(OrganizationIdentifier oid, ScheduleIntervalType resource, ViewPeriod period);

        /// <remarks/>
        void UpdateCollection(OrganizationIdentifier oid, ScheduleIntervalType[] resource, ViewPeriod period);

        /// <remarks/>
        void UpdateByName(OrganizationIdentifier oid, string name, ScheduleIntervalType resource, ViewPeriod period);

        /// <remarks/>
        void Delete(OrganizationIdentifier oid, Identifier id, ViewPeriod period);
    }
}
