/*
 * Maps four database tables onto entity classes that read and write row values by column ordinal
 * through the shared data-entity base. Each entity pairs with a nested Operands class that exposes
 * the same ordinals as PropertyOperand objects for building queries, plus a static singleton Op
 * that GetOperands hands back. Foreign-key columns appear twice: as a raw id property and as a
 * related-entity property keyed on the same ordinal. Reverse relations appear as related
 * collections tied to the child's foreign-key operand, and the Operands navigation properties
 * chain new Operands onto a relation so joins can be composed across these entities.
 */
namespace LanvoTo.Entities {
    using System;
    using System.Diagnostics;
    using PRITANEX.Shared.Orm;
    using PRITANEX.Shared.DateSet;
    using PRITANEX.Shared.Converters;

    /// <summary>
    /// A named date set row. The ordinal in each DataColumn attribute must equal the index passed
    /// to GetValue, SetValue and the converted accessors, and to GetProperty in Operands, because
    /// every side addresses columns only by that number.
    /// </summary>
    [DataTable("TSNamedDateSet")]
    public class NamedDateSet : DataEntity {
        /// <summary>
        /// Returns the shared singleton rather than a new instance, so every NamedDateSet gives the
        /// base class the same Operands object.
        /// </summary>
        protected override EntityOperands GetOperands() => Op;
        /// <summary>
        /// The new modifier hides the base class's Op member. The singleton constructor is
        /// internal, so code outside the assembly can only build non-singleton Operands.
        /// </summary>
        public new static readonly Operands Op = new Operands(isSingleton: true);
        /// <summary>
        /// Column-name constants repeat the strings in the DataColumn attributes, so renaming a
        /// column means changing both.
        /// </summary>
        public static string CName_pk_Dateset { get { return "pk_Dateset"; } }

