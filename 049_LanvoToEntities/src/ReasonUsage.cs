namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Specifies the system or systems that can use and/or display the reason.
    /// </summary>
    public enum ReasonUsage {
        /// <summary>
        /// Reason can be used in terminal only.
        /// </summary>
        Terminal = 0,
        /// <summary>
        /// Reason can be used in manual registration only.
        /// </summary>
        Manual = 1,
        /// <summary>
        /// Reason can be used in terminal and manual registration.
        /// </summary>
        TerminalAndManual = 2,
        // Names the server business layer (038) uses.
        Attendance = TerminalAndManual,
    }

    #endregion
}
