namespace LanvoTo.WebTime.Fenterex {
    /// <remarks/>
    public interface IWorkdayService {
        /// <remarks/>
        void UpdateWorkday(OrganizationIdentifier oid, Workday workday, ViewPeriod period);
    }
}
