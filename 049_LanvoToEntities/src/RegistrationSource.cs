/*
 * Maps the TSRegistrationSource table, whose rows hold an enum-typed kind of source and an
 * optional name for how a registration was entered. Registration rows point at a source through
 * their SourceId column, and the RegistrationBySource collection follows that key back. The nested
 * Operands exposes columns 2 and 3 and that reverse relation for query building, and like the
 * other entities it returns new instances rather than altering the shared Op.
 */
using System;
using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Kilde til registreringens indtasting<br />
    /// med version = 0
    /// </summary>
    [DataTable("TSRegistrationSource")]
    public class RegistrationSource : DataEntity
    {
        /// <summary>
        /// Every instance shares this one description through GetOperands.
        /// </summary>
        static public readonly Operands Op = new Operands(true);
        protected override EntityOperands GetOperands() { return Op; }

        /// <summary>
        /// Kolonne PK_Source<br />
        /// </summary>
        public static string CName_pk_source { get { return "pk_source"; } }

        /// <summary>
        /// Kolonne PK_Source<br />
        /// </summary>
        [DataColumn("pk_source", 0, typeof(Nullable<Int32>), IsIdentity=true)]
        public override Nullable<Int32> Id
        {
            // Read-only identity at ordinal 0 with a nullable type, so an entity can exist before
            // it has a key.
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
        /// Kolonne RegistrationSourceType<br />
        /// Kilden til registreringen. Se dokumentation p enumen
        /// </summary>
        public static string CName_registrationSourceType { get { return "registrationSourceType"; } }

        /// <summary>
        /// Kolonne RegistrationSourceType<br />
        /// Kilden til registreringen. Se dokumentation p enumen
        /// </summary>
        [DataColumn("registrationSourceType", 2, typeof(Int32), ValueConverterType = typeof(EnumEntityValueConverter<ReigstrationSourceType>))]
        public ReigstrationSourceType RegistrationSourceType
        {
            // The column holds an Int32 that the converter turns into the enum. The enum type is
            // spelled ReigstrationSourceType, and the attribute and both accessors must name that
            // same type.
            get { return GetConvertedValue<ReigstrationSourceType>(2); }
            set { SetConvertedValue<ReigstrationSourceType>(2, value); }
        }
        /// <summary>
        /// Kolonne Name<br />
        /// Bruges ved adhoc. Indtast et navn til kilden til registreringen<br />
        /// ikke i brug
        /// </summary>
        public static string CName_name { get { return "name"; } }

        /// <summary>
        /// Kolonne Name<br />
        /// Bruges ved adhoc. Indtast et navn til kilden til registreringen<br />
        /// ikke i brug
        /// </summary>
        [DataColumn("name", 3, typeof(String), IsNullable=true, MaxLength=500L)]
        public string Name
        {
            // Nullable text of up to 500 characters at ordinal 3.
            get { return GetValue<string>(3); }
            set { SetValue<string>(3, value); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Registration> RegistrationBySource
        {
            // Reverse relation: collects Registration rows whose SourceId column points at this
            // source, using the operand from Registration's shared Op.
            get { return GetRelatedValues<Registration, Registration.Operands>(Registration.Op.SourceId); }
        }

        /// <summary>
        /// Operands for RegistrationSource.
        /// </summary>
        public new class Operands : EntityOperands
        {
            /// <summary>
            /// Creates a non-singleton instance; only the internal constructor below can make the
            /// singleton.
            /// </summary>
            public Operands() : this(false) { }

            internal Operands(bool isSingleton) : base(typeof(RegistrationSource), isSingleton) { }

            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(RegistrationSource), relation, source, orNull) { }

            public override DataEntity CreateEntity()
            {
                return new RegistrationSource();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<RegistrationSource>();
            }

            /// <summary>
            /// Operands for ordinals 2 and 3; Id and RowVersion have none here.
            /// </summary>
            public PropertyOperand RegistrationSourceType { get { return GetProperty(2); } }
            public PropertyOperand Name { get { return GetProperty(3); } }
            /// <summary>
            /// Passes this as source so that the Registration operands are tied to the instance
            /// they were reached from; the OrNull variant differs only by passing true.
            /// </summary>
            public Registration.Operands RegistrationBySource { get { return new Registration.Operands(Registration.Op.SourceId, this, false); } }
            public Registration.Operands RegistrationOrNullBySource { get { return new Registration.Operands(Registration.Op.SourceId, this, true); } }
            public override EntityOperands Clone() { return new Operands(relation, source, orNull); }

            public new Operands WithFilter(JoinFilter<Operands> filter)
            {
                // Hands the new copy to the delegate, so the filter is built on the copy and the
                // receiver stays as it was.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }

            public new Operands WithLock(TableLock lockHint)
            {
                // The lock hint goes only on the copy, so Op itself never carries one.
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }

}
