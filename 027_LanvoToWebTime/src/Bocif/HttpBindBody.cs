/*
 * Maps a body element in the httpbind namespace to and from XML through one static XmlSerializer
 * shared by all instances. Child elements that no member maps are kept as raw XmlElement values in
 * Elements.
 */
using System.Xml.Serialization;
using System.CodeDom.Compiler;
namespace LanvoTo.WebTime.Bocif
{
    [XmlType(Namespace="http://jabber.org/protocol/httpbind", TypeName="body")]
    public class HttpBindBody
    {
        [XmlAttribute("wait")]
        public int Wait;
        /// <summary>
        /// The serializer writes wait only while this flag is true, and sets it when reading finds
        /// the attribute. The rid and sid flags below work the same way.
        /// </summary>
        [XmlIgnore()]
        public bool WaitSpecified;
        [XmlAttribute("rid")]
        public string RequestId;
        [XmlIgnore()]
        public bool RequestIdSpecified;
        [XmlAttribute("sid")]
        public string SessionId;
        [XmlIgnore()]
        public bool SessionIdSpecified;
        [XmlAttribute("type")]
        public string Type;
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Elements;
        
        public HttpBindBody()
        {
        }
        
        
        
        private static System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(HttpBindBody));
        
        public static bool TryDeserialize(System.Xml.XmlReader reader, out HttpBindBody body)
        {
            // Returns true whenever Deserialize completes; malformed or unexpected input surfaces
            // as the serializer's exception, not as false.
            body = ((HttpBindBody)(serializer.Deserialize(reader)));
            return true;
        }
        
        public void Serialize(System.Xml.XmlWriter writer)
        {
            System.Xml.Serialization.XmlSerializerNamespaces namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding its
            // default xsi and xsd declarations to the written element.
            namespaces.Add(string.Empty, string.Empty);
            serializer.Serialize(writer, this, namespaces);
        }
    }
}
