namespace LanvoTo.Import.ObbeDorApi
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml;
    using System.Xml.Serialization;

    [GeneratedCode("xsd", "2.0.50727.3038")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [Serializable]
    [XmlType(Namespace = "http://www.vendor.example/2008/webTime/import/obbeDorApi")]
    [XmlRoot(Namespace = "http://www.vendor.example/2008/webTime/import/obbeDorApi", IsNullable=false)]
    public class ObbeDorApiState {
        /// <remarks/>
        [XmlElement(Order=0)]
        public System.DateTime LastSyncTime;

        /// <remarks/>
        [XmlIgnore()]
        public bool LastSyncTimeSpecified;
    }
}
