namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeRBaseParameters")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    public class TimeRBaseParameters {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int ConnectionMode;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int TerminalMode;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int HeartBeatTime;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int CardTrack;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int EmployeeNumberLength;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public TimeRCardField FirmField;

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public TimeRCardField BranchField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public TimeRCardField CardNumberField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public TimeRCardField VersionField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string CompanyCode;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string BranchCode;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public int CostCenter;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public int CostLength;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public int TeamLength;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public int FormLength;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public int MemoActive;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public int LanguageId;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public int WorkSysActive;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public int UpdateHour;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public int UpdateMinute;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public int Language;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public int ProximityReader;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public ProximityReaderModels ProximityReaderModel;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProximityReaderModelSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public int ScanAll;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public int CheckRegInterval;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public int ApplicationMode;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public int CardNumberDefault;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public int LunchCostLength;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public string PrimaryOperatingSystemName;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public string SecondaryOperatingSystemName;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public string PrimaryApplicationName;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public string SecondaryApplicationName;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public string DatabaseGUID;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public TimeRWorkSysParameters WorkSysParameters;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public int UnitLenght;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public int SecondUnitLenght;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public string UnitLenghtText;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=37)]
        public string SecondUnitLenghtText;
        
        public static TimeRBaseParameters defaultBaseParameters;

        public TimeRBaseParameters() {
        }
        
        public TimeRBaseParameters(int connectionMode, int terminalMode, int heartBeatTime, int cardTrack, int employeeNumberLength, TimeRCardField firmField, TimeRCardField branchField, TimeRCardField cardNumberField, TimeRCardField versionField, string companyCode, string branchCode, int costCenter, int costLength, int teamLength, int formLength, int memoActive, int languageId, int workSysActive, int updateHour, int updateMinute, int language, int proximityReader, ProximityReaderModels proximityReaderModel, bool proximityReaderModelSpecified, int scanAll, int checkRegInterval, int applicationMode, int cardNumberDefault, int lunchCostLength, string primaryOperatingSystemName, string secondaryOperatingSystemName, string primaryApplicationName, string secondaryApplicationName, string databaseGUID, TimeRWorkSysParameters workSysParameters, int unitLenght, int secondUnitLenght, string unitLenghtText, string secondUnitLenghtText) {
            this.ConnectionMode = connectionMode;
            this.TerminalMode = terminalMode;
            this.HeartBeatTime = heartBeatTime;
            this.CardTrack = cardTrack;
            this.EmployeeNumberLength = employeeNumberLength;
            this.FirmField = firmField;
            this.BranchField = branchField;
            this.CardNumberField = cardNumberField;
            this.VersionField = versionField;
            this.CompanyCode = companyCode;
            this.BranchCode = branchCode;
            this.CostCenter = costCenter;
            this.CostLength = costLength;
            this.TeamLength = teamLength;
            this.FormLength = formLength;
            this.MemoActive = memoActive;
            this.LanguageId = languageId;
            this.WorkSysActive = workSysActive;
            this.UpdateHour = updateHour;
            this.UpdateMinute = updateMinute;
            this.Language = language;
            this.ProximityReader = proximityReader;
            this.ProximityReaderModel = proximityReaderModel;
            this.ProximityReaderModelSpecified = proximityReaderModelSpecified;
            this.ScanAll = scanAll;
            this.CheckRegInterval = checkRegInterval;
            this.ApplicationMode = applicationMode;
            this.CardNumberDefault = cardNumberDefault;
            this.LunchCostLength = lunchCostLength;
            this.PrimaryOperatingSystemName = primaryOperatingSystemName;
            this.SecondaryOperatingSystemName = secondaryOperatingSystemName;
            this.PrimaryApplicationName = primaryApplicationName;
            this.SecondaryApplicationName = secondaryApplicationName;
            this.DatabaseGUID = databaseGUID;
            this.WorkSysParameters = workSysParameters;
            this.UnitLenght = unitLenght;
            this.SecondUnitLenght = secondUnitLenght;
            this.UnitLenghtText = unitLenghtText;
            this.SecondUnitLenghtText = secondUnitLenghtText;
        }
        
        static TimeRBaseParameters() {
            defaultBaseParameters =
                new TimeRBaseParameters() {
                    TerminalMode = 2,
                    ConnectionMode = 0,
                    HeartBeatTime = 20000,
                    BranchCode = string.Empty,
                    CompanyCode = string.Empty,
                    CardTrack = 2,
                    CardNumberField = new TimeRCardField { Length = 4, Start = 0 },
                    FirmField = new TimeRCardField { Length = 0, Start = 0 },
                    BranchField = new TimeRCardField { Length = 0, Start = 0 },
                    VersionField = new TimeRCardField { Length = 0, Start = 0 },
                    EmployeeNumberLength = 5,
                    CostCenter = 0,
                    CostLength = 8,
                    TeamLength = 3,
                    FormLength = 3,
                    MemoActive = 1,
                    LanguageId = 0,
                    WorkSysActive = 0,
                    UpdateHour = 1,
                    UpdateMinute = 30,
                    Language = 1053,
                    ProximityReader = 0,
                    ProximityReaderModel = ProximityReaderModels.None,
                    ProximityReaderModelSpecified = true,
                    ScanAll = 0,
                    CheckRegInterval = 0,
                    ApplicationMode = 0,
                    CardNumberDefault = 1,
                    LunchCostLength = 4,
                    DatabaseGUID = System.Guid.NewGuid().ToString(),
                    WorkSysParameters = new TimeRWorkSysParameters { 
                        SelectionName = "WebTime Projekt",
                        RegistrationName = "Ny aktivitet",
                        WorkSys1Len = 0,
                        WorkSys1Name = "Projektkod",
                        WorkSys2Len = 0,
                        WorkSys2Name = "Aktivitetskod" } };
        }
    }
}
