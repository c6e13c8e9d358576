namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// The levels rise with severity: Low is not tracked, Medium is tracked until attested, and
    /// High is always tracked. Comparisons by value follow this order.
    /// </summary>
    public enum ViolationLevel {
        /// <summary>
        /// Is not tracked partly because it cannot be attested by the administrator. 
        /// Examples are lateness and too few hours worked.
        /// </summary>
        Low = 0,
        /// <summary>
        /// Should be tracked, but can be attested by the administrator. Is not tracked 
        /// when attested as long as it is not changed.
        /// </summary>
        Medium = 1,
        /// <summary>
        /// Should always be tracked. E.g. unauthorized absence.
        /// </summary>
        High = 2,
        // Names the server business layer (038) uses.
        CommonViolation = 3,
        // The calculation's names of the three levels (as in 047's ViolationLevel).
        Fox_1 = Low,
        Fox_2 = Medium,
        Fox_3 = High,
        IndividualViolation = 7,
        NoViolation = 8,
        // Names the server business layer (038) uses.
        Error = 9,
        Forbidden = 10,
        Warning = 11,
    }

    #endregion
}
