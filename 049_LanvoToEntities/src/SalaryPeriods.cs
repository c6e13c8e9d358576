/*
 * Maps rows of TSSalaryPeriods, each holding a name and a DateSet value, and lists the Contract
 * rows that refer to a period. The date set is stored in a string column and converted to a
 * DateSet object and back by the DateSetConverter named in the attribute. The nested Operands
 * class exposes the DateSet and Name columns for queries and builds joins to Contract over
 * Contract's SalaryPeriodId column. As in the other entities, the ordinals in the attributes, the
 * GetValue calls and the GetProperty calls must agree.
 */
using System.Diagnostics;

using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities {
    [DataTable("TSSalaryPeriods")]
    public class SalaryPeriods : DataEntity {
        protected override EntityOperands GetOperands() {
            return Op;
        }
        /// <summary>
        /// Ordinal 0 is the identity key, and it is read-only here.
        /// </summary>
        [DataColumn("pk_salaryPeriod", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }
        public static string CName_pk_salaryPeriod { get { return "pk_salaryPeriod"; } }
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }
        public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>
        /// Because of the value converter, the property uses GetConvertedValue and
        /// SetConvertedValue instead of the plain GetValue and SetValue.
        /// </summary>
        [DataColumn("dateSet", 2, typeof(string), MaxLength = 1073741823L,
            ValueConverterType = typeof(PRITANEX.Shared.Converters.DateSetConverter))]
        public DateSet DateSet {
            get { return GetConvertedValue<DateSet>(2); }
            set { SetConvertedValue<DateSet>(2, value); }
        }
        public static string CName_dateSet { get { return "dateSet"; } }
        /// <summary>Расчетный период</summary>
        [DataColumn("name", 3, typeof(string), MaxLength = 500)]
        public string Name {
            get { return GetValue<string>(3); }
            set { SetValue(3, value); }
        }
        public static string CName_name { get { return "name"; } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Contract> ContractBySalaryPeriod {
            get {
                // Loaded through Contract.Op.SalaryPeriodId, so the collection holds the Contract
                // rows whose SalaryPeriodId refers to this period.
                return GetRelatedValues<Contract, Contract.Operands>(Contract.Op.SalaryPeriodId);
            }
        }
        /// <summary>
        /// The shared singleton returned by GetOperands. The public constructors give non-singleton
        /// instances.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        public class Operands : EntityOperands {
            public Operands() : this(false) { }
            internal Operands(bool isSingleton)
                : base(typeof(SalaryPeriods), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(SalaryPeriods), relation, source, orNull) { }
            public override DataEntity CreateEntity() {
                return new SalaryPeriods();
            }
            public override IRelatedCollection CreateRelatedCollection() {
                return new RelatedCollection<SalaryPeriods>();
            }
            /// <summary>
            /// DateSet and Name use ordinals 2 and 3, matching the entity's columns.
            /// </summary>
            public PropertyOperand DateSet { get { return GetProperty(2); } }
            /// <summary>Расчетный период</summary>
            public PropertyOperand Name { get { return GetProperty(3); } }
            /// <summary>
            /// Joins from this operands object to Contract, with this object as source and
            /// Contract's SalaryPeriodId column as relation. The OrNull form below passes true
            /// instead of false.
            /// </summary>
            public Contract.Operands ContractBySalaryPeriod {
                get {
                    return new Contract.Operands(Contract.Op.SalaryPeriodId, this, false);
                }
            }
            public Contract.Operands ContractOrNullBySalaryPeriod {
                get {
                    return new Contract.Operands(Contract.Op.SalaryPeriodId, this, true);
                }
            }
            public override EntityOperands Clone() {
                return new Operands(relation, source, orNull);
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен фильтр на указанный.</summary>
            /// <param name="filter">Фильтр, который необходимо установить в клоне объекта.</param>
            public Operands WithFilter(JoinFilter<Operands> filter) {
                // The filter delegate receives the copy, so the filter is built over the copy and
                // set on it.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен LockHint на указанный.</summary>
            /// <param name="lockHint">LockHint, который необходимо установить в клоне объекта.</param>
            public Operands WithLock(TableLock lockHint) {
                // The lock hint is set on the fresh copy, and this object keeps its own.
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
