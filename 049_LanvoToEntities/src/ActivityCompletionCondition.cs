using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Starts at 1, and None is an explicit value.
    /// </summary>
    public enum ActivityCompletionCondition
    {
        None = 1,
        Percent = 2,
        Hours = 3,
        Units = 4,
        // Names the server business layer (038) uses.
        Progress100 = 5,
        // 027's name of the same condition (038's EnumTranslator pairs the two enums by name).
        MarkedComplete = Progress100,
    }
}
