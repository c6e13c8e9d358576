using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.CodeDom.Compiler;
namespace LanvoTo.WebTime.Bocif
{
    
    
    [GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Error")]
    public class Error
    {
        [XmlElement(Order = 0, ElementName="Message")]
        public string Message;
        [XmlElement(Order = 1, ElementName="Description")]
        public string Description;
        [XmlElement(Order = 2, ElementName="Identifier")]
        public string Identifier;
        [XmlElement(Order = 3, ElementName="DebugInformation")]
        public string DebugInformation;
        
        public Error()
        {
        }

        public Error(string message, string description, string identifier, string debugInformation)
        {
            this.Message = message;
            this.Description = description;
            this.Identifier = identifier;
            this.DebugInformation = debugInformation;
        }
    }
}
