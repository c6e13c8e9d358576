using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Starts at 1, and None is explicit.
    /// </summary>
    public enum DatePrompt
    {
        None = 1,
        From = 2,
        Range = 3
    }
}
