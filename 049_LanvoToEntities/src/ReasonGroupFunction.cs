/*
 * Defines reason group functions numbered 1 to 6; NotSet is 4, and the default value 0 names no
 * member.
 */
namespace LanvoTo.Entities {
    #region Enum

    public enum ReasonGroupFunction {
        Registration = 1,
        SchedulePlanning = 2,
        ScheduleSubstitution = 3,
        // Names the server business layer (038) uses.
        NotSet = 4,
        SystemSick = 5,
        SystemWorkTimeReduction = 6,
    }

    #endregion
}
