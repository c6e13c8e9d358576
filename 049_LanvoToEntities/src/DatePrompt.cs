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
        Range = 3,
        // Names the server business layer (038) uses.
        No = 4,
        Optional = 5,
        Yes = 6,
    }
}
