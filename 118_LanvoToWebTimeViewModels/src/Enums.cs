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
		EndInclusive
	}

	public enum Fulfillment
	{
		None,
		Unfulfilled,
		Partial,
		Fulfilled
	}
}
