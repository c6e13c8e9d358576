namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Defines the reason why a schedule has been swapped.
    /// </summary>
    public enum SwapReason {
        /// <summary>
        /// Swap reason is unknown.
        /// </summary>
        Uknown = 1,
        /// <summary>
        /// Swap is between employees.
        /// </summary>
        Personal = 2,
        /// <summary>
        /// Schedule has been swapped forcefully.
        /// </summary>
        Forced = 3
    }

    #endregion
}
