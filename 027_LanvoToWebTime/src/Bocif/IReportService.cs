namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface IReportService {
        /// <remarks/>
        Report GetReport(OrganizationIdentifier oid, string name, string parameter, ViewPeriod period);
    }
}
