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
        // The wire enum's other members (027), so 038's translator finds each name here.
        Time = 4,
        Unit = 5,
        PRG = 100,
        VAC = 101
    }
}
