/*
 * Maps the salary period service onto the "salaryperiod" resource of the shared HTTP client.
 * Listing reads the whole collection for the given view period with no include, and the
 * SalaryPeriodIds argument does not narrow it. For example, a period of now requests
 * salaryperiod?t=now, and a null period requests the bare salaryperiod URI.
 */
using System;

namespace LanvoTo.WebTime.Bocif.Client
{
    public class SalaryPeriodClient : ResourceClient<SalaryPeriod>, ISalaryPeriodService
    {
        public SalaryPeriodClient(HttpClient client) : base(client, "salaryperiod")
        {
        }

        SalaryPeriod ISalaryPeriodService.CreateSalaryPeriod(OrganizationIdentifier oid, SalaryPeriod SalaryPeriod, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        // GET /Application/salaryperiod
        SalaryPeriod[] ISalaryPeriodService.GetSalaryPeriods(OrganizationIdentifier oid, Identifier[] SalaryPeriodIds, ViewPeriod period)
        {
            // ResourceClient Get(OrganizationIdentifier oid, ViewPeriod period, string include)
            return Get(oid, period, null);
        }

        SalaryPeriod[] ISalaryPeriodService.GetSalaryPeriodsWithInclude(OrganizationIdentifier oid, Identifier[] SalaryPeriodIds, ViewPeriod period, string include)
        {
            throw new NotImplementedException();
        }

        void ISalaryPeriodService.UpdateSalaryPeriod(OrganizationIdentifier oid, SalaryPeriod SalaryPeriod, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        void ISalaryPeriodService.DeleteSalaryPeriod(OrganizationIdentifier oid, Identifier SalaryPeriodId, ViewPeriod period)
        {
            throw new NotImplementedException();
        }
    }
}
