namespace LanvoTo.Entities
{
    using PRITANEX.Shared.Orm;
    using System.Diagnostics;

    /// <summary>
    /// Maps the TSEmployeeProjectAssignment table, which links an employee to a project. As in the
    /// other entity, every ordinal must match across the attributes, the GetValue and SetValue
    /// calls, and GetProperty.
    /// </summary>
    [PRITANEX.Shared.Orm.DataTableAttribute("TSEmployeeProjectAssignment")]
    public class EmployeeProjectAssignment : DataEntity
    {
        #region Column definitions
        /// <summary>
        /// Surrogate identity key, read-only in code. Nothing here stops the same employee and
        /// project pair from being stored twice.
        /// </summary>
        [DataColumn("pk", 0, typeof(System.Int32?), IsIdentity = true)]
        public override System.Nullable<System.Int32> Id
        {
            get
            {
                return GetValue<System.Int32?>(0);
            }
        }
        public static string CName_pk { get { return "pk"; } }
        
        
        
        [DataColumn("rowVersion", 1, typeof(System.Int32?), IsRowVersion = true)]
        public override System.Nullable<System.Int32> RowVersion
        {
            get
            {
                return GetValue<System.Int32?>(1);
            }
        }
        public static string CName_rowVersion { get { return "rowVersion"; } }
        
        
        
        /// <summary>
        /// Non-nullable int with no IsNullable flag, so every assignment must name an employee.
        /// Before the setter is called, an unset value reads as whatever GetValue&lt;int&gt;
        /// returns for an empty slot.
        /// </summary>
        [DataColumn("fk_oid_EmpIdOperator", 2, typeof(System.Int32), IsForeign = true, ForeignType = typeof(EmployeeOID))]
        public int Oid_EmpIdOperatorId
        {
            get
            {
                return GetValue<int>(2);
            }
            set
            {
                SetValue(2, value);
            }
        }
        public static string CName_fk_oid_EmpIdOperator { get { return "fk_oid_EmpIdOperator"; } }
        
        
        
        /// <summary>
        /// Also required. The Project relation below shares ordinal 3, so setting Project or
        /// ProjectId changes the same key.
        /// </summary>
        [DataColumn("fk_project", 3, typeof(System.Int32), IsForeign = true, ForeignType = typeof(Project))]
        public int ProjectId
        {
            get
            {
                return GetValue<int>(3);
            }
            set
            {
                SetValue(3, value);
            }
        }
        public static string CName_fk_project { get { return "fk_project"; } }
        
        
        #endregion
        
        #region Relations
        /// <summary>
        /// Navigation over ordinal 2. Setting it to a different employee rewrites
        /// Oid_EmpIdOperatorId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EmployeeOID Oid_EmpIdOperator
        {
            get
            {
                return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(2);
            }
            set
            {
                SetRelatedValue(2, value);
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Project Project
        {
            get
            {
                return GetRelatedValue<Project, Project.Operands>(3);
            }
            set
            {
                SetRelatedValue(3, value);
            }
        }
        #endregion
        
        #region Operators
        /// <summary>
        /// Returns the shared root operand for this type.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }
        
        /// <summary>
        /// Gets an instance of the operator type, that allows operations on the entity type without specifying a relation.
        /// </summary>
        public static readonly Operands Op = new Operands(isSingleton: true);
        
        /// <summary>
        /// Type for representing operations that apply to the EmployeeProjectAssignment entity type.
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
                    base(typeof(EmployeeProjectAssignment), isSingleton)
            {
            }
            
            /// <summary>
            /// Creates a new instance that represents a relation to the current entity over the specified property operand
            /// </summary>
            /// <param name="relation">The property (relation) to use</param>
            /// <param name="source">The operator which the relation originates from</param>
            /// <param name="orNull">Specify true to include orNull relations</param>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : 
                    base(typeof(EmployeeProjectAssignment), relation, source, orNull)
            {
            }
            
            public override DataEntity CreateEntity()
            {
                return new EmployeeProjectAssignment();
            }
            
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<EmployeeProjectAssignment>();
            }
            
            public PRITANEX.Shared.Orm.PropertyOperand Oid_EmpIdOperatorId
            {
                get
                {
                    return this.GetProperty(2);
                }
            }
            
            public PRITANEX.Shared.Orm.PropertyOperand ProjectId
            {
                get
                {
                    return this.GetProperty(3);
                }
            }
            
            /// <summary>
            /// Joins to the employee through this row's own column, so the source is null. The
            /// OrNull form keeps assignment rows whose join finds no employee.
            /// </summary>
            public EmployeeOID.Operands Oid_EmpIdOperator
            {
                get
                {
                    return new EmployeeOID.Operands(this.GetProperty(2), null, false);
                }
            }
            
            public EmployeeOID.Operands Oid_EmpIdOperatorOrNull
            {
                get
                {
                    return new EmployeeOID.Operands(this.GetProperty(2), null, true);
                }
            }
            
            public Project.Operands Project
            {
                get
                {
                    return new Project.Operands(this.GetProperty(3), null, false);
                }
            }
            
            public Project.Operands ProjectOrNull
            {
                get
                {
                    return new Project.Operands(this.GetProperty(3), null, true);
                }
            }
            
            public override EntityOperands Clone()
            {
                return new EmployeeProjectAssignment.Operands(this.relation, this.source, this.orNull);
            }
            
            /// <summary>
            /// Gets a copy of this operator instance with a filter applied.
            /// </summary>
            /// <param name="filter">A function that returns a JoinFilter instance to use</param>
            public EmployeeProjectAssignment.Operands WithFilter(JoinFilter<EmployeeProjectAssignment.Operands> filter)
            {
                EmployeeProjectAssignment.Operands clone = new EmployeeProjectAssignment.Operands(this.relation, this.source, this.orNull);
                clone.SetFilter(filter(clone));
                return clone;
            }
            
            /// <summary>
            /// Gets a copy of this operator instance with a specific lock mode applied.
            /// </summary>
            /// <param name="lockHint">The type of lock hint</param>
            public EmployeeProjectAssignment.Operands WithLock(TableLock lockHint)
            {
                EmployeeProjectAssignment.Operands clone = new EmployeeProjectAssignment.Operands(this.relation, this.source, this.orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }
        #endregion
    }
}
