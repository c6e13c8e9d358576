/*
 * Four activity states numbered 1 to 4; zero, the default value, matches no name.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public enum ActivityStatus
    {
        Inactive = 1,
        Active = 2,
        Completed = 3,
        Cancelled = 4
    }
}
