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
    [XmlType(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Settings")]
    public class Settings
    {
        [XmlElement(Order = 0, ElementName="TimeRTerminalSettings")]
        public TimeRTerminalSettings TimeRTerminalSettings;
        [XmlElement(Order = 1, ElementName="ServerSettings")]
        public ServerSettings ServerSettings;
        
        public Settings()
        {
        }

        public Settings(TimeRTerminalSettings timeRTerminalSettings, ServerSettings serverSettings)
        {
            this.TimeRTerminalSettings = timeRTerminalSettings;
            this.ServerSettings = serverSettings;
        }
    }
}
