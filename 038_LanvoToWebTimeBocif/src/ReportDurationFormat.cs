namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Represents output format for report durations.
	/// </summary>
	public enum ReportDurationFormat
	{
		/// <summary>
		/// Output either as decimal hours or as whole minutes.
		/// </summary>
		DecimalHours,
		Minutes,
		// Names the server business layer (038) uses.
		Decimal = 2,
	}
}
