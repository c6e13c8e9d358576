using System;
using System.Runtime.Serialization;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// Error of an item service that is passed on to the caller with its message only.
    /// </summary>
    [Serializable]
    public class UnknownException : ApplicationException
    {
        public UnknownException(string message) : base(message)
        { }

        protected UnknownException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
