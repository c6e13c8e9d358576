namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface IWorkdayIntervalAdministrationService {
        /// <remarks/>
        void UpdateWorkdayIntervalAdministration(OrganizationIdentifier oid, WorkdayIntervalAdministration administration, ViewPeriod period);
    }
}
