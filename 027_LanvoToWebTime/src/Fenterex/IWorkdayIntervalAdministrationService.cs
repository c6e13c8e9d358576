namespace LanvoTo.WebTime.Fenterex {
    /// <remarks/>
    public interface IWorkdayIntervalAdministrationService {
        /// <remarks/>
        void UpdateWorkdayIntervalAdministration(OrganizationIdentifier oid, WorkdayIntervalAdministration administration, ViewPeriod period);
    }
}
