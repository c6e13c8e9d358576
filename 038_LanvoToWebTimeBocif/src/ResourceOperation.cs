namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Reason why an operation was not allowed.
	/// </summary>
	public enum ResourceOperation
	{
		/// <summary>
		/// The values are powers of two up to Delete, but Error is 9, which equals Create combined
		/// with Delete, so these cannot be used as independent flags.
		/// </summary>
		None = 0,
		Create = 1,
		Read = 2,
		Update = 4,
		Delete = 8,
		Error = 9
	}
}
