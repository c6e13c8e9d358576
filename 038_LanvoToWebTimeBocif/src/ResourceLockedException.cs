/*
 * Signals that a resource is locked; besides the localized Create<T> factory, it has a constructor
 * that forwards a separate description to the base class alongside the message.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace LanvoTo.WebTime.Bocif
{
    [Serializable]
    public class ResourceLockedException : ResourceException
    {
        [DebuggerNonUserCode]
        public static ResourceLockedException Create<T>()
        {
            // Only the expanded type name fills this one-argument text.
            return new ResourceLockedException(Localization.GetText(Texts.ResourceLocked_1, Localization.ExpandTerm(typeof(T).Name)));
        }

        [DebuggerNonUserCode]
        public ResourceLockedException(string message)
            : base(message) {}

        [DebuggerNonUserCode]
        public ResourceLockedException(string message, string description)
            : base(message, description) {}

        [DebuggerNonUserCode]
        public ResourceLockedException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
    }
}
