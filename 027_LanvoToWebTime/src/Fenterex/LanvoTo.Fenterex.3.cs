namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ScheduleStandardIntervalType")]
    public enum ScheduleStandardIntervalType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Unknown")]
        Unknown,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Attendence")]
        Attendence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Offsite")]
        Offsite,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Absence")]
        Absence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IllegalAbsence")]
        IllegalAbsence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("FlextimeDeposit")]
        FlextimeDeposit,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("FlextimeWithdrawal")]
        FlextimeWithdrawal,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Overtime")]
        Overtime,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("NightAndHoliday")]
        NightAndHoliday,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("PersonalTime")]
        PersonalTime,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Break")]
        Break,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SickLeave")]
        SickLeave,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ParentalLeave")]
        ParentalLeave,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("LeaveOfAbsence")]
        LeaveOfAbsence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Vacation")]
        Vacation,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Supplement")]
        Supplement,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("PlannedAttendence")]
        PlannedAttendence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("TotalAttendence")]
        TotalAttendence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ParttimeOvertime")]
        ParttimeOvertime,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("StaggeredWorkingHours")]
        StaggeredWorkingHours,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("StandardWorkingTime1")]
        StandardWorkingTime1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("StandardWorkingTime2")]
        StandardWorkingTime2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Aggregate1")]
        Aggregate1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Aggregate2")]
        Aggregate2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AccountingPeriodBorder")]
        AccountingPeriodBorder,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ResultingAccountIntervals")]
        ResultingAccountIntervals,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("OnCall")]
        OnCall,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Inquiry")]
        Inquiry,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Project")]
        Project,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SickInitialPeriod")]
        SickInitialPeriod,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("AdditionalTime")] AdditionalTime = 30,
        [System.Xml.Serialization.XmlEnumAttribute("AfterWorkpassAccounting")] AfterWorkpassAccounting = 31,
        [System.Xml.Serialization.XmlEnumAttribute("AllMeeting")] AllMeeting = 32,
        [System.Xml.Serialization.XmlEnumAttribute("DefaultEmployment")] DefaultEmployment = 33,
        [System.Xml.Serialization.XmlEnumAttribute("FreeDay")] FreeDay = 34,
        [System.Xml.Serialization.XmlEnumAttribute("ON_CALL")] ON_CALL = 35,
        [System.Xml.Serialization.XmlEnumAttribute("OnCallSchedule")] OnCallSchedule = 36,
        [System.Xml.Serialization.XmlEnumAttribute("PRESENCETIME")] PRESENCETIME = 37,
        [System.Xml.Serialization.XmlEnumAttribute("STANDARDPRESENCE")] STANDARDPRESENCE = 38,
        [System.Xml.Serialization.XmlEnumAttribute("STAY")] STAY = 39,
        [System.Xml.Serialization.XmlEnumAttribute("Standard")] Standard = 40,
        [System.Xml.Serialization.XmlIgnoreAttribute()] UNKNOWN = Unknown,
        [System.Xml.Serialization.XmlEnumAttribute("WorkingTime")] WorkingTime = 41,
        // Names the contract base (043) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Work")] Work = 60,
        [System.Xml.Serialization.XmlEnumAttribute("MealBreak")] MealBreak = 61,
        [System.Xml.Serialization.XmlIgnoreAttribute()] OnDuty = OnCall,
        [System.Xml.Serialization.XmlIgnoreAttribute()] AccountBorderInterval = AccountingPeriodBorder,
        // Names the base contract (044) uses: the empty-workday marker and manually entered intervals.
        [System.Xml.Serialization.XmlEnumAttribute("EmptyWorkDay")] EmptyWorkDay = 62,
        [System.Xml.Serialization.XmlEnumAttribute("Manual")] Manual = 63,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("WeeklySchedule")] WeeklySchedule = 42,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ScheduleSubstitutionReason")]
    public enum ScheduleSubstitutionReason {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Unknown")]
        Unknown,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Voluntary")]
        Voluntary,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Involuntary")]
        Involuntary,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Holiday")] Holiday = 3,
        [System.Xml.Serialization.XmlEnumAttribute("Scheduled")] Scheduled = 4,
        [System.Xml.Serialization.XmlEnumAttribute("Sick")] Sick = 5,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="StandardAccountType")]
    public enum StandardAccountType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Unknown")]
        Unknown,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Attendence")]
        Attendence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Absence")]
        Absence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Offsite")]
        Offsite,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Flextime")]
        Flextime,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Overtime")]
        Overtime,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("NightAndHoliday")]
        NightAndHoliday,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Supplement")]
        Supplement,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("PlannedAttendence")]
        PlannedAttendence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("TotalAttendence")]
        TotalAttendence,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("TimeBank")]
        TimeBank,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Transfer")]
        Transfer,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ReimbursedSickLeave")]
        ReimbursedSickLeave,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Project")]
        Project,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("OnCall")]
        OnCall,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("AbsenceTime")] AbsenceTime = 15,
        [System.Xml.Serialization.XmlEnumAttribute("Activity")] Activity = 16,
        [System.Xml.Serialization.XmlEnumAttribute("ActivityOrProject")] ActivityOrProject = 17,
        [System.Xml.Serialization.XmlEnumAttribute("AttendDays")] AttendDays = 18,
        [System.Xml.Serialization.XmlEnumAttribute("Attendance")] Attendance = 19,
        [System.Xml.Serialization.XmlEnumAttribute("BalanceForwardFlexitime")] BalanceForwardFlexitime = 20,
        [System.Xml.Serialization.XmlEnumAttribute("BalanceForwardPresence")] BalanceForwardPresence = 21,
        [System.Xml.Serialization.XmlEnumAttribute("EmploymentTimeType")] EmploymentTimeType = 22,
        [System.Xml.Serialization.XmlEnumAttribute("Extra")] Extra = 23,
        [System.Xml.Serialization.XmlEnumAttribute("ExtraDuty")] ExtraDuty = 24,
        [System.Xml.Serialization.XmlEnumAttribute("ExtraWork")] ExtraWork = 25,
        [System.Xml.Serialization.XmlEnumAttribute("Flex")] Flex = 26,
        [System.Xml.Serialization.XmlIgnoreAttribute()] FlexTime = Flextime,
        [System.Xml.Serialization.XmlEnumAttribute("FlexTimeAccount")] FlexTimeAccount = 27,
        [System.Xml.Serialization.XmlEnumAttribute("FlexitimeAccount")] FlexitimeAccount = 28,
        [System.Xml.Serialization.XmlEnumAttribute("Minus")] Minus = 29,
        [System.Xml.Serialization.XmlEnumAttribute("NONE")] NONE = 30,
        [System.Xml.Serialization.XmlEnumAttribute("None")] None = 31,
        [System.Xml.Serialization.XmlIgnoreAttribute()] OffSite = Offsite,
        [System.Xml.Serialization.XmlEnumAttribute("OffsiteTime")] OffsiteTime = 32,
        [System.Xml.Serialization.XmlIgnoreAttribute()] OverTime = Overtime,
        [System.Xml.Serialization.XmlEnumAttribute("Plan")] Plan = 33,
        [System.Xml.Serialization.XmlEnumAttribute("Planned")] Planned = 34,
        [System.Xml.Serialization.XmlEnumAttribute("PlannedTime")] PlannedTime = 35,
        [System.Xml.Serialization.XmlEnumAttribute("Plus")] Plus = 36,
        [System.Xml.Serialization.XmlEnumAttribute("PresenceBalance")] PresenceBalance = 37,
        [System.Xml.Serialization.XmlEnumAttribute("ScheduleTime")] ScheduleTime = 38,
        [System.Xml.Serialization.XmlEnumAttribute("Supplements")] Supplements = 39,
        [System.Xml.Serialization.XmlEnumAttribute("Time")] Time = 40,
        [System.Xml.Serialization.XmlEnumAttribute("TimeBankTimeAccount")] TimeBankTimeAccount = 41,
        [System.Xml.Serialization.XmlEnumAttribute("Training")] Training = 42,
        [System.Xml.Serialization.XmlEnumAttribute("UnSickBalance")] UnSickBalance = 43,
        [System.Xml.Serialization.XmlEnumAttribute("Undefined")] Undefined = 44,
        [System.Xml.Serialization.XmlEnumAttribute("WeekOvertime")] WeekOvertime = 45,
        [System.Xml.Serialization.XmlEnumAttribute("WorkAccount599")] WorkAccount599 = 46,
        [System.Xml.Serialization.XmlEnumAttribute("WorkTime")] WorkTime = 47,
        [System.Xml.Serialization.XmlEnumAttribute("Workday")] Workday = 48,
        
        /// <remarks>039: accounts the calculation fills ("Beräkning").</remarks>
        [System.Xml.Serialization.XmlEnumAttribute("Calculated")]
        Calculated,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TelephoneNumberType")]
    public enum TelephoneNumberType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Home")]
        Home,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Office")]
        Office,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Fax")]
        Fax,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Mobile")]
        Mobile,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Other")]
        Other,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeAccountResolution")]
    public enum TimeAccountResolution {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Seconds")]
        Seconds,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Days")]
        Days,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Day")] Day = 2,
        [System.Xml.Serialization.XmlEnumAttribute("Hour")] Hour = 3,
        [System.Xml.Serialization.XmlEnumAttribute("Hours")] Hours = 4,
        [System.Xml.Serialization.XmlEnumAttribute("Interval")] Interval = 5,
        [System.Xml.Serialization.XmlEnumAttribute("Minute")] Minute = 6,
        [System.Xml.Serialization.XmlEnumAttribute("Minutes")] Minutes = 7,
        
        /// <remarks>039: a new time account starts with no resolution chosen.</remarks>
        [System.Xml.Serialization.XmlEnumAttribute("None")]
        None,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="WorkdayStatus")]
    public enum WorkdayStatus {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Created")]
        Created,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Unprocessed")]
        Unprocessed,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Processed")]
        Processed,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Estimate")]
        Estimate,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Violation")]
        Violation,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("NotProcessable")]
        NotProcessable,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Future")]
        Future,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AttestNotNeeded")]
        AttestNotNeeded,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Absence")] Absence = 8,
        [System.Xml.Serialization.XmlEnumAttribute("Absent")] Absent = 9,
        [System.Xml.Serialization.XmlEnumAttribute("Existing")] Existing = 10,
        [System.Xml.Serialization.XmlEnumAttribute("Locked")] Locked = 11,
        [System.Xml.Serialization.XmlEnumAttribute("Updated")] Updated = 12,
        [System.Xml.Serialization.XmlEnumAttribute("UpdatedWithJournalNotAllowed")] UpdatedWithJournalNotAllowed = 13,
        [System.Xml.Serialization.XmlEnumAttribute("UpdatingRequired")] UpdatingRequired = 14,
        [System.Xml.Serialization.XmlEnumAttribute("UpdatingRequiredAndJournalNotAllowed")] UpdatingRequiredAndJournalNotAllowed = 15,
        [System.Xml.Serialization.XmlEnumAttribute("UpdatingStopped")] UpdatingStopped = 16,
        [System.Xml.Serialization.XmlEnumAttribute("UpdatingStoppedAndJournalNotAllowed")] UpdatingStoppedAndJournalNotAllowed = 17,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="WorkdayViolationLevel")]
    public enum WorkdayViolationLevel {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Low")]
        Low,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Medium")]
        Medium,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("High")]
        High,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("CommonViolation")] CommonViolation = 3,
        [System.Xml.Serialization.XmlEnumAttribute("IndividualViolation")] IndividualViolation = 4,
        [System.Xml.Serialization.XmlEnumAttribute("NoViolation")] NoViolation = 5,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="WorkdayViolationType")]
    public enum WorkdayViolationType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("None")]
        None,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Truancy")]
        Truancy,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("DoctorsNoteRequired")]
        DoctorsNoteRequired,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("DoctorsNoteViolation")] DoctorsNoteViolation = 3,
        [System.Xml.Serialization.XmlEnumAttribute("OvertimeError")] OvertimeError = 4,
        [System.Xml.Serialization.XmlEnumAttribute("RestTimeError")] RestTimeError = 5,
        [System.Xml.Serialization.XmlEnumAttribute("Violation")] Violation = 6,
    }
}
