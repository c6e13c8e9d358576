using System;
using PRITANEX.Shared.Orm;
using System.Xml.Serialization;
using PRITANEX.Shared.Converters;
using System.Diagnostics;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Entities
{
    #region Generated DataEntity for table Schedule

    /// <summary>
    /// A schedule.
    /// </summary>
    [DataTableAttribute("TSSchedule")]
    public class Schedule : DataEntity
    {
        /// <summary>
        /// Gets operands associated with this instance.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            // Every instance returns the one shared static Op, so query building for this type
            // never allocates a new operand set per entity.
            return Op;
        }

        #region Generated Properties for columns

        /// <summary>
        /// Gets column name for Id property.
        /// </summary>
        public static string CName_pk_schedule { get { return "pk_schedule"; } }

        /// <summary>
        /// The unique ID of the schedule.
        /// </summary>
        [DataColumnAttribute("pk_schedule", 0, typeof(int?), IsIdentity = true)]
        public override int? Id
        {
            // Read-only, because the column is an identity; the database assigns the value on
            // insert and it stays null until the row is saved.
            get { return base.GetValue<int?>(0); }
        }

        /// <summary>
        /// Gets column name for RowVersion property.
        /// </summary>
        public static string CName_rowVersion { get { return "rowVersion"; } }

        /// <summary>
        /// The version number of the schedule.
        /// </summary>
        [DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion
        {
            // Read-only, because the column is marked as the row version; the ORM keeps it for
            // concurrency checks and callers never set it.
            get { return base.GetValue<int?>(1); }
        }

        /// <summary>
        /// Gets column name for ParentId property.
        /// </summary>
        public static string CName_fk_parent { get { return "fk_parent"; } }

        /// <summary>
        /// The ID of the parent schedule.
        /// </summary>
        [DataColumnAttribute("fk_parent", 2, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(Schedule))]
        public int? ParentId
        {
            // Ordinal 2 must match the index in the attribute above and the one used by Parent; if
            // they drift apart, the id and the related entity read different columns.
            get { return base.GetValue<int?>(2); }
            // Null means a top-level schedule with no parent, since the column is nullable.
            set { base.SetValue(2, value); }
        }

        /// <summary>
        /// Gets column name for Name property.
        /// </summary>
        public static string CName_name { get { return "name"; } }

        /// <summary>
        /// The name of the schedule.
        /// </summary>
        [DataColumnAttribute("name", 3, typeof(String), MaxLength=450)]
        public String Name
        {
            // The column allows at most 450 characters.
            get { return base.GetValue<String>(3); }
            set { base.SetValue(3, value); }
        }

        /// <summary>
        /// Gets column name for Valid property.
        /// </summary>
        public static string CName_valid { get { return "valid"; } }

        /// <summary>
        /// The intervals during which the schedule is valid.
        /// </summary>
        [DataColumnAttribute("valid", 4, typeof(String), MaxLength=1073741823, ValueConverterType = typeof(DateSetConverter))]
        public DateSet Valid
        {
            // The column is stored as text of up to 1073741823 characters and converted to and
            // from a DateSet by DateSetConverter on every get and set.
            get { return base.GetConvertedValue<DateSet>(4); }
            set { base.SetConvertedValue(4, value); }
        }

        /// <summary>
        /// Gets column name for IsShared property.
        /// </summary>
        public static string CName_isShared { get { return "isShared"; } }

        /// <summary>
        /// Whether or not the schedule is shared.
        /// </summary>
        [DataColumnAttribute("isShared", 5, typeof(bool))]
        public bool IsShared
        {
            get { return base.GetValue<bool>(5); }
            set { base.SetValue(5, value); }
        }

        /// <summary>
        /// Gets column name for ScheduleModel property.
        /// </summary>
        public static string CName_scheduleModel { get { return "scheduleModel"; } }

        /// <summary>
        /// The schedule model.
        /// </summary>
        [DataColumnAttribute("scheduleModel", 6, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<ScheduleModel>))]
        public ScheduleModel ScheduleModel
        {
            // The column is stored as an int and mapped to the ScheduleModel enum by
            // EnumEntityValueConverter.
            get { return base.GetConvertedValue<ScheduleModel>(6); }
            set { base.SetConvertedValue(6, value); }
        }

        /// <summary>
        /// Gets column name for IsHidden property.
        /// </summary>
        public static string CName_isHidden { get { return "isHidden"; } }

        /// <summary>
        /// Whether the schedule is hidden.
        /// </summary>
        [DataColumnAttribute("isHidden", 7, typeof(bool))]
        public bool IsHidden
        {
            get { return base.GetValue<bool>(7); }
            set { base.SetValue(7, value); }
        }

        #endregion Generated Properties for columns

        #region Generated Properties for parent relations

        /// <summary>
        /// A schedule.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Schedule Parent
        {
            // Uses the same ordinal 2 as ParentId, so setting Parent and setting ParentId write
            // the same foreign key.
            get { return base.GetRelatedValue<Schedule, Schedule.Operands>(2); }
            set { base.SetRelatedValue<Schedule>(2, value); }
        }

        #endregion Generated Properties for parent relations

        #region Generated Properties for child relations

        /// <summary>
        /// Employments referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<EmploymentOID> EmploymentOIDByScheduleAbsence
        {
            // A schedule can be referenced from many tables, and from some tables through more
            // than one column; each reverse collection is keyed by the foreign-key operand on the
            // child side.
            get { return base.GetRelatedValues<EmploymentOID, EmploymentOID.Operands>(EmploymentOID.Op.ScheduleAbsenceId); }
        }

        /// <summary>
        /// OnCalls referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<OnCall> OnCallByScheduleId
        {
            get { return base.GetRelatedValues<OnCall, OnCall.Operands>(OnCall.Op.ScheduleId); }
        }

        /// <summary>
        /// RegistrationReasons referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<RegistrationReason> RegistrationReasonBySubstitutionSchedule
        {
            get { return base.GetRelatedValues<RegistrationReason, RegistrationReason.Operands>(RegistrationReason.Op.SubstitutionScheduleId); }
        }

        /// <summary>
        /// ResourceMemberships referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ResourceMembership> ResourceMembershipByScheduleIdRegular
        {
            // ResourceMembership points at a schedule through two separate columns, so there are
            // two collections here, one for regular and one for supplemental.
            get { return base.GetRelatedValues<ResourceMembership, ResourceMembership.Operands>(ResourceMembership.Op.ScheduleIdRegularId); }
        }

        /// <summary>
        /// ResourceMemberships referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ResourceMembership> ResourceMembershipByScheduleIdSupplemental
        {
            get { return base.GetRelatedValues<ResourceMembership, ResourceMembership.Operands>(ResourceMembership.Op.ScheduleIdSupplementalId); }
        }

        /// <summary>
        /// Schedules referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Schedule> ScheduleByParent
        {
            // Child schedules are the ones whose ParentId equals this schedule's Id. This is the
            // reverse of Parent.
            get { return base.GetRelatedValues<Schedule, Schedule.Operands>(Schedule.Op.ParentId); }
        }

        /// <summary>
        /// Schedule2NamedDateSets referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Schedule2NamedDateSet> Schedule2NamedDateSetBySchedule
        {
            get { return base.GetRelatedValues<Schedule2NamedDateSet, Schedule2NamedDateSet.Operands>(Schedule2NamedDateSet.Op.ScheduleId); }
        }

        /// <summary>
        /// ScheduleEntrys referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ScheduleEntry> ScheduleEntryByParentSchedule
        {
            get { return base.GetRelatedValues<ScheduleEntry, ScheduleEntry.Operands>(ScheduleEntry.Op.ParentScheduleId); }
        }

        /// <summary>
        /// Scheduleexternalids referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ScheduleExternalId> ScheduleExternalIdBySchedule
        {
            get { return base.GetRelatedValues<ScheduleExternalId, ScheduleExternalId.Operands>(ScheduleExternalId.Op.ScheduleId); }
        }

        /// <summary>
        /// ScheduleSwaps referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ScheduleSwap> ScheduleSwapByScheduleIdRegular
        {
            get { return base.GetRelatedValues<ScheduleSwap, ScheduleSwap.Operands>(ScheduleSwap.Op.ScheduleIdRegularId); }
        }

        /// <summary>
        /// ScheduleSwaps referring to this schedule
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ScheduleSwap> ScheduleSwapByScheduleIdSupplemental
        {
            get { return base.GetRelatedValues<ScheduleSwap, ScheduleSwap.Operands>(ScheduleSwap.Op.ScheduleIdSupplementalId); }
        }

        #endregion Generated Properties for child relations

        #region Generated Operands class for Schedule

        /// <summary>
        /// Represents Schedule, that can be used to create filters and orders.
        /// </summary>
        public class Operands : EntityOperands
        {
            /// <summary>
            /// Initializes a new instance of the Operands class.
            /// </summary>
            public Operands()
                : this(false)
            {
            }

            #region Generated Operand-based relation constructors

            /// <summary>
            /// The isSingleton constructor is for the static Op only. Other callers use the public
            /// constructors.
            /// </summary>
            internal Operands(bool isSingleton)
                : base(typeof(Schedule), isSingleton)
            {
            }

            /// <summary>
            /// Initializes a new instance of the Operands class, representing Schedule, with a relation to a source operand.
            /// </summary>
            /// <param name="relation">Table that holds the relation.</param>
            /// <param name="source">Relation operand.</param>
            /// <param name="orNull">Whether to combine relational filter with "or isnull" on source table.</param>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(Schedule), relation, source, orNull)
            {
            }

            #endregion Generated Operand-based relation constructors

            #region Generated CreateEntity and CreateRelatedCollection

            /// <summary>
            /// Creates a new entity associated with this Operands type.
            /// </summary>
            public override DataEntity CreateEntity()
            {
                return new Schedule();
            }

            /// <summary>
            /// Creates a new related collection associated with this Operands type.
            /// </summary>
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<Schedule>();
            }

            #endregion Generated CreateEntity and CreateRelatedCollection

            #region Generated Properties for columns

            /// <summary>
            /// Gets operand associated with ParentId property.
            /// </summary>
            public PropertyOperand ParentId { get { return GetProperty(2); } }

            /// <summary>
            /// Gets operand associated with Name property.
            /// </summary>
            public PropertyOperand Name { get { return GetProperty(3); } }

            /// <summary>
            /// Gets operand associated with Valid property.
            /// </summary>
            public PropertyOperand Valid { get { return GetProperty(4); } }

            /// <summary>
            /// Gets operand associated with IsShared property.
            /// </summary>
            public PropertyOperand IsShared { get { return GetProperty(5); } }

            /// <summary>
            /// Gets operand associated with ScheduleModel property.
            /// </summary>
            public PropertyOperand ScheduleModel { get { return GetProperty(6); } }

            /// <summary>
            /// Gets operand associated with IsHidden property.
            /// </summary>
            public PropertyOperand IsHidden { get { return GetProperty(7); } }

            #endregion Generated Properties for columns

            #region Generated Properties for relations

            /// <summary>
            /// A schedule.
            /// </summary>
            public Schedule.Operands Parent
            {
                // A source of null with orNull false gives an inner relation: only rows that have
                // a parent match.
                get { return new Schedule.Operands(this.GetProperty(2), null, false); }
            }

            /// <summary>
            /// A schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public Schedule.Operands ParentOrNull
            {
                // orNull true adds "or isnull" to the relational filter, so schedules without a
                // parent are kept as well.
                get { return new Schedule.Operands(this.GetProperty(2), null, true); }
            }

            #region Generated reverse relations

            /// <summary>
            /// EmploymentOID referring to this schedule
            /// </summary>
            public EmploymentOID.Operands EmploymentOIDByScheduleAbsence
            {
                // Passing this as the source ties the child operands to the current filter and
                // relation chain, so filters compose across the join.
                get { return new EmploymentOID.Operands(EmploymentOID.Op.ScheduleAbsenceId, this, false); }
            }

            /// <summary>
            /// EmploymentOID referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public EmploymentOID.Operands EmploymentOIDOrNullByScheduleAbsence
            {
                get { return new EmploymentOID.Operands(EmploymentOID.Op.ScheduleAbsenceId, this, true); }
            }

            /// <summary>
            /// OnCall referring to this schedule
            /// </summary>
            public OnCall.Operands OnCallByScheduleId
            {
                get { return new OnCall.Operands(OnCall.Op.ScheduleId, this, false); }
            }

            /// <summary>
            /// OnCall referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public OnCall.Operands OnCallOrNullByScheduleId
            {
                get { return new OnCall.Operands(OnCall.Op.ScheduleId, this, true); }
            }

            /// <summary>
            /// RegistrationReason referring to this schedule
            /// </summary>
            public RegistrationReason.Operands RegistrationReasonBySubstitutionSchedule
            {
                get { return new RegistrationReason.Operands(RegistrationReason.Op.SubstitutionScheduleId, this, false); }
            }

            /// <summary>
            /// RegistrationReason referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public RegistrationReason.Operands RegistrationReasonOrNullBySubstitutionSchedule
            {
                get { return new RegistrationReason.Operands(RegistrationReason.Op.SubstitutionScheduleId, this, true); }
            }

            /// <summary>
            /// ResourceMembership referring to this schedule
            /// </summary>
            public ResourceMembership.Operands ResourceMembershipByScheduleIdRegular
            {
                get { return new ResourceMembership.Operands(ResourceMembership.Op.ScheduleIdRegularId, this, false); }
            }

            /// <summary>
            /// ResourceMembership referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public ResourceMembership.Operands ResourceMembershipOrNullByScheduleIdRegular
            {
                get { return new ResourceMembership.Operands(ResourceMembership.Op.ScheduleIdRegularId, this, true); }
            }

            /// <summary>
            /// ResourceMembership referring to this schedule
            /// </summary>
            public ResourceMembership.Operands ResourceMembershipByScheduleIdSupplemental
            {
                get { return new ResourceMembership.Operands(ResourceMembership.Op.ScheduleIdSupplementalId, this, false); }
            }

            /// <summary>
            /// ResourceMembership referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public ResourceMembership.Operands ResourceMembershipOrNullByScheduleIdSupplemental
            {
                get { return new ResourceMembership.Operands(ResourceMembership.Op.ScheduleIdSupplementalId, this, true); }
            }

            /// <summary>
            /// Schedule referring to this schedule
            /// </summary>
            public Schedule.Operands ScheduleByParent
            {
                get { return new Schedule.Operands(Schedule.Op.ParentId, this, false); }
            }

            /// <summary>
            /// Schedule referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public Schedule.Operands ScheduleOrNullByParent
            {
                get { return new Schedule.Operands(Schedule.Op.ParentId, this, true); }
            }

            /// <summary>
            /// Schedule2NamedDateSet referring to this schedule
            /// </summary>
            public Schedule2NamedDateSet.Operands Schedule2NamedDateSetBySchedule
            {
                get { return new Schedule2NamedDateSet.Operands(Schedule2NamedDateSet.Op.ScheduleId, this, false); }
            }

            /// <summary>
            /// Schedule2NamedDateSet referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public Schedule2NamedDateSet.Operands Schedule2NamedDateSetOrNullBySchedule
            {
                get { return new Schedule2NamedDateSet.Operands(Schedule2NamedDateSet.Op.ScheduleId, this, true); }
            }

            /// <summary>
            /// ScheduleEntry referring to this schedule
            /// </summary>
            public ScheduleEntry.Operands ScheduleEntryByParentSchedule
            {
                get { return new ScheduleEntry.Operands(ScheduleEntry.Op.ParentScheduleId, this, false); }
            }

            /// <summary>
            /// ScheduleEntry referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public ScheduleEntry.Operands ScheduleEntryOrNullByParentSchedule
            {
                get { return new ScheduleEntry.Operands(ScheduleEntry.Op.ParentScheduleId, this, true); }
            }

            /// <summary>
            /// Scheduleexternalid referring to this schedule
            /// </summary>
            public ScheduleExternalId.Operands ScheduleExternalIdBySchedule
            {
                get { return new ScheduleExternalId.Operands(ScheduleExternalId.Op.ScheduleId, this, false); }
            }

            /// <summary>
            /// Scheduleexternalid referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public ScheduleExternalId.Operands ScheduleExternalIdOrNullBySchedule
            {
                get { return new ScheduleExternalId.Operands(ScheduleExternalId.Op.ScheduleId, this, true); }
            }

            /// <summary>
            /// ScheduleSwap referring to this schedule
            /// </summary>
            public ScheduleSwap.Operands ScheduleSwapByScheduleIdRegular
            {
                get { return new ScheduleSwap.Operands(ScheduleSwap.Op.ScheduleIdRegularId, this, false); }
            }

            /// <summary>
            /// ScheduleSwap referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public ScheduleSwap.Operands ScheduleSwapOrNullByScheduleIdRegular
            {
                get { return new ScheduleSwap.Operands(ScheduleSwap.Op.ScheduleIdRegularId, this, true); }
            }

            /// <summary>
            /// ScheduleSwap referring to this schedule
            /// </summary>
            public ScheduleSwap.Operands ScheduleSwapByScheduleIdSupplemental
            {
                get { return new ScheduleSwap.Operands(ScheduleSwap.Op.ScheduleIdSupplementalId, this, false); }
            }

            /// <summary>
            /// ScheduleSwap referring to this schedule. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public ScheduleSwap.Operands ScheduleSwapOrNullByScheduleIdSupplemental
            {
                get { return new ScheduleSwap.Operands(ScheduleSwap.Op.ScheduleIdSupplementalId, this, true); }
            }

            #endregion Generated reverse relations

            #endregion Generated Properties for relations

            /// <summary>
            /// Gets a new instance representing this Operands.
            /// </summary>
            public override EntityOperands Clone()
            {
                // The clone is built from relation, source and orNull only. Nothing else on this
                // instance is passed to the constructor.
                return new Schedule.Operands(relation, source, orNull);
            }

            /// <summary>
            /// Creates a clone of this operand with an added where filter.
            /// </summary>
            /// <param name="filter">Filter operator.</param>
            public new Schedule.Operands WithFilter(JoinFilter<Schedule.Operands> filter)
            {
                // The filter is applied to a fresh clone, so the shared static Op is never changed
                // by building a query.
                var clone = new Schedule.Operands(relation, source, orNull);
                // The delegate receives the clone, so any operand it uses comes from the same
                // instance that takes the filter.
                clone.SetFilter(filter(clone));
                return clone;
            }

            /// <summary>
            /// Creates a clone of this operand with a lock hint. Used to affect how sql is generated.
            /// </summary>
            /// <param name="lockHint">Lock hint operand.</param>
            public new Schedule.Operands WithLock(TableLock lockHint)
            {
                // Works like WithFilter: the lock hint goes on a clone and never changes the
                // shared instance.
                var clone = new Schedule.Operands(relation, source, orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }

        #endregion Generated Operands class for Schedule

        /// <summary>
        /// Static operands, provide a minimal GC burden.
        /// </summary>
        public static readonly Schedule.Operands Op = new Schedule.Operands(true);
    }

    #endregion Generated DataEntity for table Schedule
}
