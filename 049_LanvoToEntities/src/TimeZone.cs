/*
 * Maps rows of TSTimeZone: a name of up to 50 characters and a time zone value of up to 500, plus
 * the terminals that refer to a time zone. Unlike the interval entities it has no foreign key of
 * its own. Its only relation runs from Terminal back to it, reached through Terminal's TimeZoneId
 * operand.
 */
using System.Diagnostics;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    [DataTable("TSTimeZone")]
    public class TimeZone: DataEntity
    {
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        public static readonly Operands Op = new Operands(true);


        /// <summary>
        /// The key column is named pk_TimeZoneId, not pk, so code that builds queries by column
        /// name must use this constant.
        /// </summary>
        public static string CName_pk_TimeZoneId { get { return "pk_TimeZoneId"; } }
        [DataColumn("pk_TimeZoneId", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return "rowVersion"; } }
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_name { get { return "name"; } }
        [DataColumn("name", 2, typeof(string), MaxLength = 50)]
        public string Name { get { return GetValue<string>(2); } set { SetValue<string>(2, value); } }

        public static string CName_timeZone { get { return "timeZone"; } }
        /// <summary>
        /// Property TimeZoneValue maps to column timeZone; CName_timeZone above carries the
        /// column's name.
        /// </summary>
        [DataColumn("timeZone", 3, typeof(string), MaxLength = 500)]
        public string TimeZoneValue { get { return GetValue<string>(3); } set { SetValue<string>(3, value); } }

        /// <summary>
        /// Reverse relation: collects Terminal rows through Terminal.Op.TimeZoneId, Terminal's key
        /// operand, rather than through a slot of this entity.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Terminal> TerminalByTimeZoneId { get { return GetRelatedValues<Terminal, Terminal.Operands>(Terminal.Op.TimeZoneId); } }
        public class Operands: EntityOperands
        {
            public Operands() : this(false) { }
            internal Operands(bool isSingleton) : base(typeof(TimeZone), isSingleton) { }
            
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
            : base(typeof(TimeZone), relation, source, orNull) {}
            public override DataEntity CreateEntity()
            {
                return new TimeZone();
            }
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<TimeZone>();
            }

            public PropertyOperand Name { get { return GetProperty(2); } }
            public PropertyOperand TimeZoneValue { get { return GetProperty(3); } }

            /// <summary>
            /// Starts from Terminal's TimeZoneId and passes this as source, so the join runs from
            /// this time zone to its terminals; the OrNull line passes orNull true.
            /// </summary>
            public Terminal.Operands TerminalByTimeZoneId { get { return new Terminal.Operands(Terminal.Op.TimeZoneId, this, false); } }
            public Terminal.Operands TerminalOrNullByTimeZoneId { get { return new Terminal.Operands(Terminal.Op.TimeZoneId, this, true); } }
            /// <summary> Returns a copy of self </summary>
            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }
            /// <summary> Returns a copy of self, with the specified filter conditions. </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                // Filter conditions are built against, and stored on, the new copy only.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }
            /// <summary> Returns a copy of self, with the specified lock hint. </summary>
            public Operands WithLock(TableLock lockHint)
            {
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
