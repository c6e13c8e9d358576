namespace LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WorkLimit))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActivityRuleContract))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DutyCalcType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Activity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Person))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Skill))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Period))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PersonRuleContract))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BonusDay))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BonusContract))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PersonBonusContract))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WorkPlace))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Employment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PerIntSettings))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Language))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PersonFactor))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public abstract class TObjectBase {
    }
}
