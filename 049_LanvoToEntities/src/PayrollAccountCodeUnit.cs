namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Values are grouped by base unit in ascending order: minutes, hours, days, percent, then
    /// calendar days and number. Keep the numbers stable, since the order is meant to stay intact.
    /// </summary>
    public enum PayrollAccountCodeUnit {
        //
        // IMPORTANT: The order has to be kept intact - change it only if you know what you're doing.
        //

        #region MinuteDecimal
        /// <summary>
        /// Fraction: Any (Full or Half).
        /// Format: Minutes
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        Default = 0,
        /// <summary>
        /// Fraction: Any (Full or Half)
        /// Format: Minutes
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        Minutes = 1,
        #endregion
        #region HourDecimal
        /// <summary>
        /// Fraction: Any (Full or Half).
        /// Format: Minutes
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        Hours = 2,
        /// <summary>
        /// Fraction: Any (Full or Half)
        /// Format: Minutes of Hour
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        HoursMinutes = 3,
        /// <summary>
        /// Fraction: Any (Full or Half)
        /// Format: Hundreds of Hour
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        HoursHundreds = 4,
        #endregion
        #region DayDecimal
        /// <summary>
        /// Fraction: Any (Full or Half)
        /// Format: Hours
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        Days = 5,
        /// <summary>
        /// Fraction: Any (Full or Half)
        /// Format: Hours of Day
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        DaysHours = 6,
        /// <summary>
        /// Fraction: Any (Full or Half)
        /// Format: Minutes of Hour
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        DaysHoursMinutes = 7,
        /// <summary>
        /// Fraction: Any (Full or Half)
        /// Format: Hundred of Hour
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        DaysHoursHundreds = 8,
        #endregion
        #region PercentDecimal
        /// <summary>
        /// Fraction: Any (Full or Half)
        /// Format: Percentage
        /// Output: Decimal number (i.e. 0, 1, 2.5, 10).
        /// </summary>
        Percent = 9,
        #endregion
        /// <summary>
        /// Fraction: None
        /// Format: Days
        /// Output: Integer number (all days between start and end time of the interval regardles of workpass or schedule).
        /// </summary>
        CalendarDays = 10,
        /// <summary>
        /// Special mode to indicate that account codes of this type do not need to work with time at all.
        /// </summary>
        Number = 11,
        // Names the server business layer (038) uses.
        Day = Days,
        Fraction = 13,
        Hour = 14,
        Minute = Minutes,
        Moment = 16,
        Money = 17,
        Quantity = 18,
        Text = 19,
        Time = 20,
        Unknown = 21,
        Week = 22,
    }

    #endregion

    #region ViolationType

    /// <summary>
    /// Declared in the same file as the unit enum but unrelated to it. None (0) is the default
    /// value of an unset field.
    /// </summary>
    public enum ViolationType {
        None = 0,
        Truancy = 1,
        DoctorsNoteRequired = 2,
        // Names the server business layer (038) uses.
        Conflict = 3,
        OvertimeError = 4,
        RegistrationDirection = 5,
        RestTimeError = 6,
        RuleViolation = 7,
        Violation = 8,
    }

    #endregion

    #region WorkpassType
    /// <summary>
    /// Only Empty has no fixed length. Standard takes its content from the schedule detail, and
    /// OnCall has system-defined content.
    /// </summary>
    public enum WorkpassType {
        /// <summary>
        /// Workpass that contains content from schedule detail.
        /// </summary>
        Standard = 0,
        /// <summary>
        /// Workpass with indefinite length.
        /// </summary>
        Empty = 1,
        /// <summary>
        /// Workpass with system defined content for on call.
        /// </summary>
        OnCall = 2,
        // Names the server business layer (038) uses.
        Absence = 3,
        AdjustedWorkTime = 4,
        Attendance = 5,
        EMPTY_WORKDAY = 6,
        EmptyWorkday = 7,
        Normal = 8,
        ON_CALL = 9,
        Ordinary = 10,
        Regular = 11,
        WorkDay = 12,
        WorkPass = 13,
        WorkSummary = 14,
        WorkTime = 15,
    }
    #endregion

    #region WorkpassStatus

    /// <summary>
    /// Numbering starts at 1, so a default (0) value does not match any defined status.
    /// </summary>
    public enum WorkpassStatus {
        Created = 1,
        Unprocessed = 2,
        Processed = 3,
        Estimate = 4,
        Violation = 5,
        NotProcessable = 6,
        Future = 7,
        AttestNotNeeded = 8,
        // Names the server business layer (038) uses.
        // The attest path and the alerts (038) read the statuses the contract's calculation stores (ContractWorkpassProvider)
        // under these names: a day nothing was reported on is approved, an Error day counts as approved once its approval is
        // entered, an Ok day (the contracts' OK/Approved) needs no attest, and Error and Warning days are the violations alerted.
        Absent = Error,
        AbsentWorkday = Error,
        Approved = Unknown,
        Auto = Warning,
        Error = 13,
        Existing = 14,
        Ignore = 15,
        Imported = 16,
        Irrelevant = Ok,
        Locked = 18,
        NotCalculated = 19,
        Ok = 20,
        Unknown = 21,
        Updated = 22,
        UpdatedWithJournalNotAllowed = 23,
        UpdatingRequired = 24,
        UpdatingRequiredAndJournalNotAllowed = 25,
        UpdatingStopped = 26,
        UpdatingStoppedAndJournalNotAllowed = 27,
        Violations = Error,
        Warning = 29,
        // Names the server business layer (038) uses.
        Cancelled = 30,
        Deleted = 31,
        ReadyForGathering = 32,
        InvalidAttestation = 33,
        OK = Ok,
        NotCompleted = Future,
    }

    #endregion
}
