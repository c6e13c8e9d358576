/*
 * Maps rows of the TSEmployeeOID table to an entity whose values sit in base-class slots addressed
 * by column ordinal, so each property's getter and setter, its DataColumn attribute and its query
 * operand all use the same number, 0 through 9. Relation properties reach a single related
 * EmployeeImage through ordinal 8, or collections of other entity types through those types' own
 * foreign-key operands. The nested Operands type describes the entity for query building: the
 * static instance Op is the plain entry point, while relation getters build new Operands objects
 * that chain this type to others. Filtered or locked variants are made by calling SetFilter or
 * SetLockHint on a fresh copy, not on the instance the method is called on.
 */
namespace LanvoTo.Entities
{
    using PRITANEX.Shared.Orm;
    using System.Diagnostics;

    /// <summary>
    /// The table name comes from this attribute string, not from the class name, so renaming the
    /// class leaves the mapped table unchanged.
    /// </summary>
    [PRITANEX.Shared.Orm.DataTableAttribute("TSEmployeeOID")]
    public class EmployeeOID : DataEntity
    {
        #region Column definitions
        /// <summary>
        /// Ordinal 0 is the identity column; the property only has a getter, so callers of this
        /// class cannot assign it and any value must be set through base-class code.
        /// </summary>
        [DataColumn("oid_EmpId", 0, typeof(System.Int32?), IsIdentity = true)]
        public override System.Nullable<System.Int32> Id
        {
            get
            {
                // The type argument must agree with the attribute's declared type (int?) for slot
                // 0; reading it as another type would not match what the column holds.
                return GetValue<System.Int32?>(0);
            }
        }
        /// <summary>
        /// Each CName_ accessor returns a literal copy of the name in its DataColumn attribute; the
        /// two strings are separate, so renaming a column means editing both the attribute and the
        /// accessor.
        /// </summary>
        public static string CName_oid_EmpId { get { return "oid_EmpId"; } }
        
        
        
        /// <summary>
        /// Slot 1 is flagged IsRowVersion and, like Id, is read-only through this class; it
        /// overrides a base member, so base code can read it without knowing this type.
        /// </summary>
        [DataColumn("rowVersion", 1, typeof(System.Int32?), IsRowVersion = true)]
        public override System.Nullable<System.Int32> RowVersion
        {
            get
            {
                // Slot 1 is read as int?, matching the type given in the attribute above.
                return GetValue<System.Int32?>(1);
            }
        }
        public static string CName_rowVersion { get { return "rowVersion"; } }
        
        
        
        /// <summary>
        /// String columns here declare MaxLength 50 in the attribute, but the setter passes the
        /// value to SetValue with no length or null check of its own.
        /// </summary>
        [DataColumn("loginName", 2, typeof(string), IsNullable = true, MaxLength = 50)]
        public string LoginName
        {
            get
            {
                return GetValue<string>(2);
            }
            set
            {
                // The index given to SetValue must equal both the attribute ordinal and the
                // getter's index; a mismatch would write the value into another column's slot.
                SetValue(2, value);
            }
        }
        public static string CName_loginName { get { return "loginName"; } }
        
        
        
        /// <summary>
        /// Same pattern as LoginName: a nullable string at ordinal 3 with MaxLength 50.
        /// </summary>
        [DataColumn("firstName", 3, typeof(string), IsNullable = true, MaxLength = 50)]
        public string FirstName
        {
            get
            {
                return GetValue<string>(3);
            }
            set
            {
                SetValue(3, value);
            }
        }
        public static string CName_firstName { get { return "firstName"; } }
        
        
        
        /// <summary>
        /// Nullable string at ordinal 4; a null value is permitted by the attribute.
        /// </summary>
        [DataColumn("middleName", 4, typeof(string), IsNullable = true, MaxLength = 50)]
        public string MiddleName
        {
            get
            {
                return GetValue<string>(4);
            }
            set
            {
                SetValue(4, value);
            }
        }
        public static string CName_middleName { get { return "middleName"; } }
        
        
        
