namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeRWorkSysParameters")]
    public class TimeRWorkSysParameters {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string SelectionName;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string RegistrationName;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string WorkSys1Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int WorkSys1Len;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string WorkSys2Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public int WorkSys2Len;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string WorkSys3Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public int WorkSys3Len;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string WorkSys4Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int WorkSys4Len;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string WorkSys5Name;

        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public int WorkSys5Len;

        public TimeRWorkSysParameters() {
        }
        
        public TimeRWorkSysParameters(string selectionName, string registrationName, string workSys1Name, int workSys1Len, string workSys2Name, int workSys2Len, string workSys3Name, int workSys3Len, string workSys4Name, int workSys4Len, string workSys5Name, int workSys5Len) {
            this.SelectionName = selectionName;
            this.RegistrationName = registrationName;
            this.WorkSys1Name = workSys1Name;
            this.WorkSys1Len = workSys1Len;
            this.WorkSys2Name = workSys2Name;
            this.WorkSys2Len = workSys2Len;
            this.WorkSys3Name = workSys3Name;
            this.WorkSys3Len = workSys3Len;
            this.WorkSys4Name = workSys4Name;
            this.WorkSys4Len = workSys4Len;
            this.WorkSys5Name = workSys5Name;
            this.WorkSys5Len = workSys5Len;
        }
    }
}
