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
        // Names the client view models (118) use.
        [System.Xml.Serialization.XmlEnumAttribute("NormalMorning")] NormalMorning = 100,
        [System.Xml.Serialization.XmlEnumAttribute("NormalNight")] NormalNight = 101,
        [System.Xml.Serialization.XmlEnumAttribute("OB40")] OB40 = 102,
        [System.Xml.Serialization.XmlEnumAttribute("OntOvertime")] OntOvertime = 103,
        [System.Xml.Serialization.XmlEnumAttribute("PostedSchedule")] PostedSchedule = 104,
        // Names the advanced client (121) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Work")] Work = 60,
        [System.Xml.Serialization.XmlEnumAttribute("MealBreak")] MealBreak = 61,
        [System.Xml.Serialization.XmlIgnoreAttribute()] OnDuty = OnCall,
        [System.Xml.Serialization.XmlIgnoreAttribute()] AccountBorderInterval = AccountingPeriodBorder,
        // Names the base contract (044) uses: the empty-workday marker and manually entered intervals.
        [System.Xml.Serialization.XmlEnumAttribute("EmptyWorkDay")] EmptyWorkDay = 62,
        [System.Xml.Serialization.XmlEnumAttribute("Manual")] Manual = 63,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("WeeklySchedule")] WeeklySchedule = 42,
        // Names the TimeR terminal service (034) uses.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Present = Attendence,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Lunch = Break,
        // Names the employee web app (001) draws.
        [System.Xml.Serialization.XmlEnumAttribute("MaternityOrPaternityLeave")] MaternityOrPaternityLeave = 200,
        [System.Xml.Serialization.XmlEnumAttribute("Restitution")] Restitution = 201,
        [System.Xml.Serialization.XmlEnumAttribute("AttendanceExploration")] AttendanceExploration = 202,
        [System.Xml.Serialization.XmlEnumAttribute("VacationEarned")] VacationEarned = 203,
        [System.Xml.Serialization.XmlEnumAttribute("SickLeaveChild")] SickLeaveChild = 204,
        [System.Xml.Serialization.XmlEnumAttribute("Dismissal")] Dismissal = 205,
        [System.Xml.Serialization.XmlEnumAttribute("Meeting")] Meeting = 206,
        [System.Xml.Serialization.XmlEnumAttribute("Transport")] Transport = 207,
        [System.Xml.Serialization.XmlEnumAttribute("SameTimeLocation")] SameTimeLocation = 208,
        [System.Xml.Serialization.XmlEnumAttribute("BreakIrregular")] BreakIrregular = 209,
        [System.Xml.Serialization.XmlEnumAttribute("CallWork")] CallWork = 210,
        [System.Xml.Serialization.XmlEnumAttribute("Duty")] Duty = 211,
        [System.Xml.Serialization.XmlEnumAttribute("IrregularIntervalBonus")] IrregularIntervalBonus = 212,
        [System.Xml.Serialization.XmlEnumAttribute("GovernmentalServiceAttendance")] GovernmentalServiceAttendance = 213,
        [System.Xml.Serialization.XmlEnumAttribute("GovernmentalServicePaidAbsence")] GovernmentalServicePaidAbsence = 214,
        [System.Xml.Serialization.XmlEnumAttribute("RestitutionIllness")] RestitutionIllness = 215,
        [System.Xml.Serialization.XmlEnumAttribute("Layoff")] Layoff = 216,
        // Names 121 (the advanced client) uses.
        [System.Xml.Serialization.XmlEnumAttribute("PeriodicUnemployment")] PeriodicUnemployment = 300,
        [System.Xml.Serialization.XmlEnumAttribute("ScheduleGap")] ScheduleGap = 301,
        [System.Xml.Serialization.XmlEnumAttribute("DoctorVisit")] DoctorVisit = 302,
        [System.Xml.Serialization.XmlEnumAttribute("MilitaryService")] MilitaryService = 303,
        [System.Xml.Serialization.XmlEnumAttribute("Suspension")] Suspension = 304,
        [System.Xml.Serialization.XmlEnumAttribute("Vabarn")] Vabarn = 305,
        [System.Xml.Serialization.XmlEnumAttribute("EducationInsteadOfAttendance")] EducationInsteadOfAttendance = 306,
        [System.Xml.Serialization.XmlEnumAttribute("LeaveOfAbsenceVAB")] LeaveOfAbsenceVAB = 307,
        [System.Xml.Serialization.XmlEnumAttribute("Unreported")] Unreported = 308,
        [System.Xml.Serialization.XmlEnumAttribute("RTPDeviation")] RTPDeviation = 309,
        [System.Xml.Serialization.XmlEnumAttribute("OutsideSalaryPeriod")] OutsideSalaryPeriod = 310,
        [System.Xml.Serialization.XmlEnumAttribute("Sunday")] Sunday = 311,
        [System.Xml.Serialization.XmlEnumAttribute("Attest")] Attest = 312,
        [System.Xml.Serialization.XmlEnumAttribute("AlphaAttest")] AlphaAttest = 313,
        [System.Xml.Serialization.XmlEnumAttribute("SickAttest")] SickAttest = 314,
        [System.Xml.Serialization.XmlEnumAttribute("OtherAttest")] OtherAttest = 315,
        [System.Xml.Serialization.XmlEnumAttribute("Public")] Public = 316,
        [System.Xml.Serialization.XmlEnumAttribute("HolidaySupplement")] HolidaySupplement = 317,
        [System.Xml.Serialization.XmlEnumAttribute("MinWorkSupplement")] MinWorkSupplement = 318,
        [System.Xml.Serialization.XmlEnumAttribute("IsOvertimeWork")] IsOvertimeWork = 319,
        [System.Xml.Serialization.XmlEnumAttribute("InlineRule")] InlineRule = 320,
        [System.Xml.Serialization.XmlEnumAttribute("InlineFlex")] InlineFlex = 321,
        [System.Xml.Serialization.XmlEnumAttribute("InlineCore")] InlineCore = 322,
        [System.Xml.Serialization.XmlEnumAttribute("InlineOther")] InlineOther = 323,
        [System.Xml.Serialization.XmlEnumAttribute("AbsenceSupplement")] AbsenceSupplement = 324,
        [System.Xml.Serialization.XmlEnumAttribute("MustWork")] MustWork = 325,
        [System.Xml.Serialization.XmlEnumAttribute("Available")] Available = 326,
        [System.Xml.Serialization.XmlEnumAttribute("Flex")] Flex = 327,
        [System.Xml.Serialization.XmlEnumAttribute("MinWork")] MinWork = 328,
        [System.Xml.Serialization.XmlEnumAttribute("NormalWork")] NormalWork = 329,
        [System.Xml.Serialization.XmlEnumAttribute("ObPremium")] ObPremium = 330,
        [System.Xml.Serialization.XmlEnumAttribute("ReportedAttendance")] ReportedAttendance = 331,
        [System.Xml.Serialization.XmlEnumAttribute("StandByDuty")] StandByDuty = 332,
        // Names the personal client (019) uses.
        [System.Xml.Serialization.XmlEnumAttribute("AbsenceWithPay")] AbsenceWithPay = 120,
        [System.Xml.Serialization.XmlEnumAttribute("HolidayOrAbsence")] HolidayOrAbsence = 121,
        [System.Xml.Serialization.XmlEnumAttribute("NoAbsence")] NoAbsence = 122,
        [System.Xml.Serialization.XmlEnumAttribute("PlannedAbsence")] PlannedAbsence = 123,
        [System.Xml.Serialization.XmlEnumAttribute("PlannedAbsenceWithPay")] PlannedAbsenceWithPay = 124,
        [System.Xml.Serialization.XmlEnumAttribute("PlannedAbsenceWithPayFirstDay")] PlannedAbsenceWithPayFirstDay = 125,
        [System.Xml.Serialization.XmlEnumAttribute("Home")] Home = 126,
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
        // The TimeR terminal service (034): a schedule change entered at the terminal.
        [System.Xml.Serialization.XmlEnumAttribute("Displacement")] Displacement = 6,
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
        // Names the payroll exports (062-071) use (Activity, Attendance, Flex, None, Undefined, WorkTime stand above).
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
        // Names the client view models (118) use.
        [System.Xml.Serialization.XmlEnumAttribute("AccumulatedMonthlyBalance")] AccumulatedMonthlyBalance = 5000,
        [System.Xml.Serialization.XmlEnumAttribute("BalanceCarry")] BalanceCarry = 5001,
        [System.Xml.Serialization.XmlEnumAttribute("Balancesaldo")] Balancesaldo = 5002,
        [System.Xml.Serialization.XmlEnumAttribute("Consistent")] Consistent = 5003,
        [System.Xml.Serialization.XmlEnumAttribute("Contractual")] Contractual = 5004,
        [System.Xml.Serialization.XmlEnumAttribute("DayNotPaid")] DayNotPaid = 5005,
        [System.Xml.Serialization.XmlEnumAttribute("DayPaid")] DayPaid = 5006,
        [System.Xml.Serialization.XmlEnumAttribute("Free")] Free = 5007,
        [System.Xml.Serialization.XmlEnumAttribute("OverIndebtedness")] OverIndebtedness = 5008,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectInMatrix")] ProjectInMatrix = 5009,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectUnit")] ProjectUnit = 5010,
        [System.Xml.Serialization.XmlEnumAttribute("RealTime")] RealTime = 5011,
        [System.Xml.Serialization.XmlEnumAttribute("Saldo")] Saldo = 5012,
        [System.Xml.Serialization.XmlEnumAttribute("ThreeMonthAverage")] ThreeMonthAverage = 5013,
        [System.Xml.Serialization.XmlEnumAttribute("ToTimeAccount")] ToTimeAccount = 5014,
        [System.Xml.Serialization.XmlEnumAttribute("TotalCalculated")] TotalCalculated = 5015,
        [System.Xml.Serialization.XmlEnumAttribute("Utilization")] Utilization = 5016,
        [System.Xml.Serialization.XmlEnumAttribute("Vacation")] Vacation = 5017,
        
        /// <remarks>039: accounts the calculation fills ("Beräkning").</remarks>
        [System.Xml.Serialization.XmlEnumAttribute("Calculated")]
        Calculated,
        // Names the Excel add-in (124) and the employee web app (001) use.
        [System.Xml.Serialization.XmlEnumAttribute("Meeting")] Meeting = 5100,
        [System.Xml.Serialization.XmlEnumAttribute("Summary")] Summary = 5101,
        [System.Xml.Serialization.XmlEnumAttribute("Hidden")] Hidden = 5102,
        [System.Xml.Serialization.XmlEnumAttribute("CreditAvailable")] CreditAvailable = 5103,
        [System.Xml.Serialization.XmlIgnoreAttribute()] UnspecifiedType = Unknown,
        // Names 121 (the advanced client) uses.
        [System.Xml.Serialization.XmlEnumAttribute("OtherAttendance")] OtherAttendance = 6000,
        [System.Xml.Serialization.XmlEnumAttribute("OtherAbsence")] OtherAbsence = 6001,
        [System.Xml.Serialization.XmlEnumAttribute("UnitWorkedTime")] UnitWorkedTime = 6002,
        // Names the personal client (019) uses.
        [System.Xml.Serialization.XmlEnumAttribute("NoAccount")] NoAccount = 6003,
        [System.Xml.Serialization.XmlEnumAttribute("VacationCardBalance")] VacationCardBalance = 6004,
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
