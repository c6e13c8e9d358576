/*
 * Specialises ParseNName to DateNamesAbbreviation.DayList, with wrapping intervals available
 * through the second constructor.
 */
namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseNWeekday.
	/// </summary>
	public class ParseNWeekDay : ParseNName
	{
		public ParseNWeekDay(string argument)
			: this(argument, false, 0)
		{
		}
		public ParseNWeekDay(string argument, bool moduloFlag, int modulo)
			: base(
			argument, DateNamesAbbreviation.DayList, moduloFlag, modulo)
		{
		}
	}
}
