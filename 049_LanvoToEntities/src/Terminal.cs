/*
 * Maps rows of table TSTerminal to Terminal objects on top of the DataEntity base class. Each
 * column property reads and writes a numbered slot through GetValue and SetValue, and that number
 * matches the ordinal in its DataColumn attribute. Navigation properties reuse the foreign-key
 * slot numbers to fetch or assign related entities. The reverse collection is keyed by
 * TerminalExternalId's TerminalId operand. The nested Operands type builds query expressions:
 * GetOperands returns the static Op singleton, and its properties yield column operands or new
 * Operands for joined entities.
 */
using System;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	/// <remarks>
	/// Entity 'Terminal' following the tablename 'TSTerminal'.
	/// </remarks>
	[DataTable("TSTerminal")]
	public class Terminal : DataEntity
	{
		/// <summary>
		/// Returns the shared static Op rather than a new Operands, so every Terminal instance
		/// hands the base class the same singleton, built with isSingleton true.
		/// </summary>
		protected override EntityOperands GetOperands() { return Op; }
		public new static string CName_pk_TermId { get { return "pk_TermId"; } }
		/// <summary>
		/// Id and RowVersion have getters only; slots 0 and 1 are marked IsIdentity and
		/// IsRowVersion, so this class offers no way to assign them.
		/// </summary>
		[DataColumn("pk_TermId", 0, typeof(int?), IsIdentity=true)]
		public override int? Id
		{
			get { return GetValue<int?>(0); }
		}
		public new static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
		public override int? RowVersion
		{
			get { return GetValue<int?>(1); }
		}
		public static string CName_terminalNo { get { return "terminalNo"; } }
		/// <summary>
		/// The second argument of each DataColumn attribute is the slot number that the property's
		/// GetValue and SetValue calls must repeat. Here 2 appears in the attribute and in both
		/// accessors; a mismatch would read or write another column.
		/// </summary>
		[DataColumn("terminalNo", 2, typeof(int))]
		public int TerminalNo
		{
			get { return GetValue<int>(2); }
			set { SetValue<int>(2, value); }
		}
		public static string CName_fk_terminalTypeId { get { return "fk_terminalTypeId"; } }
		/// <summary>
		/// Non-nullable int foreign key read with GetValue&lt;int&gt;, unlike the int? slots 5 to
		/// 8. The TerminalType navigation property below works on the same slot 3.
		/// </summary>
		[DataColumn("fk_terminalTypeId", 3, typeof(int), IsForeign=true, ForeignType=typeof(TerminalType))]
		public int TerminalTypeId
		{
			get { return GetValue<int>(3); }
			set { SetValue<int>(3, value); }
		}
		public static string CName_serialNo { get { return "serialNo"; } }
		[DataColumn("serialNo", 4, typeof(int))]
		public int SerialNo
		{
			get { return GetValue<int>(4); }
			set { SetValue<int>(4, value); }
		}
		public static string CName_fk_primaryOSVerId { get { return "fk_primaryOSVerId"; } }
		/// <summary>
		/// Slots 5 and 6 both point at TerminalOSVer, and slots 7 and 8 both at TerminalAppVer.
		/// Each of them has its own navigation property and its own reverse collection on the
		/// target type, and only the slot number tells them apart.
		/// </summary>
		[DataColumn("fk_primaryOSVerId", 5, typeof(int?), IsNullable=true, IsForeign=true, ForeignType=typeof(TerminalOSVer))]
		public int? PrimaryOSVerId
		{
			get { return GetValue<int?>(5); }
			set { SetValue<int?>(5, value); }
		}
		public static string CName_fk_secondaryOSVerId { get { return "fk_secondaryOSVerId"; } }
		[DataColumn("fk_secondaryOSVerId", 6, typeof(int?), IsNullable=true, IsForeign=true, ForeignType=typeof(TerminalOSVer))]
		public int? SecondaryOSVerId
		{
			get { return GetValue<int?>(6); }
			set { SetValue<int?>(6, value); }
		}
		public static string CName_fk_primvaryApplicationVerId { get { return "fk_primvaryApplicationVerId"; } }
		[DataColumn("fk_primvaryApplicationVerId", 7, typeof(int?), IsNullable=true, IsForeign=true, ForeignType=typeof(TerminalAppVer))]
		public int? PrimvaryApplicationVerId
		{
			get { return GetValue<int?>(7); }
			set { SetValue<int?>(7, value); }
		}
		public static string CName_fk_secondaryApplicationVerId { get { return "fk_secondaryApplicationVerId"; } }
		[DataColumn("fk_secondaryApplicationVerId", 8, typeof(int?), IsNullable=true, IsForeign=true, ForeignType=typeof(TerminalAppVer))]
		public int? SecondaryApplicationVerId
		{
			get { return GetValue<int?>(8); }
			set { SetValue<int?>(8, value); }
		}
		public static string CName_description { get { return "description"; } }
		/// <summary>
		/// Nullable text whose attribute declares a MaxLength of 4000.
		/// </summary>
		[DataColumn("description", 9, typeof(string), IsNullable=true, MaxLength=4000)]
		public string Description
		{
			get { return GetValue<string>(9); }
			set { SetValue<string>(9, value); }
		}
		public static string CName_fk_timeZoneId { get { return "fk_timeZoneId"; } }
		[DataColumn("fk_timeZoneId", 10, typeof(int), IsForeign=true, ForeignType=typeof(TimeZone))]
		public int TimeZoneId
		{
			get { return GetValue<int>(10); }
			set { SetValue<int>(10, value); }
		}
		public static string CName_baseParameters { get { return "baseParameters"; } }
		[DataColumn("baseParameters", 11, typeof(string), IsNullable=true, MaxLength=1073741823)]
		public string BaseParameters
		{
			get { return GetValue<string>(11); }
			set { SetValue<string>(11, value); }
		}
		public static string CName_fk_oid_OUId { get { return "fk_oid_OUId"; } }
		/// <summary>
		/// Required foreign key to OUOID, read as a plain int; its navigation counterpart Oid_OU
		/// addresses the same slot 12.
		/// </summary>
		[DataColumn("fk_oid_OUId", 12, typeof(int), IsForeign=true, ForeignType=typeof(OUOID))]
		public int Oid_OUId
		{
			get { return GetValue<int>(12); }
			set { SetValue<int>(12, value); }
		}

		/// <summary>
		/// DebuggerBrowsableState.Never hides the navigation properties from debugger windows, so
		/// inspecting a Terminal does not evaluate these getters. Each one passes the slot of its
		/// foreign-key column, here 12, to GetRelatedValue together with the target's Operands
		/// type.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public OUOID Oid_OU
		{
			get { return GetRelatedValue<OUOID, OUOID.Operands>(12); }
			set { SetRelatedValue<OUOID>(12, value); }
		}
		/// <summary>
		/// The primary and secondary application versions share the target type TerminalAppVer;
		/// only the slot, 7 or 8, selects which foreign key is followed.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public TerminalAppVer PrimvaryApplicationVer
		{
			get { return GetRelatedValue<TerminalAppVer, TerminalAppVer.Operands>(7); }
			set { SetRelatedValue<TerminalAppVer>(7, value); }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public TerminalAppVer SecondaryApplicationVer
		{
			get { return GetRelatedValue<TerminalAppVer, TerminalAppVer.Operands>(8); }
			set { SetRelatedValue<TerminalAppVer>(8, value); }
		}

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public TerminalOSVer PrimaryOSVer
		{
			get { return GetRelatedValue<TerminalOSVer, TerminalOSVer.Operands>(5); }
			set { SetRelatedValue<TerminalOSVer>(5, value); }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public TerminalOSVer SecondaryOSVer
		{
			get { return GetRelatedValue<TerminalOSVer, TerminalOSVer.Operands>(6); }
			set { SetRelatedValue<TerminalOSVer>(6, value); }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public TerminalType TerminalType
		{
			get { return GetRelatedValue<TerminalType, TerminalType.Operands>(3); }
			set { SetRelatedValue<TerminalType>(3, value); }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public TimeZone TimeZone
		{
			get { return GetRelatedValue<TimeZone, TimeZone.Operands>(10); }
			set { SetRelatedValue<TimeZone>(10, value); }
		}
		/// <summary>
		/// Reverse side of TerminalExternalId.TerminalId. Instead of a slot of this entity, it
		/// passes the other type's operand for slot 4, so the collection is keyed by that foreign
		/// key of TerminalExternalId.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<TerminalExternalId> TerminalExternalIdByTerminal { get { return GetRelatedValues<TerminalExternalId, TerminalExternalId.Operands>(TerminalExternalId.Op.TerminalId); } }


		/// <summary>
		/// Root operand set for queries on Terminal. Within this class, only the internal
		/// constructor given true marks an instance as the singleton; the public parameterless
		/// constructor passes false.
		/// </summary>
		public static readonly Operands Op = new Operands(true);
		/// <summary>
		/// Query-side mirror of the entity: each PropertyOperand getter asks GetProperty for the
		/// same slot number that the matching entity property uses.
		/// </summary>
		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(Terminal), isSingleton) { }
			/// <summary>
			/// Used when navigating: relation is the foreign-key operand being followed, source is
			/// the Operands it came from (null for forward links declared in this type), and orNull
			/// is passed straight to the base.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(Terminal), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new Terminal(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<Terminal>(); }
			public PropertyOperand TerminalNo { get { return GetProperty(2); } }
			public PropertyOperand TerminalTypeId { get { return GetProperty(3); } }
			public PropertyOperand SerialNo { get { return GetProperty(4); } }
			public PropertyOperand PrimaryOSVerId { get { return GetProperty(5); } }
			public PropertyOperand SecondaryOSVerId { get { return GetProperty(6); } }
			public PropertyOperand PrimvaryApplicationVerId { get { return GetProperty(7); } }
			public PropertyOperand SecondaryApplicationVerId { get { return GetProperty(8); } }
			public PropertyOperand Description { get { return GetProperty(9); } }
			public PropertyOperand TimeZoneId { get { return GetProperty(10); } }
			public PropertyOperand BaseParameters { get { return GetProperty(11); } }
			public PropertyOperand Oid_OUId { get { return GetProperty(12); } }

			/// <summary>
			/// Forward links pass null as source and differ from their OrNull twins only in the
			/// orNull flag. Each access builds a new Operands, so no instance is shared between
			/// expressions.
			/// </summary>
			public OUOID.Operands Oid_OU { get { return new OUOID.Operands(GetProperty(12), null, false); } }
			public OUOID.Operands Oid_OUOrNull { get { return new OUOID.Operands(GetProperty(12), null, true); } }
			public TerminalAppVer.Operands PrimvaryApplicationVer { get { return new TerminalAppVer.Operands(GetProperty(7), null, false); } }
			public TerminalAppVer.Operands PrimvaryApplicationVerOrNull { get { return new TerminalAppVer.Operands(GetProperty(7), null, true); } }
			public TerminalAppVer.Operands SecondaryApplicationVer { get { return new TerminalAppVer.Operands(GetProperty(8), null, false); } }
			public TerminalAppVer.Operands SecondaryApplicationVerOrNull { get { return new TerminalAppVer.Operands(GetProperty(8), null, true); } }
			public TerminalOSVer.Operands PrimaryOSVer { get { return new TerminalOSVer.Operands(GetProperty(5), null, false); } }
			public TerminalOSVer.Operands PrimaryOSVerOrNull { get { return new TerminalOSVer.Operands(GetProperty(5), null, true); } }
			public TerminalOSVer.Operands SecondaryOSVer { get { return new TerminalOSVer.Operands(GetProperty(6), null, false); } }
			public TerminalOSVer.Operands SecondaryOSVerOrNull { get { return new TerminalOSVer.Operands(GetProperty(6), null, true); } }
			public TerminalType.Operands TerminalType { get { return new TerminalType.Operands(GetProperty(3), null, false); } }
			public TerminalType.Operands TerminalTypeOrNull { get { return new TerminalType.Operands(GetProperty(3), null, true); } }
			public TimeZone.Operands TimeZone { get { return new TimeZone.Operands(GetProperty(10), null, false); } }
			public TimeZone.Operands TimeZoneOrNull { get { return new TimeZone.Operands(GetProperty(10), null, true); } }
			/// <summary>
			/// Reverse link: the relation is TerminalExternalId's own TerminalId operand and the
			/// source is this instance, the opposite of the forward links above.
			/// </summary>
			public TerminalExternalId.Operands TerminalExternalIdByTerminal { get { return new TerminalExternalId.Operands(TerminalExternalId.Op.TerminalId, this, false); } }
			public TerminalExternalId.Operands TerminalExternalIdOrNullByTerminal { get { return new TerminalExternalId.Operands(TerminalExternalId.Op.TerminalId, this, true); } }

			/// <summary>
			/// Clone, WithFilter and WithLock each build a fresh Operands from relation, source and
			/// orNull, leaving the receiver, including the static Op, untouched.
			/// </summary>
			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
			/// <summary>
			/// The filter delegate receives the new copy, so the columns it names belong to that
			/// copy, and SetFilter stores its result on that copy.
			/// </summary>
			public Operands WithFilter(JoinFilter<Operands> filter) { Operands o = new Operands(relation, source, orNull); o.SetFilter(filter(o)); return o; }
			public Operands WithLock(TableLock lockHint) { Operands o = new Operands(relation, source, orNull); o.SetLockHint(lockHint); return o; }
		}
	}
}
