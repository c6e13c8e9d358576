/*
 * Signals a missing resource, with three factories that pick a localized text by how the lookup
 * was made: by numeric id, by name, or with no key at all. Each passes the expanded type name
 * first, then the key if there is one.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace LanvoTo.WebTime.Bocif
{
    [Serializable]
    public class ResourceDoesNotExistException : ResourceException
    {
        [DebuggerNonUserCode]
        public static ResourceDoesNotExistException ForId<T>(int id)
        {
            // Unlike the type name, the id here and the name in ForName are passed as given,
            // without ExpandTerm.
            return new ResourceDoesNotExistException(Localization.GetText(Texts.ResourceWithIdDoesNotExist_2, Localization.ExpandTerm(typeof(T).Name), id));
        }

        [DebuggerNonUserCode]
        public static ResourceDoesNotExistException ForName<T>(string name)
        {
            return new ResourceDoesNotExistException(Localization.GetText(Texts.ResourceWithNameDoesNotExist_2, Localization.ExpandTerm(typeof(T).Name), name));
        }

        [DebuggerNonUserCode]
        public static ResourceDoesNotExistException Create<T>()
        {
            return new ResourceDoesNotExistException(Localization.GetText(Texts.ResourceDoesNotExist_1, Localization.ExpandTerm(typeof(T).Name)));
        }

        [DebuggerNonUserCode]
        public ResourceDoesNotExistException(string message)
            : base(message) {}

        [DebuggerNonUserCode]
        public ResourceDoesNotExistException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
    }
}
