namespace LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/TimeRules")]
    public class Rule : TObjectBase1 {
        
        private int idField;
        
        private string categoryField;
        
        private bool activeField;
        
        private bool allowMultiplyField;
        
        private long objectIDField;
        
        private bool compulsoryField;
        
        private int checkTypeConstraintField;
        
        private string defaultNameField;
        
        private RuleSetting[] arrayOfRuleSettingField;
        
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string Category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        public bool Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }
        
        public bool AllowMultiply {
            get {
                return this.allowMultiplyField;
            }
            set {
                this.allowMultiplyField = value;
            }
        }
        
        public long ObjectID {
            get {
                return this.objectIDField;
            }
            set {
                this.objectIDField = value;
            }
        }
        
        public bool Compulsory {
            get {
                return this.compulsoryField;
            }
            set {
                this.compulsoryField = value;
            }
        }
        
        public int CheckTypeConstraint {
            get {
                return this.checkTypeConstraintField;
            }
            set {
                this.checkTypeConstraintField = value;
            }
        }
        
        public string DefaultName {
            get {
                return this.defaultNameField;
            }
            set {
                this.defaultNameField = value;
            }
        }
        
        public RuleSetting[] ArrayOfRuleSetting {
            get {
                return this.arrayOfRuleSettingField;
            }
            set {
                this.arrayOfRuleSettingField = value;
            }
        }
    }
}
