using System;
using System.Runtime.Serialization;

namespace ZenvoVo
{
    /// <summary>
    /// Transition exception
    /// </summary>
    [Serializable]
    public class TransitionException : Exception
    {
        /// <summary>
        /// Initializes a new <see name="TransitionException"/> instance.
        /// </summary>
        /// <param name="message">Error message</param>
        public TransitionException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new <see name="TransitionException"/> instance.
        /// </summary>
        /// <param name="info">Serialization information</param>
        /// <param name="context">Streaming context for serialization/deserialization</param>
        public TransitionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
