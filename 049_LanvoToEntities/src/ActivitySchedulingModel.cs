using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Starts at 1, and None is explicit.
    /// </summary>
    public enum ActivitySchedulingModel
    {
        None = 1,
        Manual = 2,
        Automatic = 3,
        // Names the server business layer (038) uses.
        LinearSchedule = 4,
    }
}
