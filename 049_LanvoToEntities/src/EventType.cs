using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Create is 0, so a default value means Create.
    /// </summary>
    public enum EventType
    {
        Create = 0,
        Read = 1,
        Update = 2,
        Delete = 3,
        // Names the server business layer (038) uses.
        Debug = 4,
        Error = 5,
        Information = 6,
        Warning = 7,
    }
}
