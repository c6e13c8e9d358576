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
        // The wire enum's other member (027), so 038's translator finds each name here.
        MarkedComplete = 100,
    }
}
