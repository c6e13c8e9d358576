/*
 * Implements the alert service by reading the whole "alert" collection for a view period through
 * the shared base class, with no include and no identifier.
 */
using System;

namespace LanvoTo.WebTime.Bocif.Client
{
    public class AlertClient : ResourceClient<WorkdayIntervalViolationAlert>, IAlertService
    {
        public AlertClient(HttpClient client) : base(client, "alert")
        { }

        #region IAlertService Members

        Alert[] IAlertService.GetAlerts(OrganizationIdentifier oid, ViewPeriod period)
        {
            return this.Get(oid, period, String.Empty);
        }

        #endregion
    }
}
