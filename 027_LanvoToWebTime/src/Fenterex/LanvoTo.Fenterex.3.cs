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
        // Names the payroll exports (072-081) use.
        [System.Xml.Serialization.XmlIgnoreAttribute()] WorkHours = Attendence,
        [System.Xml.Serialization.XmlIgnoreAttribute()] ContractOnCall = OnCall,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Supplementary = Supplement,
        [System.Xml.Serialization.XmlIgnoreAttribute()] OverTime = Overtime,
        [System.Xml.Serialization.XmlIgnoreAttribute()] NightCompensation = NightAndHoliday,
        [System.Xml.Serialization.XmlEnumAttribute("GivenTime_214005")] GivenTime_214005 = 200,
        [System.Xml.Serialization.XmlEnumAttribute("WorkTime_214005")] WorkTime_214005 = 201,
        [System.Xml.Serialization.XmlEnumAttribute("OverTime_214005")] OverTime_214005 = 202,
        [System.Xml.Serialization.XmlEnumAttribute("BalanceTime_214005")] BalanceTime_214005 = 203,
        [System.Xml.Serialization.XmlEnumAttribute("Working_214005")] Working_214005 = 204,
        [System.Xml.Serialization.XmlEnumAttribute("Salary_214005")] Salary_214005 = 205,
        [System.Xml.Serialization.XmlEnumAttribute("TotalTime_214005")] TotalTime_214005 = 206,
        [System.Xml.Serialization.XmlEnumAttribute("AverageTime_214005")] AverageTime_214005 = 207,
        [System.Xml.Serialization.XmlEnumAttribute("OvertimeWork")] OvertimeWork = 208,
        [System.Xml.Serialization.XmlEnumAttribute("NightWork")] NightWork = 209,
        [System.Xml.Serialization.XmlEnumAttribute("WorkDays")] WorkDays = 210,
        [System.Xml.Serialization.XmlEnumAttribute("WorkHoursOutside")] WorkHoursOutside = 211,
        [System.Xml.Serialization.XmlEnumAttribute("WorkDaysOutside")] WorkDaysOutside = 212,
        [System.Xml.Serialization.XmlEnumAttribute("Amount")] Amount = 213,
        [System.Xml.Serialization.XmlEnumAttribute("Salary")] Salary = 214,
        [System.Xml.Serialization.XmlEnumAttribute("BalanceForward")] BalanceForward = 215,
        [System.Xml.Serialization.XmlEnumAttribute("AbsencePartial")] AbsencePartial = 216,
        [System.Xml.Serialization.XmlEnumAttribute("Additive")] Additive = 217,
        [System.Xml.Serialization.XmlEnumAttribute("BalanceAuthorized")] BalanceAuthorized = 218,
        [System.Xml.Serialization.XmlEnumAttribute("BalanceBookkeeping")] BalanceBookkeeping = 219,
        [System.Xml.Serialization.XmlEnumAttribute("Compensation")] Compensation = 220,
        [System.Xml.Serialization.XmlEnumAttribute("Contract")] Contract = 221,
        [System.Xml.Serialization.XmlEnumAttribute("Expenditure")] Expenditure = 222,
        [System.Xml.Serialization.XmlEnumAttribute("Foreground")] Foreground = 223,
        [System.Xml.Serialization.XmlEnumAttribute("Invoked")] Invoked = 224,
        [System.Xml.Serialization.XmlEnumAttribute("ReversedFlex")] ReversedFlex = 225,
        [System.Xml.Serialization.XmlEnumAttribute("DayCompensation")] DayCompensation = 226,
        [System.Xml.Serialization.XmlEnumAttribute("DayCompensationAfter")] DayCompensationAfter = 227,
        [System.Xml.Serialization.XmlEnumAttribute("DayCompensationBefore")] DayCompensationBefore = 228,
        [System.Xml.Serialization.XmlEnumAttribute("EveningCompensation")] EveningCompensation = 229,
        [System.Xml.Serialization.XmlEnumAttribute("TelephoneFee")] TelephoneFee = 230,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Pay = Salary,
        // Names the payroll exports (062-071) use; those the server business layer (038) also names keep its values.
        [System.Xml.Serialization.XmlEnumAttribute("Activity")] Activity = 16,
        [System.Xml.Serialization.XmlEnumAttribute("Attendance")] Attendance = 19,
        [System.Xml.Serialization.XmlEnumAttribute("Flex")] Flex = 26,
        [System.Xml.Serialization.XmlEnumAttribute("None")] None = 31,
        [System.Xml.Serialization.XmlEnumAttribute("Undefined")] Undefined = 44,
        [System.Xml.Serialization.XmlEnumAttribute("WorkTime")] WorkTime = 47,
        [System.Xml.Serialization.XmlIgnoreAttribute()] OverTimePlus = Overtime,
        [System.Xml.Serialization.XmlIgnoreAttribute()] AbsentTime = Absence,
        [System.Xml.Serialization.XmlIgnoreAttribute()] RegularTime = Attendence,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Leave_of_Absence = Absence,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Scheduletime = PlannedAttendence,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Sick = ReimbursedSickLeave,
        [System.Xml.Serialization.XmlEnumAttribute("OverTimeMinus")] OverTimeMinus = 100,
        [System.Xml.Serialization.XmlEnumAttribute("WeekAccumulator")] WeekAccumulator = 101,
        [System.Xml.Serialization.XmlEnumAttribute("DayAccumulator")] DayAccumulator = 102,
        [System.Xml.Serialization.XmlEnumAttribute("DayOverTimePlus")] DayOverTimePlus = 103,
        [System.Xml.Serialization.XmlEnumAttribute("AddBreakTime")] AddBreakTime = 104,
        [System.Xml.Serialization.XmlEnumAttribute("MultiplierDayOt50")] MultiplierDayOt50 = 105,
        [System.Xml.Serialization.XmlEnumAttribute("MultiplierDayOt100")] MultiplierDayOt100 = 106,
        [System.Xml.Serialization.XmlEnumAttribute("Context")] Context = 107,
        [System.Xml.Serialization.XmlEnumAttribute("ContextUnaccounted")] ContextUnaccounted = 108,
        [System.Xml.Serialization.XmlEnumAttribute("DayOt50")] DayOt50 = 109,
        [System.Xml.Serialization.XmlEnumAttribute("DayOt100")] DayOt100 = 110,
        [System.Xml.Serialization.XmlEnumAttribute("WorkIncomePer15")] WorkIncomePer15 = 111,
        [System.Xml.Serialization.XmlEnumAttribute("Average_Based_Flex")] Average_Based_Flex = 112,
        [System.Xml.Serialization.XmlEnumAttribute("Credit_Flex")] Credit_Flex = 113,
        [System.Xml.Serialization.XmlEnumAttribute("Debit_Flex")] Debit_Flex = 114,
        [System.Xml.Serialization.XmlEnumAttribute("Full_Time")] Full_Time = 115,
        [System.Xml.Serialization.XmlEnumAttribute("Overtime_30")] Overtime_30 = 116,
        [System.Xml.Serialization.XmlEnumAttribute("Overtime_70")] Overtime_70 = 117,
        [System.Xml.Serialization.XmlEnumAttribute("Overtime_Non_Payable")] Overtime_Non_Payable = 118,
        [System.Xml.Serialization.XmlEnumAttribute("Saldo_Day")] Saldo_Day = 119,
        [System.Xml.Serialization.XmlEnumAttribute("Semester")] Semester = 120,
        [System.Xml.Serialization.XmlEnumAttribute("Semester_VB")] Semester_VB = 121,
        [System.Xml.Serialization.XmlEnumAttribute("Balance")] Balance = 122,
        [System.Xml.Serialization.XmlEnumAttribute("ExpensesBeingPaid")] ExpensesBeingPaid = 123,
        [System.Xml.Serialization.XmlEnumAttribute("ExpensesToBePaid")] ExpensesToBePaid = 124,
        [System.Xml.Serialization.XmlEnumAttribute("General")] General = 125,
        [System.Xml.Serialization.XmlEnumAttribute("Mertid")] Mertid = 126,
        [System.Xml.Serialization.XmlEnumAttribute("Other")] Other = 127,
        [System.Xml.Serialization.XmlEnumAttribute("SkPeMi")] SkPeMi = 128,
        [System.Xml.Serialization.XmlEnumAttribute("Transporter")] Transporter = 129,
        [System.Xml.Serialization.XmlEnumAttribute("QualifyTime")] QualifyTime = 130,
        [System.Xml.Serialization.XmlEnumAttribute("ParentalLeaveSick")] ParentalLeaveSick = 131,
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
    }
}
