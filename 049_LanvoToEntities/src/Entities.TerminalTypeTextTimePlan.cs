namespace LanvoTo.Entities
{
	#region DataEntities
	/// <summary>
	/// TSTerminalType maps to this class. Each column attribute carries an ordinal. That ordinal
	/// must match the index used by GetValue/SetValue and by Operands.GetProperty, because all
	/// three address the same column slot.
	/// </summary>
	[PRITANEX.Shared.Orm.DataTableAttribute("TSTerminalType")]
	public class TerminalType : PRITANEX.Shared.Orm.DataEntity
	{
		
		/// <summary>
		/// This returns the shared singleton Op rather than a new Operands. Entity-level lookups
		/// therefore carry no relation, source, filter or lock hint.
		/// </summary>
		protected override PRITANEX.Shared.Orm.EntityOperands GetOperands() { return TerminalType.Op; }
		#region Column properties

		/// <summary>
		/// This string must stay equal to the name in the DataColumnAttribute below. Code that
		/// refers to the column by CName would otherwise point at a different column from the
		/// mapped property.
		/// </summary>
		public static string CName_pk_TerminalTypeId { get { return "pk_TerminalTypeId"; } }
		/// <summary>Interface for property Id of entity TerminalType</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("pk_TerminalTypeId", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		/// <summary>
		/// RowVersion sits at ordinal 1 and only has a getter. Its value comes from the row as
		/// stored rather than from callers.
		/// </summary>
		public static string CName_rowVersion { get { return "rowVersion"; } }
		/// <summary>Interface for property RowVersion of entity TerminalType</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		/// <summary>
		/// Slot 2 is the first writable column. Operands.TerminalTypeValue reads the same index 2,
		/// so the two must move together if columns are reordered.
		/// </summary>
		public static string CName_terminalType { get { return "terminalType"; } }
		/// <summary>Interface for property TerminalTypeValue of entity TerminalType</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("terminalType", 2, typeof(string), MaxLength = 50)]
		public System.String TerminalTypeValue { get { return base.GetValue<System.String>(2); } set { base.SetValue<System.String>(2, value); } }
		#endregion
		#region Related properties
		/// <summary>Collection of related TerminalByTerminalTypeId</summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public PRITANEX.Shared.Orm.IRelatedCollection<LanvoTo.Entities.Terminal> TerminalByTerminalTypeId { get { return base.GetRelatedValues<LanvoTo.Entities.Terminal, LanvoTo.Entities.Terminal.Operands>(LanvoTo.Entities.Terminal.Op.TerminalTypeId); } }
		#endregion
		/// <summary>Default constructor.</summary>
		public TerminalType() : base() { }
		#region Operand definitions
		/// <summary>Operands for properties in TerminalType Same as TerminalType.Op</summary>
		public static readonly TerminalType.Operands Op = new TerminalType.Operands(true);
		/// <summary>Query operands for entity TerminalType</summary>
		public class Operands : PRITANEX.Shared.Orm.EntityOperands
		{
			/// <summary>Constructs non-singleton operands</summary>
			public Operands() : this(false) { }
			/// <summary>Constructs operands</summary>
			internal Operands(bool isSingleton) : base(typeof(LanvoTo.Entities.TerminalType), isSingleton) { }
			/// <summary>Constructs operands</summary>
			/// <param name="relation">Property from source operand which is related to this entity</param>
			/// <param name="source">Source operand</param>
			/// <param name="orNull">Indicates that this relation should be OR NULL relation</param>
			public Operands(PRITANEX.Shared.Orm.PropertyOperand relation, PRITANEX.Shared.Orm.EntityOperands source, bool orNull) : base(typeof(LanvoTo.Entities.TerminalType), relation, source, orNull) { }

			/// <summary>Creates new instance of LanvoTo.Entities.TerminalType</summary>
			public override PRITANEX.Shared.Orm.DataEntity CreateEntity() { return new LanvoTo.Entities.TerminalType(); }

			/// <summary>Creates new instance of typed collection for objects of type LanvoTo.Entities.TerminalType</summary>
			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection() { return new PRITANEX.Shared.Orm.RelatedCollection<LanvoTo.Entities.TerminalType>(); }
			/// <summary>Operand for property TerminalTypeValue of entity TerminalType</summary>
			public PRITANEX.Shared.Orm.PropertyOperand TerminalTypeValue { get { return base.GetProperty(2); } }
			/// <summary>Operands for collection Terminal</summary>
			public LanvoTo.Entities.Terminal.Operands TerminalByTerminalTypeId { get { return new LanvoTo.Entities.Terminal.Operands(LanvoTo.Entities.Terminal.Op.TerminalTypeId, this, false); } }
			/// <summary>Operands for collection Terminal</summary>
			public LanvoTo.Entities.Terminal.Operands TerminalOrNullByTerminalTypeId { get { return new LanvoTo.Entities.Terminal.Operands(LanvoTo.Entities.Terminal.Op.TerminalTypeId, this, true); } }
			/// <summary>Clones operands for relation handling</summary>
			public override PRITANEX.Shared.Orm.EntityOperands Clone() { return new LanvoTo.Entities.TerminalType.Operands(relation, source, orNull); }
			/// <summary>Copies operands with new filter</summary>
			public LanvoTo.Entities.TerminalType.Operands WithFilter(PRITANEX.Shared.Orm.JoinFilter<LanvoTo.Entities.TerminalType.Operands> filter) { LanvoTo.Entities.TerminalType.Operands ops = new LanvoTo.Entities.TerminalType.Operands(relation, source, orNull); ops.SetFilter(filter(ops)); return ops; }
			/// <summary>Copies operands with new lock hint</summary>
			public LanvoTo.Entities.TerminalType.Operands WithLock(PRITANEX.Shared.Orm.TableLock lockHint) { LanvoTo.Entities.TerminalType.Operands ops = new LanvoTo.Entities.TerminalType.Operands(relation, source, orNull); ops.SetLockHint(lockHint); return ops; }
		}
		#endregion
	}
	#endregion

	#region DataEntities
	/// <summary>
	/// TSText maps to this class. Its rows are addressed by DomainId, TextId and LanguageId in
	/// slots 2 to 4. No relation to another entity is declared, so its Operands expose only plain
	/// property operands.
	/// </summary>
	[PRITANEX.Shared.Orm.DataTableAttribute("TSText")]
	public class Text : PRITANEX.Shared.Orm.DataEntity
	{
		
		/// <summary>
		/// Like every entity here, this hands back the static Op instance. The per-query copies
		/// made by WithFilter and WithLock are never returned from here.
		/// </summary>
		protected override PRITANEX.Shared.Orm.EntityOperands GetOperands() { return Text.Op; }
		#region Column properties

		/// <summary>
		/// The key column here is named pkTextId, unlike pk_TerminalTypeId or pk. CName values are
		/// therefore not interchangeable between entities.
		/// </summary>
		public static string CName_pkTextId { get { return "pkTextId"; } }
		/// <summary>Interface for property Id of entity Text</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("pkTextId", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		/// <summary>
		/// Every entity in this file puts the read-only identity at ordinal 0 and the row version
		/// at ordinal 1. Writable columns start at 2.
		/// </summary>
		public static string CName_rowVersion { get { return "rowVersion"; } }
		/// <summary>Interface for property RowVersion of entity Text</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		/// <summary>
		/// DomainId and TextId both allow up to 1024 characters, while LanguageId allows only 5.
		/// </summary>
		public static string CName_domainId { get { return "domainId"; } }
		/// <summary>Interface for property DomainId of entity Text</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("domainId", 2, typeof(string), MaxLength = 1024)]
		public System.String DomainId { get { return base.GetValue<System.String>(2); } set { base.SetValue<System.String>(2, value); } }

		/// <summary>
		/// Slot 3 is shared with Operands.TextId. Changing one index without the other makes
		/// filters compare against the wrong column.
		/// </summary>
		public static string CName_textId { get { return "textId"; } }
		/// <summary>Interface for property TextId of entity Text</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("textId", 3, typeof(string), MaxLength = 1024)]
		public System.String TextId { get { return base.GetValue<System.String>(3); } set { base.SetValue<System.String>(3, value); } }

		/// <summary>
		/// LanguageId is capped at 5 characters, so only short codes fit. Nothing in this class
		/// checks the length before SetValue.
		/// </summary>
		public static string CName_languageId { get { return "languageId"; } }
		/// <summary>Interface for property LanguageId of entity Text</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("languageId", 4, typeof(string), MaxLength = 5)]
		public System.String LanguageId { get { return base.GetValue<System.String>(4); } set { base.SetValue<System.String>(4, value); } }

		/// <summary>
		/// The column and property names are used exactly as spelled here. The CName string, the
		/// attribute name and Operands.IsCustoom must all keep the same spelling.
		/// </summary>
		public static string CName_isCustoom { get { return "isCustoom"; } }
		/// <summary>Interface for property IsCustoom of entity Text</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("isCustoom", 5, typeof(bool))]
		public System.Boolean IsCustoom { get { return base.GetValue<System.Boolean>(5); } set { base.SetValue<System.Boolean>(5, value); } }

		/// <summary>
		/// MaxLength 1073741823 is 2^30 − 1, the largest value used in this file. It is far above
		/// the 1024 used by the other string columns of this entity.
		/// </summary>
		public static string CName_text { get { return "text"; } }
		/// <summary>Interface for property TextValue of entity Text</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("text", 6, typeof(string), MaxLength = 1073741823)]
		public System.String TextValue { get { return base.GetValue<System.String>(6); } set { base.SetValue<System.String>(6, value); } }
		#endregion
		#region Related entities
		#endregion
		#region Related properties
		#endregion
		/// <summary>Default constructor.</summary>
		public Text() : base() { }
		#region Operand definitions
		/// <summary>Operands for properties in Text Same as Text.Op</summary>
		public static readonly Text.Operands Op = new Text.Operands(true);
		/// <summary>Query operands for entity Text</summary>
		public class Operands : PRITANEX.Shared.Orm.EntityOperands
		{
			/// <summary>Constructs non-singleton operands</summary>
			public Operands() : this(false) { }
			/// <summary>Constructs operands</summary>
			internal Operands(bool isSingleton) : base(typeof(LanvoTo.Entities.Text), isSingleton) { }
			/// <summary>Constructs operands</summary>
			/// <param name="relation">Property from source operand which is related to this entity</param>
			/// <param name="source">Source operand</param>
			/// <param name="orNull">Indicates that this relation should be OR NULL relation</param>
			public Operands(PRITANEX.Shared.Orm.PropertyOperand relation, PRITANEX.Shared.Orm.EntityOperands source, bool orNull) : base(typeof(LanvoTo.Entities.Text), relation, source, orNull) { }

			/// <summary>Creates new instance of LanvoTo.Entities.Text</summary>
			public override PRITANEX.Shared.Orm.DataEntity CreateEntity() { return new LanvoTo.Entities.Text(); }

			/// <summary>Creates new instance of typed collection for objects of type LanvoTo.Entities.Text</summary>
			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection() { return new PRITANEX.Shared.Orm.RelatedCollection<LanvoTo.Entities.Text>(); }
			/// <summary>Operand for property DomainId of entity Text</summary>
			public PRITANEX.Shared.Orm.PropertyOperand DomainId { get { return base.GetProperty(2); } }
			/// <summary>Operand for property TextId of entity Text</summary>
			public PRITANEX.Shared.Orm.PropertyOperand TextId { get { return base.GetProperty(3); } }
			/// <summary>Operand for property LanguageId of entity Text</summary>
			public PRITANEX.Shared.Orm.PropertyOperand LanguageId { get { return base.GetProperty(4); } }
			/// <summary>Operand for property IsCustoom of entity Text</summary>
			public PRITANEX.Shared.Orm.PropertyOperand IsCustoom { get { return base.GetProperty(5); } }
			/// <summary>Operand for property TextValue of entity Text</summary>
			public PRITANEX.Shared.Orm.PropertyOperand TextValue { get { return base.GetProperty(6); } }
			/// <summary>Clones operands for relation handling</summary>
			public override PRITANEX.Shared.Orm.EntityOperands Clone() { return new LanvoTo.Entities.Text.Operands(relation, source, orNull); }
			/// <summary>Copies operands with new filter</summary>
			public LanvoTo.Entities.Text.Operands WithFilter(PRITANEX.Shared.Orm.JoinFilter<LanvoTo.Entities.Text.Operands> filter) { LanvoTo.Entities.Text.Operands ops = new LanvoTo.Entities.Text.Operands(relation, source, orNull); ops.SetFilter(filter(ops)); return ops; }
			/// <summary>Copies operands with new lock hint</summary>
			public LanvoTo.Entities.Text.Operands WithLock(PRITANEX.Shared.Orm.TableLock lockHint) { LanvoTo.Entities.Text.Operands ops = new LanvoTo.Entities.Text.Operands(relation, source, orNull); ops.SetLockHint(lockHint); return ops; }
		}
		#endregion
	}
	#endregion

	#region DataEntities
	/// <summary>
	/// TSTimePlan maps to this class. A plan links to one EmployeeOID through slot 5. It owns two
	/// child collections, TimePlanEmployee and TimePlanInterval, each matched on its TimePlanId
	/// operand.
	/// </summary>
	[PRITANEX.Shared.Orm.DataTableAttribute("TSTimePlan")]
	public class TimePlan : PRITANEX.Shared.Orm.DataEntity
	{
		
		/// <summary>
		/// The singleton returned here is also what the relation constructors receive as the
		/// source. Collection operands built from it start without a filter.
		/// </summary>
		protected override PRITANEX.Shared.Orm.EntityOperands GetOperands() { return TimePlan.Op; }
		#region Column properties

		/// <summary>
		/// This entity's key column is simply "pk". TimePlanEmployee and TimePlanFavorite use the
		/// same name, so CName_pk yields the same string on all three.
		/// </summary>
		public static string CName_pk { get { return "pk"; } }
		/// <summary>Interface for property Id of entity TimePlan</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		/// <summary>
		/// The row version at ordinal 1 has no setter. It changes only through values loaded into
		/// the entity.
		/// </summary>
		public static string CName_rowVersion { get { return "rowVersion"; } }
		/// <summary>Interface for property RowVersion of entity TimePlan</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		/// <summary>
		/// The column is declared as int but exposed as DateTime. GetConvertedValue and
		/// SetConvertedValue pass the value through NullableDateTimeConverter in both directions.
		/// </summary>
		public static string CName_start { get { return "start"; } }
		/// <summary>Interface for property Start of entity TimePlan</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("start", 2, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime Start { get { return base.GetConvertedValue<System.DateTime>(2); } set { base.SetConvertedValue<System.DateTime>(2, value); } }

		/// <summary>
		/// End uses the same int-to-DateTime conversion as Start, at slot 3. The shown code keeps
		/// no rule that End must be after Start.
		/// </summary>
		public static string CName_end { get { return "end"; } }
		/// <summary>Interface for property End of entity TimePlan</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("end", 3, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime End { get { return base.GetConvertedValue<System.DateTime>(3); } set { base.SetConvertedValue<System.DateTime>(3, value); } }

		/// <summary>
		/// Name is the only column in this entity marked IsNullable, and it is limited to 255
		/// characters.
		/// </summary>
		public static string CName_name { get { return "name"; } }
		/// <summary>Interface for property Name of entity TimePlan</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("name", 4, typeof(string), IsNullable = true, MaxLength = 255)]
		public System.String Name { get { return base.GetValue<System.String>(4); } set { base.SetValue<System.String>(4, value); } }

		/// <summary>
		/// Slot 5 holds the foreign key and also backs the EmployeeO related property. Both
		/// GetRelatedValue(5) and SetRelatedValue(5) use it, and so do Operands.EmployeeO and
		/// EmployeeOOrNull, so assigning either affects the same column.
		/// </summary>
		public static string CName_fk_employeeOID { get { return "fk_employeeOID"; } }
		/// <summary>Interface for property EmployeeOId of entity TimePlan</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("fk_employeeOID", 5, typeof(int), IsForeign = true, ForeignType = typeof(LanvoTo.Entities.EmployeeOID))]
		public System.Int32 EmployeeOId { get { return base.GetValue<System.Int32>(5); } set { base.SetValue<System.Int32>(5, value); } }
		#endregion
		#region Related entities
		/// <summary>Related LanvoTo.Entities.EmployeeOID entity by EmployeeOId</summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public LanvoTo.Entities.EmployeeOID EmployeeO { get { return base.GetRelatedValue<LanvoTo.Entities.EmployeeOID, LanvoTo.Entities.EmployeeOID.Operands>(5); } set { base.SetRelatedValue<LanvoTo.Entities.EmployeeOID>(5, value); } }
		#endregion
		#region Related properties
		/// <summary>Collection of related TimePlanEmployeeByTimePlan</summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public PRITANEX.Shared.Orm.IRelatedCollection<LanvoTo.Entities.TimePlanEmployee> TimePlanEmployeeByTimePlan { get { return base.GetRelatedValues<LanvoTo.Entities.TimePlanEmployee, LanvoTo.Entities.TimePlanEmployee.Operands>(LanvoTo.Entities.TimePlanEmployee.Op.TimePlanId); } }
		/// <summary>Collection of related TimePlanIntervalByTimePlan</summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public PRITANEX.Shared.Orm.IRelatedCollection<LanvoTo.Entities.TimePlanInterval> TimePlanIntervalByTimePlan { get { return base.GetRelatedValues<LanvoTo.Entities.TimePlanInterval, LanvoTo.Entities.TimePlanInterval.Operands>(LanvoTo.Entities.TimePlanInterval.Op.TimePlanId); } }
		#endregion
		/// <summary>Default constructor.</summary>
		public TimePlan() : base() { }
		#region Operand definitions
		/// <summary>Operands for properties in TimePlan Same as TimePlan.Op</summary>
		public static readonly TimePlan.Operands Op = new TimePlan.Operands(true);
		/// <summary>Query operands for entity TimePlan</summary>
		public class Operands : PRITANEX.Shared.Orm.EntityOperands
		{
			/// <summary>Constructs non-singleton operands</summary>
			public Operands() : this(false) { }
			/// <summary>Constructs operands</summary>
			internal Operands(bool isSingleton) : base(typeof(LanvoTo.Entities.TimePlan), isSingleton) { }
			/// <summary>Constructs operands</summary>
			/// <param name="relation">Property from source operand which is related to this entity</param>
			/// <param name="source">Source operand</param>
			/// <param name="orNull">Indicates that this relation should be OR NULL relation</param>
			public Operands(PRITANEX.Shared.Orm.PropertyOperand relation, PRITANEX.Shared.Orm.EntityOperands source, bool orNull) : base(typeof(LanvoTo.Entities.TimePlan), relation, source, orNull) { }

			/// <summary>Creates new instance of LanvoTo.Entities.TimePlan</summary>
			public override PRITANEX.Shared.Orm.DataEntity CreateEntity() { return new LanvoTo.Entities.TimePlan(); }

			/// <summary>Creates new instance of typed collection for objects of type LanvoTo.Entities.TimePlan</summary>
			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection() { return new PRITANEX.Shared.Orm.RelatedCollection<LanvoTo.Entities.TimePlan>(); }
			/// <summary>Operand for property Start of entity TimePlan</summary>
			public PRITANEX.Shared.Orm.PropertyOperand Start { get { return base.GetProperty(2); } }
			/// <summary>Operand for property End of entity TimePlan</summary>
			public PRITANEX.Shared.Orm.PropertyOperand End { get { return base.GetProperty(3); } }
			/// <summary>Operand for property Name of entity TimePlan</summary>
			public PRITANEX.Shared.Orm.PropertyOperand Name { get { return base.GetProperty(4); } }
			/// <summary>Operand for property EmployeeOId of entity TimePlan</summary>
			public PRITANEX.Shared.Orm.PropertyOperand EmployeeOId { get { return base.GetProperty(5); } }
			/// <summary>Operand for related LanvoTo.Entities.EmployeeOID entity by EmployeeOId</summary>
			public LanvoTo.Entities.EmployeeOID.Operands EmployeeO { get { return new LanvoTo.Entities.EmployeeOID.Operands(base.GetProperty(5), null, false); } }
			/// <summary>Operand for related LanvoTo.Entities.EmployeeOID entity by EmployeeOId</summary>
			public LanvoTo.Entities.EmployeeOID.Operands EmployeeOOrNull { get { return new LanvoTo.Entities.EmployeeOID.Operands(base.GetProperty(5), null, true); } }
			/// <summary>Operands for collection TimePlanEmployee</summary>
			public LanvoTo.Entities.TimePlanEmployee.Operands TimePlanEmployeeByTimePlan { get { return new LanvoTo.Entities.TimePlanEmployee.Operands(LanvoTo.Entities.TimePlanEmployee.Op.TimePlanId, this, false); } }
			/// <summary>Operands for collection TimePlanEmployee</summary>
			public LanvoTo.Entities.TimePlanEmployee.Operands TimePlanEmployeeOrNullByTimePlan { get { return new LanvoTo.Entities.TimePlanEmployee.Operands(LanvoTo.Entities.TimePlanEmployee.Op.TimePlanId, this, true); } }
			/// <summary>Operands for collection TimePlanInterval</summary>
			public LanvoTo.Entities.TimePlanInterval.Operands TimePlanIntervalByTimePlan { get { return new LanvoTo.Entities.TimePlanInterval.Operands(LanvoTo.Entities.TimePlanInterval.Op.TimePlanId, this, false); } }
			/// <summary>Operands for collection TimePlanInterval</summary>
			public LanvoTo.Entities.TimePlanInterval.Operands TimePlanIntervalOrNullByTimePlan { get { return new LanvoTo.Entities.TimePlanInterval.Operands(LanvoTo.Entities.TimePlanInterval.Op.TimePlanId, this, true); } }
			/// <summary>Clones operands for relation handling</summary>
			public override PRITANEX.Shared.Orm.EntityOperands Clone() { return new LanvoTo.Entities.TimePlan.Operands(relation, source, orNull); }
			/// <summary>Copies operands with new filter</summary>
			public LanvoTo.Entities.TimePlan.Operands WithFilter(PRITANEX.Shared.Orm.JoinFilter<LanvoTo.Entities.TimePlan.Operands> filter) { LanvoTo.Entities.TimePlan.Operands ops = new LanvoTo.Entities.TimePlan.Operands(relation, source, orNull); ops.SetFilter(filter(ops)); return ops; }
			/// <summary>Copies operands with new lock hint</summary>
			public LanvoTo.Entities.TimePlan.Operands WithLock(PRITANEX.Shared.Orm.TableLock lockHint) { LanvoTo.Entities.TimePlan.Operands ops = new LanvoTo.Entities.TimePlan.Operands(relation, source, orNull); ops.SetLockHint(lockHint); return ops; }
		}
		#endregion
	}
	#endregion

	#region DataEntities
	/// <summary>
	/// TSTimePlanEmployee maps to this class. It is a link row joining one TimePlan (slot 2) to one
	/// EmployeeOID (slot 3). TimePlan.TimePlanEmployeeByTimePlan finds these rows through
	/// Op.TimePlanId.
	/// </summary>
	[PRITANEX.Shared.Orm.DataTableAttribute("TSTimePlanEmployee")]
	public class TimePlanEmployee : PRITANEX.Shared.Orm.DataEntity
	{
		
		/// <summary>
		/// This returns the singleton Op. TimePlan's collection properties reference Op.TimePlanId
		/// from it, so that operand must keep pointing at slot 2.
		/// </summary>
		protected override PRITANEX.Shared.Orm.EntityOperands GetOperands() { return TimePlanEmployee.Op; }
		#region Column properties

		/// <summary>
		/// Key and row version occupy ordinals 0 and 1 here too, so the foreign keys start at 2.
		/// </summary>
		public static string CName_pk { get { return "pk"; } }
		/// <summary>Interface for property Id of entity TimePlanEmployee</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		/// <summary>
		/// RowVersion has no setter. It is marked IsRowVersion like every other entity here.
		/// </summary>
		public static string CName_rowVersion { get { return "rowVersion"; } }
		/// <summary>Interface for property RowVersion of entity TimePlanEmployee</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		/// <summary>
		/// Slot 2 is used by the TimePlanId value, the TimePlan related property and Op.TimePlanId.
		/// TimePlan uses Op.TimePlanId to build its child collection, so renumbering this column
		/// also changes which rows TimePlan.TimePlanEmployeeByTimePlan returns.
		/// </summary>
		public static string CName_fk_timePlan { get { return "fk_timePlan"; } }
		/// <summary>Interface for property TimePlanId of entity TimePlanEmployee</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("fk_timePlan", 2, typeof(int), IsForeign = true, ForeignType = typeof(LanvoTo.Entities.TimePlan))]
		public System.Int32 TimePlanId { get { return base.GetValue<System.Int32>(2); } set { base.SetValue<System.Int32>(2, value); } }

		/// <summary>
		/// Slot 3 is used by both EmployeeOId and the EmployeeO related property. Setting either
		/// one writes the same foreign key column.
		/// </summary>
		public static string CName_fk_employeeOID { get { return "fk_employeeOID"; } }
		/// <summary>Interface for property EmployeeOId of entity TimePlanEmployee</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("fk_employeeOID", 3, typeof(int), IsForeign = true, ForeignType = typeof(LanvoTo.Entities.EmployeeOID))]
		public System.Int32 EmployeeOId { get { return base.GetValue<System.Int32>(3); } set { base.SetValue<System.Int32>(3, value); } }
		#endregion
		#region Related entities
		/// <summary>Related LanvoTo.Entities.EmployeeOID entity by EmployeeOId</summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public LanvoTo.Entities.EmployeeOID EmployeeO { get { return base.GetRelatedValue<LanvoTo.Entities.EmployeeOID, LanvoTo.Entities.EmployeeOID.Operands>(3); } set { base.SetRelatedValue<LanvoTo.Entities.EmployeeOID>(3, value); } }
		/// <summary>Related LanvoTo.Entities.TimePlan entity by TimePlanId</summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public LanvoTo.Entities.TimePlan TimePlan { get { return base.GetRelatedValue<LanvoTo.Entities.TimePlan, LanvoTo.Entities.TimePlan.Operands>(2); } set { base.SetRelatedValue<LanvoTo.Entities.TimePlan>(2, value); } }
		#endregion
		#region Related properties
		#endregion
		/// <summary>Default constructor.</summary>
		public TimePlanEmployee() : base() { }
		#region Operand definitions
		/// <summary>Operands for properties in TimePlanEmployee Same as TimePlanEmployee.Op</summary>
		public static readonly TimePlanEmployee.Operands Op = new TimePlanEmployee.Operands(true);
		/// <summary>Query operands for entity TimePlanEmployee</summary>
		public class Operands : PRITANEX.Shared.Orm.EntityOperands
		{
			/// <summary>Constructs non-singleton operands</summary>
			public Operands() : this(false) { }
			/// <summary>Constructs operands</summary>
			internal Operands(bool isSingleton) : base(typeof(LanvoTo.Entities.TimePlanEmployee), isSingleton) { }
			/// <summary>Constructs operands</summary>
			/// <param name="relation">Property from source operand which is related to this entity</param>
			/// <param name="source">Source operand</param>
			/// <param name="orNull">Indicates that this relation should be OR NULL relation</param>
			public Operands(PRITANEX.Shared.Orm.PropertyOperand relation, PRITANEX.Shared.Orm.EntityOperands source, bool orNull) : base(typeof(LanvoTo.Entities.TimePlanEmployee), relation, source, orNull) { }

			/// <summary>Creates new instance of LanvoTo.Entities.TimePlanEmployee</summary>
			public override PRITANEX.Shared.Orm.DataEntity CreateEntity() { return new LanvoTo.Entities.TimePlanEmployee(); }

			/// <summary>Creates new instance of typed collection for objects of type LanvoTo.Entities.TimePlanEmployee</summary>
			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection() { return new PRITANEX.Shared.Orm.RelatedCollection<LanvoTo.Entities.TimePlanEmployee>(); }
			/// <summary>Operand for property TimePlanId of entity TimePlanEmployee</summary>
			public PRITANEX.Shared.Orm.PropertyOperand TimePlanId { get { return base.GetProperty(2); } }
			/// <summary>Operand for property EmployeeOId of entity TimePlanEmployee</summary>
			public PRITANEX.Shared.Orm.PropertyOperand EmployeeOId { get { return base.GetProperty(3); } }
			/// <summary>Operand for related LanvoTo.Entities.EmployeeOID entity by EmployeeOId</summary>
			public LanvoTo.Entities.EmployeeOID.Operands EmployeeO { get { return new LanvoTo.Entities.EmployeeOID.Operands(base.GetProperty(3), null, false); } }
			/// <summary>Operand for related LanvoTo.Entities.EmployeeOID entity by EmployeeOId</summary>
			public LanvoTo.Entities.EmployeeOID.Operands EmployeeOOrNull { get { return new LanvoTo.Entities.EmployeeOID.Operands(base.GetProperty(3), null, true); } }
			/// <summary>Operand for related LanvoTo.Entities.TimePlan entity by TimePlanId</summary>
			public LanvoTo.Entities.TimePlan.Operands TimePlan { get { return new LanvoTo.Entities.TimePlan.Operands(base.GetProperty(2), null, false); } }
			/// <summary>Operand for related LanvoTo.Entities.TimePlan entity by TimePlanId</summary>
			public LanvoTo.Entities.TimePlan.Operands TimePlanOrNull { get { return new LanvoTo.Entities.TimePlan.Operands(base.GetProperty(2), null, true); } }
			/// <summary>Clones operands for relation handling</summary>
			public override PRITANEX.Shared.Orm.EntityOperands Clone() { return new LanvoTo.Entities.TimePlanEmployee.Operands(relation, source, orNull); }
			/// <summary>Copies operands with new filter</summary>
			public LanvoTo.Entities.TimePlanEmployee.Operands WithFilter(PRITANEX.Shared.Orm.JoinFilter<LanvoTo.Entities.TimePlanEmployee.Operands> filter) { LanvoTo.Entities.TimePlanEmployee.Operands ops = new LanvoTo.Entities.TimePlanEmployee.Operands(relation, source, orNull); ops.SetFilter(filter(ops)); return ops; }
			/// <summary>Copies operands with new lock hint</summary>
			public LanvoTo.Entities.TimePlanEmployee.Operands WithLock(PRITANEX.Shared.Orm.TableLock lockHint) { LanvoTo.Entities.TimePlanEmployee.Operands ops = new LanvoTo.Entities.TimePlanEmployee.Operands(relation, source, orNull); ops.SetLockHint(lockHint); return ops; }
		}
		#endregion
	}
	#endregion

	#region DataEntities
	/// <summary>
	/// TSTimePlanFavorite maps to this class. Its columns follow a different order from TimePlan's:
	/// EmployeeOId comes at 2 and Start, End and Name at 3 to 5. Indices therefore cannot be copied
	/// from TimePlan.
	/// </summary>
	[PRITANEX.Shared.Orm.DataTableAttribute("TSTimePlanFavorite")]
	public class TimePlanFavorite : PRITANEX.Shared.Orm.DataEntity
	{
		
		/// <summary>
		/// This returns the singleton Op. TimePlanFavoriteInterval collections are keyed on that
		/// entity's Op.TimePlanFavoriteId.
		/// </summary>
		protected override PRITANEX.Shared.Orm.EntityOperands GetOperands() { return TimePlanFavorite.Op; }
		#region Column properties

		/// <summary>
		/// The "pk" column name is shared with TimePlan and TimePlanEmployee, and its value is
		/// read-only.
		/// </summary>
		public static string CName_pk { get { return "pk"; } }
		/// <summary>Interface for property Id of entity TimePlanFavorite</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		/// <summary>
		/// The row version occupies ordinal 1 and is read-only, as in the other entities.
		/// </summary>
		public static string CName_rowVersion { get { return "rowVersion"; } }
		/// <summary>Interface for property RowVersion of entity TimePlanFavorite</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		/// <summary>
		/// The foreign key to EmployeeOID sits at slot 2 here, not slot 5 as in TimePlan.
		/// EmployeeO, Operands.EmployeeOId and Operands.EmployeeO all use index 2.
		/// </summary>
		public static string CName_fk_employeeOID { get { return "fk_employeeOID"; } }
		/// <summary>Interface for property EmployeeOId of entity TimePlanFavorite</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("fk_employeeOID", 2, typeof(int), IsForeign = true, ForeignType = typeof(LanvoTo.Entities.EmployeeOID))]
		public System.Int32 EmployeeOId { get { return base.GetValue<System.Int32>(2); } set { base.SetValue<System.Int32>(2, value); } }

		/// <summary>
		/// Start is stored as int and converted to DateTime via NullableDateTimeConverter at slot
		/// 3. Operands.Start reads the same index.
		/// </summary>
		public static string CName_start { get { return "start"; } }
		/// <summary>Interface for property Start of entity TimePlanFavorite</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("start", 3, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime Start { get { return base.GetConvertedValue<System.DateTime>(3); } set { base.SetConvertedValue<System.DateTime>(3, value); } }

		/// <summary>
		/// End is converted the same way at slot 4. Operands.End must stay on index 4.
		/// </summary>
		public static string CName_end { get { return "end"; } }
		/// <summary>Interface for property End of entity TimePlanFavorite</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("end", 4, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime End { get { return base.GetConvertedValue<System.DateTime>(4); } set { base.SetConvertedValue<System.DateTime>(4, value); } }

		/// <summary>
		/// Name at slot 5 is nullable and capped at 255 characters, which matches TimePlan.Name.
		/// </summary>
		public static string CName_name { get { return "name"; } }
		/// <summary>Interface for property Name of entity TimePlanFavorite</summary>
		[PRITANEX.Shared.Orm.DataColumnAttribute("name", 5, typeof(string), IsNullable = true, MaxLength = 255)]
		public System.String Name { get { return base.GetValue<System.String>(5); } set { base.SetValue<System.String>(5, value); } }
		#endregion
		#region Related entities
		/// <summary>Related LanvoTo.Entities.EmployeeOID entity by EmployeeOId</summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public LanvoTo.Entities.EmployeeOID EmployeeO { get { return base.GetRelatedValue<LanvoTo.Entities.EmployeeOID, LanvoTo.Entities.EmployeeOID.Operands>(2); } set { base.SetRelatedValue<LanvoTo.Entities.EmployeeOID>(2, value); } }
		#endregion
		#region Related properties
		/// <summary>Collection of related TimePlanFavoriteIntervalByTimePlanFavorite</summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public PRITANEX.Shared.Orm.IRelatedCollection<LanvoTo.Entities.TimePlanFavoriteInterval> TimePlanFavoriteIntervalByTimePlanFavorite { get { return base.GetRelatedValues<LanvoTo.Entities.TimePlanFavoriteInterval, LanvoTo.Entities.TimePlanFavoriteInterval.Operands>(LanvoTo.Entities.TimePlanFavoriteInterval.Op.TimePlanFavoriteId); } }
		#endregion
		/// <summary>Default constructor.</summary>
		public TimePlanFavorite() : base() { }
		#region Operand definitions
		/// <summary>Operands for properties in TimePlanFavorite Same as TimePlanFavorite.Op</summary>
		public static readonly TimePlanFavorite.Operands Op = new TimePlanFavorite.Operands(true);
		/// <summary>Query operands for entity TimePlanFavorite</summary>
		public class Operands : PRITANEX.Shared.Orm.EntityOperands
		{
			/// <summary>Constructs non-singleton operands</summary>
			public Operands() : this(false) { }
			/// <summary>Constructs operands</summary>
			internal Operands(bool isSingleton) : base(typeof(LanvoTo.Entities.TimePlanFavorite), isSingleton) { }
			/// <summary>Constructs operands</summary>
			/// <param name="relation">Property from source operand which is related to this entity</param>
			/// <param name="source">Source operand</param>
			/// <param name="orNull">Indicates that this relation should be OR NULL relation</param>
			public Operands(PRITANEX.Shared.Orm.PropertyOperand relation, PRITANEX.Shared.Orm.EntityOperands source, bool orNull) : base(typeof(LanvoTo.Entities.TimePlanFavorite), relation, source, orNull) { }

			/// <summary>Creates new instance of LanvoTo.Entities.TimePlanFavorite</summary>
			public override PRITANEX.Shared.Orm.DataEntity CreateEntity() { return new LanvoTo.Entities.TimePlanFavorite(); }

			/// <summary>Creates new instance of typed collection for objects of type LanvoTo.Entities.TimePlanFavorite</summary>
			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection() { return new PRITANEX.Shared.Orm.RelatedCollection<LanvoTo.Entities.TimePlanFavorite>(); }
			/// <summary>Operand for property EmployeeOId of entity TimePlanFavorite</summary>
			public PRITANEX.Shared.Orm.PropertyOperand EmployeeOId { get { return base.GetProperty(2); } }
			/// <summary>Operand for property Start of entity TimePlanFavorite</summary>
			public PRITANEX.Shared.Orm.PropertyOperand Start { get { return base.GetProperty(3); } }
			/// <summary>Operand for property End of entity TimePlanFavorite</summary>
			public PRITANEX.Shared.Orm.PropertyOperand End { get { return base.GetProperty(4); } }
			/// <summary>Operand for property Name of entity TimePlanFavorite</summary>
			public PRITANEX.Shared.Orm.PropertyOperand Name { get { return base.GetProperty(5); } }
			/// <summary>Operand for related LanvoTo.Entities.EmployeeOID entity by EmployeeOId</summary>
			public LanvoTo.Entities.EmployeeOID.Operands EmployeeO { get { return new LanvoTo.Entities.EmployeeOID.Operands(base.GetProperty(2), null, false); } }
			/// <summary>Operand for related LanvoTo.Entities.EmployeeOID entity by EmployeeOId</summary>
			public LanvoTo.Entities.EmployeeOID.Operands EmployeeOOrNull { get { return new LanvoTo.Entities.EmployeeOID.Operands(base.GetProperty(2), null, true); } }
			/// <summary>Operands for collection TimePlanFavoriteInterval</summary>
			public LanvoTo.Entities.TimePlanFavoriteInterval.Operands TimePlanFavoriteIntervalByTimePlanFavorite { get { return new LanvoTo.Entities.TimePlanFavoriteInterval.Operands(LanvoTo.Entities.TimePlanFavoriteInterval.Op.TimePlanFavoriteId, this, false); } }
			/// <summary>Operands for collection TimePlanFavoriteInterval</summary>
			public LanvoTo.Entities.TimePlanFavoriteInterval.Operands TimePlanFavoriteIntervalOrNullByTimePlanFavorite { get { return new LanvoTo.Entities.TimePlanFavoriteInterval.Operands(LanvoTo.Entities.TimePlanFavoriteInterval.Op.TimePlanFavoriteId, this, true); } }
			/// <summary>Clones operands for relation handling</summary>
			public override PRITANEX.Shared.Orm.EntityOperands Clone() { return new LanvoTo.Entities.TimePlanFavorite.Operands(relation, source, orNull); }
			/// <summary>Copies operands with new filter</summary>
			public LanvoTo.Entities.TimePlanFavorite.Operands WithFilter(PRITANEX.Shared.Orm.JoinFilter<LanvoTo.Entities.TimePlanFavorite.Operands> filter) { LanvoTo.Entities.TimePlanFavorite.Operands ops = new LanvoTo.Entities.TimePlanFavorite.Operands(relation, source, orNull); ops.SetFilter(filter(ops)); return ops; }
			/// <summary>Copies operands with new lock hint</summary>
			public LanvoTo.Entities.TimePlanFavorite.Operands WithLock(PRITANEX.Shared.Orm.TableLock lockHint) { LanvoTo.Entities.TimePlanFavorite.Operands ops = new LanvoTo.Entities.TimePlanFavorite.Operands(relation, source, orNull); ops.SetLockHint(lockHint); return ops; }
		}
		#endregion
	}
	#endregion

}
