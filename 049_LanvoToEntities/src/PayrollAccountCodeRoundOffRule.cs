namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Defines how values should by rounded off before aggregated into account codes.
    /// </summary>
    public enum PayrollAccountCodeRoundOffRule {
        /// <summary>
        /// Default (0) is the unset value, distinct from the four explicit rounding rules.
        /// </summary>
        Default = 0,
        Truncate = 1,
        Floor = 2,
        Ceiling = 3,
        Round = 4,
        // Names the server business layer (038) uses.
        NoRound = 5,
        NoThresholdDown = 6,
        NoThresholdUp = 7,
        Up = 8,
        // The name the account code editor (064) starts a new code with.
        NearestQuarter = 102,
    }

    #endregion    
}
