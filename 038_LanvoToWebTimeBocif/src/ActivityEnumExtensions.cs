/*
 * Converts four activity enums in both directions between the unqualified types used here and
 * their LanvoTo.Entities counterparts, as extension methods. Each ToResourceType and ToEntityType
 * pair calls Translate on one shared static EnumTranslator built for that enum pair, so both
 * directions go through the same instance.
 */
using System.Web;
using LanvoTo;
using LanvoTo.Entities;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    public static class ActivityEnumExtensions
    {
        /// <summary>
        /// The compiler picks among the same-named overloads by the receiver's enum type, so each
        /// extension applies only to its own source enum.
        /// </summary>
        public static ActivityType ToResourceType(this LanvoTo.Entities.ActivityType e) { return typeTranslator.Translate(e); }
        public static LanvoTo.Entities.ActivityType ToEntityType(this ActivityType e) { return typeTranslator.Translate(e); }

        public static ActivitySchedulingModel ToResourceType(this LanvoTo.Entities.ActivitySchedulingModel e) { return schedulingModelTranslator.Translate(e); }
        public static LanvoTo.Entities.ActivitySchedulingModel ToEntityType(this ActivitySchedulingModel e) { return schedulingModelTranslator.Translate(e); }

        public static ActivityCompletionCondition ToResourceType(this LanvoTo.Entities.ActivityCompletionCondition e) { return completionConditionTranslator.Translate(e); }
        public static LanvoTo.Entities.ActivityCompletionCondition ToEntityType(this ActivityCompletionCondition e) { return completionConditionTranslator.Translate(e); }

        /// <summary>
        /// To add another enum, follow this pattern: a method pair here plus a matching translator
        /// field below.
        /// </summary>
        public static ActivityStatus ToResourceType(this LanvoTo.Entities.ActivityStatus e) { return statusTranslator.Translate(e); }
        public static LanvoTo.Entities.ActivityStatus ToEntityType(this ActivityStatus e) { return statusTranslator.Translate(e); }

        /// <summary>
        /// These are static fields, so they are initialized before any of the methods above first
        /// runs.
        /// </summary>
        private static EnumTranslator<ActivityType, LanvoTo.Entities.ActivityType> typeTranslator = new EnumTranslator<ActivityType, LanvoTo.Entities.ActivityType>();
        private static EnumTranslator<ActivitySchedulingModel, LanvoTo.Entities.ActivitySchedulingModel> schedulingModelTranslator = new EnumTranslator<ActivitySchedulingModel, LanvoTo.Entities.ActivitySchedulingModel>();
        private static EnumTranslator<ActivityCompletionCondition, LanvoTo.Entities.ActivityCompletionCondition> completionConditionTranslator = new EnumTranslator<ActivityCompletionCondition, LanvoTo.Entities.ActivityCompletionCondition>();
        private static EnumTranslator<ActivityStatus, LanvoTo.Entities.ActivityStatus> statusTranslator = new EnumTranslator<ActivityStatus, LanvoTo.Entities.ActivityStatus>();
    }
}
