namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseMonth.
	/// </summary>
	public class ParseMonth : ParseNameList
	{
		/// <summary>
		/// Months are numbered from 1 in the order of DateNamesAbbreviation.MonthList.
		/// </summary>
		public ParseMonth(string monthArgument)
			: base(monthArgument, DateNamesAbbreviation.MonthList, 1)
		{
		}
	}
}
