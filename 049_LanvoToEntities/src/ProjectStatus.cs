namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Specifies the status of projects.
    /// </summary>
    public enum ProjectStatus {
        /// <summary>
        /// Starts at 1, so zero is not a valid status.
        /// </summary>
        Inactive = 1,
        Active = 2,
        Completed = 3,
        Cancelled = 4,
        // Names the server business layer (038) uses.
        Finished = 5,
        Planned = 6,
        Reservation = 7,
        Started = 8,
    }

    #endregion
}
