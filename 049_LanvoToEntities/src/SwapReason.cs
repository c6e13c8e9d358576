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
        Forced = 3,
        // Names the server business layer (038) uses.
        Holiday = 4,
        Scheduled = 5,
        Sick = 6,
        SwapUseWithoutApproval = 7,
    }

    #endregion
}
