namespace LanvoTo.WebTime.ViewModels
{
	public enum AccountUnit
	{
		Time,
		Days,
		Units
	}

	/// <summary>
	/// The declared order follows the administration steps.
	/// </summary>
	public enum AdministrationType
	{
		Approval,
		SelfAttest,
		Attest,
		Payroll
	}

	public enum ConverterMode
	{
		EndExclusive,
		EndInclusive,
		// Names the advanced client (121) uses: a start shows its date, an end date the last day.
		Start = EndExclusive,
		End = EndInclusive,
		EndDate = EndInclusive
	}

	public enum Fulfillment
	{
		None,
		Unfulfilled,
		Partial,
		Fulfilled
	}
}
