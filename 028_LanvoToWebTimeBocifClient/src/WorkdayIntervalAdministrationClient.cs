namespace LanvoTo.WebTime.Bocif.Client
{
	/// <summary>
	/// Client for "workdayintervaladministration": the update is a PUT of the administration, which
	/// names its resource membership and interval time itself (it has no identifier of its own).
	/// </summary>
	public class WorkdayIntervalAdministrationClient : ResourceClient<WorkdayIntervalAdministration>, IWorkdayIntervalAdministrationService
	{
		public WorkdayIntervalAdministrationClient( HttpClient client ) : base( client, "workdayintervaladministration" ) { }

		void IWorkdayIntervalAdministrationService.UpdateWorkdayIntervalAdministration( OrganizationIdentifier oid, WorkdayIntervalAdministration administration, ViewPeriod period )
		{
			base.Put( oid, administration, period, null );
		}
	}
}
