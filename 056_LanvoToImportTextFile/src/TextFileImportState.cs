using System;
using System.ComponentModel;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace LanvoTo.Import.TextFile
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/2008/webTime/import/textfile")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.vendor.example/2008/webTime/import/textfile", IsNullable=false)]
    public class TextFileImportState {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime LastSyncTime;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastSyncTimeSpecified;
    }
}
#pragma warning restore 1591
