namespace LanvoTo.WebTime.Bocif {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ProximityReaderModels")]
    public enum ProximityReaderModels {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("None")]
        None,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Cotag")]
        Cotag,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("EM4102")]
        EM4102,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("MiFare")]
        MiFare,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Idesco")]
        Idesco,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Indala")]
        Indala,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IdescoEM4102")]
        IdescoEM4102,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("MiFare7byte")]
        MiFare7byte,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="MessageStatus")]
    public enum MessageStatus {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Read")]
        Read,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("UnRead")]
        UnRead,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Failure")] Failure = 2,
        [System.Xml.Serialization.XmlEnumAttribute("Success")] Success = 3,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="MessageCategory")]
    public enum MessageCategory {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("System")]
        System,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Personal")]
        Personal,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Inquiry")]
        Inquiry,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Info")]
        Info,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("AbsenceRequest")] AbsenceRequest = 4,
        [System.Xml.Serialization.XmlEnumAttribute("AbsenceState")] AbsenceState = 5,
        [System.Xml.Serialization.XmlEnumAttribute("DailyWorkCategory")] DailyWorkCategory = 6,
        [System.Xml.Serialization.XmlEnumAttribute("SystemMessage")] SystemMessage = 7,
        [System.Xml.Serialization.XmlEnumAttribute("TypeWork")] TypeWork = 8,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="NamedPeriodCategory")]
    public enum NamedPeriodCategory {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Unknown")]
        Unknown,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("CalendarDay")]
        CalendarDay,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Workdays")]
        Workdays,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Holidays")]
        Holidays,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Rules")]
        Rules,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SpecialDays")]
        SpecialDays,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Schedule")]
        Schedule,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Activity")] Activity = 7,
        [System.Xml.Serialization.XmlEnumAttribute("Company")] Company = 8,
        [System.Xml.Serialization.XmlEnumAttribute("Membership")] Membership = 9,
        [System.Xml.Serialization.XmlEnumAttribute("None")] None = 10,
        [System.Xml.Serialization.XmlEnumAttribute("Public")] Public = 11,
        [System.Xml.Serialization.XmlEnumAttribute("ResourceMembership")] ResourceMembership = 12,
        [System.Xml.Serialization.XmlEnumAttribute("Standard")] Standard = 13,
        [System.Xml.Serialization.XmlEnumAttribute("Unit")] Unit = 14,
        // Names 121 (the advanced client) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Hidden")] Hidden = 200,
        [System.Xml.Serialization.XmlEnumAttribute("FlexGroup")] FlexGroup = 201,
        [System.Xml.Serialization.XmlEnumAttribute("Team")] Team = 202,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", IncludeInSchema=false, TypeName="OrganizationalUnitHistoryType")]
    public enum OrganizationalUnitHistoryType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("CostCentreChange")]
        CostCentreChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Create")]
        Create,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Delete")]
        Delete,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IsAttestUnitChange")]
        IsAttestUnitChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IsPayrollUnitChange")]
        IsPayrollUnitChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IsSelfAttestUnitChange")]
        IsSelfAttestUnitChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Lock")]
        Lock,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Move")]
        Move,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Rename")]
        Rename,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SubsidiaryChange")]
        SubsidiaryChange,
        // Names the server business layer (038) uses: other names of the members above (the history's element choice).
        [System.Xml.Serialization.XmlEnumAttribute("CompanyId")] CompanyId = SubsidiaryChange,
        [System.Xml.Serialization.XmlEnumAttribute("CostCentreId")] CostCentreId = CostCentreChange,
        [System.Xml.Serialization.XmlEnumAttribute("IsAttestUnit")] IsAttestUnit = IsAttestUnitChange,
        [System.Xml.Serialization.XmlEnumAttribute("IsPayroll")] IsPayroll = IsPayrollUnitChange,
        [System.Xml.Serialization.XmlEnumAttribute("IsSelfAttest")] IsSelfAttest = IsSelfAttestUnitChange,
        [System.Xml.Serialization.XmlEnumAttribute("Name")] Name = Rename,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PayrollAccountCodePeriod")]
    public enum PayrollAccountCodePeriod {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("PeriodBalance")]
        PeriodBalance,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("CumulativeBalance")]
        CumulativeBalance,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("All")] All = 2,
        [System.Xml.Serialization.XmlEnumAttribute("Week")] Week = 3,
        // Names the payroll exports (064) use.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Period = PeriodBalance,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PayrollAccountCodeGrouping")]
    public enum PayrollAccountCodeGrouping {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Default")]
        Default,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ByDay")]
        ByDay,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Continuous")]
        Continuous,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ByPeriod")]
        ByPeriod,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ContinuousFullDays")]
        ContinuousFullDays,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Control")] Control = 5,
        [System.Xml.Serialization.XmlEnumAttribute("Null")] Null = 6,
        [System.Xml.Serialization.XmlEnumAttribute("Project")] Project = 7,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectByIntervalLength")] ProjectByIntervalLength = 8,
        [System.Xml.Serialization.XmlEnumAttribute("WageType")] WageType = 9,
        // Names the payroll exports (064, 062-071) use.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Date = ByDay,
        [System.Xml.Serialization.XmlIgnoreAttribute()] DateInterval_Interval = Continuous,
        [System.Xml.Serialization.XmlIgnoreAttribute()] DateInterval_and_Day = ContinuousFullDays,
        [System.Xml.Serialization.XmlEnumAttribute("DateTime")] DateTime = 100,
        [System.Xml.Serialization.XmlEnumAttribute("DateInterval_Interval_and_Day")] DateInterval_Interval_and_Day = 101,
        [System.Xml.Serialization.XmlEnumAttribute("EachTransaction")] EachTransaction = 102,
        // Names the payroll exports (072-081) use.
        [System.Xml.Serialization.XmlIgnoreAttribute()] PerPayPeriod = ByPeriod,
        [System.Xml.Serialization.XmlIgnoreAttribute()] PerPeriod = ByPeriod,
        [System.Xml.Serialization.XmlIgnoreAttribute()] PerDay = ByDay,
        [System.Xml.Serialization.XmlEnumAttribute("PerMonth")] PerMonth = 200,
        [System.Xml.Serialization.XmlEnumAttribute("OnCall")] OnCall = 201,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PayrollAccountCodeUnit")]
    public enum PayrollAccountCodeUnit {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Default")]
        Default,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Minutes")]
        Minutes,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Hours")]
        Hours,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("HoursMinutes")]
        HoursMinutes,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("HoursHundreds")]
        HoursHundreds,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Days")]
        Days,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("DaysHours")]
        DaysHours,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("DaysHoursMinutes")]
        DaysHoursMinutes,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("DaysHoursHundreds")]
        DaysHoursHundreds,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Percent")]
        Percent,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("CalendarDays")]
        CalendarDays,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Number")]
        Number,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Day = Days,
        [System.Xml.Serialization.XmlEnumAttribute("Fraction")] Fraction = 13,
        [System.Xml.Serialization.XmlEnumAttribute("Hour")] Hour = 14,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Minute = Minutes,
        [System.Xml.Serialization.XmlEnumAttribute("Moment")] Moment = 16,
        [System.Xml.Serialization.XmlEnumAttribute("Money")] Money = 17,
        [System.Xml.Serialization.XmlEnumAttribute("Quantity")] Quantity = 18,
        [System.Xml.Serialization.XmlEnumAttribute("Text")] Text = 19,
        [System.Xml.Serialization.XmlEnumAttribute("Time")] Time = 20,
        [System.Xml.Serialization.XmlEnumAttribute("Unknown")] Unknown = 21,
        [System.Xml.Serialization.XmlEnumAttribute("Week")] Week = 22,
        // Names the payroll exports (052, 064, 062-071) use.
        [System.Xml.Serialization.XmlIgnoreAttribute()] DecimalHour = HoursHundreds,
        [System.Xml.Serialization.XmlIgnoreAttribute()] LastDay = CalendarDays,
        [System.Xml.Serialization.XmlIgnoreAttribute()] WorkDay = Days,
        [System.Xml.Serialization.XmlIgnoreAttribute()] DayHourMinute = DaysHoursMinutes,
        [System.Xml.Serialization.XmlIgnoreAttribute()] DayCount = Number,
        [System.Xml.Serialization.XmlEnumAttribute("TimeInterval")] TimeInterval = 100,
        // Names the payroll exports (072-081) use.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Percentage = Percent,
        [System.Xml.Serialization.XmlIgnoreAttribute()] percent = Percent,
        [System.Xml.Serialization.XmlEnumAttribute("Memo")] Memo = 200,
        [System.Xml.Serialization.XmlIgnoreAttribute()] DecimalNotation = HoursHundreds,
        [System.Xml.Serialization.XmlIgnoreAttribute()] HoursAndMinutes = HoursMinutes,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Dimension = Days,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PayrollAccountCodeRoundOffRule")]
    public enum PayrollAccountCodeRoundOffRule {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Default")]
        Default,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Truncate")]
        Truncate,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Floor")]
        Floor,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Ceiling")]
        Ceiling,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Round")]
        Round,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("NoRound")] NoRound = 5,
        [System.Xml.Serialization.XmlEnumAttribute("NoThresholdDown")] NoThresholdDown = 6,
        [System.Xml.Serialization.XmlEnumAttribute("NoThresholdUp")] NoThresholdUp = 7,
        [System.Xml.Serialization.XmlEnumAttribute("Up")] Up = 8,
        // Names the payroll exports (052, 064, 062-071) use.
        [System.Xml.Serialization.XmlIgnoreAttribute()] None = Default,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Decimal2 = Round,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Decimal2Truncate = Truncate,
        [System.Xml.Serialization.XmlEnumAttribute("HalfAHour")] HalfAHour = 100,
        [System.Xml.Serialization.XmlEnumAttribute("DecimalHourRule")] DecimalHourRule = 101,
        [System.Xml.Serialization.XmlEnumAttribute("NearestQuarter")] NearestQuarter = 102,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PayrollAccountCodeCostCentreCodeMode")]
    public enum PayrollAccountCodeCostCentreCodeMode {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("NotUsed")]
        NotUsed,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IfCostCentreCodeNotHome")]
        IfCostCentreCodeNotHome,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Always")]
        Always,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AccountCodeOnlyIfCostCentreCodeNotHome")]
        AccountCodeOnlyIfCostCentreCodeNotHome,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlIgnoreAttribute()] AccountData = Always,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Default = AccountCodeOnlyIfCostCentreCodeNotHome,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Ignore = NotUsed,
        [System.Xml.Serialization.XmlIgnoreAttribute()] PayrollAccountCode = IfCostCentreCodeNotHome,
        // Names the payroll exports (064, 062-071) use.
        [System.Xml.Serialization.XmlIgnoreAttribute()] NotHome = IfCostCentreCodeNotHome,
        // Names the payroll exports (072-081) use.
        [System.Xml.Serialization.XmlIgnoreAttribute()] EmptyCostCentreCode = NotUsed,
        [System.Xml.Serialization.XmlIgnoreAttribute()] AlwaysMissingCostCentre = Always,
        [System.Xml.Serialization.XmlIgnoreAttribute()] HomeCostCentreWithMissingCostCentre = IfCostCentreCodeNotHome,
        [System.Xml.Serialization.XmlIgnoreAttribute()] DefaultCostCentre = AccountCodeOnlyIfCostCentreCodeNotHome,
        // Names the payroll exports 065 and 071 use (071 numbers them 0-3 as here).
        [System.Xml.Serialization.XmlIgnoreAttribute()] None = NotUsed,
        [System.Xml.Serialization.XmlIgnoreAttribute()] OneInDay = IfCostCentreCodeNotHome,
        [System.Xml.Serialization.XmlIgnoreAttribute()] Split = Always,
        [System.Xml.Serialization.XmlIgnoreAttribute()] OneInPeriod = AccountCodeOnlyIfCostCentreCodeNotHome,
        [System.Xml.Serialization.XmlIgnoreAttribute()] NotHomeCostCentre = IfCostCentreCodeNotHome,
        [System.Xml.Serialization.XmlIgnoreAttribute()] NotHomeCostCentreOrDefault = AccountCodeOnlyIfCostCentreCodeNotHome,
        // The same four modes as 066 and 068 name them.
        [System.Xml.Serialization.XmlIgnoreAttribute()] DontUse = NotUsed,
        [System.Xml.Serialization.XmlIgnoreAttribute()] UseOnlyOverriding = Always,
        [System.Xml.Serialization.XmlIgnoreAttribute()] DontUseForOwn = IfCostCentreCodeNotHome,
        [System.Xml.Serialization.XmlIgnoreAttribute()] PeriodSplitOnCC = AccountCodeOnlyIfCostCentreCodeNotHome,
        [System.Xml.Serialization.XmlIgnoreAttribute()] ContractorCostCentre = NotUsed,
        [System.Xml.Serialization.XmlIgnoreAttribute()] AbsenceCostCentre = Always,
        [System.Xml.Serialization.XmlIgnoreAttribute()] AbsenceCostCentreNoSubstitute = IfCostCentreCodeNotHome,
        [System.Xml.Serialization.XmlIgnoreAttribute()] AbsenceCostCentreSubstitute = AccountCodeOnlyIfCostCentreCodeNotHome,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PostalAddressType")]
    public enum PostalAddressType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Home")]
        Home,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Office")]
        Office,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Other")]
        Other,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ProjectStatus")]
    public enum ProjectStatus {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Inactive")]
        Inactive,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Active")]
        Active,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Completed")]
        Completed,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Cancelled")]
        Cancelled,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Current")] Current = 4,
        [System.Xml.Serialization.XmlEnumAttribute("Finished")] Finished = 5,
        [System.Xml.Serialization.XmlEnumAttribute("Planned")] Planned = 6,
        [System.Xml.Serialization.XmlEnumAttribute("Reservation")] Reservation = 7,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RegistrationUsage")]
    public enum RegistrationUsage {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Terminal")]
        Terminal,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Manual")]
        Manual,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("TerminalAndManual")]
        TerminalAndManual,
        // Names the client view models (118) use.
        [System.Xml.Serialization.XmlEnumAttribute("In")] In = 100,
        [System.Xml.Serialization.XmlEnumAttribute("Out")] Out = 101,
        [System.Xml.Serialization.XmlEnumAttribute("Both")] Both = 102,
        [System.Xml.Serialization.XmlEnumAttribute("WorkTime")] WorkTime = 103,
        [System.Xml.Serialization.XmlEnumAttribute("AttendanceTime")] AttendanceTime = 104,
        // The TimeR terminal service (034): reasons offered on the terminal.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Mobile = Terminal,
        // Names the touch terminal (120) uses: "User" offered to the employee, "TeamPlanning" in team planning.
        [System.Xml.Serialization.XmlEnumAttribute("User")] User = 105,
        [System.Xml.Serialization.XmlEnumAttribute("TeamPlanning")] TeamPlanning = 106,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RegistrationReasonGroupFunction")]
    public enum RegistrationReasonGroupFunction {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Registration")]
        Registration,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SchedulePlanning")]
        SchedulePlanning,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitution")]
        ScheduleSubstitution,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("None")] None = 3,
        [System.Xml.Serialization.XmlEnumAttribute("SystemSick")] SystemSick = 4,
        [System.Xml.Serialization.XmlEnumAttribute("SystemWorkTimeReduction")] SystemWorkTimeReduction = 5,
        // The contract base (043): "Arbete", the group offered when registering.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Arbete = Registration,
        // Names the TimeR terminal service (034) uses.
        [System.Xml.Serialization.XmlIgnoreAttribute()] RegularRegistration = Registration,
        [System.Xml.Serialization.XmlEnumAttribute("Start")] Start = 6,
        [System.Xml.Serialization.XmlEnumAttribute("Stop")] Stop = 7,
        [System.Xml.Serialization.XmlEnumAttribute("Project")] Project = 8,
        [System.Xml.Serialization.XmlIgnoreAttribute()] EmploymentUpdate = SchedulePlanning, // full-day absence planned on the employment
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RegistrationDatePrompt")]
    public enum RegistrationDatePrompt {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("None")]
        None,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("From")]
        From,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Range")]
        Range,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("No")] No = 3,
        [System.Xml.Serialization.XmlEnumAttribute("Optional")] Optional = 4,
        [System.Xml.Serialization.XmlEnumAttribute("Yes")] Yes = 5,
        // Names the TimeR terminal service (034) uses.
        [System.Xml.Serialization.XmlIgnoreAttribute()] FromTo = Range,
        [System.Xml.Serialization.XmlEnumAttribute("Date")] Date = 6,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RegistrationSourceType")]
    public enum RegistrationSourceType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Application")]
        Application,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Web")]
        Web,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Manual")]
        Manual,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Automatic")]
        Automatic,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Device")]
        Device,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Terminal")]
        Terminal,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("TouchTerminal")]
        TouchTerminal,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Fjernregistrering")] Fjernregistrering = 7,
        [System.Xml.Serialization.XmlEnumAttribute("Import")] Import = 8,
        [System.Xml.Serialization.XmlEnumAttribute("Interface")] Interface = 9,
        [System.Xml.Serialization.XmlEnumAttribute("Mail")] Mail = 10,
        [System.Xml.Serialization.XmlEnumAttribute("PopUp")] PopUp = 11,
        [System.Xml.Serialization.XmlEnumAttribute("Portal")] Portal = 12,
        [System.Xml.Serialization.XmlEnumAttribute("Wap")] Wap = 13,
        // Names the client view models (118) use.
        [System.Xml.Serialization.XmlEnumAttribute("None")] None = 100,
        [System.Xml.Serialization.XmlEnumAttribute("Event")] Event = 101,
        [System.Xml.Serialization.XmlEnumAttribute("Location")] Location = 102,
        [System.Xml.Serialization.XmlEnumAttribute("Order")] Order = 103,
        [System.Xml.Serialization.XmlEnumAttribute("Period")] Period = 104,
        [System.Xml.Serialization.XmlEnumAttribute("Present")] Present = 105,
        [System.Xml.Serialization.XmlEnumAttribute("Query")] Query = 106,
        [System.Xml.Serialization.XmlEnumAttribute("RegularInfo")] RegularInfo = 107,
        [System.Xml.Serialization.XmlEnumAttribute("StaticTransaction")] StaticTransaction = 108,
        [System.Xml.Serialization.XmlEnumAttribute("Transaction")] Transaction = 109,
        // The TimeR terminal service (034).
        [System.Xml.Serialization.XmlIgnoreAttribute()] TimeTerminal = Terminal,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RegistrationType")]
    public enum RegistrationType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Unknown")]
        Unknown,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AssumedEntry")]
        AssumedEntry,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AssumedExit")]
        AssumedExit,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Entry")]
        Entry,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Exit")]
        Exit,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Association")] Association = 5,
        [System.Xml.Serialization.XmlEnumAttribute("Breakdown")] Breakdown = 6,
        [System.Xml.Serialization.XmlEnumAttribute("Breakup")] Breakup = 7,
        [System.Xml.Serialization.XmlEnumAttribute("CheckIn")] CheckIn = 8,
        [System.Xml.Serialization.XmlEnumAttribute("CheckOut")] CheckOut = 9,
        [System.Xml.Serialization.XmlEnumAttribute("IN")] IN = 10,
        [System.Xml.Serialization.XmlEnumAttribute("IN_CORRECTION")] IN_CORRECTION = 11,
        [System.Xml.Serialization.XmlEnumAttribute("Leave")] Leave = 12,
        [System.Xml.Serialization.XmlEnumAttribute("Normal")] Normal = 13,
        [System.Xml.Serialization.XmlEnumAttribute("Present")] Present = 14,
        [System.Xml.Serialization.XmlEnumAttribute("Unspecified")] Unspecified = 15,
        [System.Xml.Serialization.XmlEnumAttribute("WholeDayAbsence")] WholeDayAbsence = 16,
        // Names the client view models (118) use.
        [System.Xml.Serialization.XmlEnumAttribute("TimeStart")] TimeStart = 100,
        [System.Xml.Serialization.XmlEnumAttribute("WorkTimeDeduction")] WorkTimeDeduction = 101,
        // Name the journal replay tool (026) uses.
        [System.Xml.Serialization.XmlIgnoreAttribute()] Undefined = Unknown,
        // Names 121 (the advanced client) uses.
        [System.Xml.Serialization.XmlEnumAttribute("Step")] Step = 200,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", IncludeInSchema=false, TypeName="ResourceMembershipHistoryType")]
    public enum ResourceMembershipHistoryType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AttendenceScheduleChange")]
        AttendenceScheduleChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AttendenceSupplementScheduleChange")]
        AttendenceSupplementScheduleChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Create")]
        Create,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("DelegatedRightsChange")]
        DelegatedRightsChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Delete")]
        Delete,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IsAttestDelegatedChange")]
        IsAttestDelegatedChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IsPayrollDelegatedChange")]
        IsPayrollDelegatedChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IsPrimaryChange")]
        IsPrimaryChange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Lock")]
        Lock,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Move")]
        Move,
        // Names the server business layer (038) uses, aliases of the element names above (ResourceHistory's
        // XML elements and 121's tests know only those).
        [System.Xml.Serialization.XmlEnumAttribute("AttestedDelegated")] AttestedDelegated = IsAttestDelegatedChange,
        [System.Xml.Serialization.XmlEnumAttribute("DelegatedRights")] DelegatedRights = DelegatedRightsChange,
        [System.Xml.Serialization.XmlEnumAttribute("IsPrimary")] IsPrimary = IsPrimaryChange,
        [System.Xml.Serialization.XmlEnumAttribute("PayrollDelegated")] PayrollDelegated = IsPayrollDelegatedChange,
        [System.Xml.Serialization.XmlEnumAttribute("Schedule")] Schedule = AttendenceScheduleChange,
        [System.Xml.Serialization.XmlEnumAttribute("SupplementalSchedule")] SupplementalSchedule = AttendenceSupplementScheduleChange,
    }

}