        /// <summary>
        /// Unlike the other string columns in this class, lastName carries no IsNullable flag, so
        /// it is the one text column declared as not nullable.
        /// </summary>
        [DataColumn("lastName", 5, typeof(string), MaxLength = 50)]
        public string LastName
        {
            get
            {
                return GetValue<string>(5);
            }
            set
            {
                SetValue(5, value);
            }
        }
        public static string CName_lastName { get { return "lastName"; } }
        
        
        
        /// <summary>
        /// The only binary column; the byte array is handed to and returned from the base slot as
        /// is, and this class applies no encoding, hashing or conversion to it.
        /// </summary>
        [DataColumn("password", 6, typeof(byte[]), IsNullable = true, MaxLength = 50)]
        public byte[] Password
        {
            get
            {
                return GetValue<byte[]>(6);
            }
            set
            {
                SetValue(6, value);
            }
        }
        public static string CName_password { get { return "password"; } }
        
        
        
        /// <summary>
        /// This string column declares by far the largest MaxLength in the class, while every other
        /// string column is limited to 50.
        /// </summary>
        [DataColumn("details", 7, typeof(string), IsNullable = true, MaxLength = 1073741823)]
        public string Details
        {
            get
            {
                return GetValue<string>(7);
            }
            set
            {
                SetValue(7, value);
            }
        }
        public static string CName_details { get { return "details"; } }
        
        
        
        /// <summary>
        /// Ordinal 8 is both a plain nullable foreign-key value and, through ForeignType, the link
        /// to EmployeeImage; the Image relation property below reuses this same ordinal.
        /// </summary>
        [DataColumn("fk_image", 8, typeof(System.Int32?), IsNullable = true, IsForeign = true, ForeignType = typeof(EmployeeImage))]
        public System.Nullable<System.Int32> ImageId
        {
            get
            {
                return GetValue<System.Int32?>(8);
            }
            set
            {
                // Setting ImageId writes only the raw key in slot 8; the Image property is the
                // object-level view of the same slot.
                SetValue(8, value);
            }
        }
        public static string CName_fk_image { get { return "fk_image"; } }
        
        
        
        /// <summary>
        /// Last column, ordinal 9; the attribute ordinals run 0 to 9 without gaps, and the operand
        /// getters below use the same numbers.
        /// </summary>
        [DataColumn("signature", 9, typeof(string), IsNullable = true, MaxLength = 50)]
        public string Signature
        {
            get
            {
                return GetValue<string>(9);
            }
            set
            {
                SetValue(9, value);
            }
        }
        public static string CName_signature { get { return "signature"; } }
        
        
        #endregion
        
        #region Relations
        /// <summary>
        /// DebuggerBrowsableState.Never hides this property from debugger variable views, so
        /// inspecting an entity does not evaluate the relation getter; the same attribute is on
        /// every relation property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EmployeeImage Image
        {
            get
            {
                // The related EmployeeImage is looked up through ordinal 8, the fk_image slot, so
                // it is tied to whatever ImageId holds.
                return GetRelatedValue<EmployeeImage, EmployeeImage.Operands>(8);
            }
            set
            {
                // Assignment goes through SetRelatedValue on the same slot 8 that ImageId writes
                // with SetValue.
                SetRelatedValue(8, value);
            }
        }
        
