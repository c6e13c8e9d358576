using System;

namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseNumberListException.
	/// </summary>
	public class ParseNumberListException : ApplicationException
	{
		/// <summary>
		/// Thrown for a reversed or out-of-range number list or range.
		/// </summary>
		public ParseNumberListException(string message)
			: base(message)
		{
		}
	}
}
