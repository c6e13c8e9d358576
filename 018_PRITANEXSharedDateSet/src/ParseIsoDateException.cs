using System;

namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseIso8601DateException.
	/// </summary>
	public class ParseIsoDateException : ApplicationException
	{
		/// <summary>
		/// Thrown when a date, duration or interval expression has no valid form.
		/// </summary>
		public ParseIsoDateException(string message)
			: base(message)
		{
		}
	}
}
