/*
 * Maps one TSActivityItem row onto a DataEntity. Typed properties read and write numbered column
 * slots, and a nested Operands class exposes the same slots as PropertyOperand values for building
 * queries. Plain columns go through GetValue and SetValue, while the three time columns and
 * AccountType are stored as integers and pass through value converters via GetConvertedValue and
 * SetConvertedValue. Two foreign keys resolve to EmployeeOID and OUOID, and a reverse relation
 * collects Activity rows whose ActivityItemId refers to this item. The index in each attribute
 * must match the index used by that column's getter, setter and operand; otherwise reads and query
 * paths would land on a different column.
 */
using System;
using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    #region M3_Entity_Boilerplate
    /// <summary>
    ///  Represents one row of data in the table 'TSActivityItem'.
    /// </summary>
    #endregion
    [DataTableAttribute("TSActivityItem")]
    public partial class ActivityItem : DataEntity
    {
        #region M3_fields_and_tables_boilerplate
        /// <summary>
        /// Static shared root of the operand tree, returned by GetOperands for each ActivityItem
        /// instance.
        /// </summary>
        public static readonly ActivityItem.Operands Op = new ActivityItem.Operands(true);

		protected override EntityOperands GetOperands()
		{
			return Op;
		}
        #endregion

        #region Field (pk_activityItem)
        /// <summary>
        /// The key column here is named pk_activityItem rather than pk, and this string must match
        /// the attribute on Id.
        /// </summary>
        public static string CName_pk_activityItem { get { return "pk_activityItem"; } }
        /// <summary>
        /// [pk_activityItem]
        /// </summary>
        [DataColumnAttribute("pk_activityItem", 0, typeof(int?), IsIdentity=true)]
        public override int? Id { get { return GetValue<int?>(0); } }
        #endregion

        #region Field (rowVersion)
        public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>
        /// [rowVersion]
        /// </summary>
        [DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion=true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }
        #endregion

        #region Field (Oid_EmpIdOperatorId)
        /// <summary>
        /// Operator key in slot 2, declared as a non-nullable int, while OUOId in slot 3 is
        /// nullable. The Oid_EmpIdOperator relation and its two operands reuse slot 2.
        /// </summary>
        public static string CName_fk_oid_EmpIdOperator { get { return "fk_oid_EmpIdOperator"; } }
        /// <summary>
        /// [fk_oid_EmpIdOperator]
        /// </summary>
        [DataColumnAttribute("fk_oid_EmpIdOperator", 2, typeof(int), IsForeign=true, ForeignType=typeof(EmployeeOID))]
        public int Oid_EmpIdOperatorId { get { return GetValue<int>(2); } set { SetValue(2, value); } }
        #endregion

        #region Field (OUOId)
        /// <summary>
        /// Optional key to OUOID. The nullable int lets a row exist with no OUO set, and the OUO
        /// relation reads the same slot 3.
        /// </summary>
        public static string CName_fk_OUOid { get { return "fk_OUOid"; } }
        /// <summary>
        /// [fk_OUOid]
        /// </summary>
        [DataColumnAttribute("fk_OUOid", 3, typeof(int?), IsNullable=true, IsForeign=true, ForeignType=typeof(OUOID))]
        public int? OUOId { get { return GetValue<int?>(3); } set { SetValue(3, value); } }
        #endregion

        #region Field (Name)
        /// <summary>
        /// Nullable text capped at 500 characters by the attribute. The setter itself passes the
        /// value straight to SetValue with no length check.
        /// </summary>
        public static string CName_name { get { return "name"; } }
        /// <summary>
        /// [name]
        /// </summary>
        [DataColumnAttribute("name", 4, typeof(string), IsNullable = true, MaxLength=500)]
        public string Name { get { return GetValue<string>(4); } set { SetValue(4, value); } }
        #endregion

        #region Field (Description)
        public static string CName_description { get { return "description"; } }
        /// <summary>
        /// [description]
        /// </summary>
        [DataColumnAttribute("description", 5, typeof(string), IsNullable = true, MaxLength=1073741823)]
        public string Description { get { return GetValue<string>(5); } set { SetValue(5, value); } }
        #endregion

        #region Field (TerminalCode)
        /// <summary>
        /// Nullable code of at most 15 characters, stored in slot 6.
        /// </summary>
        public static string CName_terminalCode { get { return "terminalCode"; } }
        /// <summary>
        /// [terminalCode]
        /// </summary>
        [DataColumnAttribute("terminalCode", 6, typeof(string), IsNullable = true, MaxLength=15)]
        public string TerminalCode { get { return GetValue<string>(6); } set { SetValue(6, value); } }
        #endregion

        #region Field (UseLevel)
        /// <summary>
        /// UseLevel is a non-nullable bool in slot 7, next to the nullable ActivityLevel in slot 8.
        /// They are independent columns, and nothing in this class ties one to the other.
        /// </summary>
        public static string CName_useLevel { get { return "useLevel"; } }
        /// <summary>
        /// [useLevel]
        /// </summary>
        [DataColumnAttribute("useLevel", 7, typeof(bool))]
        public bool UseLevel { get { return GetValue<bool>(7); } set { SetValue(7, value); } }
        #endregion

        #region Field (ActivityLevel)
        public static string CName_activityLevel { get { return "activityLevel"; } }
        /// <summary>
        /// [activityLevel]
        /// </summary>
        [DataColumnAttribute("activityLevel", 8, typeof(int?), IsNullable=true)]
        public int? ActivityLevel { get { return GetValue<int?>(8); } set { SetValue(8, value); } }
        #endregion

        #region Field (StartTime)
        /// <summary>
        /// Stored as a nullable int and turned into DateTime? by NullableDateTimeConverter through
        /// GetConvertedValue. Writes go the other way through SetConvertedValue at the same slot 9.
        /// EndTime in slot 10 follows the same pattern.
        /// </summary>
        public static string CName_startTime { get { return "startTime"; } }
        /// <summary>
        /// [startTime]
        /// </summary>
        [DataColumnAttribute("startTime", 9, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime? StartTime { get { return GetConvertedValue<DateTime?>(9); } set { SetConvertedValue(9, value); } }
        #endregion

        #region Field (EndTime)
        public static string CName_endTime { get { return "endTime"; } }
        /// <summary>
        /// [endTime]
        /// </summary>
        [DataColumnAttribute("endTime", 10, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime? EndTime { get { return GetConvertedValue<DateTime?>(10); } set { SetConvertedValue(10, value); } }
        #endregion

        #region Field (CreatedTime)
        /// <summary>
        /// Uses the same integer storage and converter as StartTime, but the property is typed
        /// DateTime rather than DateTime?, so callers read it as a value type that cannot hold
        /// null.
        /// </summary>
        public static string CName_createdTime { get { return "createdTime"; } }
        /// <summary>
        /// [createdTime]
        /// </summary>
        [DataColumnAttribute("createdTime", 11, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime CreatedTime { get { return GetConvertedValue<DateTime>(11); } set { SetConvertedValue(11, value); } }
        #endregion

        #region Field (IsAutoGenerated)
        /// <summary>
        /// Nullable bool read and written directly, without a converter.
        /// </summary>
        public static string CName_isAutoGenerated { get { return "isAutoGenerated"; } }
        /// <summary>
        /// [isAutoGenerated]
        /// </summary>
        [DataColumnAttribute("isAutoGenerated", 12, typeof(bool?), IsNullable=true)]
        public bool? IsAutoGenerated { get { return GetValue<bool?>(12); } set { SetValue(12, value); } }
        #endregion

        #region Field (AccountType)
        /// <summary>
        /// The column type is int, and EnumEntityValueConverter maps it to and from
        /// ActivityAccountType in both directions, so the property never exposes the raw number.
        /// </summary>
        public static string CName_accountType { get { return "accountType"; } }
        /// <summary>
        /// [accountType]
        /// </summary>
        [DataColumnAttribute("accountType", 13, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<ActivityAccountType>))]
        public ActivityAccountType AccountType { get { return GetConvertedValue<ActivityAccountType>(13); } set { SetConvertedValue(13, value); } }
        #endregion

        #region M3_relationships_boilerplate
        /// <summary>
        /// Hidden from the debugger's variable view so that inspecting an item does not trigger
        /// GetRelatedValue for slot 2. OUO below does the same for slot 3.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EmployeeOID Oid_EmpIdOperator { get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(2); } set { SetRelatedValue(2, value); } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public OUOID OUO { get { return GetRelatedValue<OUOID, OUOID.Operands>(3); } set { SetRelatedValue(3, value); } }

        /// <summary>
        /// Reverse relation. Instead of a local slot index, it passes Activity.Op.ActivityItemId,
        /// the foreign key on the Activity side, to GetRelatedValues and returns the matching
        /// Activity rows as a collection. There is no setter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Activity> ActivityByActivityItem { get { return GetRelatedValues<Activity, Activity.Operands>(Activity.Op.ActivityItemId); } }
        #endregion

		#region Interface boilerplate
		/// <summary>
        /// Enables generation of operand tree, indicating data path.
        /// </summary>
        #endregion
        public partial class Operands : EntityOperands
        {
			/// <summary>
			/// Builds a non-singleton root, so the caller gets its own operand tree rather than the
			/// shared Op.
			/// </summary>
			public Operands() : this(false) {}

			internal Operands(bool isSingleton) : base(typeof(ActivityItem), isSingleton) {}

			/// <summary>
			/// Constructor for internal relation operations
			/// </summary>
			public Operands(PropertyOperand relation,  EntityOperands source,  bool orNull) : base(typeof(ActivityItem), relation,  source,  orNull) {}

			/// <summary>
			/// Factory used through the EntityOperands base to create an empty ActivityItem.
			/// CreateRelatedCollection does the same for collections.
			/// </summary>
			public override DataEntity CreateEntity()
			{
				return new ActivityItem();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<ActivityItem>();
			}

			#region M3_fields_boilerplate
			/// <summary>
			/// Each operand below calls GetProperty with the column's slot index. For example,
			/// Op.Name yields the operand for slot 4, the name column.
			/// </summary>
			public PropertyOperand Oid_EmpIdOperatorId
			{
				get { return GetProperty(2); }
			}

			public PropertyOperand OUOId
			{
				get { return GetProperty(3); }
			}

			public PropertyOperand Name
			{
				get { return GetProperty(4); }
			}

			public PropertyOperand Description
			{
				get { return GetProperty(5); }
			}

			public PropertyOperand TerminalCode
			{
				get { return GetProperty(6); }
			}

			public PropertyOperand UseLevel
			{
				get { return GetProperty(7); }
			}

			public PropertyOperand ActivityLevel
			{
				get { return GetProperty(8); }
			}

			public PropertyOperand StartTime
			{
				get { return GetProperty(9); }
			}

			public PropertyOperand EndTime
			{
				get { return GetProperty(10); }
			}

			public PropertyOperand CreatedTime
			{
				get { return GetProperty(11); }
			}

			public PropertyOperand IsAutoGenerated
			{
				get { return GetProperty(12); }
			}

			public PropertyOperand AccountType
			{
				get { return GetProperty(13); }
			}
			#endregion

			#region M3_relations_boilerplate
			/// <summary>
			/// Forward relation: the relation is the local foreign-key operand for slot 2, and the
			/// source is null. The OrNull variant differs only in passing true.
			/// </summary>
			public EmployeeOID.Operands Oid_EmpIdOperator
			{
				get { return new EmployeeOID.Operands(GetProperty(2),  null,  false); }
			}

			public EmployeeOID.Operands Oid_EmpIdOperatorOrNull
			{
				get { return new EmployeeOID.Operands(GetProperty(2),  null,  true); }
			}

			public OUOID.Operands OUO
			{
				get { return new OUOID.Operands(GetProperty(3),  null,  false); }
			}

			public OUOID.Operands OUOOrNull
			{
				get { return new OUOID.Operands(GetProperty(3),  null,  true); }
			}

			/// <summary>
			/// Reverse relation operands are built the other way round. The relation is Activity's
			/// ActivityItemId operand and this instance is the source, so the path continues from
			/// this ActivityItem into Activity.
			/// </summary>
			public Activity.Operands ActivityByActivityItem
			{
				get { return new Activity.Operands(Activity.Op.ActivityItemId,  this,  false); }
			}

			public Activity.Operands ActivityOrNullByActivityItem
			{
				get { return new Activity.Operands(Activity.Op.ActivityItemId,  this,  true); }
			}
			#endregion

			/// <summary>
			/// Copies relation, source and orNull into a new instance through the relation
			/// constructor.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new ActivityItem.Operands(relation,  source,  orNull);
			}

			/// <summary>
			/// Builds the copy before calling filter, so the filter sees the copy's operands. The
			/// result is stored on the copy with SetFilter.
			/// </summary>
			public ActivityItem.Operands WithFilter(JoinFilter<ActivityItem.Operands> filter)
			{
				ActivityItem.Operands res = new ActivityItem.Operands(relation, source, orNull);
				res.SetFilter(filter(res));
				return res;
			}

			/// <summary>
			/// Same copy-then-set pattern as WithFilter, used for the lock hint.
			/// </summary>
			public ActivityItem.Operands WithLock(TableLock lockHint)
			{
				ActivityItem.Operands res = new ActivityItem.Operands(relation, source, orNull);
				res.SetLockHint(lockHint);
				return res;
			}
        }
    }
}
