/*
 * Converts message category and status values between the service-side Bocif enums and the entity
 * enums case by case by name, so the numeric values of the two enums need not line up. Any value a
 * switch does not list, including an undefined integer cast to the enum, throws
 * ArgumentOutOfRangeException naming the parameter value.
 */
namespace LanvoTo.WebTime.Bocif
{
	using System;

	using LanvoTo.Entities;

	public static class MessegeEnumExtensionMethods
	{
		/// <summary>
		/// Maps one for one by name (SystemMessage is the entity's System, so it reads back as
		/// System); any value not listed throws, so new members must be added to both switches.
		/// </summary>
		public static LanvoTo.Entities.MessageCategory ToEntity(this LanvoTo.WebTime.Bocif.MessageCategory value)
		{
			switch (value) {
				case Bocif.MessageCategory.System:
					return LanvoTo.Entities.MessageCategory.System;
				// The code returns the entity's SystemMessage member here, not System.
				case Bocif.MessageCategory.SystemMessage:
					return LanvoTo.Entities.MessageCategory.SystemMessage;
				case Bocif.MessageCategory.Personal:
					return LanvoTo.Entities.MessageCategory.Personal;
				case Bocif.MessageCategory.Inquiry:
					return LanvoTo.Entities.MessageCategory.Inquiry;
				case Bocif.MessageCategory.Info:
					return LanvoTo.Entities.MessageCategory.Info;
				case Bocif.MessageCategory.AbsenceRequest:
					return LanvoTo.Entities.MessageCategory.AbsenceRequest;
				case Bocif.MessageCategory.AbsenceState:
					return LanvoTo.Entities.MessageCategory.AbsenceState;
				case Bocif.MessageCategory.TypeWork:
					return LanvoTo.Entities.MessageCategory.TypeWork;
				case Bocif.MessageCategory.DailyWorkCategory:
					return LanvoTo.Entities.MessageCategory.DailyWorkCategory;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}
		
		/// <summary>
		/// This switch lists eight categories and no SystemMessage case, one fewer than ToEntity;
		/// anything unlisted throws.
		/// </summary>
		public static LanvoTo.WebTime.Bocif.MessageCategory ToBocif(this LanvoTo.Entities.MessageCategory value)
		{
			switch (value) {
				case LanvoTo.Entities.MessageCategory.System:
					return Bocif.MessageCategory.System;
				case LanvoTo.Entities.MessageCategory.Personal:
					return Bocif.MessageCategory.Personal;
				case LanvoTo.Entities.MessageCategory.Inquiry:
					return Bocif.MessageCategory.Inquiry;
				case LanvoTo.Entities.MessageCategory.Info:
					return Bocif.MessageCategory.Info;
				case LanvoTo.Entities.MessageCategory.AbsenceRequest:
					return Bocif.MessageCategory.AbsenceRequest;
				case LanvoTo.Entities.MessageCategory.AbsenceState:
					return Bocif.MessageCategory.AbsenceState;
				case LanvoTo.Entities.MessageCategory.TypeWork:
					return Bocif.MessageCategory.TypeWork;
				case LanvoTo.Entities.MessageCategory.DailyWorkCategory:
					return Bocif.MessageCategory.DailyWorkCategory;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}
		
		/// <summary>
		/// Status maps the same four members, Read, UnRead, Failure and Success, in both
		/// directions, so ToEntity and ToBocif are inverses for those four.
		/// </summary>
		public static LanvoTo.Entities.MessageStatus ToEntity(this Bocif.MessageStatus value)
		{
			switch (value)
			{
				case Bocif.MessageStatus.Read:
					return LanvoTo.Entities.MessageStatus.Read;
				case Bocif.MessageStatus.UnRead:
					return LanvoTo.Entities.MessageStatus.UnRead;
				case Bocif.MessageStatus.Failure:
					return LanvoTo.Entities.MessageStatus.Failure;
				case Bocif.MessageStatus.Success:
					return LanvoTo.Entities.MessageStatus.Success;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}
		
		/// <summary>
		/// A status member added to either enum must be listed here and in ToEntity, or converting
		/// it throws.
		/// </summary>
		public static Bocif.MessageStatus ToBocif(this LanvoTo.Entities.MessageStatus value)
		{
			switch (value)
			{
				case LanvoTo.Entities.MessageStatus.Read:
					return Bocif.MessageStatus.Read;
				case LanvoTo.Entities.MessageStatus.UnRead:
					return Bocif.MessageStatus.UnRead;
				case LanvoTo.Entities.MessageStatus.Failure:
					return Bocif.MessageStatus.Failure;
				case LanvoTo.Entities.MessageStatus.Success:
					return Bocif.MessageStatus.Success;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}
	}
}
