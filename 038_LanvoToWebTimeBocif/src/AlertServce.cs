/*
 * Returns the Alert resources visible to an organization in a view period, read through a query
 * context.
 */
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public class AlertServce : BocifService, IAlertService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IAlertService";

        public AlertServce()
            : base(ServiceUri)
        {
        }

        public Alert[] GetAlerts(OrganizationIdentifier oid, ViewPeriod period)
        {
            Alert[] alerts;

            using (QueryContext.Create(this, oid, period, "IAlertService.GetAlerts"))
            {
                var viewFilter = QueryContext.ViewFilter.Root.AddNext(Resource.Alert);
                
                // OfType drops any result that is not an Alert; the array is built inside the
                // scope and returned after the scope is disposed.
                var resources = QueryContext.ViewFilter.TryGetQuery(Resource.Alert).GetResources().OfType<Alert>().ToList();

                alerts = resources.ToArray();
            }

            return alerts;
        }
    }
}
