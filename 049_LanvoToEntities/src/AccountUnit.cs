using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Starts at 1, so a stored 0 matches no member.
    /// </summary>
    public enum AccountUnit
    {
        Time = 1,
        Quantity = 2,
        Days = 3
    }
}
