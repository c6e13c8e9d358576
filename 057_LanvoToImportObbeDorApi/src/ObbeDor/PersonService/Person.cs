namespace LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class Person : TObjectBase {
        
        private System.DateTime updateDateField;
        
        private UpdateTypeFlag updateTypeFlagField;
        
        private int idField;
        
        private string nameField;
        
        private string genderField;
        
        private System.DateTime birthDateField;
        
        private int ageField;
        
        private int roleIDField;
        
        private int parentWorkPlaceIdField;
        
        private int languageIDField;
        
        private Language languageField;
        
        private PerIntSettings[] arrayOfPerIntSettingsField;
        
        private Employment[] arrayOfEmploymentField;
        
        private PersonRuleContract[] arrayOfRuleContractField;
        
        private Skill[] arrayOfSkillField;
        
        private WorkLimit[] arrayOfWorkLimitField;
        
        private PersonBonusContract[] arrayOfPersonBonusContractField;
        
        private Activity[] arrayOfActivityField;
        
        private string employmentNumberField;
        
        private string civicRegistrationNumberField;
        
        private string userNameField;
        
        private string firstNameField;
        
        private string lastNameField;
        
        private string shortNameField;
        
        private string addressField;
        
        private string zipCodeField;
        
        private string cityField;
        
        private string telephoneNumberField;
        
        private string cellPhoneNumberField;
        
        private string emailField;
        
        private bool useWorkLimitField;
        
        private double timeBankField;
        
        private double pointsField;
        
        private string commentField;
        
        private string headerCommentField;
        
        private bool showHeaderCommentField;
        
        private bool isExportableField;
        
        private string referenceField;
        
        public System.DateTime UpdateDate {
            get {
                return this.updateDateField;
            }
            set {
                this.updateDateField = value;
            }
        }
        
        public UpdateTypeFlag UpdateTypeFlag {
            get {
                return this.updateTypeFlagField;
            }
            set {
                this.updateTypeFlagField = value;
            }
        }
        
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string Gender {
            get {
                return this.genderField;
            }
            set {
                this.genderField = value;
            }
        }
        
        public System.DateTime BirthDate {
            get {
                return this.birthDateField;
            }
            set {
                this.birthDateField = value;
            }
        }
        
        public int Age {
            get {
                return this.ageField;
            }
            set {
                this.ageField = value;
            }
        }
        
        public int RoleID {
            get {
                return this.roleIDField;
            }
            set {
                this.roleIDField = value;
            }
        }
        
        public int ParentWorkPlaceId {
            get {
                return this.parentWorkPlaceIdField;
            }
            set {
                this.parentWorkPlaceIdField = value;
            }
        }
        
        public int LanguageID {
            get {
                return this.languageIDField;
            }
            set {
                this.languageIDField = value;
            }
        }
        
        public Language Language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }
        
        public PerIntSettings[] ArrayOfPerIntSettings {
            get {
                return this.arrayOfPerIntSettingsField;
            }
            set {
                this.arrayOfPerIntSettingsField = value;
            }
        }
        
        public Employment[] ArrayOfEmployment {
            get {
                return this.arrayOfEmploymentField;
            }
            set {
                this.arrayOfEmploymentField = value;
            }
        }
        
        public PersonRuleContract[] ArrayOfRuleContract {
            get {
                return this.arrayOfRuleContractField;
            }
            set {
                this.arrayOfRuleContractField = value;
            }
        }
        
        public Skill[] ArrayOfSkill {
            get {
                return this.arrayOfSkillField;
            }
            set {
                this.arrayOfSkillField = value;
            }
        }
        
        public WorkLimit[] ArrayOfWorkLimit {
            get {
                return this.arrayOfWorkLimitField;
            }
            set {
                this.arrayOfWorkLimitField = value;
            }
        }
        
        public PersonBonusContract[] ArrayOfPersonBonusContract {
            get {
                return this.arrayOfPersonBonusContractField;
            }
            set {
                this.arrayOfPersonBonusContractField = value;
            }
        }
        
        public Activity[] ArrayOfActivity {
            get {
                return this.arrayOfActivityField;
            }
            set {
                this.arrayOfActivityField = value;
            }
        }
        
        public string EmploymentNumber {
            get {
                return this.employmentNumberField;
            }
            set {
                this.employmentNumberField = value;
            }
        }
        
        public string CivicRegistrationNumber {
            get {
                return this.civicRegistrationNumberField;
            }
            set {
                this.civicRegistrationNumberField = value;
            }
        }
        
        public string UserName {
            get {
                return this.userNameField;
            }
            set {
                this.userNameField = value;
            }
        }
        
        public string FirstName {
            get {
                return this.firstNameField;
            }
            set {
                this.firstNameField = value;
            }
        }
        
        public string LastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        public string ShortName {
            get {
                return this.shortNameField;
            }
            set {
                this.shortNameField = value;
            }
        }
        
        public string Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        public string ZipCode {
            get {
                return this.zipCodeField;
            }
            set {
                this.zipCodeField = value;
            }
        }
        
        public string City {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        public string TelephoneNumber {
            get {
                return this.telephoneNumberField;
            }
            set {
                this.telephoneNumberField = value;
            }
        }
        
        public string CellPhoneNumber {
            get {
                return this.cellPhoneNumberField;
            }
            set {
                this.cellPhoneNumberField = value;
            }
        }
        
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        public bool UseWorkLimit {
            get {
                return this.useWorkLimitField;
            }
            set {
                this.useWorkLimitField = value;
            }
        }
        
        public double TimeBank {
            get {
                return this.timeBankField;
            }
            set {
                this.timeBankField = value;
            }
        }
        
        public double Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        public string HeaderComment {
            get {
                return this.headerCommentField;
            }
            set {
                this.headerCommentField = value;
            }
        }
        
        public bool ShowHeaderComment {
            get {
                return this.showHeaderCommentField;
            }
            set {
                this.showHeaderCommentField = value;
            }
        }
        
        public bool IsExportable {
            get {
                return this.isExportableField;
            }
            set {
                this.isExportableField = value;
            }
        }
        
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
