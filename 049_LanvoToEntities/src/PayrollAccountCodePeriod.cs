namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Specifies the mode of transferral of payroll information - i.e. The period of times in which period account codes belong.
    /// </summary>
    /// <remarks>IS a member of the <see cref="T:PayrollAccountCodeGrouping.ByPeriod"/> grouping collection - see grouping property in <see cref="PayrollAccountCode" />.</remarks>
    public enum PayrollAccountCodePeriod {
        /// <summary>
        /// The time debts and credits are counted for the period in which they occurred only.
        /// This setting may cause imbalanced date in reflecting time bank balance in the payroll system.
        /// </summary>
        PeriodBalance = 0,
        /// <summary>
        /// The time debts belong to the period in which they occurred while the credits count towards the current period (i.e. The cumulative balance of the time bank).
        /// </summary>
        CumulativeBalance = 1,
        // Names the server business layer (038) uses.
        All = 2,
        Week = 3,
    }

    #endregion
}
