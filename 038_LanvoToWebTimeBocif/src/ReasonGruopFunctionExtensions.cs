/*
 * Converts reason-group function values in both directions between the resource enum
 * RegistrationReasonGroupFunction and the entity enum ReasonGroupFunction. Every member maps to
 * the member of the same name, except that None and NotSet form a pair. Any value without a case,
 * such as a new enum member or an undefined cast integer, makes either method throw an
 * ArgumentException with a localized message. A member added to one enum therefore needs a case in
 * both switches.
 */
using System;
using PRITANEX.Localization;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	public static class ReasonGruopFunctionExtensions
	{
		/// <summary>
		/// Called by the handler when creating or updating a group, and only when the resource's
		/// FunctionSpecified flag is set.
		/// </summary>
		public static ReasonGroupFunction ToEntity(this RegistrationReasonGroupFunction function)
		{
			switch(function)
			{
				case RegistrationReasonGroupFunction.Registration:
					return ReasonGroupFunction.Registration;
				case RegistrationReasonGroupFunction.SchedulePlanning:
					return ReasonGroupFunction.SchedulePlanning;
				case RegistrationReasonGroupFunction.ScheduleSubstitution:
					return ReasonGroupFunction.ScheduleSubstitution;
				// None and NotSet are the only pair whose names differ, and the mapping holds in
				// both directions.
				case RegistrationReasonGroupFunction.None:
					return ReasonGroupFunction.NotSet;
				case RegistrationReasonGroupFunction.SystemSick:
					return ReasonGroupFunction.SystemSick;
				case RegistrationReasonGroupFunction.SystemWorkTimeReduction:
					return ReasonGroupFunction.SystemWorkTimeReduction;
				default:
					throw new ArgumentException(Localization.GetText(Texts.UnknownRegistrationReasonGroupFunction));
			}
		}

		/// <summary>
		/// Used when building query results, so any stored entity value without a case here makes
		/// the whole result enumeration throw.
		/// </summary>
		public static RegistrationReasonGroupFunction ToResource(this ReasonGroupFunction function)
		{
			switch(function)
			{
				case ReasonGroupFunction.Registration:
					return RegistrationReasonGroupFunction.Registration;
				case ReasonGroupFunction.SchedulePlanning:
					return RegistrationReasonGroupFunction.SchedulePlanning;
				case ReasonGroupFunction.ScheduleSubstitution:
					return RegistrationReasonGroupFunction.ScheduleSubstitution;
				case ReasonGroupFunction.NotSet:
					return RegistrationReasonGroupFunction.None;
				case ReasonGroupFunction.SystemSick:
					return RegistrationReasonGroupFunction.SystemSick;
				case ReasonGroupFunction.SystemWorkTimeReduction:
					return RegistrationReasonGroupFunction.SystemWorkTimeReduction;
				default:
					throw new ArgumentException(Localization.GetText(Texts.UnknownRegistrationReasonGroupFunction));
			}
		}
	}
}
