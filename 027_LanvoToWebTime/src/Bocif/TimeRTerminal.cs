namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeRTerminal")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public class TimeRTerminal {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public OrganizationalUnit OrganizationalUnit;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int TerminalNumber;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TerminalNumberSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int SerialNumber;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SerialNumberSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token", Order=4)]
        public string TerminalType;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string Description;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public TimeRTimeZone TimeZone;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public TimeRBaseParameters BaseParameters;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public TimeRSoftware PrimaryOperatingSystem;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public TimeRSoftware SecondaryOperatingSystem;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public TimeRSoftware PrimaryApplication;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public TimeRSoftware SecondaryApplication;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=12)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ContractGroup", IsNullable=false)]
        public TerminalContractGroup[] ContractGroups;

        public TimeRTerminal() {
        }
        
        public TimeRTerminal(Identifier[] id, OrganizationalUnit organizationalUnit, int terminalNumber, bool terminalNumberSpecified, int serialNumber, bool serialNumberSpecified, string terminalType, string description, TimeRTimeZone timeZone, TimeRBaseParameters baseParameters, TimeRSoftware primaryOperatingSystem, TimeRSoftware secondaryOperatingSystem, TimeRSoftware primaryApplication, TimeRSoftware secondaryApplication, TerminalContractGroup[] contractGroups) {
            this.Id = id;
            this.OrganizationalUnit = organizationalUnit;
            this.TerminalNumber = terminalNumber;
            this.TerminalNumberSpecified = terminalNumberSpecified;
            this.SerialNumber = serialNumber;
            this.SerialNumberSpecified = serialNumberSpecified;
            this.TerminalType = terminalType;
            this.Description = description;
            this.TimeZone = timeZone;
            this.BaseParameters = baseParameters;
            this.PrimaryOperatingSystem = primaryOperatingSystem;
            this.SecondaryOperatingSystem = secondaryOperatingSystem;
            this.PrimaryApplication = primaryApplication;
            this.SecondaryApplication = secondaryApplication;
            this.ContractGroups = contractGroups;
        }
        
        public static TimeRTerminal Default {
            get {
                TimeRSoftware primaryOperatingSystem = new TimeRSoftware();
                primaryOperatingSystem.Name = null;

                TimeRSoftware secondaryOperatingSystem = new TimeRSoftware();
                secondaryOperatingSystem.Name = null;

                TimeRSoftware primaryApplication = new TimeRSoftware();
                primaryApplication.Name = null;

                TimeRSoftware secondaryApplication = new TimeRSoftware();
                secondaryApplication.Name = null;

                TimeRTimeZone timeZone = new TimeRTimeZone("Stockholm", "CET-1CEST,M3.5.0/2,M10.5.0/3");
                TimeRBaseParameters baseParameters = TimeRBaseParameters.defaultBaseParameters;

                TimeRTerminal terminal = new TimeRTerminal();
                terminal.TerminalType = "TimeR";
                terminal.TimeZone = timeZone;
                terminal.BaseParameters = baseParameters;
                terminal.PrimaryOperatingSystem = primaryOperatingSystem;
                terminal.SecondaryOperatingSystem = secondaryOperatingSystem;
                terminal.PrimaryApplication = primaryApplication;
                terminal.SecondaryApplication = secondaryApplication;
                return terminal;
            }
        }
    }
}
