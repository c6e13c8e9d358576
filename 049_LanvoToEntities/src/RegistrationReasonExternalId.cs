/*
 * Maps the TSRegistrationReasonExternalId table, which links an external system and an identifier
 * string from it to one registration reason. Columns are read and written by ordinal through the
 * DataEntity base, and foreign keys at ordinals 2 and 4 each have an id property and a navigation
 * property on the same slot. The entity and its nested Operands also implement the
 * external-identifier interfaces, so they can be passed where those interfaces are expected.
 * Operands keeps the shared Op singleton and returns new instances for filters, locks and
 * navigations.
 */
using System;
using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Seneste Extern årsagsid  <br />
    /// Bruges til at finde sidste version af placementId ved opdatering.
    /// </summary>
    [DataTable("TSRegistrationReasonExternalId")]
    public class RegistrationReasonExternalId : DataEntity, IExternalIdentifierEntity
    {
        /// <summary>
        /// Every instance returns this one shared description from GetOperands, so it is never
        /// changed per query.
        /// </summary>
        static public readonly Operands Op = new Operands(true);
        protected override EntityOperands GetOperands() { return Op; }

        /// <summary>
        /// Kolonne PK_Map
        /// </summary>
        public static string CName_pk_map { get { return "pk_map"; } }

        /// <summary>
        /// Kolonne PK_Map
        /// </summary>
        [DataColumn("pk_map", 0, typeof(Nullable<Int32>), IsIdentity=true)]
        public override Nullable<Int32> Id
        {
            // Column pk_map at ordinal 0. It is read-only, so the ORM supplies the key.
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
            get { return GetValue<Nullable<Int32>>(1); }
        }
        /// <summary>
        /// Kolonne FK_ExternalSystem<br />
        /// Skal være sat
        /// </summary>
        public static string CName_fk_externalSystem { get { return "fk_externalSystem"; } }

        /// <summary>
        /// Kolonne FK_ExternalSystem<br />
        /// Skal være sat
        /// </summary>
        [DataColumn("fk_externalSystem", 2, typeof(Int32), IsForeign=true, ForeignType = typeof(ExternalSystem))]
        public int ExternalSystemId
        {
            // Non-nullable key at ordinal 2, the same slot the ExternalSystem navigation property
            // reads and writes.
            get { return GetValue<int>(2); }
            set { SetValue<int>(2, value); }
        }
        /// <summary>
        /// Kolonne ExternalId<br />
        /// Skal være sat
        /// </summary>
        public static string CName_externalId { get { return "externalId"; } }

        /// <summary>
        /// Kolonne ExternalId<br />
        /// Skal være sat
        /// </summary>
        [DataColumn("externalId", 3, typeof(String), MaxLength=50L)]
        public string ExternalId
        {
            // The identifier from the external system is kept as text of at most 50 characters and
            // is not nullable.
            get { return GetValue<string>(3); }
            set { SetValue<string>(3, value); }
        }
        /// <summary>
        /// Kolonne FK_RegistrationReason<br />
        /// Skal være sat
        /// </summary>
        public static string CName_fk_RegistrationReason { get { return "fk_RegistrationReason"; } }

        /// <summary>
        /// Kolonne FK_RegistrationReason<br />
        /// Skal være sat
        /// </summary>
        [DataColumn("fk_RegistrationReason", 4, typeof(Int32), IsForeign=true, ForeignType = typeof(RegistrationReason))]
        public int RegistrationReasonId
        {
            // Ordinal 4 is the column that
            // RegistrationReason.RegistrationReasonExternalIdByRegistrationReason follows back
            // through this table's RegistrationReasonId operand.
            get { return GetValue<int>(4); }
            set { SetValue<int>(4, value); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ExternalSystem ExternalSystem
        {
            // Hidden from the debugger, and it works on ordinal 2 just as ExternalSystemId does.
            get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); }
            set { SetRelatedValue<ExternalSystem>(2, value); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RegistrationReason RegistrationReason
        {
            // Works on ordinal 4 just as RegistrationReasonId does.
            get { return GetRelatedValue<RegistrationReason, RegistrationReason.Operands>(4); }
            set { SetRelatedValue<RegistrationReason>(4, value); }
        }

        /// <summary>
        /// Operands for RegistrationReasonExternalId.
        /// </summary>
        public new class Operands : EntityOperands, IExternalIdentifierOperands
        {
            public Operands() : this(false) { }

            /// <summary>
            /// Only this internal constructor marks an instance as the singleton, and it is used
            /// for Op.
            /// </summary>
            internal Operands(bool isSingleton) : base(typeof(RegistrationReasonExternalId), isSingleton) { }

            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(RegistrationReasonExternalId), relation, source, orNull) { }

            public override DataEntity CreateEntity()
            {
                return new RegistrationReasonExternalId();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<RegistrationReasonExternalId>();
            }

            /// <summary>
            /// Operands for ordinals 2 to 4, looked up by the same numbers as the entity
            /// properties.
            /// </summary>
            public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }
            public PropertyOperand ExternalId { get { return GetProperty(3); } }
            public PropertyOperand RegistrationReasonId { get { return GetProperty(4); } }
            /// <summary>
            /// Forward navigations use this table's own key column with a null source; each OrNull
            /// variant differs only by passing true.
            /// </summary>
            public ExternalSystem.Operands ExternalSystem { get { return new ExternalSystem.Operands(GetProperty(2), null, false); } }
            public ExternalSystem.Operands ExternalSystemOrNull { get { return new ExternalSystem.Operands(GetProperty(2), null, true); } }
            public RegistrationReason.Operands RegistrationReason { get { return new RegistrationReason.Operands(GetProperty(4), null, false); } }
            public RegistrationReason.Operands RegistrationReasonOrNull { get { return new RegistrationReason.Operands(GetProperty(4), null, true); } }
            public override EntityOperands Clone() { return new Operands(relation, source, orNull); }

            public new Operands WithFilter(JoinFilter<Operands> filter)
            {
                // The copy is created first and handed to the delegate, so the filter refers to
                // the copy's operands and the receiver is left unchanged.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }

            public new Operands WithLock(TableLock lockHint)
            {
                // Sets the lock hint only on the new copy.
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
