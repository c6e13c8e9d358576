/*
 * Defines four stored modes, 0 to 3; the alias names below reuse those same values.
 */
namespace LanvoTo.Entities {
    #region Enum

    public enum PayrollAccountCodeCostCentreCodeMode {
        NotUsed = 0,
        IfCostCentreCodeNotHome = 1,
        Always = 2,
        AccountCodeOnlyIfCostCentreCodeNotHome = 3,
        // Names the server business layer (038) uses.
        Override = IfCostCentreCodeNotHome,
        /// <summary>
        /// Skip and NotUsed are the same value, 0.
        /// </summary>
        Skip = NotUsed,
        Use = Always,
        UseDefault = AccountCodeOnlyIfCostCentreCodeNotHome,
    }

    #endregion
}
