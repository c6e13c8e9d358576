namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// One row of the restricted authorization's membership load: membership, employment and employee id.
	/// </summary>
	internal class tm<R, E, P>
	{
		public tm(R rid, E empmntId, P empId)
		{
			Rid = rid;
			EmpmntId = empmntId;
			EmpId = empId;
		}

		public R Rid { get; private set; }
		public E EmpmntId { get; private set; }
		public P EmpId { get; private set; }
	}
}
