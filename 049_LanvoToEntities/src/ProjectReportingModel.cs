/*
 * Defines four project reporting models; the combined one, 3, equals 1 | 2 numerically.
 */
namespace LanvoTo.Entities {
    #region Enum

    public enum ProjectReportingModel {
        None = 0,
        UsePlannedActivity = 1,
        UseDurationFromWorkpass = 2,
        UsePlannedActivityAndDurationFromWorkpass = 3
    }

    #endregion
}
