namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// NotUsed (0) is what an unset field defaults to.
    /// </summary>
    public enum PayrollAccountCodeCostCentreCodeMode {
        NotUsed = 0,
        IfCostCentreCodeNotHome = 1,
        Always = 2,
        AccountCodeOnlyIfCostCentreCodeNotHome = 3,
        // Names the server business layer (038) uses.
        Override = 4,
        Skip = 5,
        Use = 6,
        UseDefault = 7,
    }

    #endregion
}