        /// <summary>
        /// Reverse relations pass a foreign-key operand of the other type instead of an ordinal;
        /// here Activity.Op.Oid_EmpIdOperatorId names the Activity column that refers to an
        /// employee, and the returned collection is keyed on that column.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Activity> ActivityByOid_EmpIdOperator
        {
            get
            {
                return GetRelatedValues<Activity, Activity.Operands>(Activity.Op.Oid_EmpIdOperatorId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ActivityItem> ActivityItemByOid_EmpIdOperator
        {
            get
            {
                // Same reverse pattern as Activity, keyed on the ActivityItem column that refers
                // to an employee as operator.
                return GetRelatedValues<ActivityItem, ActivityItem.Operands>(ActivityItem.Op.Oid_EmpIdOperatorId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ActivityResourceMembershipAssignment> ActivityResourceMembershipAssignmentByOid_EmpIdOperator
        {
            get
            {
                return GetRelatedValues<ActivityResourceMembershipAssignment, ActivityResourceMembershipAssignment.Operands>(ActivityResourceMembershipAssignment.Op.Oid_EmpIdOperatorId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ActivityResourceRequirement> ActivityResourceRequirementByOid_EmpIdOperator
        {
            get
            {
                return GetRelatedValues<ActivityResourceRequirement, ActivityResourceRequirement.Operands>(ActivityResourceRequirement.Op.Oid_EmpIdOperatorId);
            }
        }
        
        /// <summary>
        /// The key here is AttestLedger's attestant column rather than an operator column, so one
        /// employee can be related to other types through columns with different roles.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<AttestLedger> AttestLedgerByOid_EmpIdAttestant
        {
            get
            {
                return GetRelatedValues<AttestLedger, AttestLedger.Operands>(AttestLedger.Op.Oid_EmpIdAttestantId);
            }
        }
        
        /// <summary>
        /// Keyed on CostCentreRegistration's EmpId operand; the operand names vary between types
        /// (Oid_EmpId, EmpId, EmployeeOId), so each property must use the name its target type
        /// declares.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<CostCentreRegistration> CostCentreRegistrationByEmpId
        {
            get
            {
                return GetRelatedValues<CostCentreRegistration, CostCentreRegistration.Operands>(CostCentreRegistration.Op.EmpId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Employee2OURoleAssignment> Employee2OURoleAssignmentByOid_EmpId
        {
            get
            {
                return GetRelatedValues<Employee2OURoleAssignment, Employee2OURoleAssignment.Operands>(Employee2OURoleAssignment.Op.Oid_EmpId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<EmployeeExternalId> EmployeeExternalIdByOid_EmpId
        {
            get
            {
                return GetRelatedValues<EmployeeExternalId, EmployeeExternalId.Operands>(EmployeeExternalId.Op.Oid_EmpId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<EmployeeGroupMembership> EmployeeGroupMembershipByEmpId
        {
            get
            {
                return GetRelatedValues<EmployeeGroupMembership, EmployeeGroupMembership.Operands>(EmployeeGroupMembership.Op.EmpId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<EmployeeHistory> EmployeeHistoryByOid_EmpId
        {
            get
            {
                return GetRelatedValues<EmployeeHistory, EmployeeHistory.Operands>(EmployeeHistory.Op.Oid_EmpId);
            }
        }
        
        /// <summary>
        /// Example: EmployeeProjectAssignment.Op.Oid_EmpIdOperatorId returns GetProperty(2), the
        /// fk_oid_EmpIdOperator column declared with ForeignType EmployeeOID, so an assignment
        /// whose column 2 holds 7 refers to the employee whose Id is 7.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<EmployeeProjectAssignment> EmployeeProjectAssignmentByOid_EmpIdOperator
        {
            get
            {
                return GetRelatedValues<EmployeeProjectAssignment, EmployeeProjectAssignment.Operands>(EmployeeProjectAssignment.Op.Oid_EmpIdOperatorId);
            }
        }
        
        /// <summary>
        /// Keyed on EmploymentOID's EmpId operand, one of the columns on other types that reference
        /// this entity.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<EmploymentOID> EmploymentOIDByEmpId
        {
            get
            {
                return GetRelatedValues<EmploymentOID, EmploymentOID.Operands>(EmploymentOID.Op.EmpId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<OUAdministrationMembership> OUAdministrationMembershipByOid_EmpId
        {
            get
            {
                return GetRelatedValues<OUAdministrationMembership, OUAdministrationMembership.Operands>(OUAdministrationMembership.Op.Oid_EmpId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<PersonnelLedgerRegistration> PersonnelLedgerRegistrationByEmpId
        {
            get
            {
                return GetRelatedValues<PersonnelLedgerRegistration, PersonnelLedgerRegistration.Operands>(PersonnelLedgerRegistration.Op.EmpId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Project> ProjectByOid_EmpIdOperator
        {
            get
            {
                return GetRelatedValues<Project, Project.Operands>(Project.Op.Oid_EmpIdOperatorId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Registration> RegistrationByEmpId
        {
            get
            {
                return GetRelatedValues<Registration, Registration.Operands>(Registration.Op.EmpId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<TimePlan> TimePlanByEmployeeOID
        {
            get
            {
                // TimePlan and the two related types below use an operand spelled EmployeeOId, not
                // EmpId.
                return GetRelatedValues<TimePlan, TimePlan.Operands>(TimePlan.Op.EmployeeOId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<TimePlanEmployee> TimePlanEmployeeByEmployeeOID
        {
            get
            {
                return GetRelatedValues<TimePlanEmployee, TimePlanEmployee.Operands>(TimePlanEmployee.Op.EmployeeOId);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<TimePlanFavorite> TimePlanFavoriteByEmployeeOID
        {
            get
            {
                return GetRelatedValues<TimePlanFavorite, TimePlanFavorite.Operands>(TimePlanFavorite.Op.EmployeeOId);
            }
        }
        #endregion
        
        #region Operators
        /// <summary>
        /// Every entity instance returns the same static Op, so the operands reported here never
        /// carry a relation, filter or lock hint.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            // Op is the singleton built with isSingleton true, distinct from the relation-bound
            // instances that the getters below create.
            return Op;
        }
        
        /// <summary>
        /// Gets an instance of the operator type, that allows operations on the entity type without specifying a relation.
        /// </summary>
        public static readonly Operands Op = new Operands(isSingleton: true);
        
        /// <summary>
        /// Type for representing operations that apply to the EmployeeOID entity type.
        /// This includes specification of relations between entities.
        /// </summary>
        public class Operands : EntityOperands
        {
            /// <summary>
            /// Creates a new instance that does not specify a relation to another entity.
            /// </summary>
            public Operands() : this(false)
            {
            }
            
            // Singleton constructor:
            internal Operands(bool isSingleton) : 
                    base(typeof(EmployeeOID), isSingleton)
            {
            }
            
            /// <summary>
            /// Creates a new instance that represents a relation to the current entity over the specified property operand
            /// </summary>
            /// <param name="relation">The property (relation) to use</param>
            /// <param name="source">The operator which the relation originates from</param>
            /// <param name="orNull">Specify true to include orNull relations</param>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : 
                    base(typeof(EmployeeOID), relation, source, orNull)
            {
            }
            
            /// <summary>
            /// Factory hook that lets base code holding only an EntityOperands create a new, empty
            /// EmployeeOID without naming the type.
            /// </summary>
            public override DataEntity CreateEntity()
            {
                return new EmployeeOID();
            }
            
            /// <summary>
            /// Companion factory for a typed collection of this entity, used where base code needs
            /// a related collection of EmployeeOID.
            /// </summary>
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<EmployeeOID>();
            }
            
            /// <summary>
            /// Property operands wrap GetProperty with the same ordinal as the matching entity
            /// column, here 2 for loginName; they refer to columns in query expressions and hold no
            /// row values.
            /// </summary>
            public PRITANEX.Shared.Orm.PropertyOperand LoginName
            {
                get
                {
                    // This class exposes no property operand for ordinals 0 and 1, the Id and
                    // RowVersion columns.
                    return this.GetProperty(2);
                }
            }
            
            public PRITANEX.Shared.Orm.PropertyOperand FirstName
            {
                get
                {
                    return this.GetProperty(3);
                }
            }
            
            public PRITANEX.Shared.Orm.PropertyOperand MiddleName
            {
                get
                {
                    return this.GetProperty(4);
                }
            }
            
            public PRITANEX.Shared.Orm.PropertyOperand LastName
            {
                get
                {
                    // Ordinal 5, the lastName column that is declared non-nullable.
                    return this.GetProperty(5);
                }
            }
            
            public PRITANEX.Shared.Orm.PropertyOperand Password
            {
                get
                {
                    // Refers to the binary password column at ordinal 6.
                    return this.GetProperty(6);
                }
            }
            
            public PRITANEX.Shared.Orm.PropertyOperand Details
            {
                get
                {
                    return this.GetProperty(7);
                }
            }
            
            public PRITANEX.Shared.Orm.PropertyOperand ImageId
            {
                get
                {
                    // ImageId and the Image operand below both start from GetProperty(8), one
                    // giving the raw key column and the other the related type.
                    return this.GetProperty(8);
                }
            }
            
            public PRITANEX.Shared.Orm.PropertyOperand Signature
            {
                get
                {
                    return this.GetProperty(9);
                }
            }
            
            /// <summary>
            /// Forward relation: this type holds the key, so the new EmployeeImage.Operands gets
            /// this type's ordinal 8 as the relation and null as the source.
            /// </summary>
            public EmployeeImage.Operands Image
            {
                get
                {
                    // A new Operands object is built on every access; nothing is cached, so two
                    // reads return different instances.
                    return new EmployeeImage.Operands(this.GetProperty(8), null, false);
                }
            }
            
            /// <summary>
            /// Identical to Image except that orNull is passed as true; the paired property with
            /// false excludes orNull relations.
            /// </summary>
            public EmployeeImage.Operands ImageOrNull
            {
                get
                {
                    return new EmployeeImage.Operands(this.GetProperty(8), null, true);
                }
            }
            
            /// <summary>
            /// Reverse relation: the other type holds the key, so the relation is Activity's
            /// foreign-key operand and this instance is passed as the source, chaining the query
            /// from this employee operand to Activity.
            /// </summary>
            public Activity.Operands ActivityByOid_EmpIdOperator
            {
                get
                {
                    return new Activity.Operands(Activity.Op.Oid_EmpIdOperatorId, this, false);
                }
            }
            
            /// <summary>
            /// Same chain as ActivityByOid_EmpIdOperator with orNull set to true; every reverse
            /// relation below comes in such a false/true pair.
            /// </summary>
            public Activity.Operands ActivityOrNullByOid_EmpIdOperator
            {
                get
                {
                    return new Activity.Operands(Activity.Op.Oid_EmpIdOperatorId, this, true);
                }
            }
            
            public ActivityItem.Operands ActivityItemByOid_EmpIdOperator
            {
                get
                {
                    return new ActivityItem.Operands(ActivityItem.Op.Oid_EmpIdOperatorId, this, false);
                }
            }
            
            public ActivityItem.Operands ActivityItemOrNullByOid_EmpIdOperator
            {
                get
                {
                    return new ActivityItem.Operands(ActivityItem.Op.Oid_EmpIdOperatorId, this, true);
                }
            }
            
            public ActivityResourceMembershipAssignment.Operands ActivityResourceMembershipAssignmentByOid_EmpIdOperator
            {
                get
                {
                    return new ActivityResourceMembershipAssignment.Operands(ActivityResourceMembershipAssignment.Op.Oid_EmpIdOperatorId, this, false);
                }
            }
            
            public ActivityResourceMembershipAssignment.Operands ActivityResourceMembershipAssignmentOrNullByOid_EmpIdOperator
            {
                get
                {
                    return new ActivityResourceMembershipAssignment.Operands(ActivityResourceMembershipAssignment.Op.Oid_EmpIdOperatorId, this, true);
                }
            }
            
            public ActivityResourceRequirement.Operands ActivityResourceRequirementByOid_EmpIdOperator
            {
                get
                {
                    return new ActivityResourceRequirement.Operands(ActivityResourceRequirement.Op.Oid_EmpIdOperatorId, this, false);
                }
            }
            
            public ActivityResourceRequirement.Operands ActivityResourceRequirementOrNullByOid_EmpIdOperator
            {
                get
                {
                    return new ActivityResourceRequirement.Operands(ActivityResourceRequirement.Op.Oid_EmpIdOperatorId, this, true);
                }
            }
            
            public AttestLedger.Operands AttestLedgerByOid_EmpIdAttestant
            {
                get
                {
                    // The chain follows AttestLedger's attestant column, matching the
                    // AttestLedgerByOid_EmpIdAttestant collection on the entity.
                    return new AttestLedger.Operands(AttestLedger.Op.Oid_EmpIdAttestantId, this, false);
                }
            }
            
            public AttestLedger.Operands AttestLedgerOrNullByOid_EmpIdAttestant
            {
                get
                {
                    return new AttestLedger.Operands(AttestLedger.Op.Oid_EmpIdAttestantId, this, true);
                }
            }
            
            public CostCentreRegistration.Operands CostCentreRegistrationByEmpId
            {
                get
                {
                    return new CostCentreRegistration.Operands(CostCentreRegistration.Op.EmpId, this, false);
                }
            }
            
            public CostCentreRegistration.Operands CostCentreRegistrationOrNullByEmpId
            {
                get
                {
                    return new CostCentreRegistration.Operands(CostCentreRegistration.Op.EmpId, this, true);
                }
            }
            
            public Employee2OURoleAssignment.Operands Employee2OURoleAssignmentByOid_EmpId
            {
                get
                {
                    return new Employee2OURoleAssignment.Operands(Employee2OURoleAssignment.Op.Oid_EmpId, this, false);
                }
            }
            
            public Employee2OURoleAssignment.Operands Employee2OURoleAssignmentOrNullByOid_EmpId
            {
                get
                {
                    return new Employee2OURoleAssignment.Operands(Employee2OURoleAssignment.Op.Oid_EmpId, this, true);
                }
            }
            
            public EmployeeExternalId.Operands EmployeeExternalIdByOid_EmpId
            {
                get
                {
                    return new EmployeeExternalId.Operands(EmployeeExternalId.Op.Oid_EmpId, this, false);
                }
            }
            
            public EmployeeExternalId.Operands EmployeeExternalIdOrNullByOid_EmpId
            {
                get
                {
                    return new EmployeeExternalId.Operands(EmployeeExternalId.Op.Oid_EmpId, this, true);
                }
            }
            
            public EmployeeGroupMembership.Operands EmployeeGroupMembershipByEmpId
            {
                get
                {
                    return new EmployeeGroupMembership.Operands(EmployeeGroupMembership.Op.EmpId, this, false);
                }
            }
            
            public EmployeeGroupMembership.Operands EmployeeGroupMembershipOrNullByEmpId
            {
                get
                {
                    return new EmployeeGroupMembership.Operands(EmployeeGroupMembership.Op.EmpId, this, true);
                }
            }
            
            public EmployeeHistory.Operands EmployeeHistoryByOid_EmpId
            {
                get
                {
                    return new EmployeeHistory.Operands(EmployeeHistory.Op.Oid_EmpId, this, false);
                }
            }
            
            public EmployeeHistory.Operands EmployeeHistoryOrNullByOid_EmpId
            {
                get
                {
                    return new EmployeeHistory.Operands(EmployeeHistory.Op.Oid_EmpId, this, true);
                }
            }
            
            public EmployeeProjectAssignment.Operands EmployeeProjectAssignmentByOid_EmpIdOperator
            {
                get
                {
                    // Chains to EmployeeProjectAssignment through its fk_oid_EmpIdOperator
                    // operand, with this instance recorded as the source.
                    return new EmployeeProjectAssignment.Operands(EmployeeProjectAssignment.Op.Oid_EmpIdOperatorId, this, false);
                }
            }
            
            public EmployeeProjectAssignment.Operands EmployeeProjectAssignmentOrNullByOid_EmpIdOperator
            {
                get
                {
                    return new EmployeeProjectAssignment.Operands(EmployeeProjectAssignment.Op.Oid_EmpIdOperatorId, this, true);
                }
            }
            
            public EmploymentOID.Operands EmploymentOIDByEmpId
            {
                get
                {
                    // Chains to EmploymentOID through its EmpId operand.
                    return new EmploymentOID.Operands(EmploymentOID.Op.EmpId, this, false);
                }
            }
            
            public EmploymentOID.Operands EmploymentOIDOrNullByEmpId
            {
                get
                {
                    return new EmploymentOID.Operands(EmploymentOID.Op.EmpId, this, true);
                }
            }
            
            public OUAdministrationMembership.Operands OUAdministrationMembershipByOid_EmpId
            {
                get
                {
                    return new OUAdministrationMembership.Operands(OUAdministrationMembership.Op.Oid_EmpId, this, false);
                }
            }
            
            public OUAdministrationMembership.Operands OUAdministrationMembershipOrNullByOid_EmpId
            {
                get
                {
                    return new OUAdministrationMembership.Operands(OUAdministrationMembership.Op.Oid_EmpId, this, true);
                }
            }
            
            public PersonnelLedgerRegistration.Operands PersonnelLedgerRegistrationByEmpId
            {
                get
                {
                    return new PersonnelLedgerRegistration.Operands(PersonnelLedgerRegistration.Op.EmpId, this, false);
                }
            }
            
            public PersonnelLedgerRegistration.Operands PersonnelLedgerRegistrationOrNullByEmpId
            {
                get
                {
                    return new PersonnelLedgerRegistration.Operands(PersonnelLedgerRegistration.Op.EmpId, this, true);
                }
            }
            
            public Project.Operands ProjectByOid_EmpIdOperator
            {
                get
                {
                    return new Project.Operands(Project.Op.Oid_EmpIdOperatorId, this, false);
                }
            }
            
            public Project.Operands ProjectOrNullByOid_EmpIdOperator
            {
                get
                {
                    return new Project.Operands(Project.Op.Oid_EmpIdOperatorId, this, true);
                }
            }
            
            public Registration.Operands RegistrationByEmpId
            {
                get
                {
                    return new Registration.Operands(Registration.Op.EmpId, this, false);
                }
            }
            
            public Registration.Operands RegistrationOrNullByEmpId
            {
                get
                {
                    return new Registration.Operands(Registration.Op.EmpId, this, true);
                }
            }
            
            public TimePlan.Operands TimePlanByEmployeeOID
            {
                get
                {
                    // Uses TimePlan's EmployeeOId operand, as the entity-side TimePlan collection
                    // does.
                    return new TimePlan.Operands(TimePlan.Op.EmployeeOId, this, false);
                }
            }
            
            public TimePlan.Operands TimePlanOrNullByEmployeeOID
            {
                get
                {
                    return new TimePlan.Operands(TimePlan.Op.EmployeeOId, this, true);
                }
            }
            
            public TimePlanEmployee.Operands TimePlanEmployeeByEmployeeOID
            {
                get
                {
                    return new TimePlanEmployee.Operands(TimePlanEmployee.Op.EmployeeOId, this, false);
                }
            }
            
            public TimePlanEmployee.Operands TimePlanEmployeeOrNullByEmployeeOID
            {
                get
                {
                    return new TimePlanEmployee.Operands(TimePlanEmployee.Op.EmployeeOId, this, true);
                }
            }
            
            public TimePlanFavorite.Operands TimePlanFavoriteByEmployeeOID
            {
                get
                {
                    return new TimePlanFavorite.Operands(TimePlanFavorite.Op.EmployeeOId, this, false);
                }
            }
            
            public TimePlanFavorite.Operands TimePlanFavoriteOrNullByEmployeeOID
            {
                get
                {
                    // Last of the reverse pairs; the operand property and the entity collection
                    // property for each related type use the same foreign-key operand.
                    return new TimePlanFavorite.Operands(TimePlanFavorite.Op.EmployeeOId, this, true);
                }
            }
            
            /// <summary>
            /// The copy is built only from relation, source and orNull, the three values the
            /// relation constructor takes.
            /// </summary>
            public override EntityOperands Clone()
            {
                // Chains made from the singleton Op pass through the three-argument constructor,
                // not the singleton one.
                return new EmployeeOID.Operands(this.relation, this.source, this.orNull);
            }
            
            /// <summary>
            /// Gets a copy of this operator instance with a filter applied.
            /// </summary>
            /// <param name="filter">A function that returns a JoinFilter instance to use</param>
            public EmployeeOID.Operands WithFilter(JoinFilter<EmployeeOID.Operands> filter)
            {
                // The copy is made first so the filter delegate receives the new instance and can
                // build its conditions from that copy's operands.
                EmployeeOID.Operands clone = new EmployeeOID.Operands(this.relation, this.source, this.orNull);
                // The filter is set on the copy, so the instance WithFilter was called on is not
                // changed by this call.
                clone.SetFilter(filter(clone));
                // Callers must use the returned copy; calling WithFilter without keeping the
                // result has no effect on later queries.
                return clone;
            }
            
            /// <summary>
            /// Gets a copy of this operator instance with a specific lock mode applied.
            /// </summary>
            /// <param name="lockHint">The type of lock hint</param>
            public EmployeeOID.Operands WithLock(TableLock lockHint)
            {
                // Same copy-then-change order as WithFilter, so the lock hint is placed on a new
                // instance.
                EmployeeOID.Operands clone = new EmployeeOID.Operands(this.relation, this.source, this.orNull);
                // The lock hint goes only to the copy; the source operand, including the shared
                // Op, is not passed to SetLockHint.
                clone.SetLockHint(lockHint);
                // As with WithFilter, the hint applies only to queries that use this returned
                // instance.
                return clone;
            }
        }
        #endregion
    }
}
