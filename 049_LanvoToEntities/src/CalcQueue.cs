// -----------------------------------------------------------------------------
// THIS FILE IS GENERATED
// ANY MANUAL CHANGES WILL BE SILENTLY OVERWRITTEN
// -----------------------------------------------------------------------------

using System;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Unlike its neighbours, this entity has no foreign-key attributes and no navigation
    /// properties. Its date columns are stored as integers and exposed as DateTime values through a
    /// converter.
    /// </summary>
    [DataTable("TSCalcQueue")]
    public class CalcQueue : DataEntity
    {
        /// <summary>
        /// Returns the shared static Op.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        public static readonly Operands Op = new Operands(true);
        /// <summary>
        /// Also implements IHistoryOperands, which none of the other Operands classes here do.
        /// </summary>
        public class Operands : EntityOperands, IHistoryOperands
        {
            public Operands() : this(false) {}

            internal Operands(bool isSingleton) : base(typeof(CalcQueue), isSingleton)
            {
            }

            /// <summary>
            /// Kept for joins started from other tables. This class itself declares no join
            /// properties.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(CalcQueue), relation, source, orNull)
            {
            }

            public override DataEntity CreateEntity()
            {
                return new CalcQueue();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<CalcQueue>();
            }

            /// <summary>
            /// Slots 2 to 5 cover the employment id and the from, to and expireAt columns.
            /// </summary>
            public PropertyOperand Oid_EmploymentId { get { return GetProperty(2); } }
            public PropertyOperand From { get { return GetProperty(3); } }
            public PropertyOperand To { get { return GetProperty(4); } }
            public PropertyOperand ExpireAt { get { return GetProperty(5); } }

            /// <summary>
            /// Copies relation, source and orNull into a new Operands.
            /// </summary>
            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }

            /// <summary>
            /// The filter is built against the new clone, which is then returned.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetFilter(filter(clone));
                return clone;
            }

            /// <summary>
            /// Sets a lock hint on a fresh clone.
            /// </summary>
            public Operands WithLock(TableLock lockHint)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }
        public static string CName_pk { get { return @"pk"; } }
        [DataColumn(@"pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return @"rowVersion"; } }
        [DataColumn(@"rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        /// <summary>
        /// The column name begins with fk_, but the attribute has no IsForeign or ForeignType, so
        /// there is no related-entity property or join for it.
        /// </summary>
        public static string CName_fk_oid_EmploymentId { get { return @"fk_oid_EmploymentId"; } }
        [DataColumn(@"fk_oid_EmploymentId", 2, typeof(int))]
        public int Oid_EmploymentId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }

        public static string CName_from { get { return @"from"; } }
        /// <summary>
        /// The stored type is int?, while the property exposes DateTime?. Reads and writes go
        /// through GetConvertedValue and SetConvertedValue, which use the converter type named
        /// here, instead of GetValue and SetValue.
        /// </summary>
        [DataColumn(@"from", 3, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime? From { get { return GetConvertedValue<DateTime?>(3); } set { SetConvertedValue<DateTime?>(3, value); } }

        public static string CName_to { get { return @"to"; } }
        /// <summary>
        /// Declared the same way as From: nullable and using the same converter.
        /// </summary>
        [DataColumn(@"to", 4, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime? To { get { return GetConvertedValue<DateTime?>(4); } set { SetConvertedValue<DateTime?>(4, value); } }

        public static string CName_expireAt { get { return @"expireAt"; } }
        /// <summary>
        /// The stored type is int with no IsNullable, and the property is a non-nullable DateTime.
        /// It still names the same NullableDateTimeConverter as From and To.
        /// </summary>
        [DataColumn(@"expireAt", 5, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime ExpireAt { get { return GetConvertedValue<DateTime>(5); } set { SetConvertedValue<DateTime>(5, value); } }
    }
}
