/*
 * Defines two resource exceptions: one for a required value left unset, built with a localized
 * message that names the resource type and property, and one for a rejected value, which takes its
 * message straight from the caller.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace LanvoTo.WebTime.Bocif
{
    [Serializable]
    public class ValueMissingException : ResourceException
    {
        [DebuggerNonUserCode]
        public static ValueMissingException ForResource<T>(string property)
        {
            // The resource type's simple name and the property name each go through
            // Localization.ExpandTerm before filling the two-argument text.
            return new ValueMissingException(Localization.GetText(Texts.ValueMustBeSpecifiedForResource_2, Localization.ExpandTerm(typeof(T).Name), Localization.ExpandTerm(property)));
        }
        
        [DebuggerNonUserCode]
        public ValueMissingException(string message)
            : base(message) {}

        [DebuggerNonUserCode]
        public ValueMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
    }

    [Serializable]
    public class InvalidValueException : ResourceException
    {
        [DebuggerNonUserCode]
        public InvalidValueException(string message)
            : base(message) {}

        [DebuggerNonUserCode]
        public InvalidValueException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
    }
}
