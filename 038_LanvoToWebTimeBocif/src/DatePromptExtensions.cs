/*
 * Converts date prompt values between the entity enum and the resource enum, in both directions.
 * Each switch matches members by name, so the two enums need not share numeric values. The two
 * switches mirror each other, so a value converted one way and back returns unchanged. Any value
 * outside the six handled members throws an ArgumentException with a localized message.
 */
using System;
using System.Xml.Serialization;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{

    public static class DatePromptExtensions
    {
        /// <summary>
        /// Converts an entity prompt to its resource twin; an undefined numeric value (for example
        /// one cast from an int) reaches the default branch and throws.
        /// </summary>
        public static RegistrationDatePrompt ToResource(this LanvoTo.Entities.DatePrompt prompt)
        {
            switch (prompt)
            {
                case LanvoTo.Entities.DatePrompt.None: return RegistrationDatePrompt.None;
                case LanvoTo.Entities.DatePrompt.From: return RegistrationDatePrompt.From;
                case LanvoTo.Entities.DatePrompt.Range: return RegistrationDatePrompt.Range;
                case LanvoTo.Entities.DatePrompt.No: return RegistrationDatePrompt.No;
                case LanvoTo.Entities.DatePrompt.Optional: return RegistrationDatePrompt.Optional;
                case LanvoTo.Entities.DatePrompt.Yes: return RegistrationDatePrompt.Yes;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownRegistrationDatePrompt));
            }
        }

        /// <summary>
        /// Inverse of ToResource; it rejects unhandled values in the same way, with the same
        /// message.
        /// </summary>
        public static LanvoTo.Entities.DatePrompt ToEntity(this RegistrationDatePrompt prompt)
        {
            switch (prompt)
            {
                case RegistrationDatePrompt.None: return LanvoTo.Entities.DatePrompt.None;
                case RegistrationDatePrompt.From: return LanvoTo.Entities.DatePrompt.From;
                case RegistrationDatePrompt.Range: return LanvoTo.Entities.DatePrompt.Range;
                case RegistrationDatePrompt.No: return LanvoTo.Entities.DatePrompt.No;
                case RegistrationDatePrompt.Optional: return LanvoTo.Entities.DatePrompt.Optional;
                case RegistrationDatePrompt.Yes: return LanvoTo.Entities.DatePrompt.Yes;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownRegistrationDatePrompt));
            }
        }
    }

}
