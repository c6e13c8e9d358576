namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface IScheduleIntervalCategoryService {
        /// <remarks/>
        ScheduleIntervalCategory Create(OrganizationIdentifier oid, ScheduleIntervalCategory resource, ViewPeriod period);

        /// <remarks/>
        ScheduleIntervalCategory[] Gets(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period);

        /// <remarks/>
        void Update(OrganizationIdentifier oid, ScheduleIntervalCategory resource, ViewPeriod period);

        /// <remarks/>
        void UpdateByName(OrganizationIdentifier oid, string name, ScheduleIntervalCategory resource, ViewPeriod period);

        /// <remarks/>
        void Delete(OrganizationIdentifier oid, Identifier id, ViewPeriod period);
    }
}
