/*
 * Serializable, cloneable menu entry that holds either a display name or a text id with its
 * domain, plus a URI and rights attributes.
 */
using System;

namespace PRITANEX.Shared.Items
{
    [Serializable()]
    public class MenuEntry : ICloneable
    {
        public string Name { get; set; }
        public string TextId { get; set; }
        public string TextDomain { get; set; }
        public string Uri { get; set; }
        public string[] RightsAttributes { get; set; }

        /// <summary>
        /// Name and Uri become empty strings, while RightsAttributes, TextId and TextDomain stay
        /// null.
        /// </summary>
        public MenuEntry() : this(string.Empty, string.Empty, null) { }
        public MenuEntry(string name, string uri, string[] rightsAttributes)
        {
            Name = name;
            Uri = uri;
            RightsAttributes = rightsAttributes;
        }
        /// <summary>
        /// In this form Name stays null.
        /// </summary>
        public MenuEntry(string textId, string domainId, string uri, string[] rightsAttributes)
        {
            TextId = textId;
            TextDomain = domainId;
            Uri = uri;
            RightsAttributes = rightsAttributes;
        }
        /// <summary>
        /// RightsAttributes is copied by reference, so the new entry and the source share the same
        /// array.
        /// </summary>
        public MenuEntry(MenuEntry m)
        {
            Name = m.Name;
            TextId = m.TextId;
            TextDomain = m.TextDomain;
            Uri = m.Uri;
            RightsAttributes = m.RightsAttributes;
        }

        public object Clone()
        {
            return new MenuEntry(this);
        }
    }
}
