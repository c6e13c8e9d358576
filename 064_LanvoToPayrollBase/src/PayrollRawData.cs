using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// The resource memberships and the salary period a payroll run read, kept together so the
    /// run's raw data can be dumped as XML.
    /// </summary>
    public class PayrollRawData
    {
        public ViewPeriod SalaryPeriod;
        public ResourceMembership[] ResourceMemberships;

        public PayrollRawData()
        {
        }

        public PayrollRawData(ResourceMembership[] resourceMemberships, ViewPeriod salaryPeriod)
        {
            ResourceMemberships = resourceMemberships;
            SalaryPeriod = salaryPeriod;
        }
    }
}
