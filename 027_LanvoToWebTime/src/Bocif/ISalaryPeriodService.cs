namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface ISalaryPeriodService {
        /// <remarks/>
        SalaryPeriod CreateSalaryPeriod(OrganizationIdentifier oid, SalaryPeriod SalaryPeriod, ViewPeriod period);

        /// <remarks/>
        SalaryPeriod[] GetSalaryPeriods(OrganizationIdentifier oid, Identifier[] SalaryPeriodIds, ViewPeriod period);

        /// <remarks/>
        SalaryPeriod[] GetSalaryPeriodsWithInclude(OrganizationIdentifier oid, Identifier[] SalaryPeriodIds, ViewPeriod period, string include);

        /// <remarks/>
        void UpdateSalaryPeriod(OrganizationIdentifier oid, SalaryPeriod SalaryPeriod, ViewPeriod period);

        /// <remarks/>
        void DeleteSalaryPeriod(OrganizationIdentifier oid, Identifier SalaryPeriodId, ViewPeriod period);
    }
}
