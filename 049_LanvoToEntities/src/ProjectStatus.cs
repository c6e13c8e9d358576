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
        // (Started and Finished are other names of Active and Completed: a project made Active is read back as Current.)
        Finished = Completed,
        Planned = 6,
        Reservation = 7,
        Started = Active,
    }

    #endregion
}
