/*
 * Signals an attempt to add a resource that is already present; Create<T> builds a localized
 * message from the resource type alone, while the string constructor takes a ready-made message.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace LanvoTo.WebTime.Bocif
{
    [Serializable]
    public class ResourceAlreadyExistsException : ResourceException
    {
        [DebuggerNonUserCode]
        public static ResourceAlreadyExistsException Create<T>()
        {
            return new ResourceAlreadyExistsException(Localization.GetText(Texts.ResourceAlreadyExists_1, Localization.ExpandTerm(typeof(T).Name)));
        }
        
        [DebuggerNonUserCode]
        public ResourceAlreadyExistsException(string message)
            : base(message) {}

        /// <summary>
        /// Lets binary serialization rebuild this exception.
        /// </summary>
        [DebuggerNonUserCode]
        public ResourceAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
    }
}
