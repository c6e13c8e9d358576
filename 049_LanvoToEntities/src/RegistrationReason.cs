/*
 * Maps the TSRegistrationReason table to an entity whose properties read and write columns by
 * ordinal through the DataEntity base. The DataColumn attributes fix those ordinals at 0 to 10.
 * Foreign-key columns 2, 9 and 10 each have an id property and a navigation property that work on
 * the same ordinal. Five collection properties reach rows of other tables whose key column points
 * back at this reason. The nested Operands type describes the table for building queries: one
 * shared singleton in Op is returned from GetOperands, and each navigation, filter or lock member
 * returns a fresh Operands instead of altering the one it was called on.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Årsag <br />
    /// med version = 0
    /// </summary>
    [DataTable("TSRegistrationReason")]
    public class RegistrationReason : DataEntity
    {
        /// <summary>
        /// All instances share this one table description through GetOperands, and the internal
        /// singleton constructor creates it. Per-query changes therefore go through WithFilter,
        /// WithLock or the navigation members, which each return a new Operands and leave Op as it
        /// was.
        /// </summary>
        static public readonly Operands Op = new Operands(true);
        protected override EntityOperands GetOperands() { return Op; }

        /// <summary>
        /// Kolonne PK_Reason
        /// </summary>
        public static string CName_pk_reason { get { return "pk_reason"; } }

        /// <summary>
        /// Kolonne PK_Reason
        /// </summary>
        [DataColumn("pk_reason", 0, typeof(Nullable<Int32>), IsIdentity=true)]
        public override Nullable<Int32> Id
        {
            // There is no setter, so the identity value at ordinal 0 can only be filled in inside
            // the ORM; the nullable type lets an entity exist before it has a key.
            get { return GetValue<Nullable<Int32>>(0); }
        }
        /// <summary>
        /// Kolonne RowVersion
        /// </summary>
        public static string CName_rowVersion { get { return "rowVersion"; } }

        /// <summary>
        /// Kolonne RowVersion
        /// </summary>
        [DataColumn("rowVersion", 1, typeof(Nullable<Int32>), IsRowVersion=true)]
        public override Nullable<Int32> RowVersion
        {
            // Also read-only, and marked IsRowVersion on ordinal 1, so callers cannot set the
            // version themselves.
            get { return GetValue<Nullable<Int32>>(1); }
        }
        /// <summary>
        /// Kolonne FK_ReasonGroup<br />
        /// Skal være sat
        /// </summary>
        public static string CName_fk_reasonGroup { get { return "fk_reasonGroup"; } }

        /// <summary>
        /// Kolonne FK_ReasonGroup<br />
        /// Skal være sat
        /// </summary>
        [DataColumn("fk_reasonGroup", 2, typeof(Int32), IsForeign=true, ForeignType = typeof(ReasonGroup))]
        public int ReasonGroupId
        {
            // A non-nullable int, unlike the other two foreign keys, which matches the attribute
            // having no IsNullable. Ordinal 2 is shared with the ReasonGroup navigation property,
            // so both read and write the same column slot.
            get { return GetValue<int>(2); }
            set { SetValue<int>(2, value); }
        }
        /// <summary>
        /// Kolonne Code
        /// </summary>
        public static string CName_code { get { return "code"; } }

        /// <summary>
        /// Kolonne Code
        /// </summary>
        [DataColumn("code", 3, typeof(String), MaxLength=50L)]
        public string Code
        {
            // Limited to 50 characters and, unlike Description, not marked nullable.
            get { return GetValue<string>(3); }
            set { SetValue<string>(3, value); }
        }
        /// <summary>
        /// Kolonne Position<br />
        /// Definerer dropdown's rækkefølge og genvej i klienterne
        /// </summary>
        public static string CName_position { get { return "position"; } }

        /// <summary>
        /// Kolonne Position<br />
        /// Definerer dropdown's rækkefølge og genvej i klienterne
        /// </summary>
        [DataColumn("position", 4, typeof(Int32))]
        public int Position
        {
            // A plain int at ordinal 4 with no converter. Because the column note says it sets
            // dropdown order and shortcut, changing values here changes what clients show.
            get { return GetValue<int>(4); }
            set { SetValue<int>(4, value); }
        }
        /// <summary>
        /// Kolonne Text
        /// </summary>
        public static string CName_text { get { return "text"; } }

        /// <summary>
        /// Kolonne Text
        /// </summary>
        [DataColumn("text", 5, typeof(String), MaxLength=50L)]
        public string Text
        {
            get { return GetValue<string>(5); }
            set { SetValue<string>(5, value); }
        }
        /// <summary>
        /// Kolonne Description
        /// </summary>
        public static string CName_description { get { return "description"; } }

        /// <summary>
        /// Kolonne Description
        /// </summary>
        [DataColumn("description", 6, typeof(String), IsNullable=true, MaxLength=500L)]
        public string Description
        {
            // The only string column here marked IsNullable, and the longest at 500 characters.
            get { return GetValue<string>(6); }
            set { SetValue<string>(6, value); }
        }
        /// <summary>
        /// Kolonne Usage
        /// </summary>
        public static string CName_usage { get { return "usage"; } }

        /// <summary>
        /// Kolonne Usage
        /// </summary>
        [DataColumn("usage", 7, typeof(Int32), ValueConverterType = typeof(EnumEntityValueConverter<ReasonUsage>))]
        public ReasonUsage Usage
        {
            // The column holds an Int32, and EnumEntityValueConverter<ReasonUsage> translates
            // between it and the enum. This is why the Converted accessors are used here rather
            // than GetValue and SetValue; the converter type, the generic argument and the
            // property type must all name the same enum.
            get { return GetConvertedValue<ReasonUsage>(7); }
            set { SetConvertedValue<ReasonUsage>(7, value); }
        }
        /// <summary>
        /// Kolonne DatePrompt
        /// </summary>
        public static string CName_datePrompt { get { return "datePrompt"; } }

        /// <summary>
        /// Kolonne DatePrompt
        /// </summary>
        [DataColumn("datePrompt", 8, typeof(Int32), ValueConverterType = typeof(EnumEntityValueConverter<DatePrompt>))]
        public DatePrompt DatePrompt
        {
            // Same converter pattern at ordinal 8. The property shares its name with its enum
            // type, so inside this class DatePrompt refers to the property unless it is qualified.
            get { return GetConvertedValue<DatePrompt>(8); }
            set { SetConvertedValue<DatePrompt>(8, value); }
        }
        /// <summary>
        /// Kolonne FK_IntervalSubType<br />
        /// Skal kun være sat for arsag i reasongroup med type fravær.<br />
        /// Angiver hvilken notering for sygdom skal gemmes i<br />
        /// 
        /// </summary>
        public static string CName_fk_intervalSubType { get { return "fk_intervalSubType"; } }

        /// <summary>
        /// Kolonne FK_IntervalSubType<br />
        /// Skal kun være sat for arsag i reasongroup med type fravær.<br />
        /// Angiver hvilken notering for sygdom skal gemmes i<br />
        /// 
        /// </summary>
        [DataColumn("fk_intervalSubType", 9, typeof(Nullable<Int32>), IsNullable=true, IsForeign=true, ForeignType = typeof(IntervalSubType))]
        public int? IntervalSubTypeId
        {
            // Nullable at both the attribute and the property type. The rule in the column note,
            // that only reasons in an absence-type group set it, is not checked anywhere in this
            // class.
            get { return GetValue<Nullable<Int32>>(9); }
            set { SetValue<Nullable<Int32>>(9, value); }
        }
        /// <summary>
        /// Kolonne FK_SubstitutionSchedule<br />
        /// Vikaren som laver fraværet skal sættes til denne tjenestefordeling
        /// </summary>
        public static string CName_fk_substitutionSchedule { get { return "fk_substitutionSchedule"; } }

        /// <summary>
        /// Kolonne FK_SubstitutionSchedule<br />
        /// Vikaren som laver fraværet skal sættes til denne tjenestefordeling
        /// </summary>
        [DataColumn("fk_substitutionSchedule", 10, typeof(Nullable<Int32>), IsNullable=true, IsForeign=true, ForeignType = typeof(Schedule))]
        public int? SubstitutionScheduleId
        {
            // Nullable key to a Schedule row; the navigation property for it is named
            // SubstitutionSchedule, not after the Schedule type.
            get { return GetValue<Nullable<Int32>>(10); }
            set { SetValue<Nullable<Int32>>(10, value); }
        }

        /// <summary>
        /// Hidden from the debugger so that inspecting an entity does not evaluate the getter. The
        /// getter reads through ordinal 2, the same slot as ReasonGroupId, and passes
        /// ReasonGroup.Operands as the description of the related table.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ReasonGroup ReasonGroup
        {
            get { return GetRelatedValue<ReasonGroup, ReasonGroup.Operands>(2); }
            set { SetRelatedValue<ReasonGroup>(2, value); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntervalSubType IntervalSubType
        {
            // Works through ordinal 9, the same slot as IntervalSubTypeId, and may be empty
            // because that key is nullable.
            get { return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(9); }
            set { SetRelatedValue<IntervalSubType>(9, value); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Schedule SubstitutionSchedule
        {
            // Works through ordinal 10, the same slot as SubstitutionScheduleId.
            get { return GetRelatedValue<Schedule, Schedule.Operands>(10); }
            set { SetRelatedValue<Schedule>(10, value); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<RalnerelInstance2RegistrationReason> RalnerelInstance2RegistrationReasonByReason
        {
            // Reverse relation: passes the other table's ReasonId operand, taken from its shared
            // Op, as the key column that points back at this reason.
            get { return GetRelatedValues<RalnerelInstance2RegistrationReason, RalnerelInstance2RegistrationReason.Operands>(RalnerelInstance2RegistrationReason.Op.ReasonId); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<RalnerelIntervalRule> RalnerelIntervalRuleByReason
        {
            get { return GetRelatedValues<RalnerelIntervalRule, RalnerelIntervalRule.Operands>(RalnerelIntervalRule.Op.ReasonId); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Contract2RegistrationReason> Contract2RegistrationReasonByReason
        {
            // Same reverse pattern, following Contract2RegistrationReason rows whose ReasonId
            // column points here.
            get { return GetRelatedValues<Contract2RegistrationReason, Contract2RegistrationReason.Operands>(Contract2RegistrationReason.Op.ReasonId); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Registration> RegistrationByReason
        {
            // Collects Registration rows whose ReasonId column points at this reason.
            get { return GetRelatedValues<Registration, Registration.Operands>(Registration.Op.ReasonId); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<RegistrationReasonExternalId> RegistrationReasonExternalIdByRegistrationReason
        {
            // Unlike the other collections, the key followed back is named RegistrationReasonId,
            // not ReasonId.
            get { return GetRelatedValues<RegistrationReasonExternalId, RegistrationReasonExternalId.Operands>(RegistrationReasonExternalId.Op.RegistrationReasonId); }
        }

        /// <summary>
        /// Operands for RegistrationReason.
        /// </summary>
        public new class Operands : EntityOperands
        {
            /// <summary>
            /// The public parameterless constructor always creates a non-singleton instance; only
            /// the internal constructor can mark one as the singleton, and Op is built that way.
            /// </summary>
            public Operands() : this(false) { }

            internal Operands(bool isSingleton) : base(typeof(RegistrationReason), isSingleton) { }

            /// <summary>
            /// relation is the key operand that joins the two tables, and source is the Operands
            /// being navigated from. Forward navigations below pass null for source, while reverse
            /// navigations pass this.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(RegistrationReason), relation, source, orNull) { }

            public override DataEntity CreateEntity()
            {
                // Returns a new, empty entity of this table's type, matching the
                // typeof(RegistrationReason) given to every base constructor here.
                return new RegistrationReason();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<RegistrationReason>();
            }

            /// <summary>
            /// Each operand is looked up by the same ordinal as its entity property. Id and
            /// RowVersion at 0 and 1 get no operand in this list.
            /// </summary>
            public PropertyOperand ReasonGroupId { get { return GetProperty(2); } }
            public PropertyOperand Code { get { return GetProperty(3); } }
            public PropertyOperand Position { get { return GetProperty(4); } }
            public PropertyOperand Text { get { return GetProperty(5); } }
            public PropertyOperand Description { get { return GetProperty(6); } }
            public PropertyOperand Usage { get { return GetProperty(7); } }
            public PropertyOperand DatePrompt { get { return GetProperty(8); } }
            public PropertyOperand IntervalSubTypeId { get { return GetProperty(9); } }
            public PropertyOperand SubstitutionScheduleId { get { return GetProperty(10); } }
            /// <summary>
            /// Forward navigation: uses this table's own column 2 as the relation with no source.
            /// The OrNull variant below differs only by passing true for orNull.
            /// </summary>
            public ReasonGroup.Operands ReasonGroup { get { return new ReasonGroup.Operands(GetProperty(2), null, false); } }
            public ReasonGroup.Operands ReasonGroupOrNull { get { return new ReasonGroup.Operands(GetProperty(2), null, true); } }
            public IntervalSubType.Operands IntervalSubType { get { return new IntervalSubType.Operands(GetProperty(9), null, false); } }
            public IntervalSubType.Operands IntervalSubTypeOrNull { get { return new IntervalSubType.Operands(GetProperty(9), null, true); } }
            public Schedule.Operands SubstitutionSchedule { get { return new Schedule.Operands(GetProperty(10), null, false); } }
            public Schedule.Operands SubstitutionScheduleOrNull { get { return new Schedule.Operands(GetProperty(10), null, true); } }
            /// <summary>
            /// Reverse navigation: takes the other table's ReasonId operand and passes this as
            /// source, tying the new Operands to the one it came from. Each OrNull variant differs
            /// only by passing true.
            /// </summary>
            public RalnerelInstance2RegistrationReason.Operands RalnerelInstance2RegistrationReasonByReason { get { return new RalnerelInstance2RegistrationReason.Operands(RalnerelInstance2RegistrationReason.Op.ReasonId, this, false); } }
            public RalnerelInstance2RegistrationReason.Operands RalnerelInstance2RegistrationReasonOrNullByReason { get { return new RalnerelInstance2RegistrationReason.Operands(RalnerelInstance2RegistrationReason.Op.ReasonId, this, true); } }
            public RalnerelIntervalRule.Operands RalnerelIntervalRuleByReason { get { return new RalnerelIntervalRule.Operands(RalnerelIntervalRule.Op.ReasonId, this, false); } }
            public RalnerelIntervalRule.Operands RalnerelIntervalRuleOrNullByReason { get { return new RalnerelIntervalRule.Operands(RalnerelIntervalRule.Op.ReasonId, this, true); } }
            public Contract2RegistrationReason.Operands Contract2RegistrationReasonByReason { get { return new Contract2RegistrationReason.Operands(Contract2RegistrationReason.Op.ReasonId, this, false); } }
            public Contract2RegistrationReason.Operands Contract2RegistrationReasonOrNullByReason { get { return new Contract2RegistrationReason.Operands(Contract2RegistrationReason.Op.ReasonId, this, true); } }
            public Registration.Operands RegistrationByReason { get { return new Registration.Operands(Registration.Op.ReasonId, this, false); } }
            public Registration.Operands RegistrationOrNullByReason { get { return new Registration.Operands(Registration.Op.ReasonId, this, true); } }
            public RegistrationReasonExternalId.Operands RegistrationReasonExternalIdByRegistrationReason { get { return new RegistrationReasonExternalId.Operands(RegistrationReasonExternalId.Op.RegistrationReasonId, this, false); } }
            public RegistrationReasonExternalId.Operands RegistrationReasonExternalIdOrNullByRegistrationReason { get { return new RegistrationReasonExternalId.Operands(RegistrationReasonExternalId.Op.RegistrationReasonId, this, true); } }
            /// <summary>
            /// Builds a new instance from this one's relation, source and orNull values.
            /// </summary>
            public override EntityOperands Clone() { return new Operands(relation, source, orNull); }

            public new Operands WithFilter(JoinFilter<Operands> filter)
            {
                // The copy is made before the delegate runs, so filter(result) builds its
                // expressions against the copy's properties and the receiver stays unchanged. For
                // example, Op.WithFilter(f) calls f with the new instance, not with Op.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }

            public new Operands WithLock(TableLock lockHint)
            {
                // Same copy-first pattern: the lock hint is set only on the new instance, so a
                // shared Operands such as Op keeps no lock.
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }

}
