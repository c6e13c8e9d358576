using System;
using PRITANEX.Localization;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	public static class ReasonGruopFunctionExtensions
	{
		public static ReasonGroupFunction ToEntity(this RegistrationReasonGroupFunction function)
		{
			switch(function)
			{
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

		public static RegistrationReasonGroupFunction ToResource(this ReasonGroupFunction function)
		{
			switch(function)
			{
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
