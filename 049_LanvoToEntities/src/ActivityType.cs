using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Values start at 1, so 0 matches no type.
    /// </summary>
    public enum ActivityType
    {
        Activity = 1,
        Grouping = 2,
        Milestone = 3,
        Spacing = 4,
        // Names the server business layer (038) uses.
        GroupLevel = 5,
        LeafLevel = 6,
        // The wire enum's other members (027), so 038's translator finds each name here.
        Container = 7,
        Final = 8,
        Ghost = 100,
        Default = 9,
    }
}
