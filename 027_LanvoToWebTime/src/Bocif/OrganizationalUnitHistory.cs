namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="OrganizationalUnitHistory")]
    public class OrganizationalUnitHistory {
        
        [System.Xml.Serialization.XmlElementAttribute("Move", typeof(HistoricMoveEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("IsAttestUnitChange", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Lock", typeof(HistoricLockEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("IsPayrollUnitChange", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Rename", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SubsidiaryChange", typeof(HistoricSubsidiaryChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Create", typeof(HistoricCreateEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("IsSelfAttestUnitChange", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CostCentreChange", typeof(HistoricCostCentreChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Delete", typeof(HistoricDeleteEvent), Order=0)]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public HistoricEvent[] Items;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName", Order=1)]
        public OrganizationalUnitHistoryType[] ItemsElementName;

        public OrganizationalUnitHistory() {
        }
        
        public OrganizationalUnitHistory(HistoricEvent[] items, OrganizationalUnitHistoryType[] itemsElementName) {
            this.Items = items;
            this.ItemsElementName = itemsElementName;
        }
    }
}
