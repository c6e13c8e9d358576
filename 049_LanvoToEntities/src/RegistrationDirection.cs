namespace LanvoTo.Entities {
    /// <summary>
    /// Specifies the direction of the registration.
    /// </summary>
    public enum RegistrationDirection {
        /// <summary>
        /// The registration has not been classified yet.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The registration is a valid entry registration.
        /// </summary>
        AssumedEntry = 1,
        /// <summary>
        /// The registration is a valid exit registration.
        /// </summary>
        AssumedExit = 2,
        /// <summary>
        /// The registration is an invalid entry registration due to another entry registration occurring before it.
        /// </summary>
        Entry = 3,
        /// <summary>
        /// The registration is an invalid exit registration due to another exit registration occurring before it.
        /// </summary>
        Exit = 4,
        // Names the server business layer (038) uses.
        In = Entry,
        Out = Exit,
        Association = 5,
        // The calculation's names of the same stored values: a direction it assumed, or one given by the registration.
        AssumedIn = AssumedEntry,
        AssumedOut = AssumedExit,
        CheckIn = 8,
        CheckOut = 9,
        ManualIn = Entry,
        ManualOut = Exit,
        Normal = 12,
        Unspecified = 13,
        // Names the server business layer (038) uses.
        ClockMarkSummerTimeSwitch = 14,
        ClockMarkWinterTimeSwitch = 15,
        WholeDayAbsence = 16,
    }
}
