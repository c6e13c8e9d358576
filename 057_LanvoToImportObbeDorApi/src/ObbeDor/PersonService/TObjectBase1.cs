namespace LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="TObjectBase", Namespace="http://www.obbedor.se/TimeRules")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContractRuleSetting))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RuleCheckType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Rule))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContractRule))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Contract))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RuleSetting))]
    public abstract class TObjectBase1 {
    }
}
