namespace LanvoTo.WebTime.Bocif {
    using System;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum ActivityAccountType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("None")]
        None,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Hours")]
        Hours = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Units")]
        Units = 2,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Generic")] Generic = 3,
        [System.Xml.Serialization.XmlEnumAttribute("Time")] Time = 4,
        [System.Xml.Serialization.XmlEnumAttribute("Unit")] Unit = 5,
        // Names the client view models (118) use.
        [System.Xml.Serialization.XmlEnumAttribute("PRG")] PRG = 100,
        [System.Xml.Serialization.XmlEnumAttribute("VAC")] VAC = 101,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum ActivityCompletionCondition {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("None")]
        None,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Percent")]
        Percent = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Hours")]
        Hours = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Units")]
        Units = 3,
        // Names the project view models (119) use.
        [System.Xml.Serialization.XmlEnumAttribute("MarkedComplete")] MarkedComplete = 100,
        // The entity enum's other member (049), so 038's translator finds each name here.
        [System.Xml.Serialization.XmlEnumAttribute("Progress100")] Progress100 = 4,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum ActivityRelationshipType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("FinishToStart")]
        FinishToStart,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("StartToStart")]
        StartToStart = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("FinishToFinish")]
        FinishToFinish = 2,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum ActivitySchedulingModel {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("None")]
        None,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Manual")]
        Manual = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Automatic")]
        Automatic = 2,
        // The entity enum's other member (049), so 038's translator finds each name here.
        [System.Xml.Serialization.XmlEnumAttribute("LinearSchedule")] LinearSchedule = 3,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum ActivityStatus {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Inactive")]
        Inactive,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Active")]
        Active = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Completed")]
        Completed = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Cancelled")]
        Cancelled = 3,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum ActivityType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Activity")]
        Activity,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Grouping")]
        Grouping = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Milestone")]
        Milestone = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Spacing")]
        Spacing = 3,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Container")] Container = 4,
        [System.Xml.Serialization.XmlEnumAttribute("Final")] Final = 5,
        [System.Xml.Serialization.XmlEnumAttribute("GroupLevel")] GroupLevel = 6,
        [System.Xml.Serialization.XmlEnumAttribute("LeafLevel")] LeafLevel = 7,
        // Names the project view models (119) use.
        [System.Xml.Serialization.XmlEnumAttribute("Ghost")] Ghost = 100,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Default")] Default = 8,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum AdministrationDuty {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Attestant")]
        Attestant,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("AccessControl")] AccessControl = 1,
        [System.Xml.Serialization.XmlEnumAttribute("Unspecified")] Unspecified = 2,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum AlertLevel {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Error")]
        Error,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Warning")]
        Warning = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Information")]
        Information = 2,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Forbidden")] Forbidden = 3,
        [System.Xml.Serialization.XmlEnumAttribute("High")] High = 4,
        [System.Xml.Serialization.XmlEnumAttribute("Low")] Low = 5,
        [System.Xml.Serialization.XmlEnumAttribute("Medium")] Medium = 6,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum AlertType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Attest")]
        Attest,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SelfAttest")]
        SelfAttest = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Unknown")]
        Unknown = 2,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Work")] Work = 3,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("AttestViolation")] AttestViolation = 4,
        [System.Xml.Serialization.XmlEnumAttribute("SelfAttestViolation")] SelfAttestViolation = 5,
        [System.Xml.Serialization.XmlEnumAttribute("Violation")] Violation = 6,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum Availability {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Unknown")]
        Unknown,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Available")]
        Available = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AvailableOffsite")]
        AvailableOffsite = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Unavailable")]
        Unavailable = 3,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum CalendarDurationUnit {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Day")]
        Day,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Week")]
        Week = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Month")]
        Month = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Year")]
        Year = 3,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum CalendarEventIndexOrder {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("FromStart")]
        FromStart,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("FromEnd")]
        FromEnd = 1,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", IncludeInSchema=false)]
    public enum CalendarEventType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AnyMonth")]
        AnyMonth,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AnyYear")]
        AnyYear = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Month")]
        Month = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Year")]
        Year = 3,
        // Names the client view models (118) use.
        [System.Xml.Serialization.XmlEnumAttribute("CurrentMonth")] CurrentMonth = 100,
        [System.Xml.Serialization.XmlEnumAttribute("CurrentYear")] CurrentYear = 101,
        [System.Xml.Serialization.XmlEnumAttribute("DayOfYear")] DayOfYear = 102,
        [System.Xml.Serialization.XmlEnumAttribute("MONTHLY")] MONTHLY = 103,
        [System.Xml.Serialization.XmlEnumAttribute("NAMED")] NAMED = 104,
        [System.Xml.Serialization.XmlEnumAttribute("NUMBERED")] NUMBERED = 105,
        [System.Xml.Serialization.XmlEnumAttribute("TERM")] TERM = 106,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", IncludeInSchema=false)]
    public enum EmployeeHistoryType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Create")]
        Create,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Delete")]
        Delete = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("EmployeeNumberChange")]
        EmployeeNumberChange = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IdentificationChange")]
        IdentificationChange = 3,
        // Names the server business layer (038) uses.
        // Other names of the events above (the choice's element names): aliases.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Created = Create,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Deleted = Delete,
        [System.Xml.Serialization.XmlIgnoreAttribute()] EmpNoChanged = EmployeeNumberChange,
        [System.Xml.Serialization.XmlIgnoreAttribute()] IdentificationChanged = IdentificationChange,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", IncludeInSchema=false)]
    public enum EmployeeIdentifierType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("CurrentEmployee")]
        CurrentEmployee,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("EmployeeNumber")]
        EmployeeNumber = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Id")]
        Id = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Identification")]
        Identification = 3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Name")]
        Name = 4,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlIgnoreAttribute()] BCHR = Id, // RegistrationService picks one employee by its id under this name
        [System.Xml.Serialization.XmlEnumAttribute("Current")] Current = 6,
        // Names the client view models (118) use.
        [System.Xml.Serialization.XmlEnumAttribute("UserAlias")] UserAlias = 100,
        // Names the TimeR terminal service (034) uses (an employee by internal id).
        [System.Xml.Serialization.XmlIgnoreAttribute()] InternalIdentifier = Id,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Code = Id,
        [System.Xml.Serialization.XmlIgnoreAttribute()] SocialSecurityNumber = Id, // the employee id the terminal sends
        // Names 121 (the advanced client) uses.
        [System.Xml.Serialization.XmlEnumAttribute("EmploymentID")] EmploymentID = 101,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", IncludeInSchema=false)]
    public enum EmploymentHistoryType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AutoReturnToCostCentreHome")]
        AutoReturnToCostCentreHome,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ContractChange")]
        ContractChange = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Create")]
        Create = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Delete")]
        Delete = 3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IsCostCentreEnabled")]
        IsCostCentreEnabled = 4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Lock")]
        Lock = 5,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("WeeklyWorkingHours")]
        WeeklyWorkingHours = 6,
        // Names the server business layer (038) uses.
        // Other names of the events above (the choice's element names): aliases.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Add = Create,
        [System.Xml.Serialization.XmlIgnoreAttribute()] AutoReturnToCostCentre = AutoReturnToCostCentreHome,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Contract = ContractChange,
        // Names 121 (the advanced client) uses.
        [System.Xml.Serialization.XmlEnumAttribute("EmploymentNumber")] EmploymentNumber = 10,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum EventType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Create")]
        Create,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Read")]
        Read = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Update")]
        Update = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Delete")]
        Delete = 3,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Added")] Added = 4,
        [System.Xml.Serialization.XmlEnumAttribute("Alert")] Alert = 5,
        [System.Xml.Serialization.XmlEnumAttribute("Change")] Change = 6,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeUI")] ChangeUI = 7,
        [System.Xml.Serialization.XmlEnumAttribute("Created")] Created = 8,
        [System.Xml.Serialization.XmlEnumAttribute("CreatedResource")] CreatedResource = 9,
        [System.Xml.Serialization.XmlEnumAttribute("Debug")] Debug = 10,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteResource")] DeleteResource = 11,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteUI")] DeleteUI = 12,
        [System.Xml.Serialization.XmlEnumAttribute("Deleted")] Deleted = 13,
        [System.Xml.Serialization.XmlEnumAttribute("DeletedResource")] DeletedResource = 14,
        [System.Xml.Serialization.XmlEnumAttribute("Deletion")] Deletion = 15,
        [System.Xml.Serialization.XmlEnumAttribute("Edition")] Edition = 16,
        [System.Xml.Serialization.XmlEnumAttribute("Error")] Error = 17,
        [System.Xml.Serialization.XmlEnumAttribute("Info")] Info = 18,
        [System.Xml.Serialization.XmlEnumAttribute("Information")] Information = 19,
        [System.Xml.Serialization.XmlEnumAttribute("InformationUI")] InformationUI = 20,
        [System.Xml.Serialization.XmlEnumAttribute("Message")] Message = 21,
        [System.Xml.Serialization.XmlEnumAttribute("Modification")] Modification = 22,
        [System.Xml.Serialization.XmlEnumAttribute("Modified")] Modified = 23,
        [System.Xml.Serialization.XmlEnumAttribute("ModifiedResource")] ModifiedResource = 24,
        [System.Xml.Serialization.XmlEnumAttribute("Modify")] Modify = 25,
        [System.Xml.Serialization.XmlEnumAttribute("Normal")] Normal = 26,
        [System.Xml.Serialization.XmlEnumAttribute("OUSavePermissions")] OUSavePermissions = 27,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectAdd")] ProjectAdd = 28,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectChange")] ProjectChange = 29,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectRemove")] ProjectRemove = 30,
        [System.Xml.Serialization.XmlEnumAttribute("Remove")] Remove = 31,
        [System.Xml.Serialization.XmlEnumAttribute("Removing")] Removing = 32,
        [System.Xml.Serialization.XmlEnumAttribute("ResourceCreated")] ResourceCreated = 33,
        [System.Xml.Serialization.XmlEnumAttribute("ResourceDeleted")] ResourceDeleted = 34,
        [System.Xml.Serialization.XmlEnumAttribute("ResourceModified")] ResourceModified = 35,
        [System.Xml.Serialization.XmlEnumAttribute("SecurityAudit")] SecurityAudit = 36,
        [System.Xml.Serialization.XmlEnumAttribute("Success")] Success = 37,
        [System.Xml.Serialization.XmlEnumAttribute("Updated")] Updated = 38,
        [System.Xml.Serialization.XmlEnumAttribute("Warning")] Warning = 39,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum ExportType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Employee")]
        Employee,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Scala")]
        Scala = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("LandeNia")]
        LandeNia = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("VismaProjekt")]
        VismaProjekt = 3,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("ADInformation")] ADInformation = 4,
        [System.Xml.Serialization.XmlEnumAttribute("AttendanceEmployee")] AttendanceEmployee = 5,
        [System.Xml.Serialization.XmlEnumAttribute("AttendanceResult")] AttendanceResult = 6,
        [System.Xml.Serialization.XmlEnumAttribute("None")] None = 7,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum Gender {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Female")]
        Female,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Male")]
        Male = 1,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public enum HistoricLockReason {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Attested")]
        Attested,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Exported")]
        Exported = 1,
    }
}
