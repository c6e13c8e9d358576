namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PersonnelLedgerRegistration")]
    public class PersonnelLedgerRegistration {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Time", Order=0)]
        public System.DateTime Time;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EndTime", Order=1)]
        public System.DateTime EndTime;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndTimeSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Employee", Order=2)]
        public Employee Employee;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PersonnelLedgerId", Order=3)]
        public Identifier PersonnelLedgerId;
        
        [System.Xml.Serialization.XmlArrayAttribute(ElementName = "Registrations", Order=4)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Registration[] Registrations;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Company", Order=5)]
        public Company Company;
        
        public PersonnelLedgerRegistration() {
        }

        public PersonnelLedgerRegistration(System.DateTime time, bool timeSpecified, System.DateTime endTime, bool endTimeSpecified, Employee employee, Identifier personnelLedgerId, Registration[] registrations, Company company) {
            this.Time = time;
            this.TimeSpecified = timeSpecified;
            this.EndTime = endTime;
            this.EndTimeSpecified = endTimeSpecified;
            this.Employee = employee;
            this.PersonnelLedgerId = personnelLedgerId;
            this.Registrations = registrations;
            this.Company = company;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Company")]
    public class Company {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Name", Order=1)]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OrgNo", Order=2)]
        public string OrgNo;
        
        public Company() {
        }

        public Company(Identifier[] id, string name, string orgNo) {
            this.Id = id;
            this.Name = name;
            this.OrgNo = orgNo;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="EventLog")]
    public class EventLog {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CreatedAt", Order=1)]
        public System.DateTime CreatedAt;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreatedAtSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Type", Order=2)]
        public EventType Type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CreatedBy", Order=3)]
        public Employee CreatedBy;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Event", Order=4)]
        public string Event;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ResourceMembership", Order=5)]
        public ResourceMembership ResourceMembership;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Employee", Order=6)]
        public Employee Employee;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Employment", Order=7)]
        public Employment Employment;
        
        public EventLog() {
        }

        public EventLog(Identifier[] id, System.DateTime createdAt, bool createdAtSpecified, EventType type, bool typeSpecified, Employee createdBy, string @event, ResourceMembership resourceMembership, Employee employee, Employment employment) {
            this.Id = id;
            this.CreatedAt = createdAt;
            this.CreatedAtSpecified = createdAtSpecified;
            this.Type = type;
            this.TypeSpecified = typeSpecified;
            this.CreatedBy = createdBy;
            this.Event = @event;
            this.ResourceMembership = resourceMembership;
            this.Employee = employee;
            this.Employment = employment;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CalcQueue")]
    public class CalcQueue {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute("EmploymentId", Order=1)]
        public Identifier[] EmploymentId;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "From", Order=2)]
        public System.DateTime From;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FromSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "To", Order=3)]
        public System.DateTime To;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ToSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ExpiresAt", Order=4)]
        public System.DateTime ExpiresAt;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExpiresAtSpecified;
        
        public CalcQueue() {
        }

        public CalcQueue(Identifier[] id, Identifier[] employmentId, System.DateTime from, bool fromSpecified, System.DateTime to, bool toSpecified, System.DateTime expiresAt, bool expiresAtSpecified) {
            this.Id = id;
            this.EmploymentId = employmentId;
            this.From = from;
            this.FromSpecified = fromSpecified;
            this.To = to;
            this.ToSpecified = toSpecified;
            this.ExpiresAt = expiresAt;
            this.ExpiresAtSpecified = expiresAtSpecified;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="FileExport")]
    public class FileExport {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Name", Order=1)]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Type", Order=2)]
        public ExportType Type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Details", Order=3)]
        public string Details;
        
        public FileExport() {
        }

        public FileExport(Identifier[] id, string name, ExportType type, bool typeSpecified, string details) {
            this.Id = id;
            this.Name = name;
            this.Type = type;
            this.TypeSpecified = typeSpecified;
            this.Details = details;
        }
        
        [XmlIgnoreAttribute()]
        public object Data { get; set; }
        
        [XmlIgnoreAttribute()]
        public System.Text.StringBuilder Content { get; set; }
        
        [XmlIgnoreAttribute()]
        public bool HasData {
            get {
                return Data != null;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PermissionCheck")]
    public class PermissionCheck {
        
        [System.Xml.Serialization.XmlElementAttribute("EmployeeId", Order=0)]
        public Identifier[] EmployeeId;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "RightsAttribute", Order=1)]
        public RightsAttribute RightsAttribute;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RightsAttributeSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "HasPermission", Order=2)]
        public bool HasPermission;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasPermissionSpecified;
        
        public PermissionCheck() {
        }

        public PermissionCheck(Identifier[] employeeId, RightsAttribute rightsAttribute, bool rightsAttributeSpecified, bool hasPermission, bool hasPermissionSpecified) {
            this.EmployeeId = employeeId;
            this.RightsAttribute = rightsAttribute;
            this.RightsAttributeSpecified = rightsAttributeSpecified;
            this.HasPermission = hasPermission;
            this.HasPermissionSpecified = hasPermissionSpecified;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PersonnelLedger")]
    public class PersonnelLedger {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Name", Order=1)]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Description", Order=2)]
        public string Description;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CreatedAt", Order=3)]
        public System.DateTime CreatedAt;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreatedAtSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Start", Order=4)]
        public System.DateTime Start;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "End", Order=5)]
        public System.DateTime End;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndSpecified;
        
        [System.Xml.Serialization.XmlArrayAttribute(ElementName = "PersonnelLedgerRegistrations", Order=6)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public PersonnelLedgerRegistration[] PersonnelLedgerRegistrations;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Company", Order=7)]
        public Company Company;
        
        public PersonnelLedger() {
        }

        public PersonnelLedger(Identifier[] id, string name, string description, System.DateTime createdAt, bool createdAtSpecified, System.DateTime start, bool startSpecified, System.DateTime end, bool endSpecified, PersonnelLedgerRegistration[] personnelLedgerRegistrations, Company company) {
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.CreatedAt = createdAt;
            this.CreatedAtSpecified = createdAtSpecified;
            this.Start = start;
            this.StartSpecified = startSpecified;
            this.End = end;
            this.EndSpecified = endSpecified;
            this.PersonnelLedgerRegistrations = personnelLedgerRegistrations;
            this.Company = company;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ApplicationLogo")]
    public class ApplicationLogo {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Image", DataType="base64Binary", Order=0)]
        public byte[] Image;
        
        public ApplicationLogo() {
        }

        public ApplicationLogo(byte[] image) {
            this.Image = image;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ServerTime")]
    public class ServerTime {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Time", Order=0)]
        public System.DateTime Time;
        
        public ServerTime() {
        }

        public ServerTime(System.DateTime time) {
            this.Time = time;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="MyMessagesStatus")]
    public class MyMessagesStatus {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "HasPersonalMessages", Order=0)]
        public bool HasPersonalMessages;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "HasInquiryMessages", Order=1)]
        public bool HasInquiryMessages;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "HasInfoMessages", Order=2)]
        public bool HasInfoMessages;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "HasUnReadPersonalMessages", Order=3)]
        public bool HasUnReadPersonalMessages;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "HasUnReadInquiryMessages", Order=4)]
        public bool HasUnReadInquiryMessages;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "HasUnReadInfoMessages", Order=5)]
        public bool HasUnReadInfoMessages;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "NumberOfUnReadPersonalMessages", Order=6)]
        public int NumberOfUnReadPersonalMessages;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "NumberOfUnReadInquiryMessages", Order=7)]
        public int NumberOfUnReadInquiryMessages;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "NumberOfUnReadInfoMessages", Order=8)]
        public int NumberOfUnReadInfoMessages;
        
        public MyMessagesStatus() {
        }

        public MyMessagesStatus(bool hasPersonalMessages, bool hasInquiryMessages, bool hasInfoMessages, bool hasUnReadPersonalMessages, bool hasUnReadInquiryMessages, bool hasUnReadInfoMessages, int numberOfUnReadPersonalMessages, int numberOfUnReadInquiryMessages, int numberOfUnReadInfoMessages) {
            this.HasPersonalMessages = hasPersonalMessages;
            this.HasInquiryMessages = hasInquiryMessages;
            this.HasInfoMessages = hasInfoMessages;
            this.HasUnReadPersonalMessages = hasUnReadPersonalMessages;
            this.HasUnReadInquiryMessages = hasUnReadInquiryMessages;
            this.HasUnReadInfoMessages = hasUnReadInfoMessages;
            this.NumberOfUnReadPersonalMessages = numberOfUnReadPersonalMessages;
            this.NumberOfUnReadInquiryMessages = numberOfUnReadInquiryMessages;
            this.NumberOfUnReadInfoMessages = numberOfUnReadInfoMessages;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Message")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InternalMessage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmailMessage))]
    public class Message {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MessageId", Order=0)]
        public Identifier MessageId;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Subject", Order=1)]
        public string Subject;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Content", Order=2)]
        public string Content;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SentAt", Order=3)]
        public System.DateTime SentAt;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ReadAt", Order=4)]
        public System.DateTime ReadAt;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReadAtSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Status", Order=5)]
        public MessageStatus Status;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Category", Order=6)]
        public MessageCategory Category;
        
        public Message() {
        }

        public Message(Identifier messageId, string subject, string content, System.DateTime sentAt, System.DateTime readAt, bool readAtSpecified, MessageStatus status, MessageCategory category) {
            this.MessageId = messageId;
            this.Subject = subject;
            this.Content = content;
            this.SentAt = sentAt;
            this.ReadAt = readAt;
            this.ReadAtSpecified = readAtSpecified;
            this.Status = status;
            this.Category = category;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="EmailMessage")]
    public class EmailMessage : Message {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "From", Order=0)]
        public string From;
        
        [System.Xml.Serialization.XmlElementAttribute("To", Order=1)]
        public string[] To;
        
        public EmailMessage() {
        }

        public EmailMessage(string from, string[] to) {
            this.From = from;
            this.To = to;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="InternalMessage")]
    public class InternalMessage : Message {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "From", Order=0)]
        public Employee From;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "To", Order=1)]
        public Employee To;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Owner", Order=2)]
        public Employee Owner;
        
        public InternalMessage() {
        }

        public InternalMessage(Employee from, Employee to, Employee owner) {
            this.From = from;
            this.To = to;
            this.Owner = owner;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PayrollTransactionDetails")]
    public class PayrollTransactionDetails {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EmployeeId", Order=0)]
        public Identifier EmployeeId;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OrganizationalUnitId", Order=1)]
        public Identifier OrganizationalUnitId;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "AccountId", Order=2)]
        public Identifier AccountId;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Amount", Order=3)]
        public string Amount;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Unit", Order=4)]
        public PayrollAccountCodeUnit Unit;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "From", Order=5)]
        public System.DateTime From;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "To", Order=6)]
        public System.DateTime To;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "WageType", Order=7)]
        public string WageType;
        
        public PayrollTransactionDetails() {
        }

        public PayrollTransactionDetails(Identifier employeeId, Identifier organizationalUnitId, Identifier accountId, string amount, PayrollAccountCodeUnit unit, System.DateTime from, System.DateTime to, string wageType) {
            this.EmployeeId = employeeId;
            this.OrganizationalUnitId = organizationalUnitId;
            this.AccountId = accountId;
            this.Amount = amount;
            this.Unit = unit;
            this.From = from;
            this.To = to;
            this.WageType = wageType;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PayrollTransaction")]
    public class PayrollTransaction {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PayrollCreated", Order=1)]
        public System.DateTime PayrollCreated;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "From", Order=2)]
        public System.DateTime From;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "To", Order=3)]
        public System.DateTime To;
        
        [System.Xml.Serialization.XmlArrayAttribute(ElementName = "Details", Order=4)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Transaction", IsNullable=false)]
        public PayrollTransactionDetails[] Details;
        
        public PayrollTransaction() {
        }

        public PayrollTransaction(Identifier[] id, System.DateTime payrollCreated, System.DateTime from, System.DateTime to, PayrollTransactionDetails[] details) {
            this.Id = id;
            this.PayrollCreated = payrollCreated;
            this.From = from;
            this.To = to;
            this.Details = details;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="EmployeeProjectAssignment")]
    public class EmployeeProjectAssignment {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Employee", Order=1)]
        public Employee Employee;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Project", Order=2)]
        public Project Project;
        
        public EmployeeProjectAssignment() {
        }

        public EmployeeProjectAssignment(Identifier[] id, Employee employee, Project project) {
            this.Id = id;
            this.Employee = employee;
            this.Project = project;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="LocalizedText")]
    public class LocalizedText {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Domain", Order=0)]
        public string Domain;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "AvailableLanguages", Order=1)]
        public string AvailableLanguages;
        
        [System.Xml.Serialization.XmlElementAttribute("Text", Order=2)]
        public Text[] Text;
        
        public LocalizedText() {
        }

        public LocalizedText(string domain, string availableLanguages, Text[] text) {
            this.Domain = domain;
            this.AvailableLanguages = availableLanguages;
            this.Text = text;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Text")]
    public class Text {
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="IsCustom")]
        public bool IsCustom;
        
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public bool IsCustomSpecified;
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
        
        public Text() {
        }

        public Text(string name, bool isCustom, bool isCustomSpecified, string value) {
            this.Name = name;
            this.IsCustom = isCustom;
            this.IsCustomSpecified = isCustomSpecified;
            this.Value = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TextLanguage")]
    public class TextLanguage {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Name", Order=0)]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute("Text", Order=1)]
        public Text[] Text;
        
        public TextLanguage() {
        }

        public TextLanguage(string name, Text[] text) {
            this.Name = name;
            this.Text = text;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TextDomain")]
    public class TextDomain {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Name", Order=0)]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute("Language", Order=1)]
        public TextLanguage[] Language;
        
        public TextDomain() {
        }

        public TextDomain(string name, TextLanguage[] language) {
            this.Name = name;
            this.Language = language;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HelpDocument")]
    public class HelpDocument {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Title", Order=0)]
        public object Title;
        
        [System.Xml.Serialization.XmlElementAttribute("Keywords", Order=1)]
        public object[] Keywords;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Url", Order=2)]
        public object Url;
        
        public HelpDocument() {
        }

        public HelpDocument(object title, object[] keywords, object url) {
            this.Title = title;
            this.Keywords = keywords;
            this.Url = url;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="SearchResultSet")]
    public class SearchResultSet {
        
        [System.Xml.Serialization.XmlElementAttribute("Employee", Order=0)]
        public Employee[] Employee;
        
        [System.Xml.Serialization.XmlElementAttribute("OrganizationalUnit", Order=1)]
        public OrganizationalUnit[] OrganizationalUnit;
        
        [System.Xml.Serialization.XmlElementAttribute("Contract", Order=2)]
        public Contract[] Contract;
        
        [System.Xml.Serialization.XmlElementAttribute("Schedule", Order=3)]
        public PlannedSchedule[] Schedule;
        
        [System.Xml.Serialization.XmlElementAttribute("HelpDocument", Order=4)]
        public HelpDocument[] HelpDocument;
        
        public SearchResultSet() {
        }

        public SearchResultSet(Employee[] employee, OrganizationalUnit[] organizationalUnit, Contract[] contract, PlannedSchedule[] schedule, HelpDocument[] helpDocument) {
            this.Employee = employee;
            this.OrganizationalUnit = organizationalUnit;
            this.Contract = contract;
            this.Schedule = schedule;
            this.HelpDocument = helpDocument;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Report")]
    public class Report {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Name", Order=0)]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Data", DataType="base64Binary", Order=1)]
        public byte[] Data;
        
        public Report() {
        }

        public Report(string name, byte[] data) {
            this.Name = name;
            this.Data = data;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="AdministrationHistory")]
    public class AdministrationHistory {
        
        [System.Xml.Serialization.XmlElementAttribute("Create", typeof(HistoricCreateEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Add", typeof(HistoricAddAdministrationEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Remove", typeof(HistoricRemoveAdministrationEvent), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Delete", typeof(HistoricDeleteEvent), Order=0)]
        public HistoricEvent[] Items;
        
        public AdministrationHistory() {
        }

        public AdministrationHistory(HistoricEvent[] items) {
            this.Items = items;
        }
    }
}
