namespace LanvoTo.WebTime.Bocif.Client
{
	/// <summary>
	/// None means the content is sent without compression.
	/// </summary>
	public enum ContentEncoding
	{
		None,
		Deflate,
		GZip
	}

	public enum IdentificationType
	{
		Login,
		EmployeeNumber,
		Identification
	}
}
