namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Ways the rows of a report can be ordered; employee numbers can be sorted numerically or as
	/// text.
	/// </summary>
	public enum ReportSorting
	{
		None,
		LastNameFirstName,
		FirstNameLastName,
		EmployeeNumberNumeric,
		EmployeeNumberText,
		// Names the server business layer (038) uses.
		NONE = None,
	}
	public enum ReportSortingDirection
	{
		Ascending,
		Descending
	}
}
