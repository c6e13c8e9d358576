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
        // 027's names of the same types (038's EnumTranslator pairs the two enums by name).
        Container = GroupLevel,
        Final = LeafLevel,
        Default = Activity,
        Ghost = 100,
    }
}
