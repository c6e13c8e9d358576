/*
 * Converts a resourcechange notification between six string properties and the attributes of one
 * XmlElement. ToXmlElement always writes type and resource, and writes identifier, subresource,
 * period and message only when they are non-empty. TryParse accepts the element only when type and
 * resource are present, so an optional value that was absent or empty comes back as null.
 */
using System.Xml;
namespace LanvoTo.WebTime.Bocif
{
    
    public class ResourceChangedNotification
    {
        
        public string Type
        {
            get;
            set;
        }
        
        public string Resource
        {
            get;
            set;
        }
        
        public string SubResource
        {
            get;
            set;
        }
        
        public string Identifier
        {
            get;
            set;
        }
        
        public string Period
        {
            get;
            set;
        }
        
        public string Message
        {
            get;
            set;
        }
        
        public System.Xml.XmlElement ToXmlElement()
        {
            // The element is created by, but not appended to, a new XmlDocument on each call;
            // inserting it into another document requires importing it there.
            XmlDocument document = new System.Xml.XmlDocument();
            XmlElement element = document.CreateElement("resourcechange");
            element.SetAttribute("type", this.Type);
            element.SetAttribute("resource", this.Resource);
            // Example: Type "t", Resource "r", Identifier "7" and Period "" yield an element with
            // only the type, resource and identifier attributes. Parsing that element back gives
            // Period null rather than an empty string.
            if (!(string.IsNullOrEmpty(this.Identifier)))
            {
                element.SetAttribute("identifier", this.Identifier);
            }
            if (!(string.IsNullOrEmpty(this.SubResource)))
            {
                element.SetAttribute("subresource", this.SubResource);
            }
            if (!(string.IsNullOrEmpty(this.Period)))
            {
                element.SetAttribute("period", this.Period);
            }
            if (!(string.IsNullOrEmpty(this.Message)))
            {
                element.SetAttribute("message", this.Message);
            }
            return element;
        }
        
        public static bool TryParse(System.Xml.XmlElement element, out ResourceChangedNotification notification)
        {
            // Matches only the exact, unprefixed name resourcechange. Any other element, or one
            // lacking type or resource, sets notification to null and returns false.
            if ((element.Name == "resourcechange"))
            {
                System.Xml.XmlAttribute typeAttribute = element.Attributes["type"];
                System.Xml.XmlAttribute resourceAttribute = element.Attributes["resource"];
                System.Xml.XmlAttribute identifierAttribute = element.Attributes["identifier"];
                System.Xml.XmlAttribute subResourceAttribute = element.Attributes["subresource"];
                System.Xml.XmlAttribute periodAttribute = element.Attributes["period"];
                System.Xml.XmlAttribute messageAttribute = element.Attributes["message"];
                if (((typeAttribute != null) 
                            && ((typeAttribute.Value != null) 
                            && ((resourceAttribute != null) && (resourceAttribute.Value != null)))))
                {
                    notification = new ResourceChangedNotification();
                    notification.Type = typeAttribute.Value;
                    notification.Resource = resourceAttribute.Value;
                    // The attribute indexer returns null for a missing attribute, and that null is
                    // passed on as the property value.
                    notification.Identifier = ((identifierAttribute != null) ? identifierAttribute.Value : null);
                    notification.SubResource = ((subResourceAttribute != null) ? subResourceAttribute.Value : null);
                    notification.Period = ((periodAttribute != null) ? periodAttribute.Value : null);
                    notification.Message = ((messageAttribute != null) ? messageAttribute.Value : null);
                    return true;
                }
            }
            notification = null;
            return false;
        }
    }
}