        /// <summary>
        /// Identity and row-version columns have getters only, so their values are read back and
        /// never assigned through the entity.
        /// </summary>
        [DataColumn("pk_Dateset", 0, data_type: typeof (int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return "rowVersion"; } }

        [DataColumn("rowVersion", 1, data_type: typeof (int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_name { get { return "name"; } }

        [DataColumn("name", 2, data_type: typeof (string), MaxLength = 450)]
        public string Name { get { return GetValue<string>(2); } set { SetValue(2, value); } }

        public static string CName_dateSet { get { return "dateSet"; } }

        /// <summary>
        /// Stored as a string column. DateSetConverter turns it into a DateSet on read and back
        /// into the column value on write, which is why the converted accessors are used instead of
        /// GetValue and SetValue.
        /// </summary>
        [DataColumn("dateSet", 3, data_type: typeof (string), MaxLength = 1073741823, ValueConverterType = typeof (DateSetConverter))]
        public DateSet DateSet { get { return GetConvertedValue<DateSet>(3); } set { SetConvertedValue(3, value); } }

        public static string CName_isDeleted { get { return "isDeleted"; } }

        [DataColumn("isDeleted", 4, data_type: typeof (bool))]
        public bool IsDeleted { get { return GetValue<bool>(4); } set { SetValue(4, value); } }

        public static string CName_category { get { return "category"; } }

        /// <summary>
        /// Stored as an int column and exposed as DateSetCategory through the generic enum
        /// converter.
        /// </summary>
        [DataColumn("category", 5, data_type: typeof (int), ValueConverterType = typeof (EnumEntityValueConverter<DateSetCategory>))]
        public DateSetCategory Category { get { return GetConvertedValue<DateSetCategory>(5); } set { SetConvertedValue(5, value); } }

        /// <summary>
        /// Reverse relation that collects link rows whose DatesetId operand refers to this set.
        /// DebuggerBrowsable Never keeps it out of the debugger's variable windows, as it does for
        /// every relation property below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<RalnerelInstance2NamedDateSet> RalnerelInstance2NamedDateSetByDateset { get { return GetRelatedValues<RalnerelInstance2NamedDateSet, RalnerelInstance2NamedDateSet.Operands>(RalnerelInstance2NamedDateSet.Op.DatesetId); } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Contract2NamedDateSet> Contract2NamedDateSetByDateset { get { return GetRelatedValues<Contract2NamedDateSet, Contract2NamedDateSet.Operands>(Contract2NamedDateSet.Op.DatesetId); } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<NamedDateSetExternalId> NamedDateSetExternalIdByNamedDateSet { get { return GetRelatedValues<NamedDateSetExternalId, NamedDateSetExternalId.Operands>(NamedDateSetExternalId.Op.NamedDateSetId); } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Schedule2NamedDateSet> Schedule2NamedDateSetByDateset { get { return GetRelatedValues<Schedule2NamedDateSet, Schedule2NamedDateSet.Operands>(Schedule2NamedDateSet.Op.DatesetId); } }

        /// <summary>
        /// Query-side mirror of NamedDateSet. Each PropertyOperand comes from GetProperty with the
        /// same ordinal as the entity column, and each navigation property returns Operands for a
        /// related table.
        /// </summary>
        public class Operands :
                EntityOperands {
            /// <summary>
            /// A public parameterless instance is never a singleton. Only the static Op goes
            /// through the internal overload with true.
            /// </summary>
            public Operands() : this(isSingleton: false) { }
            internal Operands(bool isSingleton) : base(typeof (NamedDateSet), isSingleton) { }
            /// <summary>
            /// Builds Operands reached through a join. relation is the linking column operand,
            /// source is the Operands the join starts from, and orNull is passed to the base
            /// unchanged; the OrNull navigation variants set it to true.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(NamedDateSet), relation, source, orNull) { }

            /// <summary>
            /// Returns an empty NamedDateSet, so whoever holds this Operands gets the matching
            /// entity type.
            /// </summary>
            public override DataEntity CreateEntity() { return new NamedDateSet(); }

            public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<NamedDateSet>(); }

            /// <summary>
            /// Ordinals 0 and 1, the identity and row-version columns, have no named operand here.
            /// </summary>
            public PropertyOperand Name { get { return GetProperty(2); } }
            public PropertyOperand DateSet { get { return GetProperty(3); } }
            public PropertyOperand IsDeleted { get { return GetProperty(4); } }
            public PropertyOperand Category { get { return GetProperty(5); } }

            /// <summary>
            /// Reverse join: the child's DatesetId operand is the relation and this Operands is the
            /// source. The OrNull twin on the next line differs only by passing true.
            /// </summary>
            public RalnerelInstance2NamedDateSet.Operands RalnerelInstance2NamedDateSetByDateset { get { return new RalnerelInstance2NamedDateSet.Operands(RalnerelInstance2NamedDateSet.Op.DatesetId, this, false); } }
            public RalnerelInstance2NamedDateSet.Operands RalnerelInstance2NamedDateSetOrNullByDateset { get { return new RalnerelInstance2NamedDateSet.Operands(RalnerelInstance2NamedDateSet.Op.DatesetId, this, true); } }

            public Contract2NamedDateSet.Operands Contract2NamedDateSetByDateset { get { return new Contract2NamedDateSet.Operands(Contract2NamedDateSet.Op.DatesetId, this, false); } }
            public Contract2NamedDateSet.Operands Contract2NamedDateSetOrNullByDateset { get { return new Contract2NamedDateSet.Operands(Contract2NamedDateSet.Op.DatesetId, this, true); } }

            public NamedDateSetExternalId.Operands NamedDateSetExternalIdByNamedDateSet { get { return new NamedDateSetExternalId.Operands(NamedDateSetExternalId.Op.NamedDateSetId, this, false); } }
            public NamedDateSetExternalId.Operands NamedDateSetExternalIdOrNullByNamedDateSet { get { return new NamedDateSetExternalId.Operands(NamedDateSetExternalId.Op.NamedDateSetId, this, true); } }

            public Schedule2NamedDateSet.Operands Schedule2NamedDateSetByDateset { get { return new Schedule2NamedDateSet.Operands(Schedule2NamedDateSet.Op.DatesetId, this, false); } }
            public Schedule2NamedDateSet.Operands Schedule2NamedDateSetOrNullByDateset { get { return new Schedule2NamedDateSet.Operands(Schedule2NamedDateSet.Op.DatesetId, this, true); } }

            /// <summary>
            /// Clone, WithFilter and WithLock each copy relation, source and orNull into a new
            /// Operands, leaving this instance untouched, even when it is the shared Op.
            /// </summary>
            public override EntityOperands Clone() { return new Operands(this.relation, this.source, this.orNull); }
            /// <summary>
            /// The filter delegate receives the new copy, so any operands it reads belong to that
            /// copy. Its result is stored on the copy through SetFilter.
            /// </summary>
            public new Operands WithFilter(JoinFilter<Operands> filter) { var op = new Operands(this.relation, this.source, this.orNull); op.SetFilter(filter(op)); return op; }
            /// <summary>
            /// The lock hint is set only on the returned copy, so it never leaks into the singleton
            /// or other queries.
            /// </summary>
            public new Operands WithLock(TableLock lockHint) { var op = new Operands(this.relation, this.source, this.orNull); op.SetLockHint(lockHint); return op; }
        }
    }

    /// <summary>
    /// Links a NamedDateSet to an identifier in an external system. Both foreign keys are
    /// non-nullable ints, and ExternalId holds at most 50 characters.
    /// </summary>
    [DataTable("TSNamedDateSetExternalId")]
    public class NamedDateSetExternalId : DataEntity, IExternalIdentifierEntity {
        protected override EntityOperands GetOperands() => Op;
        public new static readonly Operands Op = new Operands(isSingleton: true);
        public static string CName_pk_map { get { return "pk_map"; } }

        [DataColumn("pk_map", 0, data_type: typeof (int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return "rowVersion"; } }

        [DataColumn("rowVersion", 1, data_type: typeof (int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_fk_externalSystem { get { return "fk_externalSystem"; } }

        /// <summary>
        /// Raw foreign key at ordinal 2. The ExternalSystem property below reads and writes the
        /// same ordinal, so the two stay in step.
        /// </summary>
        [DataColumn("fk_externalSystem", 2, data_type: typeof (int), IsForeign = true, ForeignType = typeof (ExternalSystem))]
        public int ExternalSystemId { get { return GetValue<int>(2); } set { SetValue(2, value); } }

        public static string CName_externalId { get { return "externalId"; } }

        [DataColumn("externalId", 3, data_type: typeof (string), MaxLength = 50)]
        public string ExternalId { get { return GetValue<string>(3); } set { SetValue(3, value); } }

        public static string CName_fk_NamedDateSet { get { return "fk_NamedDateSet"; } }

        /// <summary>
        /// Foreign key at ordinal 4. It is the operand that NamedDateSet's reverse collection and
        /// join use to find these rows.
        /// </summary>
        [DataColumn("fk_NamedDateSet", 4, data_type: typeof (int), IsForeign = true, ForeignType = typeof (NamedDateSet))]
        public int NamedDateSetId { get { return GetValue<int>(4); } set { SetValue(4, value); } }

        /// <summary>
        /// Forward relation resolved from the ordinal 2 key. Its setter goes through
        /// SetRelatedValue on that ordinal rather than through SetValue.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ExternalSystem ExternalSystem { get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); } set { SetRelatedValue<ExternalSystem>(2, value); } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NamedDateSet NamedDateSet { get { return GetRelatedValue<NamedDateSet, NamedDateSet.Operands>(4); } set { SetRelatedValue<NamedDateSet>(4, value); } }

        /// <summary>
        /// Implements IExternalIdentifierOperands to match the entity's IExternalIdentifierEntity.
        /// </summary>
        public class Operands :
                EntityOperands,
                IExternalIdentifierOperands {
            public Operands() : this(isSingleton: false) { }
            internal Operands(bool isSingleton) : base(typeof (NamedDateSetExternalId), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(NamedDateSetExternalId), relation, source, orNull) { }

            public override DataEntity CreateEntity() { return new NamedDateSetExternalId(); }

            public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<NamedDateSetExternalId>(); }

            public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }
            public PropertyOperand ExternalId { get { return GetProperty(3); } }
            public PropertyOperand NamedDateSetId { get { return GetProperty(4); } }

            /// <summary>
            /// Forward join: the local foreign-key operand is the relation and the source is null,
            /// unlike the reverse joins in NamedDateSet.Operands, which pass this.
            /// </summary>
            public ExternalSystem.Operands ExternalSystem { get { return new ExternalSystem.Operands(GetProperty(2), null, false); } }
            public ExternalSystem.Operands ExternalSystemOrNull { get { return new ExternalSystem.Operands(GetProperty(2), null, true); } }

            public NamedDateSet.Operands NamedDateSet { get { return new NamedDateSet.Operands(GetProperty(4), null, false); } }
            public NamedDateSet.Operands NamedDateSetOrNull { get { return new NamedDateSet.Operands(GetProperty(4), null, true); } }

            /// <summary>
            /// Same copy-on-change pattern as NamedDateSet.Operands. Each call returns a fresh
            /// Operands with the same relation, source and orNull.
            /// </summary>
            public override EntityOperands Clone() { return new Operands(this.relation, this.source, this.orNull); }
            public new Operands WithFilter(JoinFilter<Operands> filter) { var op = new Operands(this.relation, this.source, this.orNull); op.SetFilter(filter(op)); return op; }
            public new Operands WithLock(TableLock lockHint) { var op = new Operands(this.relation, this.source, this.orNull); op.SetLockHint(lockHint); return op; }
        }
    }

    /// <summary>
    /// A timestamped text note that points at one ResourceMembershipOID row through the ordinal 2
    /// foreign key.
    /// </summary>
    [DataTable("TSNote")]
    public class Note : DataEntity {
        protected override EntityOperands GetOperands() => Op;
        public new static readonly Operands Op = new Operands(isSingleton: true);
        public static string CName_pk { get { return "pk"; } }

        [DataColumn("pk", 0, data_type: typeof (int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return "rowVersion"; } }

        [DataColumn("rowVersion", 1, data_type: typeof (int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_fk_oid_ResourceMembershipId { get { return "fk_oid_ResourceMembershipId"; } }

        [DataColumn("fk_oid_ResourceMembershipId", 2, data_type: typeof (int), IsForeign = true, ForeignType = typeof (ResourceMembershipOID))]
        public int Oid_ResourceMembershipId { get { return GetValue<int>(2); } set { SetValue(2, value); } }

        public static string CName_dateTime { get { return "dateTime"; } }

        /// <summary>
        /// Stored as an int column and converted to and from DateTime by NullableDateTimeConverter
        /// through the converted accessors.
        /// </summary>
        [DataColumn("dateTime", 3, data_type: typeof (int), ValueConverterType = typeof (NullableDateTimeConverter))]
        public DateTime DateTime { get { return GetConvertedValue<DateTime>(3); } set { SetConvertedValue(3, value); } }

        public static string CName_note { get { return "note"; } }

        /// <summary>
        /// The property is called NoteValue because C# does not allow a member to share the name of
        /// its enclosing class Note.
        /// </summary>
        [DataColumn("note", 4, data_type: typeof (string), MaxLength = 1073741823)]
        public string NoteValue { get { return GetValue<string>(4); } set { SetValue(4, value); } }

        /// <summary>
        /// Related ResourceMembershipOID on ordinal 2, the same column as Oid_ResourceMembershipId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceMembershipOID Oid_ResourceMembership { get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(2); } set { SetRelatedValue<ResourceMembershipOID>(2, value); } }

        public class Operands :
                EntityOperands {
            public Operands() : this(isSingleton: false) { }
            internal Operands(bool isSingleton) : base(typeof (Note), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(Note), relation, source, orNull) { }

            public override DataEntity CreateEntity() { return new Note(); }

            public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<Note>(); }

            public PropertyOperand Oid_ResourceMembershipId { get { return GetProperty(2); } }
            public PropertyOperand DateTime { get { return GetProperty(3); } }
            /// <summary>
            /// The operand keeps the entity property name NoteValue, while the column stays "note".
            /// </summary>
            public PropertyOperand NoteValue { get { return GetProperty(4); } }

            /// <summary>
            /// Forward join from the note's foreign key with a null source. The OrNull form passes
            /// true for orNull.
            /// </summary>
            public ResourceMembershipOID.Operands Oid_ResourceMembership { get { return new ResourceMembershipOID.Operands(GetProperty(2), null, false); } }
            public ResourceMembershipOID.Operands Oid_ResourceMembershipOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(2), null, true); } }

            /// <summary>
            /// Copy-on-change helpers. WithFilter hands the new copy to the delegate before storing
            /// the filter, and WithLock sets the hint only on the copy.
            /// </summary>
            public override EntityOperands Clone() { return new Operands(this.relation, this.source, this.orNull); }
            public new Operands WithFilter(JoinFilter<Operands> filter) { var op = new Operands(this.relation, this.source, this.orNull); op.SetFilter(filter(op)); return op; }
            public new Operands WithLock(TableLock lockHint) { var op = new Operands(this.relation, this.source, this.orNull); op.SetLockHint(lockHint); return op; }
        }
    }

    /// <summary>
    /// Ties a ResourceMembershipOID row to a Schedule row over a From–To span. Both foreign keys
    /// are non-nullable ints.
    /// </summary>
    [DataTable("TSOnCall")]
    public class OnCall : DataEntity {
        protected override EntityOperands GetOperands() => Op;
        public new static readonly Operands Op = new Operands(isSingleton: true);
        public static string CName_pk_OnCallId { get { return "pk_OnCallId"; } }

        [DataColumn("pk_OnCallId", 0, data_type: typeof (int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return "rowVersion"; } }

        [DataColumn("rowVersion", 1, data_type: typeof (int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_fk_ResourceMembershipOID { get { return "fk_ResourceMembershipOID"; } }

        /// <summary>
        /// Foreign key at ordinal 2, shared with the ResourceMembershipO related property below.
        /// </summary>
        [DataColumn("fk_ResourceMembershipOID", 2, data_type: typeof (int), IsForeign = true, ForeignType = typeof (ResourceMembershipOID))]
        public int ResourceMembershipOId { get { return GetValue<int>(2); } set { SetValue(2, value); } }

        public static string CName_fk_ScheduleId { get { return "fk_ScheduleId"; } }

        /// <summary>
        /// Foreign key at ordinal 3, shared with the Schedule related property below.
        /// </summary>
        [DataColumn("fk_ScheduleId", 3, data_type: typeof (int), IsForeign = true, ForeignType = typeof (Schedule))]
        public int ScheduleId { get { return GetValue<int>(3); } set { SetValue(3, value); } }

        public static string CName_From { get { return "From"; } }

        /// <summary>
        /// From and To are nullable int columns converted to DateTime by NullableDateTimeConverter.
        /// What a null column gives back through the non-nullable DateTime property depends on that
        /// converter.
        /// </summary>
        [DataColumn("From", 4, data_type: typeof (int?), IsNullable = true, ValueConverterType = typeof (NullableDateTimeConverter))]
        public DateTime From { get { return GetConvertedValue<DateTime>(4); } set { SetConvertedValue(4, value); } }

        public static string CName_To { get { return "To"; } }

        [DataColumn("To", 5, data_type: typeof (int?), IsNullable = true, ValueConverterType = typeof (NullableDateTimeConverter))]
        public DateTime To { get { return GetConvertedValue<DateTime>(5); } set { SetConvertedValue(5, value); } }

        /// <summary>
        /// Related ResourceMembershipOID resolved from ordinal 2. Setting it writes through
        /// SetRelatedValue on the same column as ResourceMembershipOId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceMembershipOID ResourceMembershipO { get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(2); } set { SetRelatedValue<ResourceMembershipOID>(2, value); } }

        /// <summary>
        /// Related Schedule resolved from ordinal 3, the ScheduleId column.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Schedule Schedule { get { return GetRelatedValue<Schedule, Schedule.Operands>(3); } set { SetRelatedValue<Schedule>(3, value); } }

        public class Operands :
                EntityOperands {
            public Operands() : this(isSingleton: false) { }
            internal Operands(bool isSingleton) : base(typeof (OnCall), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(OnCall), relation, source, orNull) { }

            public override DataEntity CreateEntity() { return new OnCall(); }

            public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<OnCall>(); }

            public PropertyOperand ResourceMembershipOId { get { return GetProperty(2); } }
            public PropertyOperand ScheduleId { get { return GetProperty(3); } }
            /// <summary>
            /// From and To operands refer to ordinals 4 and 5, so filters on them compare the
            /// stored column values.
            /// </summary>
            public PropertyOperand From { get { return GetProperty(4); } }
            public PropertyOperand To { get { return GetProperty(5); } }

            /// <summary>
            /// Forward joins to the membership and schedule tables. Each pair differs only in the
            /// orNull flag, and both pass a null source.
            /// </summary>
            public ResourceMembershipOID.Operands ResourceMembershipO { get { return new ResourceMembershipOID.Operands(GetProperty(2), null, false); } }
            public ResourceMembershipOID.Operands ResourceMembershipOOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(2), null, true); } }

            public Schedule.Operands Schedule { get { return new Schedule.Operands(GetProperty(3), null, false); } }
            public Schedule.Operands ScheduleOrNull { get { return new Schedule.Operands(GetProperty(3), null, true); } }

            /// <summary>
            /// Same copy-on-change pattern as the other Operands classes, keeping the static Op
            /// free of per-query filters and lock hints.
            /// </summary>
            public override EntityOperands Clone() { return new Operands(this.relation, this.source, this.orNull); }
            public new Operands WithFilter(JoinFilter<Operands> filter) { var op = new Operands(this.relation, this.source, this.orNull); op.SetFilter(filter(op)); return op; }
            public new Operands WithLock(TableLock lockHint) { var op = new Operands(this.relation, this.source, this.orNull); op.SetLockHint(lockHint); return op; }
        }
    }
}
