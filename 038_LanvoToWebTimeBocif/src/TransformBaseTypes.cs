using LanvoTo.Component;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Describes the policy for how recalculation workpasses must behave if
	/// an exception is thrown.
	/// </summary>
	public enum InvalidWorkpassPolicy
	{
		/// <summary>
		/// Throw an exception.
		/// </summary>
		Throw,
		
		/// <summary>
		/// Mark the workpasses as invalid and save the exception message.
		/// </summary>
		MarkAsInvalid,
		// Names the server business layer (038) uses.
		DoNotThrow = 2,
		Fail = 3,
		Recalc = 4,
		Rescalculate = 5,
	}

	/// <summary>
	/// Types of schedule collections.
	/// </summary>
	public enum IndividualScheduleType
	{
		/// <summary>
		/// Attendance schedule collection.
		/// </summary>
		Attendance=0,
		/// <summary>
		/// Supplemental schedule collection.
		/// </summary>
		Supplemental=1,
		/// <summary>
		/// Absence schedule collection.
		/// </summary>
		Absence=2,
		// Names the server business layer (038) uses.
		Regular = 3,
	}
}
