namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// NotUsed (0) is what an unset field defaults to.
    /// </summary>
    public enum PayrollAccountCodeCostCentreCodeMode {
        NotUsed = 0,
        IfCostCentreCodeNotHome = 1,
        Always = 2,
        AccountCodeOnlyIfCostCentreCodeNotHome = 3
    }

    #endregion
}
