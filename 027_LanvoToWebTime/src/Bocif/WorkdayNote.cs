namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="WorkdayNote")]
    public class WorkdayNote {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Resource")]
        public ResourceMembership Resource;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Time")]
        public System.DateTime Time;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Text")]
        public string Text;
        
        public WorkdayNote() {
        }
        
        public WorkdayNote(ResourceMembership resource, System.DateTime time, bool timeSpecified, string text) {
            this.Resource = resource;
            this.Time = time;
            this.TimeSpecified = timeSpecified;
            this.Text = text;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ResourceHistory")]
    public class ResourceHistory {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AttendenceSupplementScheduleChange", typeof(HistoricPlannedScheduleChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AttendenceScheduleChange", typeof(HistoricPlannedScheduleChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("IsAttestDelegatedChange", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("IsPayrollDelegatedChange", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("IsPrimaryChange", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DelegatedRightsChange", typeof(HistoricDelegatedRightsChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Create", typeof(HistoricCreateEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Delete", typeof(HistoricDeleteEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Move", typeof(HistoricMoveEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Lock", typeof(HistoricLockEvent), Order=0)]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public HistoricEvent[] Items;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName", Order=1)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ResourceMembershipHistoryType[] ItemsElementName;
        
        public ResourceHistory() {
        }
        
        public ResourceHistory(HistoricEvent[] items, ResourceMembershipHistoryType[] itemsElementName) {
            this.Items = items;
            this.ItemsElementName = itemsElementName;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricCreateEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricDeleteEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricValueChangeEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricSubsidiaryChangeEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricCostCentreChangeEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricContractChangeEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricPlannedScheduleChangeEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricDelegatedRightsChangeEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricAddAdministrationEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricRemoveAdministrationEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricLockEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistoricMoveEvent))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricEvent")]
    public abstract class HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Time")]
        public System.DateTime Time;
        
        public HistoricEvent() {
        }
        
        public HistoricEvent(System.DateTime time) {
            this.Time = time;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricPlannedScheduleChangeEvent")]
    public class HistoricPlannedScheduleChangeEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="OldSchedule")]
        public ScheduleCollection OldSchedule;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="NewSchedule")]
        public ScheduleCollection NewSchedule;
        
        public HistoricPlannedScheduleChangeEvent() {
        }
        
        public HistoricPlannedScheduleChangeEvent(ScheduleCollection oldSchedule, ScheduleCollection newSchedule) {
            this.OldSchedule = oldSchedule;
            this.NewSchedule = newSchedule;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricLockEvent")]
    public class HistoricLockEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Start")]
        public System.DateTime Start;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="End")]
        public System.DateTime End;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Reason")]
        public HistoricLockReason Reason;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="InheritedFrom")]
        public HistoricEventSource InheritedFrom;
        
        public HistoricLockEvent() {
        }
        
        public HistoricLockEvent(System.DateTime start, System.DateTime end, HistoricLockReason reason, HistoricEventSource inheritedFrom) {
            this.Start = start;
            this.End = end;
            this.Reason = reason;
            this.InheritedFrom = inheritedFrom;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricEventSource")]
    public class HistoricEventSource {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="OrganizationalUnit")]
        public OrganizationalUnit OrganizationalUnit;
        
        public HistoricEventSource() {
        }
        
        public HistoricEventSource(OrganizationalUnit organizationalUnit) {
            this.OrganizationalUnit = organizationalUnit;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricRemoveAdministrationEvent")]
    public class HistoricRemoveAdministrationEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Administrator")]
        public AdministrationMembership Administrator;
        
        public HistoricRemoveAdministrationEvent() {
        }
        
        public HistoricRemoveAdministrationEvent(AdministrationMembership administrator) {
            this.Administrator = administrator;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="AdministrationMembership")]
    public class AdministrationMembership {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Start")]
        public System.DateTime Start;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="End")]
        public System.DateTime End;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Duty")]
        public AdministrationDuty Duty;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DutySpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="IsDeputy")]
        public bool IsDeputy;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsDeputySpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="Employee")]
        public Employee Employee;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5, ElementName="OrganizationalUnit")]
        public OrganizationalUnit OrganizationalUnit;
        
        public AdministrationMembership() {
        }
        
        public AdministrationMembership(System.DateTime start, bool startSpecified, System.DateTime end, bool endSpecified, AdministrationDuty duty, bool dutySpecified, bool isDeputy, bool isDeputySpecified, Employee employee, OrganizationalUnit organizationalUnit) {
            this.Start = start;
            this.StartSpecified = startSpecified;
            this.End = end;
            this.EndSpecified = endSpecified;
            this.Duty = duty;
            this.DutySpecified = dutySpecified;
            this.IsDeputy = isDeputy;
            this.IsDeputySpecified = isDeputySpecified;
            this.Employee = employee;
            this.OrganizationalUnit = organizationalUnit;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricAddAdministrationEvent")]
    public class HistoricAddAdministrationEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Administrator")]
        public AdministrationMembership Administrator;
        
        public HistoricAddAdministrationEvent() {
        }
        
        public HistoricAddAdministrationEvent(AdministrationMembership administrator) {
            this.Administrator = administrator;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricDelegatedRightsChangeEvent")]
    public class HistoricDelegatedRightsChangeEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="OldRights")]
        public RightsGroup OldRights;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="NewRights")]
        public RightsGroup NewRights;
        
        public HistoricDelegatedRightsChangeEvent() {
        }
        
        public HistoricDelegatedRightsChangeEvent(RightsGroup oldRights, RightsGroup newRights) {
            this.OldRights = oldRights;
            this.NewRights = newRights;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricContractChangeEvent")]
    public class HistoricContractChangeEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="OldContract")]
        public Contract OldContract;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="NewContract")]
        public Contract NewContract;
        
        public HistoricContractChangeEvent() {
        }
        
        public HistoricContractChangeEvent(Contract oldContract, Contract newContract) {
            this.OldContract = oldContract;
            this.NewContract = newContract;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricCostCentreChangeEvent")]
    public class HistoricCostCentreChangeEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="OldCostCentre")]
        public CostCentre OldCostCentre;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="NewCostCentre")]
        public CostCentre NewCostCentre;
        
        public HistoricCostCentreChangeEvent() {
        }
        
        public HistoricCostCentreChangeEvent(CostCentre oldCostCentre, CostCentre newCostCentre) {
            this.OldCostCentre = oldCostCentre;
            this.NewCostCentre = newCostCentre;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CostCentre")]
    public class CostCentre {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Name")]
        public string Name;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Order=2, ElementName="Units")]
        public OrganizationalUnit[] Units;
        
        public CostCentre() {
        }
        
        public CostCentre(Identifier[] id, string name, OrganizationalUnit[] units) {
            this.Id = id;
            this.Name = name;
            this.Units = units;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricSubsidiaryChangeEvent")]
    public class HistoricSubsidiaryChangeEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="OldSubsidiary")]
        public Subsidiary OldSubsidiary;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="NewSubsidiary")]
        public Subsidiary NewSubsidiary;
        
        public HistoricSubsidiaryChangeEvent() {
        }
        
        public HistoricSubsidiaryChangeEvent(Subsidiary oldSubsidiary, Subsidiary newSubsidiary) {
            this.OldSubsidiary = oldSubsidiary;
            this.NewSubsidiary = newSubsidiary;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricValueChangeEvent")]
    public class HistoricValueChangeEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="OldValue")]
        public string OldValue;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="NewValue")]
        public string NewValue;
        
        public HistoricValueChangeEvent() {
        }
        
        public HistoricValueChangeEvent(string oldValue, string newValue) {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricMoveEvent")]
    public class HistoricMoveEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="InheritedFrom")]
        public HistoricEventSource InheritedFrom;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Source")]
        public OrganizationalUnitOrRoot Source;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Destination")]
        public OrganizationalUnitOrRoot Destination;
        
        public HistoricMoveEvent() {
        }
        
        public HistoricMoveEvent(HistoricEventSource inheritedFrom, OrganizationalUnitOrRoot source, OrganizationalUnitOrRoot destination) {
            this.InheritedFrom = inheritedFrom;
            this.Source = source;
            this.Destination = destination;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="OrganizationalUnitOrRoot")]
    public class OrganizationalUnitOrRoot {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("OrganizationalUnit", typeof(OrganizationalUnit), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("OrganizationalUnitRoot", typeof(object), Order=0)]
        public object Item;
        
        public OrganizationalUnitOrRoot() {
        }
        
        public OrganizationalUnitOrRoot(object item) {
            this.Item = item;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricDeleteEvent")]
    public class HistoricDeleteEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="InheritedFrom")]
        public HistoricEventSource InheritedFrom;
        
        public HistoricDeleteEvent() {
        }
        
        public HistoricDeleteEvent(HistoricEventSource inheritedFrom) {
            this.InheritedFrom = inheritedFrom;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HistoricCreateEvent")]
    public class HistoricCreateEvent : HistoricEvent {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Parent")]
        public HistoricEventSource Parent;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="InheritedFrom")]
        public HistoricEventSource InheritedFrom;
        
        public HistoricCreateEvent() {
        }
        
        public HistoricCreateEvent(HistoricEventSource parent, HistoricEventSource inheritedFrom) {
            this.Parent = parent;
            this.InheritedFrom = inheritedFrom;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="OnCall")]
    public class OnCall {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="ResourceMembership")]
        public ResourceMembership ResourceMembership;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Schedule")]
        public ScheduleCollection Schedule;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="From")]
        public System.DateTime From;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="To")]
        public System.DateTime To;
        
        public OnCall() {
        }
        
        public OnCall(Identifier[] id, ResourceMembership resourceMembership, ScheduleCollection schedule, System.DateTime from, System.DateTime to) {
            this.Id = id;
            this.ResourceMembership = resourceMembership;
            this.Schedule = schedule;
            this.From = from;
            this.To = to;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="EmploymentHistory")]
    public class EmploymentHistory {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AutoReturnToCostCentreHome", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ContractChange", typeof(HistoricContractChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Create", typeof(HistoricCreateEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Delete", typeof(HistoricDeleteEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("IsCostCentreEnabled", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Lock", typeof(HistoricLockEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("WeeklyWorkingHours", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public HistoricEvent[] Items;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName", Order=1)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public EmploymentHistoryType[] ItemsElementName;
        
        public EmploymentHistory() {
        }
        
        public EmploymentHistory(HistoricEvent[] items, EmploymentHistoryType[] itemsElementName) {
            this.Items = items;
            this.ItemsElementName = itemsElementName;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="EmployeeGroup")]
    public class EmployeeGroup {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Name")]
        public string Name;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="OrganizationalUnit")]
        public OrganizationalUnit OrganizationalUnit;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Order=3, ElementName="Employees")]
        public Employee[] Employees;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=4, ElementName="Permissions")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Permission[] Permissions;
        
        public EmployeeGroup() {
        }
        
        public EmployeeGroup(Identifier[] id, string name, OrganizationalUnit organizationalUnit, Employee[] employees, Permission[] permissions) {
            this.Id = id;
            this.Name = name;
            this.OrganizationalUnit = organizationalUnit;
            this.Employees = employees;
            this.Permissions = permissions;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Permission")]
    public class Permission {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Employee", typeof(Employee), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("EmployeeGroup", typeof(EmployeeGroup), Order=0)]
        public object Item;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="IsGlobal")]
        public bool IsGlobal;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsGlobalSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="OrganizationalUnit")]
        public OrganizationalUnit OrganizationalUnit;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="Rights")]
        public RightsGroup Rights;
        
        public Permission() {
        }
        
        public Permission(object item, bool isGlobal, bool isGlobalSpecified, OrganizationalUnit organizationalUnit, RightsGroup rights) {
            this.Item = item;
            this.IsGlobal = isGlobal;
            this.IsGlobalSpecified = isGlobalSpecified;
            this.OrganizationalUnit = organizationalUnit;
            this.Rights = rights;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CostCentreRegistration")]
    public class CostCentreRegistration {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Time")]
        public System.DateTime Time;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Employee")]
        public Employee Employee;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="CostCentre")]
        public CostCentre CostCentre;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="ResourceMembership")]
        public ResourceMembership ResourceMembership;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="EndTime")]
        public System.DateTime EndTime;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndTimeSpecified;
        
        public CostCentreRegistration() {
        }
        
        public CostCentreRegistration(System.DateTime time, bool timeSpecified, Employee employee, CostCentre costCentre, ResourceMembership resourceMembership, System.DateTime endTime, bool endTimeSpecified) {
            this.Time = time;
            this.TimeSpecified = timeSpecified;
            this.Employee = employee;
            this.CostCentre = costCentre;
            this.ResourceMembership = resourceMembership;
            this.EndTime = endTime;
            this.EndTimeSpecified = endTimeSpecified;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="EmployeeHistory")]
    public class EmployeeHistory {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Create", typeof(HistoricCreateEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Delete", typeof(HistoricDeleteEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("EmployeeNumberChange", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("IdentificationChange", typeof(HistoricValueChangeEvent), Order=0)]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public HistoricEvent[] Items;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName", Order=1)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public EmployeeHistoryType[] ItemsElementName;
        
        public EmployeeHistory() {
        }
        
        public EmployeeHistory(HistoricEvent[] items, EmployeeHistoryType[] itemsElementName) {
            this.Items = items;
            this.ItemsElementName = itemsElementName;
        }
    }
}
