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
    [XmlType(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ServerSettings")]
    public class ServerSettings
    {
        [XmlElement(Order = 0, ElementName="DefaultLanguage")]
        public string DefaultLanguage;
        [XmlElement(Order = 1, ElementName="UseEagerWorkpassCalculation")]
        public bool UseEagerWorkpassCalculation;
        [XmlIgnore]
        public bool UseEagerWorkpassCalculationSpecified;
        [XmlElement(Order = 2, ElementName="UseAutomaticProjectCreation")]
        public bool UseAutomaticProjectCreation;
        [XmlIgnore]
        public bool UseAutomaticProjectCreationSpecified;
        [XmlElement(Order = 3, ElementName="AutomaticProjectCreationDepth")]
        public int AutomaticProjectCreationDepth;
        [XmlIgnore]
        public bool AutomaticProjectCreationDepthSpecified;
        [XmlElement(Order = 4, ElementName="UseProjectUnitRegistration")]
        public bool UseProjectUnitRegistration;
        [XmlIgnore]
        public bool UseProjectUnitRegistrationSpecified;
        [XmlElement(Order = 5, ElementName="UseProjectSecondUnitRegistration")]
        public bool UseProjectSecondUnitRegistration;
        [XmlIgnore]
        public bool UseProjectSecondUnitRegistrationSpecified;
        [XmlElement(Order = 6, ElementName="UseOnCall")]
        public bool UseOnCall;
        [XmlIgnore]
        public bool UseOnCallSpecified;
        [XmlElement(Order = 7, ElementName="AllowDeviationRegistrationForRestrictedUser")]
        public bool AllowDeviationRegistrationForRestrictedUser;
        [XmlIgnore]
        public bool AllowDeviationRegistrationForRestrictedUserSpecified;
        
        public ServerSettings()
        {
        }

        public ServerSettings(string defaultLanguage, bool useEagerWorkpassCalculation, bool useEagerWorkpassCalculationSpecified, bool useAutomaticProjectCreation, bool useAutomaticProjectCreationSpecified, int automaticProjectCreationDepth, bool automaticProjectCreationDepthSpecified, bool useProjectUnitRegistration, bool useProjectUnitRegistrationSpecified, bool useProjectSecondUnitRegistration, bool useProjectSecondUnitRegistrationSpecified, bool useOnCall, bool useOnCallSpecified, bool allowDeviationRegistrationForRestrictedUser, bool allowDeviationRegistrationForRestrictedUserSpecified)
        {
            this.DefaultLanguage = defaultLanguage;
            this.UseEagerWorkpassCalculation = useEagerWorkpassCalculation;
            this.UseEagerWorkpassCalculationSpecified = useEagerWorkpassCalculationSpecified;
            this.UseAutomaticProjectCreation = useAutomaticProjectCreation;
            this.UseAutomaticProjectCreationSpecified = useAutomaticProjectCreationSpecified;
            this.AutomaticProjectCreationDepth = automaticProjectCreationDepth;
            this.AutomaticProjectCreationDepthSpecified = automaticProjectCreationDepthSpecified;
            this.UseProjectUnitRegistration = useProjectUnitRegistration;
            this.UseProjectUnitRegistrationSpecified = useProjectUnitRegistrationSpecified;
            this.UseProjectSecondUnitRegistration = useProjectSecondUnitRegistration;
            this.UseProjectSecondUnitRegistrationSpecified = useProjectSecondUnitRegistrationSpecified;
            this.UseOnCall = useOnCall;
            this.UseOnCallSpecified = useOnCallSpecified;
            this.AllowDeviationRegistrationForRestrictedUser = allowDeviationRegistrationForRestrictedUser;
            this.AllowDeviationRegistrationForRestrictedUserSpecified = allowDeviationRegistrationForRestrictedUserSpecified;
        }
    }
}
