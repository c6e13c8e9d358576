/*
 * Converts named-period categories in both directions between the contract enum
 * NamedPeriodCategory and the entity enum DateSetCategory. Each known value maps to the member of
 * the same name, except that Standard is folded into Public. A value with no case, such as an
 * integer cast to either enum, throws ArgumentException with a localized message.
 */
using System;
using LanvoTo.Contracts;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public static class NamedPeriodExtensions
    {
        /// <summary>
        /// Public and Standard both map to DateSetCategory.Public, so the entity side cannot tell
        /// them apart.
        /// </summary>
        public static DateSetCategory ToEntity(this NamedPeriodCategory category)
        {
            switch (category)
            {
                case NamedPeriodCategory.Public:
                case NamedPeriodCategory.Standard:
                    return DateSetCategory.Public;
                case NamedPeriodCategory.Company:
                    return DateSetCategory.Company;
                case NamedPeriodCategory.Unit:
                    return DateSetCategory.Unit;
                case NamedPeriodCategory.Membership:
                    return DateSetCategory.Membership;
                case NamedPeriodCategory.ResourceMembership:
                    return DateSetCategory.ResourceMembership;
                case NamedPeriodCategory.Schedule:
                    return DateSetCategory.Schedule;
                case NamedPeriodCategory.Activity:
                    return DateSetCategory.Activity;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownNamedPeriodCategory));
            }
        }
        /// <summary>
        /// Because of that folding, this direction never yields NamedPeriodCategory.Standard:
        /// Standard goes to the entity as Public and comes back as Public.
        /// </summary>
        public static NamedPeriodCategory ToResource(this DateSetCategory category)
        {
            switch (category)
            {
                case DateSetCategory.Public:
                    return NamedPeriodCategory.Public;
                case DateSetCategory.Company:
                    return NamedPeriodCategory.Company;
                case DateSetCategory.Unit:
                    return NamedPeriodCategory.Unit;
                case DateSetCategory.Membership:
                    return NamedPeriodCategory.Membership;
                case DateSetCategory.ResourceMembership:
                    return NamedPeriodCategory.ResourceMembership;
                case DateSetCategory.Schedule:
                    return NamedPeriodCategory.Schedule;
                case DateSetCategory.Activity:
                    return NamedPeriodCategory.Activity;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownNamedPeriodCategory));
            }
        }
    }
}
