namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Activity totals of the selected projects: the project report's data and layout, which sum the reported time
	/// per activity, under its own report name.
	/// </summary>
	public class ActivityTotalsReport : MultipleProjectReport
	{
		public ActivityTotalsReport(string parameter)
			: base(parameter)
		{
		}

		public override string ReportName
		{
			get { return Localization.GetText(Texts.Report_Activity) + " " + Localization.GetText(Texts.Report_Total); }
		}
	}
}
