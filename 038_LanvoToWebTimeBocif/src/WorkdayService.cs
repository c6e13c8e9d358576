/*
 * Offers one service call that saves a workday record for the caller's organization and view
 * period, inside a database transaction.
 */
using PRITANEX.Shared;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    public class WorkdayService : LanvoTo.Bocif.BocifService, IWorkdayService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IWorkdayService";

        public WorkdayService()
            : base(ServiceUri)
        {
        }

        public void UpdateWorkday(OrganizationIdentifier oid, Workday workday, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IWorkdayService.UpdateWorkday"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // A single CreateOrUpdate call handles new and existing workdays. Both commits
                // follow it, QueryContext first.
                Resource.Workday.CreateOrUpdate(workday);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
