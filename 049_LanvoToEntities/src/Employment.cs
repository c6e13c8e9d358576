/*
 * Maps rows of the TSEmployment table onto Employment objects and supplies the query operands used
 * to build conditions over them. Each column property reads and writes a value slot by ordinal.
 * The ordinal in its DataColumn attribute must match the number passed to GetValue, SetValue or
 * GetProperty. The related-object properties reuse the slot of their foreign key column.
 * GetOperands hands the shared Op instance to the base class, while WithFilter and WithLock build
 * fresh Operands and leave that shared instance as it was.
 */
using PRITANEX.Shared.Orm;
using System;
using System.Diagnostics;

namespace LanvoTo.Entities
{
    [DataTable("TSEmployment")]
    public class Employment : DataEntity, IHistoryEntity
    {
        /// <summary>
        /// Returns the shared static singleton rather than building a new one, so every Employment
        /// instance reports the same operands object.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }


        public static string CName_pk_employment { get { return "pk_employment"; } }
        /// <summary>
        /// Identity key with only a getter, so callers cannot assign Id through this class.
        /// </summary>
        [DataColumn("pk_employment", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>
        /// Row version in slot 1, read-only here in the same way as Id.
        /// </summary>
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_fk_oid_EmploymentId { get { return "fk_oid_EmploymentId"; } }
        [DataColumn("fk_oid_EmploymentId", 2, typeof(int), IsForeign = true, ForeignType = typeof(EmploymentOID))]
        public int Oid_EmploymentId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }


        public static string CName_fk_contract { get { return "fk_contract"; } }
        [DataColumn("fk_contract", 3, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(Contract))]
        public int? ContractId { get { return GetValue<int?>(3); } set { SetValue<int?>(3, value); } }

        public static string CName_from { get { return "from"; } }
        /// <summary>
        /// The column type is int? while the property is DateTime?, so both accessors go through
        /// GetConvertedValue and SetConvertedValue and the converter named in the attribute, not
        /// through GetValue and SetValue.
        /// </summary>
        [DataColumn("from", 4, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime? From { get { return GetConvertedValue<DateTime?>(4); } set { SetConvertedValue<DateTime?>(4, value); } }

        public static string CName_to { get { return "to"; } }
        [DataColumn("to", 5, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime? To { get { return GetConvertedValue<DateTime?>(5); } set { SetConvertedValue<DateTime?>(5, value); } }
        public static string CName_isCostCentreEnabled { get { return "isCostCentreEnabled"; } }
        [DataColumn("isCostCentreEnabled", 6, typeof(bool))]
        public bool IsCostCentreEnabled { get { return GetValue<bool>(6); } set { SetValue<bool>(6, value); } }

        public static string CName_autoReturnToCostCentreHome { get { return "autoReturnToCostCentreHome"; } }
        [DataColumn("autoReturnToCostCentreHome", 7, typeof(bool))]
        public bool AutoReturnToCostCentreHome { get { return GetValue<bool>(7); } set { SetValue<bool>(7, value); } }

        public static string CName_weeklyWorkingHours { get { return "weeklyWorkingHours"; } }
        [DataColumn("weeklyWorkingHours", 8, typeof(int))]
        public int WeeklyWorkingHours { get { return GetValue<int>(8); } set { SetValue<int>(8, value); } }

        /// <summary>
        /// Reads and writes the related Contract through slot 3, the same slot ContractId uses, so
        /// both views of the foreign key share one value slot.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Contract Contract { get { return GetRelatedValue<Contract, Contract.Operands>(3); } set { SetRelatedValue<Contract>(3, value); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EmploymentOID Oid_Employment { get { return GetRelatedValue<EmploymentOID, EmploymentOID.Operands>(2); } set { SetRelatedValue<EmploymentOID>(2, value); } }

        /// <summary>
        /// Built through the internal constructor with isSingleton true; the public parameterless
        /// constructor produces non-singleton instances.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        public class Operands : EntityOperands, IHistoryOperands
        {
            public Operands() : this(false)
            {
            }

            internal Operands(bool isSingleton) : base(typeof(Employment), isSingleton)
            {
            }

            /// <summary>
            /// Used when another entity's operands navigate to Employment: relation is the linking
            /// property, source is the operands it starts from, and orNull is passed on unchanged.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(Employment), relation, source, orNull)
            {
            }

            public override DataEntity CreateEntity()
            {
                return new Employment();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<Employment>();
            }

            public PropertyOperand Oid_EmploymentId { get { return GetProperty(2); } }
            public PropertyOperand ContractId { get { return GetProperty(3); } }
            public PropertyOperand From { get { return GetProperty(4); } }
            public PropertyOperand To { get { return GetProperty(5); } }
            public PropertyOperand IsCostCentreEnabled { get { return GetProperty(6); } }
            public PropertyOperand AutoReturnToCostCentreHome { get { return GetProperty(7); } }
            public PropertyOperand WeeklyWorkingHours { get { return GetProperty(8); } }
            /// <summary>
            /// Contract and ContractOrNull differ only in the orNull argument; both start from
            /// property 3 with no source operands.
            /// </summary>
            public Contract.Operands Contract { get { return new Contract.Operands(GetProperty(3), null, false); } }
            public Contract.Operands ContractOrNull { get { return new Contract.Operands(GetProperty(3), null, true); } }
            public EmploymentOID.Operands Oid_Employment { get { return new EmploymentOID.Operands(GetProperty(2), null, false); } }
            public EmploymentOID.Operands Oid_EmploymentOrNull { get { return new EmploymentOID.Operands(GetProperty(2), null, true); } }
            public override EntityOperands Clone()
            {
                return new Employment.Operands(relation, source, orNull);
            }
            /// <summary>
            /// The delegate is called with the new clone, so the conditions it builds refer to the
            /// clone's properties; the result is set on the clone and the current instance is not
            /// touched.
            /// </summary>
            public Employment.Operands WithFilter(JoinFilter<Employment.Operands> filter)
            {
                var clone = new Employment.Operands(relation, source, orNull);
                clone.SetFilter(filter(clone));
                return clone;
            }

            /// <summary>
            /// Follows the same copy-then-modify pattern as WithFilter, applying the lock hint to a
            /// fresh copy of relation, source and orNull.
            /// </summary>
            public Employment.Operands WithLock(TableLock lockHint)
            {
                var clone = new Employment.Operands(relation, source, orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }
    }
}
