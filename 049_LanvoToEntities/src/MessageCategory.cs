using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public enum MessageCategory
    {
        /// <summary>
        /// System is 0 and is the default.
        /// </summary>
        System = 0,
        Personal = 1,
        Inquiry = 2,
        Info = 3
    }
}
