using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// The numeric values may be persisted, so do not renumber them.
    /// </summary>
    public enum AccountPropterties
    {
        Standard = 0,
        Privileged = 1,
        // Names the server business layer (038) uses.
        None = 2,
    }
}
