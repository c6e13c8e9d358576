/*
 * Translates registration source types between the Bocif enum and the entity enum in both
 * directions, and builds cache key strings from a registration source. The two switch methods are
 * inverses over the fourteen members each lists, so converting a listed value one way and back
 * yields the same value. Cache keys are built from the enum's text and an optional name, with one
 * overload for each of the two RegistrationSource classes.
 */
using System;
using LanvoTo.Entities;
using RegistrationSource = LanvoTo.WebTime.Bocif.RegistrationSource;
using RegistrationSourceType = LanvoTo.WebTime.Bocif.RegistrationSourceType;
using ReigstrationSourceType = LanvoTo.Entities.ReigstrationSourceType;
namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Extensions for RegistrationSource
    /// </summary>
    public static class RegistrationSourceExtensions
    {
        /// <summary>
        /// Switches from the Bocif version of RegistrationSourceType to the Entity version
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static ReigstrationSourceType ToEntityType(this RegistrationSourceType source)
        {
            // Several members do not map to the member of the same name, and the pairs cross over,
            // so a change here must be matched in ToResourceType to keep the round trip intact.
            switch (source)
            {
                // Bocif Portal maps to entity PortalOverInterface, not to entity Portal.
                case RegistrationSourceType.Portal:
                    return ReigstrationSourceType.PortalOverInterface;
                case RegistrationSourceType.PopUp:
                    return ReigstrationSourceType.PopUp;
                case RegistrationSourceType.Mail:
                    return ReigstrationSourceType.Mail;
                // Entity Portal is the target of Fjernregistrering, so entity Portal comes back as
                // Fjernregistrering in the reverse mapping.
                case RegistrationSourceType.Fjernregistrering:
                    return ReigstrationSourceType.Portal;
                // Interface and Normal pair with each other in both directions.
                case RegistrationSourceType.Interface:
                    return ReigstrationSourceType.Normal;
                case RegistrationSourceType.Import:
                    return ReigstrationSourceType.Import;
                case RegistrationSourceType.Wap:
                    return ReigstrationSourceType.Wap;
                // The members both enums name alike (Manual is the default source of a new registration).
                case RegistrationSourceType.Manual:
                    return ReigstrationSourceType.Manual;
                case RegistrationSourceType.Automatic:
                    return ReigstrationSourceType.Automatic;
                case RegistrationSourceType.Device:
                    return ReigstrationSourceType.Device;
                case RegistrationSourceType.Application:
                    return ReigstrationSourceType.ApplicationRegistration;
                case RegistrationSourceType.Web:
                    return ReigstrationSourceType.WebRegistration;
                case RegistrationSourceType.Terminal:
                    return ReigstrationSourceType.Terminal;
                case RegistrationSourceType.TouchTerminal:
                    return ReigstrationSourceType.TouchTerminal;
                // Any value not listed, such as an integer cast to the enum, raises an
                // ArgumentException carrying the localized unknown-type text.
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownRegistrationSourceType));
            }
        }

        /// <summary>
        /// Switches from the Entity version of RegistrationSourceType to the Bocif version
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static RegistrationSourceType ToResourceType(this ReigstrationSourceType source)
        {
            // Mirrors ToEntityType case by case: for example, Normal goes to Interface here, and
            // Interface goes to Normal there.
            switch (source)
            {
                case ReigstrationSourceType.Normal:
                    return RegistrationSourceType.Interface;
                case ReigstrationSourceType.Portal:
                    return RegistrationSourceType.Fjernregistrering;
                case ReigstrationSourceType.PortalOverInterface:
                    return RegistrationSourceType.Portal;
                case ReigstrationSourceType.Mail:
                    return RegistrationSourceType.Mail;
                case ReigstrationSourceType.PopUp:
                    return RegistrationSourceType.PopUp;
                case ReigstrationSourceType.Import:
                    return RegistrationSourceType.Import;
                case ReigstrationSourceType.Wap:
                    return RegistrationSourceType.Wap;
                case ReigstrationSourceType.Manual:
                    return RegistrationSourceType.Manual;
                case ReigstrationSourceType.Automatic:
                    return RegistrationSourceType.Automatic;
                case ReigstrationSourceType.Device:
                    return RegistrationSourceType.Device;
                case ReigstrationSourceType.ApplicationRegistration:
                    return RegistrationSourceType.Application;
                case ReigstrationSourceType.WebRegistration:
                    return RegistrationSourceType.Web;
                case ReigstrationSourceType.Terminal:
                    return RegistrationSourceType.Terminal;
                case ReigstrationSourceType.TouchTerminal:
                    return RegistrationSourceType.TouchTerminal;
                // Throws the same localized ArgumentException as ToEntityType for any value
                // outside the listed members.
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownRegistrationSourceType));
            }
        }

        /// <summary>
        /// Gets the cached key for this registration source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string GetCacheKey(this RegistrationSource source)
        {
            // A null or empty Name gives just the type text, for example "Terminal"; a Name of
            // "Front" gives "Terminal$Front", with the dollar sign joining the two parts.
            return string.IsNullOrEmpty(source.Name)
                       ? source.Type.ToString()
                       : string.Concat(source.Type.ToString(), "$", source.Name);
        }
        /// <summary>
        /// Gets the cached key for this registration source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string GetCacheKey(this LanvoTo.Entities.RegistrationSource source)
        {
            // Uses the entity enum's text, so the same source can key differently from the Bocif
            // overload: entity Normal with name "A" gives "Normal$A", while its Bocif counterpart
            // Interface gives "Interface$A".
            return string.IsNullOrEmpty(source.Name)
                       ? source.RegistrationSourceType.ToString()
                       : string.Concat(source.RegistrationSourceType.ToString(), "$", source.Name);
        }
    }
}
