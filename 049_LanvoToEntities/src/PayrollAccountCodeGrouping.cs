namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Specifies what kind of grouping should be performed on payroll data.
    /// </summary>
    public enum PayrollAccountCodeGrouping {
        /// <summary>
        /// Default (0) is what an unset field holds. ContinuousFullDays must not be combined with
        /// the CumulativeBalance period.
        /// </summary>
        Default = 0,
        ByDay = 1,
        Continuous = 2,
        /// <summary>
        /// Group by day in employee's current period to be used in period payroll account codes.
        /// </summary>
        ByPeriod = 3,
        /// <summary>
        /// Like <see cref="Continuous"/>> but rounded to nearest day. Cannot be used when <see cref="PayrollAccountCodePeriod"/> is <see cref="PayrollAccountCodePeriod.CumulativeBalance"/>.
        /// </summary>
        ContinuousFullDays = 4,
        // Names the server business layer (038) uses.
        Control = 5,
        Null = 6,
        Project = 7,
        ProjectByIntervalLength = 8,
        WageType = 9,
        // The name the account code editor (064) starts a new code with.
        EachTransaction = 102,
    }

    #endregion
}
