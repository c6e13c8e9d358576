/*
 * Converts values between the LanvoTo.Entities.ActivityAccountType enum and the unqualified
 * ActivityAccountType enum in both directions, using one shared EnumTranslator instance.
 */
using LanvoTo.Entities;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    public static class ActivityItemEnumExtensions
    {
        public static ActivityAccountType ToResourceType(this LanvoTo.Entities.ActivityAccountType e)
        {
            return t.Translate(e);
        }

        public static  LanvoTo.Entities.ActivityAccountType ToEntityType(this ActivityAccountType e)
        {
            return t.Translate(e);
        }

        /// <summary>
        /// The argument's enum type decides which direction Translate converts, so this one static
        /// translator serves both extension methods.
        /// </summary>
        private static EnumTranslator<ActivityAccountType, LanvoTo.Entities.ActivityAccountType> t = new EnumTranslator<ActivityAccountType, LanvoTo.Entities.ActivityAccountType>();
    }
}
