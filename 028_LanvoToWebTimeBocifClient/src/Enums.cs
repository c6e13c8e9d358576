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
		Identification,
		// Names the client programs use for the same three ways of identification.
		UserPassword = Login,
		BasicAuthentication = Login,
		HmacSha256 = Login,
		EmployeeId = Login,
		ExternalIdentifier = Login,
		ExternalIdentity = Login,
		PayrollNumber = EmployeeNumber,
		Employee = EmployeeNumber,
		SocialInsuranceNumber = Identification,
		Barcode = Identification
	}
}
