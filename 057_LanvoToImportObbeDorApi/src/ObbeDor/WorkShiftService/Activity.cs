namespace LanvoTo.Import.ObbeDorApi.ObbeDor.WorkShiftService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class Activity : TObjectBase {
        
        private int idField;
        
        private string nameField;
        
        private string shortNameField;
        
        private bool gotTimesField;
        
        private bool useTimeRulesField;
        
        private bool usableField;
        
        private bool isWorkField;
        
        private bool isStaffingField;
        
        private bool isPresenceField;
        
        private int timeTypeField;
        
        private EActionBalanceType balanceTypeField;
        
        private bool wholeDayField;
        
        private EShiftType useInSchedTypeField;
        
        private int[] combinedWithField;
        
        private bool timeDefSchedField;
        
        private bool isBreakField;
        
        private ActivityRuleContract[] arrayOfRuleContractField;
        
        private Skill[] arrayOfSkillField;
        
        private DayType[] arrayOfDayTypeUsableField;
        
        private DayType[] arrayOfDayTypeCalcField;
        
        private bool isExportableField;
        
        private string typeField;
        
        private string referenceField;
        
        /// <remarks/>
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public string ShortName {
            get {
                return this.shortNameField;
            }
            set {
                this.shortNameField = value;
            }
        }
        
        /// <remarks/>
        public bool GotTimes {
            get {
                return this.gotTimesField;
            }
            set {
                this.gotTimesField = value;
            }
        }
        
        /// <remarks/>
        public bool UseTimeRules {
            get {
                return this.useTimeRulesField;
            }
            set {
                this.useTimeRulesField = value;
            }
        }
        
        /// <remarks/>
        public bool Usable {
            get {
                return this.usableField;
            }
            set {
                this.usableField = value;
            }
        }
        
        /// <remarks/>
        public bool IsWork {
            get {
                return this.isWorkField;
            }
            set {
                this.isWorkField = value;
            }
        }
        
        /// <remarks/>
        public bool IsStaffing {
            get {
                return this.isStaffingField;
            }
            set {
                this.isStaffingField = value;
            }
        }
        
        /// <remarks/>
        public bool IsPresence {
            get {
                return this.isPresenceField;
            }
            set {
                this.isPresenceField = value;
            }
        }
        
        /// <remarks/>
        public int TimeType {
            get {
                return this.timeTypeField;
            }
            set {
                this.timeTypeField = value;
            }
        }
        
        /// <remarks/>
        public EActionBalanceType BalanceType {
            get {
                return this.balanceTypeField;
            }
            set {
                this.balanceTypeField = value;
            }
        }
        
        /// <remarks/>
        public bool WholeDay {
            get {
                return this.wholeDayField;
            }
            set {
                this.wholeDayField = value;
            }
        }
        
        /// <remarks/>
        public EShiftType UseInSchedType {
            get {
                return this.useInSchedTypeField;
            }
            set {
                this.useInSchedTypeField = value;
            }
        }
        
        /// <remarks/>
        public int[] CombinedWith {
            get {
                return this.combinedWithField;
            }
            set {
                this.combinedWithField = value;
            }
        }
        
        /// <remarks/>
        public bool TimeDefSched {
            get {
                return this.timeDefSchedField;
            }
            set {
                this.timeDefSchedField = value;
            }
        }
        
        /// <remarks/>
        public bool IsBreak {
            get {
                return this.isBreakField;
            }
            set {
                this.isBreakField = value;
            }
        }
        
        /// <remarks/>
        public ActivityRuleContract[] ArrayOfRuleContract {
            get {
                return this.arrayOfRuleContractField;
            }
            set {
                this.arrayOfRuleContractField = value;
            }
        }
        
        /// <remarks/>
        public Skill[] ArrayOfSkill {
            get {
                return this.arrayOfSkillField;
            }
            set {
                this.arrayOfSkillField = value;
            }
        }
        
        /// <remarks/>
        public DayType[] ArrayOfDayTypeUsable {
            get {
                return this.arrayOfDayTypeUsableField;
            }
            set {
                this.arrayOfDayTypeUsableField = value;
            }
        }
        
        /// <remarks/>
        public DayType[] ArrayOfDayTypeCalc {
            get {
                return this.arrayOfDayTypeCalcField;
            }
            set {
                this.arrayOfDayTypeCalcField = value;
            }
        }
        
        /// <remarks/>
        public bool IsExportable {
            get {
                return this.isExportableField;
            }
            set {
                this.isExportableField = value;
            }
        }
        
        /// <remarks/>
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        public string Reference {
            get {
                return this.referenceField;
            }
            set {
                this.referenceField = value;
            }
        }
    }
}
