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
        Cancelled = 4
    }

    #endregion
}
