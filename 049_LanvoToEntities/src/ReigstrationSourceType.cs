namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Specifies the source of a registration.
    /// </summary>
    public enum ReigstrationSourceType {
        /// <summary>
        /// Registration came from terminal application.
        /// </summary>
        Terminal = 1,
        /// <summary>
        /// Registration was generated automatically by the system.
        /// </summary>
        Automatic = 2,
        /// <summary>
        /// Registration was created/modified by an operator in WTM client.
        /// </summary>
        Correction = 3,
        /// <summary>
        /// Registration came from web application.
        /// </summary>
        WebRegistration = 4,
        /// <summary>
        /// Registration came from manual registation application.
        /// </summary>
        ApplicationRegistration = 5,
        /// <summary>
        /// Registration came from touch terminal application.
        /// </summary>
        TouchTerminal = 6,
        /// <summary>
        /// Registration came from DeviceWebSockSvr.
        /// </summary>
        Device = 7,
        // Names the server business layer (038) uses.
        Import = 8,
        Mail = 9,
        Manual = 10,
        Normal = 11,
        PopUp = 12,
        Portal = 13,
        PortalOverInterface = 14,
        Wap = 15,


    }

    #endregion
}
