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
    [XmlType(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeRTerminalSettings")]
    public class TimeRTerminalSettings
    {
        [XmlArray(Order = 0, ElementName="TerminalTypes")]
        [XmlArrayItem("TerminalType", IsNullable=false, DataType="token")]
        public string[] TerminalTypes;
        [XmlElement(Order = 1, ElementName="TimeRBaseParameters")]
        public TimeRBaseParameters TimeRBaseParameters;
        [XmlArray(Order = 2, ElementName="TimeRTimeZones")]
        [XmlArrayItem("TimeZone", IsNullable=false)]
        public TimeRTimeZone[] TimeRTimeZones;
        [XmlArray(Order = 3, ElementName="TimeROperatingSystems")]
        [XmlArrayItem("OperatingSystem", IsNullable=false)]
        public TimeRSoftware[] TimeROperatingSystems;
        [XmlArray(Order = 4, ElementName="TimeRApplications")]
        [XmlArrayItem("Application", IsNullable=false)]
        public TimeRSoftware[] TimeRApplications;
        
        public TimeRTerminalSettings()
        {
        }

        public TimeRTerminalSettings(string[] terminalTypes, TimeRBaseParameters timeRBaseParameters, TimeRTimeZone[] timeRTimeZones, TimeRSoftware[] timeROperatingSystems, TimeRSoftware[] timeRApplications)
        {
            this.TerminalTypes = terminalTypes;
            this.TimeRBaseParameters = timeRBaseParameters;
            this.TimeRTimeZones = timeRTimeZones;
            this.TimeROperatingSystems = timeROperatingSystems;
            this.TimeRApplications = timeRApplications;
        }
    }
}
