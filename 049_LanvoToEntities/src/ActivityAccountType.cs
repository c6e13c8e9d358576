using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// None is 0, the default for an unset value.
    /// </summary>
    public enum ActivityAccountType
    {
        None = 0,
        Hours = 1,
        Units = 2,
        Generic = 3,
        // 027's names of the same types (038's EnumTranslator pairs the two enums by name).
        Time = Hours,
        Unit = Units,
        PRG = 100,
        VAC = 101
    }
}
