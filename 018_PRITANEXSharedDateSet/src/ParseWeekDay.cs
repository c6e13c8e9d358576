namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseWeekDay.
	/// </summary>
	public class ParseWeekDay : ParseNameList
	{
		/// <summary>
		/// Weekdays are numbered from 1 in the order of DateNamesAbbreviation.DayList.
		/// </summary>
		public ParseWeekDay(string weekDayArgument)
			: base(weekDayArgument, DateNamesAbbreviation.DayList, 1)
		{
		}
	}
}
