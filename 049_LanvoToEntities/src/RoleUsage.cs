namespace LanvoTo.Entities {
    #region Enum

    /// <summary>
    /// Values are powers of two so they can be combined bitwise, even though the enum is not marked
    /// as flags.
    /// </summary>
    public enum RoleUsage {
        None = 0,
        Global = 1,
        OrganizationalUnit = 2,
        Personal = 4,
        // The older name 122 gives a rights group granted without an organizational unit.
        Timescort = Global,
        Restriction = 8,
        // Names the server business layer (038) uses.
        ComponentRule = 9,
        Default = 10,
        WebConnectRule = 11,
        WebMergeRule = 12,
    }

    #endregion
}
