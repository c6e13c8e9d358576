namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Specifies the different schedule types that are modeled by the schedule interval.
    /// </summary>
    public enum ScheduleIntervalType {
        /// <summary>
        /// Schedule type is the regular schedule.
        /// </summary>
        Regular = 1,
        /// <summary>
        /// Schedule type is the deviant schedule (overides schedule settings).
        /// </summary>
        Deviant = 2,
        /// <summary>
        /// Schedule type is an absence period.
        /// </summary>
        Absence = 3,
        /// <summary>
        /// Schedule type is a supplemental schedule (to be used as extra trigger time).
        /// </summary>
        Supplemental = 4
    }

    #endregion
}
