/*
 * Offers one service call that saves a workday interval administration record for the caller's
 * organization and view period, inside a database transaction.
 */
using PRITANEX.Shared;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    public class WorkdayIntervalAdministrationService : LanvoTo.Bocif.BocifService, IWorkdayIntervalAdministrationService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IWorkdayIntervalAdministrationService";

        public WorkdayIntervalAdministrationService()
            : base(ServiceUri)
        {
        }

        public void UpdateWorkdayIntervalAdministration(OrganizationIdentifier oid, WorkdayIntervalAdministration administration, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IWorkdayIntervalAdministrationService.UpdateWorkdayIntervalAdministration"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // CreateOrUpdate serves both new and existing records. The QueryContext is
                // committed before the database transaction, and neither commit runs if this call
                // throws.
                Resource.WorkdayIntervalAdministration.CreateOrUpdate(administration);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
