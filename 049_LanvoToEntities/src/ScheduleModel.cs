namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Specifies the different types of schedule models.
    /// </summary>
    public enum ScheduleModel {
        /// <summary>
        /// Schedule model is unknown.
        /// </summary>
        Uknown = 1,
        /// <summary>
        /// Schedule model follows seasons.
        /// </summary>
        Seasonal = 2,
        /// <summary>
        /// Schedule model is a number of shifts per planning period which not follows seasons.
        /// </summary>
        ShiftWeek = 3,
        /// <summary>
        /// Schedule model is have flexible work hours.
        /// </summary>
        Hourly = 4,
        /// <summary>
        /// Schedule model is a fixed weekly schedule which not follows seasons.
        /// </summary>
        Weekly = 5,
        // Names the server business layer (038) uses.
        Custom = 6,
        CustomSchedule = 7,
        Individual = 8,
        IntervalsFlat = 9,
        IntervalsFlatEffective = 10,
        WeeklySchedule = 11,
        WorkFullTree = 12,
        WorkFullTreeEffective = 13,
        WorkSingleLevel = 14,
    }

    #endregion
}
