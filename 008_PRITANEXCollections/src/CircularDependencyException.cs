/*
 * Exception type that carries only a message, and is marked serializable so it can be rebuilt from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace PRITANEX.Collections
{
    [Serializable]
    public class CircularDependencyException : Exception
    {
        public CircularDependencyException(string message) : base(message)
        {
        }

        /// <summary>
        /// Used during deserialization to restore the base exception's state.
        /// </summary>
        public CircularDependencyException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }
}
