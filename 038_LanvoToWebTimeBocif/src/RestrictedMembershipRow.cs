namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// One row of the restricted authorization's membership load: membership, employment and employee id.
	/// </summary>
	internal class RestrictedMembershipRow<R, E, P>
	{
		public RestrictedMembershipRow(R resourceMembershipId, E employmentId, P employeeId)
		{
			ResourceMembershipId = resourceMembershipId;
			EmploymentId = employmentId;
			EmployeeId = employeeId;
		}

		public R ResourceMembershipId { get; private set; }
		public E EmploymentId { get; private set; }
		public P EmployeeId { get; private set; }
	}
}
