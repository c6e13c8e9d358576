namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Creates or updates a referenced resource through its own handler and gives its id, as the contract
	/// reference handlers do before they store the link row.
	/// </summary>
	internal static class ResourceCreateExtensions
	{
		public static int CreateOrUpdate(this ScheduleIntervalType resource)
		{
			return Resource.ScheduleIntervalType.CreateOrUpdate(resource);
		}

		public static int CreateOrUpdate(this NamedPeriod resource)
		{
			return Resource.NamedPeriod.CreateOrUpdate(resource);
		}
	}
}
