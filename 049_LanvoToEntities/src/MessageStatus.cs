using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public enum MessageStatus
    {
        /// <summary>
        /// Read is 0, so a default value counts as read.
        /// </summary>
        Read = 0,
        UnRead = 1,
        // Names the server business layer (038) uses.
        Failure = 2,
        Success = 3,
        Unread = UnRead,
    }
}
