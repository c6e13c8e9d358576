/*
 * Converts a querystatus notification between three string properties and the attributes of one
 * XmlElement: type and status are required, request is optional. ToXmlElement and TryParse reverse
 * each other, except that an empty Request is dropped on writing and comes back as null.
 */
using System.Xml;
namespace LanvoTo.WebTime.Bocif
{
    
    public class QueryStatusNotification
    {
        
        public string Type
        {
            get;
            set;
        }
        
        public string Status
        {
            get;
            set;
        }
        
        public string Request
        {
            get;
            set;
        }
        
        public System.Xml.XmlElement ToXmlElement()
        {
            // Each call makes a new XmlDocument that owns the returned element but does not hold
            // it as a child, so a caller placing the element in another document has to import it
            // there first.
            XmlDocument document = new System.Xml.XmlDocument();
            XmlElement element = document.CreateElement("querystatus");
            element.SetAttribute("type", this.Type);
            element.SetAttribute("status", this.Status);
            if (!(string.IsNullOrEmpty(this.Request)))
            {
                element.SetAttribute("request", this.Request);
            }
            return element;
        }
        
        public static bool TryParse(System.Xml.XmlElement element, out QueryStatusNotification notification)
        {
            // Name includes any prefix and compares case-sensitively, so only an unprefixed
            // querystatus element matches; a null element throws here instead of returning false.
            if ((element.Name == "querystatus"))
            {
                System.Xml.XmlAttribute typeAttribute = element.Attributes["type"];
                System.Xml.XmlAttribute statusAttribute = element.Attributes["status"];
                System.Xml.XmlAttribute requestAttribute = element.Attributes["request"];
                if (((typeAttribute != null) 
                            && ((typeAttribute.Value != null) 
                            && ((statusAttribute != null) && (statusAttribute.Value != null)))))
                {
                    notification = new QueryStatusNotification();
                    notification.Type = typeAttribute.Value;
                    notification.Status = statusAttribute.Value;
                    notification.Request = ((requestAttribute != null) ? requestAttribute.Value : null);
                    return true;
                }
            }
            notification = null;
            return false;
        }
    }
}
