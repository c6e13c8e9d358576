using System;
using System.Runtime.Serialization;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// Error from an item action; its message is shown to the user.
    /// </summary>
    [Serializable]
    public class TSActionException : ApplicationException
    {
        public TSActionException(string message) : base(message)
        { }

        protected TSActionException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
