namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface IWorkdayService {
        /// <remarks/>
        void UpdateWorkday(OrganizationIdentifier oid, Workday workday, ViewPeriod period);
    }
}
